// Replaces the TRT loyalty-points service and its POS_DDHL_TRT write-back (CYInterface_TRTZT.*).
using System;
using System.Collections.Generic;
using System.Text;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Db;
using DataProvider;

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
        // The bills the service has accepted (store|till|receipt → its own serial), kept in memory.
        private static readonly Dictionary<string, long> accepted = new Dictionary<string, long>();

        /// <summary>Accepts one sale for points; refuses incomplete requests and bills already accepted.</summary>
        public static bool Func_billsPushMember(P_Innner_Request req, ref object resObj, ref string strerr)
        {
            if (req == null || string.IsNullOrEmpty(req.StoreId)) { strerr = "门店号为空"; return false; }
            if (string.IsNullOrEmpty(req.Sktno)) { strerr = "收款台号为空"; return false; }
            if (req.Jlbh <= 0) { strerr = "小票号无效：" + req.Jlbh; return false; }
            if (req.Data == null) { strerr = "积分数据为空"; return false; }
            string key = req.StoreId + "|" + req.Sktno + "|" + req.Jlbh;
            lock (accepted)
            {
                if (accepted.ContainsKey(key)) { strerr = "此小票已上传积分：" + key; return false; }
                long serial = accepted.Count + 1;
                accepted.Add(key, serial);
                resObj = new { storeId = req.StoreId, sktno = req.Sktno, jlbh = req.Jlbh, billId = serial };
            }
            return true;
        }
    }
}

namespace CYInterface_TRTZT.DBProc
{
    public static class PosDBProc
    {
        /// <summary>
        /// Writes the push outcome and one more send onto the single queue record of the bill;
        /// REQSTR stays as queued. Nothing is written unless exactly one record matches.
        /// </summary>
        public static bool UpdatePos_DDHL_TRT(string storeId, string sktno, long jlbh, string reqJson, string resJson, int status, string errMsg, out MsgInfo msgInfo)
        {
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("update POS_DDHL_TRT set STATUS=:STATUS,REQJSON=:REQJSON,RESSTR=:RESSTR,ERRMSG=:ERRMSG,FSCS=FSCS+1");
            sbSql.Append(" where STOREID=:STOREID and SKTNO=:SKTNO and JLBH=:JLBH");
            using (IDataProvider provider = DbHelper.PosProvider())
            {
                try
                {
                    DbHelper.BeginTransaction(provider);
                    int rows = DbHelper.InsertOrUpdateSql(provider, sbSql.ToString(), new { STATUS = status, REQJSON = reqJson, RESSTR = resJson, ERRMSG = errMsg, STOREID = storeId, SKTNO = sktno, JLBH = jlbh });
                    if (rows != 1)
                    {
                        DbHelper.RollBackTransaction(provider);
                        msgInfo = ErrorMsg.E2001("积分上传TRT回写失败", "找到" + rows + "条记录：" + storeId + "," + sktno + "," + jlbh);
                        return false;
                    }
                    DbHelper.CommitTransaction(provider);
                }
                catch (Exception ex)
                {
                    DbHelper.RollBackTransaction(provider);
                    msgInfo = ErrorMsg.E1002("积分上传TRT回写失败", "", ex);
                    LogHelper.Error("积分上传TRT回写失败！", ex);
                    return false;
                }
            }
            return true;
        }
    }
}
