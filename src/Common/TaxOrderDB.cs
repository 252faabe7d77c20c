/*
 * Reads and writes the ORDER_IDENTITY row that ties an order to a customer's identity and flight,
 * and reads order amounts from POS_ORDER. SaveOrderIdentity replaces the binding and stores FHDH
 * as zero. GetTHDH_FHDH later replaces that zero with the next number for the store and leave
 * date. ChangeOrderFlight moves the binding to a new flight only while the old flight still
 * matches, and QueryOrderCertificateInfo loads the newest binding back into a request object.
 */
using System;
using System.Data;
using System.Text;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Db;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Common
{
    /// <summary>
    /// 离岛免税订单的本地数据
    /// </summary>
    public static class TaxOrderDB
    {
        /// <summary>
        /// 按证件号（为空时按手机号）查询门店最近一次绑定的身份及行程，写入paramInfo
        /// </summary>
        public static bool QueryOrderCertificateInfo(int storeCode, P_OrderIdentityInfo paramInfo)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT ORDERNO,IDTYPE,IDNO,NAME,MOBILE,FLIGHTNO,LEAVEDATE,LEAVETYPE FROM ORDER_IDENTITY WHERE FDBH=:FDBH ");
            // A null or empty idNo switches the lookup to phone. Both values are always bound, but
            // only one placeholder appears in the SQL.
            sbSql.Append(string.IsNullOrEmpty(paramInfo.idNo) ? "AND MOBILE=:MOBILE " : "AND IDNO=:IDNO ");
            // Rows are sorted newest entry time first, so row 0 below is the most recent binding
            // when several exist.
            sbSql.Append("ORDER BY LRSJ DESC");
            DataTable dt = DbHelper.SelectAll(sbSql.ToString(), new { FDBH = storeCode, IDNO = paramInfo.idNo, MOBILE = paramInfo.phone });
            if (dt.Rows.Count == 0)
            {
                return false;
            }
            // Every field below overwrites the caller's object, so a lookup by phone also fills in
            // idNo from the stored row.
            DataRow row = dt.Rows[0];
            paramInfo.orderNo = DbUtils.GetString(row["ORDERNO"]);
            paramInfo.idType = DbUtils.GetInt(row["IDTYPE"]);
            paramInfo.idNo = DbUtils.GetString(row["IDNO"]);
            paramInfo.passengerName = DbUtils.GetString(row["NAME"]);
            paramInfo.phone = DbUtils.GetString(row["MOBILE"]);
            paramInfo.flightNo = DbUtils.GetString(row["FLIGHTNO"]);
            paramInfo.leaveDate = DbUtils.GetDateTime(row["LEAVEDATE"]).ToString("yyyy-MM-dd");
            // flightDate gets the same yyyy-MM-dd text as leaveDate, because only one date is
            // stored per binding.
            paramInfo.flightDate = paramInfo.leaveDate;
            paramInfo.leaveType = DbUtils.GetInt(row["LEAVETYPE"]);
            return true;
        }

        /// <summary>
        /// 订单的分货单号：已有的，否则门店该离岛日期的下一个号，记在绑定上
        /// </summary>
        public static bool GetTHDH_FHDH(int storeCode, string orderNo, R_OrderIdentityInfo paramInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = new { FDBH = storeCode, ORDERNO = orderNo };
            // The number is counted per store and leave date. If other orders of the store leaving
            // on that date already hold 1 and 2, MAX is 2 and this order gets 3. If none has a
            // number yet, NVL turns the empty MAX into 0, so the order gets 1.
            sbSql.Append("UPDATE ORDER_IDENTITY SET FHDH=(SELECT SORTNO FROM (SELECT NVL(MAX(B.FHDH),0)+1 SORTNO");
            sbSql.Append(" FROM ORDER_IDENTITY A, ORDER_IDENTITY B WHERE A.FDBH=:FDBH AND A.ORDERNO=:ORDERNO");
            sbSql.Append(" AND B.FDBH=A.FDBH AND B.LEAVEDATE=A.LEAVEDATE) T)");
            // NVL(FHDH,0)=0 restricts the update to rows that have no number yet, so a repeated
            // call keeps the number already given.
            sbSql.Append(" WHERE FDBH=:FDBH AND ORDERNO=:ORDERNO AND NVL(FHDH,0)=0");
            // The affected row count is not checked. The select below decides the result, and an
            // order without a binding shows up there as no row.
            DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), parms);
            DataTable dt = DbHelper.SelectAll("SELECT FHDH FROM ORDER_IDENTITY WHERE FDBH=:FDBH AND ORDERNO=:ORDERNO", parms);
            if (dt.Rows.Count == 0)
            {
                msgInfo = ErrorMsg.E2001("订单没有绑定身份信息！", orderNo);
                return false;
            }
            // This is the number stored by this call or by an earlier one.
            paramInfo.sortNo = DbUtils.GetInt(dt.Rows[0]["FHDH"]);
            return true;
        }

        /// <summary>
        /// 订单金额（分），没有订单时为0
        /// </summary>
        public static int GetOrderMoney(string orderNo)
        {
            DataTable dt = DbHelper.SelectAll("SELECT XSJE FROM POS_ORDER WHERE ORDERNO=:ORDERNO", new { ORDERNO = orderNo });
            // An unknown order gives 0, the same as an order whose amount is zero.
            return dt.Rows.Count == 0 ? 0 : DbUtils.GetMoney(dt.Rows[0]["XSJE"]);
        }

        /// <summary>
        /// 把身份及航班绑定到订单（替换原有绑定）
        /// </summary>
        public static bool SaveOrderIdentity(R_OrderIdentityInfo info, out MsgInfo msgInfo)
        {
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            DataProvider.IDataProvider iPosProvider = DbHelper.PosProvider();
            try
            {
                DbHelper.BeginTransaction(iPosProvider);
                // The delete and the insert share one transaction, so a failed insert rolls back
                // to the previous binding.
                DbHelper.InsertOrUpdateSql(iPosProvider, "DELETE FROM ORDER_IDENTITY WHERE ORDERNO=:ORDERNO", new { ORDERNO = info.orderNo });
                sbSql.Append("INSERT INTO ORDER_IDENTITY(ORDERNO,FDBH,IDTYPE,IDNO,NAME,MOBILE,FLIGHTNO,LEAVEDATE,LEAVETYPE,FHDH,LRSJ)");
                // FHDH starts at 0 so that GetTHDH_FHDH can assign a number later. LRSJ is the
                // time that QueryOrderCertificateInfo sorts on.
                sbSql.Append(" VALUES (:ORDERNO,:FDBH,:IDTYPE,:IDNO,:NAME,:MOBILE,:FLIGHTNO,:LEAVEDATE,:LEAVETYPE,0,:LRSJ)");
                DbHelper.InsertOrUpdateSql(iPosProvider, sbSql.ToString(), new
                {
                    ORDERNO = info.orderNo,
                    FDBH = int.Parse(info.storeCode),
                    IDTYPE = info.idType,
                    IDNO = info.idNo,
                    NAME = info.passengerName,
                    MOBILE = info.phone,
                    FLIGHTNO = info.flightNo,
                    LEAVEDATE = Convert.ToDateTime(info.leaveDate),
                    LEAVETYPE = info.leaveType,
                    LRSJ = DateTime.Now
                });
                DbHelper.CommitTransaction(iPosProvider);
            }
            catch (Exception ex)
            {
                DbHelper.RollBackTransaction(iPosProvider);
                LogHelper.Error("绑定身份信息异常！" + info.orderNo, ex);
                msgInfo = ErrorMsg.E1002("绑定身份信息", info.orderNo, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 订单绑定的原航班改为新航班；绑定的不是原航班时失败
        /// </summary>
        public static bool ChangeOrderFlight(P_ChangeOrderFlightInfo paramInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            // The WHERE repeats the old flight number and date, so the row changes only while the
            // binding still holds the old flight for this order, store and identity.
            sbSql.Append("UPDATE ORDER_IDENTITY SET FLIGHTNO=:FLIGHTNO,LEAVEDATE=:LEAVEDATE WHERE ORDERNO=:ORDERNO AND FDBH=:FDBH");
            sbSql.Append(" AND IDTYPE=:IDTYPE AND IDNO=:IDNO AND FLIGHTNO=:OLDFLIGHTNO AND LEAVEDATE=:OLDLEAVEDATE");
            int i = DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), new
            {
                FLIGHTNO = paramInfo.flightNo,
                LEAVEDATE = Convert.ToDateTime(paramInfo.flightDate).Date,
                ORDERNO = paramInfo.orderNo,
                FDBH = int.Parse(paramInfo.storeCode),
                IDTYPE = paramInfo.idType,
                IDNO = paramInfo.idNo,
                OLDFLIGHTNO = paramInfo.oldFlightNo,
                OLDLEAVEDATE = Convert.ToDateTime(paramInfo.oldFlightDate).Date
            });
            // Zero rows means no binding matched the order, store, identity and old flight
            // together.
            if (i == 0)
            {
                msgInfo = ErrorMsg.E2001("订单绑定的不是原航班！", paramInfo.orderNo);
                return false;
            }
            return true;
        }
    }
}
