// Replaces the member CRM server (CrmService.*): members and their point balance (CRM_HYK), the
// bills of uploaded sales and returns (CRM_BILL, numbered by CRM_BILL_SEQ) and the pending
// billing-cancel records of returns (CRM_CANCEL); its tables are in stubs/schema.sql.
using System;
using System.Data;
using CommonService.CrmData;
using CommonService.PubData;
using CommonService.Utils.Db;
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
        /// <summary>Sale upload: a new bill of the member with the amount (fen) and one point per whole yuan.</summary>
        public static bool ConsumUploadGoods(int vipId, string storeId, string sktno, long jlbh, int money, out ConsumUploadGoodsToCrmOutputParam ret, out string errInfo)
        {
            ret = new ConsumUploadGoodsToCrmOutputParam();
            return NewBill(vipId, storeId, sktno, jlbh, money, out ret.serverBillId, out errInfo);
        }

        /// <summary>Return upload: a negative bill and a pending billing-cancel record of the till and receipt.</summary>
        public static bool BackUploadGoods(int vipId, string storeId, string sktno, long jlbh, int money, out BackUploadGoodsToCrmOutputParam ret, out string errInfo)
        {
            ret = new BackUploadGoodsToCrmOutputParam();
            return NewBill(vipId, storeId, sktno, jlbh, -Math.Abs(money), out ret.serverBillId, out errInfo);
        }

        private static bool NewBill(int vipId, string storeId, string sktno, long jlbh, int money, out int billId, out string errInfo)
        {
            billId = 0;
            errInfo = "";
            if (DbHelper.SelectAll("select 1 from CRM_HYK where HYID=:HYID", new { HYID = vipId }).Rows.Count == 0)
            {
                errInfo = "会员不存在：" + vipId;
                return false;
            }
            billId = Convert.ToInt32(DbHelper.SelectAll("select CRM_BILL_SEQ.NEXTVAL from dual", new object()).Rows[0][0]);
            using (IDataProvider provider = DbHelper.PosProvider())
            {
                DbHelper.BeginTransaction(provider);
                DbHelper.InsertOrUpdateSql(provider, "insert into CRM_BILL (BILLID,HYID,STOREID,SKTNO,JLBH,JE,JF,STATUS) values (:BILLID,:HYID,:STOREID,:SKTNO,:JLBH,:JE,:JF,0)",
                    new { BILLID = billId, HYID = vipId, STOREID = storeId, SKTNO = sktno, JLBH = jlbh, JE = money / 100m, JF = money / 100 });
                if (money < 0)
                {
                    DbHelper.InsertOrUpdateSql(provider, "insert into CRM_CANCEL (SKTNO,CANCELTYPE,JLBH,BILLID) values (:SKTNO,:CANCELTYPE,:JLBH,:BILLID)",
                        new { SKTNO = sktno, CANCELTYPE = (int)CrmCancelType.BillingCancel, JLBH = jlbh, BILLID = billId });
                }
                DbHelper.CommitTransaction(provider);
            }
            return true;
        }

        private static DataRow GetBill(int serverBillId, out string errInfo)
        {
            DataTable dt = DbHelper.SelectAll("select B.HYID,B.JF,B.STATUS,H.JF HYJF from CRM_BILL B,CRM_HYK H where B.HYID=H.HYID and B.BILLID=:BILLID", new { BILLID = serverBillId });
            errInfo = dt.Rows.Count == 0 ? "CRM单据不存在：" + serverBillId : "";
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        /// <summary>Pre-checkout: NeedBuyCent when the bill would take the member's balance below zero.</summary>
        public static bool PrepareCheckOut(int serverBillId, out JsCrmReturnParamfromJmPrepareCheckOut ret, out string errInfo)
        {
            ret = new JsCrmReturnParamfromJmPrepareCheckOut();
            DataRow bill = GetBill(serverBillId, out errInfo);
            if (bill == null)
            {
                return false;
            }
            ret.NeedBuyCent = DbUtils.GetDouble(bill["HYJF"]) + DbUtils.GetDouble(bill["JF"]) < 0;
            return true;
        }

        /// <summary>Checkout: applies the bill's points to the member once and returns them.</summary>
        public static bool CheckOut(int serverBillId, string orderNo, out JsCrmReturnParamFromCheckOut ret, out string errInfo)
        {
            ret = null;
            DataRow bill = GetBill(serverBillId, out errInfo);
            if (bill == null)
            {
                return false;
            }
            using (IDataProvider provider = DbHelper.PosProvider())
            {
                DbHelper.BeginTransaction(provider);
                if (DbHelper.InsertOrUpdateSql(provider, "update CRM_BILL set STATUS=1,ORDERNO=:ORDERNO where BILLID=:BILLID and STATUS=0", new { ORDERNO = orderNo, BILLID = serverBillId }) != 1)
                {
                    errInfo = "CRM单据已确认：" + serverBillId;
                    return false;
                }
                DbHelper.InsertOrUpdateSql(provider, "update CRM_HYK set JF=JF+:JF where HYID=:HYID", new { JF = DbUtils.GetDouble(bill["JF"]), HYID = DbUtils.GetInt(bill["HYID"]) });
                DbHelper.CommitTransaction(provider);
            }
            ret = new JsCrmReturnParamFromCheckOut { BillCent = DbUtils.GetDouble(bill["JF"]) };
            return true;
        }

        /// <summary>Removes the pending cancel record of the till and receipt; false when the delete failed.</summary>
        public static bool DeleteCancel(IDataProvider provider, string sktno, int cancelType, long jlbh)
        {
            string sql = "delete from CRM_CANCEL where SKTNO=:SKTNO and CANCELTYPE=:CANCELTYPE and JLBH=:JLBH";
            object param = new { SKTNO = sktno, CANCELTYPE = cancelType, JLBH = jlbh };
            return (provider == null ? DbHelper.DeleteSqlWithTran(sql, param) : DbHelper.DeleteSql(provider, sql, param)) == 0;
        }

        /// <summary>Whether a pending cancel record of the till and receipt exists; errInfo says which.</summary>
        public static bool CheckCRMJYBZIsExist(string sktno, int cancelType, long jlbh, ref string errInfo)
        {
            bool exists = DbHelper.SelectAll("select 1 from CRM_CANCEL where SKTNO=:SKTNO and CANCELTYPE=:CANCELTYPE and JLBH=:JLBH",
                new { SKTNO = sktno, CANCELTYPE = cancelType, JLBH = jlbh }).Rows.Count > 0;
            errInfo = "款台" + sktno + "小票" + jlbh + (exists ? "存在" : "不存在") + "CRM撤销记录";
            return exists;
        }
    }
}

