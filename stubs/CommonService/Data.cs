// Replaces data types of the maker's shared library: the CRM member card (CommonService.CrmData)
// and the travel data of the customs interface (CommonService.PubData.CYInterfaceData).
namespace CommonService.CrmData
{
    public class VipCard
    {
        public int cardId;
        public int cardTypeId;
        public string cardCode;
        public string validCent;
        public string thisCent;
        public string cent_hdjf;
    }
}

namespace CommonService.PubData.CYInterfaceData
{
    public class P_TravelInfo
    {
        public string travelNo;
        public string travelDate;
        public string depPort;
        public string arrPort;
        public string pasName;
        public string certNo;
    }
}
