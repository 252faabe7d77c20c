using System;
using CommonService.PubData;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Proc
{
    /// <summary>
    /// 离岛免税：身份、航班与额度
    /// </summary>
    public static class TaxOrderProc
    {
        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool QueryAndBindIdentityInfoNew(P_OrderIdentityInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 8");
        }

        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool ChangeOrderFlightInfoNew(P_ChangeOrderFlightInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 8");
        }

        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool Query_KAB_ED_Info(P_OrderIdentityInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo, bool flag)
        {
            throw new NotImplementedException("issue 8");
        }
    }
}
