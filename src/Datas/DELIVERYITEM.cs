/*
 * Holds one delivery address entry with name, address, phone and shqyId, with no behaviour.
 */
namespace OrderService.Datas
{
    /// <summary>配送地址</summary>
    public class DELIVERYITEM
    {
        public string name;
        public string address;
        public string phone;
        public string shqyId;
    }
}
