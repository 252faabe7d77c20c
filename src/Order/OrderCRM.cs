using System;
using CommonService.PubData;
using CrmService.Data;
using OrderService.Data;

namespace OrderService.Order
{
    /// <summary>
    /// 订单与会员CRM之间的交互
    /// </summary>
    public static class OrderCRM
    {
        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool UpGoodsToCRM_FromThirdParty(R_PosOrderInfo ticketInfo, out ConsumUploadGoodsToCrmOutputParam ret, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 7");
        }

        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool UpGoodsToCRMForBack_FromThirdParty(R_PosOrderInfo ticketInfo, out BackUploadGoodsToCrmOutputParam ret, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 7");
        }

        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool PrepareTransaction_FromThirdParty(R_PosOrderInfo ticketInfo, int serverBillId, int a3, int a4, out JsCrmReturnParamfromJmPrepareCheckOut ret, out string errInfo)
        {
            throw new NotImplementedException("issue 7");
        }

        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool ConfirmCommitTransaction(string storeId, string sktno, string orderNo, int serverBillId, int a5, string a6, out JsCrmReturnParamFromCheckOut ret, out string errInfo)
        {
            throw new NotImplementedException("issue 7");
        }
    }

    /// <summary>
    /// 本地会员数据
    /// </summary>
    public static class OrderDB
    {
        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool getHYXX_NORNENO(int vipid, out string vipNo, out int vipType, out string vipTypeName)
        {
            throw new NotImplementedException("issue 7");
        }
    }

    /// <summary>
    /// CRM日志
    /// </summary>
    public static class High_CRMLog
    {
        // Placeholder until issue 7 (the member CRM) writes it.
        public static void SaveCrmLog(long flowNo, int serverBillId, string hiscrmlog)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
