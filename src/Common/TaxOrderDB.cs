using System;
using CommonService.PubData;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Common
{
    /// <summary>
    /// 离岛免税订单的本地数据
    /// </summary>
    public static class TaxOrderDB
    {
        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool QueryOrderCertificateInfo(int storeCode, P_OrderIdentityInfo paramInfo)
        {
            throw new NotImplementedException("issue 8");
        }

        // Placeholder until issue 8 (duty-free identity, flights, quota) writes it.
        public static bool GetTHDH_FHDH(int storeCode, string orderNo, R_OrderIdentityInfo paramInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 8");
        }
    }
}
