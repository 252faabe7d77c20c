// Replaces the TRT loyalty-points service and its POS_DDHL_TRT write-back (CYInterface_TRTZT.*).
using System;
using CommonService.PubData;

namespace CYInterface_TRTZT.InnerData
{
    public class P_Innner_Request
    {
        public string StoreId;
        public string Sktno;
        public long Jlbh;
        public object Data;
    }
}

namespace CYInterface_TRTZT.Proc
{
    using CYInterface_TRTZT.InnerData;

    public static class PosProc
    {
        // Placeholder until issue 10 (loyalty points upload to TRT) writes it.
        public static bool Func_billsPushMember(P_Innner_Request req, ref object resObj, ref string strerr)
        {
            throw new NotImplementedException("issue 10");
        }
    }
}

namespace CYInterface_TRTZT.DBProc
{
    public static class PosDBProc
    {
        // Placeholder until issue 10 (loyalty points upload to TRT) writes it.
        public static bool UpdatePos_DDHL_TRT(string storeId, string sktno, long jlbh, string reqJson, string resJson, int status, string errMsg, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 10");
        }
    }
}
