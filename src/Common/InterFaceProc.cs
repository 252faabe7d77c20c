using System;
using CommonService.PubData;
using CommonService.PubData.CYInterfaceData;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Common
{
    /// <summary>
    /// CAAMS 行程接口
    /// </summary>
    public static class InterFaceProc
    {
        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool QueryFlightInfo(P_OrderIdentityInfo paramInfo, out P_TravelInfo travelInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 8");
        }

        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool CheckFlightInfo(P_OrderIdentityInfo paramInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 8");
        }
    }
}
