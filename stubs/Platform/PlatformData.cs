// Replaces data types of the maker's payment and sales-platform libraries
// (PaymentLib.PayInfo, PlatformService.Data.PlatformOrderData).
namespace PaymentLib
{
    public class PayInfo
    {
        public string OrderNumber;
        public int Je;
        public string Ip;
        public string OrderTime;
    }
}

namespace PlatformService.Data
{
    public class PlatformOrderData
    {
        public class P_SaveGKXXitem
        {
            public string LXR;
            public string SHDZ;
            public string SJDH;
            public string SHQY;
            public string FDBH;
        }
    }
}
