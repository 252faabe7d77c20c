/*
 * Wraps the member CRM calls and the local member tables used around saving a ticket. OrderCRM
 * sends the ticket's member, store, cashier, flow number and total to CrmDeal for sale or return
 * upload. Pre-settlement and final checkout then work on the CRM bill id. Every wrapper turns a
 * false result or an exception into false plus a message instead of throwing. OrderDB reads card
 * data from HYK_HYXX, and High_CRMLog records the bill id against the flow number.
 */
using System;
using System.Data;
using System.Text;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Db;
using CrmService.Data;
using CrmService.Deal;
using OrderService.Data;

namespace OrderService.Order
{
    /// <summary>
    /// 订单与会员CRM之间的交互
    /// </summary>
    public static class OrderCRM
    {
        /// <summary>
        /// 销售上传CRM：会员、门店、款台、小票号及订单金额，返回CRM单据号
        /// </summary>
        public static bool UpGoodsToCRM_FromThirdParty(R_PosOrderInfo ticketInfo, out ConsumUploadGoodsToCrmOutputParam ret, out MsgInfo msgInfo)
        {
            msgInfo = null;
            ret = null;
            string errInfo;
            try
            {
                // Only these five ticket values reach CRM. Goods and payment lines are not passed.
                if (!CrmDeal.ConsumUploadGoods(ticketInfo.vipid, ticketInfo.storeId, ticketInfo.cashierNo, ticketInfo.flowNo, ticketInfo.totalMoney, out ret, out errInfo))
                {
                    msgInfo = ErrorMsg.E2001("CRM销售上传失败！", errInfo);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CRM销售上传异常！", ex);
                // Exceptions are logged and returned as E1002, so callers only need to check the
                // bool.
                msgInfo = ErrorMsg.E1002("CRM销售上传", "", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 退货上传CRM：生成负数单据及款台小票的撤销记录，返回CRM单据号
        /// </summary>
        public static bool UpGoodsToCRMForBack_FromThirdParty(R_PosOrderInfo ticketInfo, out BackUploadGoodsToCrmOutputParam ret, out MsgInfo msgInfo)
        {
            msgInfo = null;
            ret = null;
            string errInfo;
            try
            {
                // totalMoney is passed unchanged, so a return ticket sends whatever sign it
                // carries.
                if (!CrmDeal.BackUploadGoods(ticketInfo.vipid, ticketInfo.storeId, ticketInfo.cashierNo, ticketInfo.flowNo, ticketInfo.totalMoney, out ret, out errInfo))
                {
                    msgInfo = ErrorMsg.E2001("CRM退货上传失败！", errInfo);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CRM退货上传异常！", ex);
                msgInfo = ErrorMsg.E1002("CRM退货上传", "", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// CRM预结算：NeedBuyCent表示会员积分不足
        /// </summary>
        public static bool PrepareTransaction_FromThirdParty(R_PosOrderInfo ticketInfo, int serverBillId, int a3, int a4, out JsCrmReturnParamfromJmPrepareCheckOut ret, out string errInfo)
        {
            ret = null;
            errInfo = "";
            try
            {
                // Only serverBillId from the earlier upload reaches CrmDeal.PrepareCheckOut.
                // errInfo keeps what CrmDeal sets, or the exception text below.
                return CrmDeal.PrepareCheckOut(serverBillId, out ret, out errInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Error("CRM预结算异常！", ex);
                errInfo = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// CRM正式提交：记入订单号，返回本单积分BillCent
        /// </summary>
        public static bool ConfirmCommitTransaction(string storeId, string sktno, string orderNo, int serverBillId, int a5, string a6, out JsCrmReturnParamFromCheckOut ret, out string errInfo)
        {
            ret = null;
            errInfo = "";
            try
            {
                // Checkout links the CRM bill to the local order number.
                return CrmDeal.CheckOut(serverBillId, orderNo, out ret, out errInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Error("CRM正式提交异常！", ex);
                errInfo = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// 本地会员数据
    /// </summary>
    public static class OrderDB
    {
        /// <summary>
        /// 本地会员信息：卡号、卡类型及类型名称
        /// </summary>
        public static bool getHYXX_NORNENO(int vipid, out string vipNo, out int vipType, out string vipTypeName)
        {
            vipNo = "";
            // These defaults, empty strings and -1, are what every false path returns.
            vipType = -1;
            vipTypeName = "";
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // The left join keeps the member when the card type has no HYKDEF row, so the type
                // name then comes back empty.
                sbSql.Append(" select A.HYKNO,A.HYKTYPE,B.HYKNAME from HYK_HYXX A left join HYKDEF B on A.HYKTYPE=B.HYKTYPE");
                sbSql.Append(" where A.HYID=:HYID");
                DataTable dt = DbHelper.SelectAll(sbSql.ToString(), new { HYID = vipid });
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return false;
                }
                // Only the first row is used if HYID matches more than one.
                vipNo = DbUtils.GetString(dt.Rows[0]["HYKNO"]);
                vipType = DbUtils.GetInt(dt.Rows[0]["HYKTYPE"]);
                vipTypeName = DbUtils.GetString(dt.Rows[0]["HYKNAME"]);
            }
            catch (Exception ex)
            {
                LogHelper.Error("会员" + vipid + "信息查找异常！", ex);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// CRM日志
    /// </summary>
    public static class High_CRMLog
    {
        /// <summary>
        /// 小票的CRM单据号记入CRM日志
        /// </summary>
        public static void SaveCrmLog(long flowNo, int serverBillId, string hiscrmlog)
        {
            try
            {
                // CLSJ takes the database clock through SYSDATE, not the application time.
                DbHelper.InsertOrUpdateSqlWithTran("insert into HIS_CRMLOG (JLBH,XFJL_ID,LOGSTR,CLSJ) values (:JLBH,:XFJL_ID,:LOGSTR,SYSDATE)",
                    new { JLBH = flowNo, XFJL_ID = serverBillId, LOGSTR = hiscrmlog });
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a missing log row never fails the calling
                // save.
                LogHelper.Error("小票" + flowNo + "CRM日志保存异常！", ex);
            }
        }
    }
}
