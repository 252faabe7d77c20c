// Replaces the member CRM server (CrmService.*).
using System;
using CommonService.CrmData;
using CommonService.PubData;
using CrmService.Data;
using DataProvider;

namespace CrmService.Data
{
    public class QueryMemberInfoReq
    {
        public int condType;
        public string condValue;
        public string sktno;
        public string storeCode;
    }

    public class BackUploadGoodsToCrmOutputParam
    {
        public int serverBillId;
    }

    public class ConsumUploadGoodsToCrmOutputParam
    {
        public int serverBillId;
    }

    public class JsCrmReturnParamfromJmPrepareCheckOut
    {
        public bool NeedBuyCent;
    }

    public class JsCrmReturnParamFromCheckOut
    {
        public double BillCent;
    }

    public enum CrmCancelType
    {
        BillingCancel = 1
    }
}

namespace CrmService.Deal
{
    public static class CrmDeal
    {
        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool DeleteCancel(IDataProvider provider, string sktno, int cancelType, long jlbh)
        {
            throw new NotImplementedException("issue 7");
        }

        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool CheckCRMJYBZIsExist(string sktno, int cancelType, long jlbh, ref string errInfo)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}

namespace CrmService.Query
{
    public static class CrmQuery
    {
        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool GetVipCard(QueryMemberInfoReq req, ref VipCard vipCard, ref MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