namespace CrmService.Query
{
    public static class CrmQuery
    {
        /// <summary>The member by card id (condType 1), card number (2) or mobile (3), with its point balance.</summary>
        public static bool GetVipCard(QueryMemberInfoReq req, ref VipCard vipCard, ref MsgInfo msgInfo)
        {
            string[] columns = { "HYID", "HYKNO", "SJHM" };
            if (req.condType < 1 || req.condType > columns.Length)
            {
                msgInfo = ErrorMsg.E1003("condType", "不支持的会员查询方式：" + req.condType);
                return false;
            }
            DataTable dt = DbHelper.SelectAll("select HYID,HYKNO,HYKTYPE,JF from CRM_HYK where " + columns[req.condType - 1] + "=:CONDVALUE",
                new { CONDVALUE = req.condValue });
            if (dt.Rows.Count == 0)
            {
                msgInfo = ErrorMsg.E2001("会员不存在", req.condValue);
                return false;
            }
            vipCard = vipCard ?? new VipCard();
            vipCard.cardId = DbUtils.GetInt(dt.Rows[0]["HYID"]);
            vipCard.cardTypeId = DbUtils.GetInt(dt.Rows[0]["HYKTYPE"]);
            vipCard.cardCode = DbUtils.GetString(dt.Rows[0]["HYKNO"]);
            vipCard.validCent = DbUtils.GetDouble(dt.Rows[0]["JF"]).ToString();
            return true;
        }
    }
}
