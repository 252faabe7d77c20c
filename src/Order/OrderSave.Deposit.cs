/*
 * Writes a POS ticket's deposit records (SKTDJD header, SKTDJD_SP goods lines, SKTDJD_SK payment
 * lines) and keeps the related POS_ORDER, ORDER_PAY_DJD and ORDER_DJD_CLJL rows in step as
 * deposits are taken, cancelled, paid or used. The three SKTDJD writers share one record key, the
 * cashier number concatenated with the flow number, so the header and its detail rows line up. The
 * methods that take an IDataProvider run their statements on it without beginning or committing a
 * transaction; any transaction belongs to the caller. Each of them counts a statement as
 * successful only when it affects exactly one row, and turns exceptions into a false return. The
 * two bookkeeping-date updaters open their own store provider and transaction, and getJZRQByRCL
 * derives the next bookkeeping date from the RCL table.
 */
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using DataProvider;
using log4net;
using System;
using System.Data;
using System.Text;
using System.Web.Script.Serialization;
using OrderService.Data;
using System.Linq;
using BaseService.Common;
using CommonService.PubData.XmlConfig;

namespace OrderService.Order
{
    public partial class OrderSave
    {

        /// <summary>
        /// 3.3	处理定金单（定金单也有可能是储蓄卡/代金卡/充值卡行号）
        /// </summary>
        /// <param name="ticketInfo">小票信息</param>
        /// <param name="msgInfo">异常返回</param>
        /// <returns>成功：true;失败：false</returns>
        public static bool SaveSKTDJD_IPOS(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            // msgInfo is only ever set to null here; failures surface through the returned flag
            // and the error log, not through msgInfo.
            msgInfo = null;
            // Starts true and is only ever set to false; later statements still run after a
            // failure, so a false return can follow partial writes.
            bool result = true;
            // The project code decides whether the extended SKTDJD columns are included in the
            // inserts below. Only the JalroVia project writes LBDM, SKTNO, YE, ORDERNO, DJLX and
            // DJLX_CX.
            var projectCode = BaseService.Common.SKTProc.GetProjectCode("", "105");
            // Convert.ToDateTime parses saleTime with this format provider. It runs before the try
            // block, so a saleTime that cannot be parsed throws to the caller instead of producing
            // a false return.
            System.Globalization.DateTimeFormatInfo dtFormat = new System.Globalization.DateTimeFormatInfo();
            dtFormat.ShortDatePattern = "yyyy-MM-dd hh:mm:ss";
            DateTime lrsj = Convert.ToDateTime(ticketInfo.saleTime, dtFormat);

            try
            {
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();

                //销售定金单 身份：R2
                //退货定金单 身份：CR2
                //支付行号 身份：S3
                string param3 = "";
                // A null or empty param1 leaves param3 as the empty string.
                if (!string.IsNullOrEmpty(ticketInfo.param1))
                {
                    param3 = ticketInfo.param1;//提单号参数提取
                }
                //1交易
                if (ticketInfo.orderFunction == 1)
                {


                    // For orderFunction 1 each deposit entry is handled on its own according to
                    // djdstatus: 0 inserts a new header row, 2 cancels the row of oldOrderNo, and
                    // any other value records a payment against oldOrderNo.
                    for (int i = 0; i <= ticketInfo.djdList.Count - 1; i++)
                    {
                        // Defaults are R2 with DJLX_CX 0, and status 2 switches to CR2 with 1. The
                        // INSERT below runs only for status 0, so the values it writes are R2 and
                        // 0.
                        string LBDM = "R2";
                        int DJLX_CX = 0;
                        if (ticketInfo.djdList[i].djdstatus == 2)
                        {
                            LBDM = "CR2";
                            DJLX_CX = 1;
                        }

                        if (ticketInfo.djdList[i].djdstatus == 0)
                        {
                            //插入定金单执行
                            sqlXml.Length = 0;
                            // The column list and the VALUES list test the same project-code
                            // condition, so the optional columns and their placeholders are always
                            // added or left out together and their counts stay equal.
                            sqlXml.Append(@"INSERT INTO SKTDJD(JLBH,DEPTID,SPJE,DJJE,LXR,LXDH,LR_SKT,LR_SKY,STATUS,SKTJLBH,FDBH,LR_CLSJ,LR_JZRQ ");
                            if (!string.IsNullOrEmpty(projectCode) && projectCode.Equals(ProjectCode.JalroVia.ToString()))
                            {
                                sqlXml.Append(@",LBDM,SKTNO,YE,ORDERNO,DJLX,DJLX_CX ");
                            }
                            sqlXml.Append(" ) ");
                            sqlXml.Append(" VALUES (");
                            sqlXml.Append(":JLBH,:DEPTID,:SPJE,:DJJE,:LXR,:LXDH,:LR_SKT,:LR_SKY,:STATUS,:SKTJLBH,:FDBH,");
                            sqlXml.Append(":LR_CLSJ,:LR_JZRQ ");
                            if (!string.IsNullOrEmpty(projectCode) && projectCode.Equals(ProjectCode.JalroVia.ToString()))
                            {
                                sqlXml.Append(@",:LBDM,:SKTNO,:YE,:ORDERNO ,:DJLX,:DJLX_CX ");
                            }
                            sqlXml.Append(" ) ");
                            // JLBH concatenates cashierNo and flowNo as text, e.g. cashier "01"
                            // and flow 123 give "01123". SaveSKTDJD_SP and SaveSKTDJD_SK build the
                            // same key. DEPTID comes from the first goods line, so an empty
                            // goodsList throws and the method returns false. SPJE and DJJE are
                            // absolute values, so a totalMoney of -50 is stored as 50.
                            sqlParms = new
                            {
                                JLBH = ticketInfo.cashierNo + ticketInfo.flowNo.ToString(),
                                DEPTID = ticketInfo.goodsList[0].deptId,
                                SPJE = Math.Abs(CommonUtils.MoneyToDouble(ticketInfo.totalMoney)),
                                DJJE = Math.Abs(CommonUtils.MoneyToDouble(ticketInfo.totalMoney)),
                                LXR = ticketInfo.personID,
                                LXDH = ticketInfo.djdList[i].phone,
                                LR_SKT = lrsj,
                                LR_CLSJ = lrsj,
                                LR_SKY = ticketInfo.cashierNo,
                                FDBH = ticketInfo.personID,
                                LR_JZRQ = ticketInfo.jzrq,
                                DJLX_CX = DJLX_CX,
                                SKTJLBH = ticketInfo.flowNo.ToString(),
                                STATUS = ticketInfo.storeId,
                                LBDM = LBDM,
                                SKTNO = ticketInfo.cashierNo,
                                YE = CommonUtils.MoneyToDouble(ticketInfo.djdList[i].ye),
                                ORDERNO = ticketInfo.orderNo,
                                DJLX = 2,//订单类型，1:unipos销售 2:ipos 销售 3:unipos 商品定 4:ipos的商品定
                                param3 = param3//提单号，如果有，则写入此字段
                            };
                            // Zero rows or more than one row both count as failure; the loop still
                            // moves on to the next entry.
                            if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }

                        }
                        else if (ticketInfo.djdList[i].djdstatus == 2)
                        {
                            //取消的交易编号
                            sqlXml.Length = 0;
                            // Cancellation matches the row by oldOrderNo, sets STATUS to 1, stamps
                            // the FH_ fields with the server's current time and the ticket's
                            // cashier and bookkeeping date, and relabels the row CR2.
                            sqlXml.Append(" update SKTDJD set STATUS=:STATUS,FH_CLSJ = :FH_CLSJ,FH_SKT = :FH_SKT,FH_SKY = :FH_SKY,FH_JZRQ = :FH_JZRQ,LBDM = :LBDM where ORDERNO=:ORDERNO");
                            sqlParms = new
                            {
                                ORDERNO = ticketInfo.oldOrderNo,
                                STATUS = 1,
                                FH_CLSJ = DateTime.Now,
                                FH_SKT = ticketInfo.cashierNo,
                                FH_SKY = ticketInfo.personID,
                                FH_JZRQ = ticketInfo.jzrq,
                                LBDM = "CR2"
                            };
                            if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }

                        }
                        else
                        {
                            //支付定金
                            sqlXml.Length = 0;
                            // A payment overwrites STATUS with the entry's own djdstatus and
                            // replaces YE with the entry's balance rather than adding to it. LBDM
                            // becomes S3.
                            sqlXml.Append(" update SKTDJD set STATUS=:STATUS,LBDM=:LBDM,YE=:YE where ORDERNO=:ORDERNO");
                            sqlParms = new
                            {
                                ORDERNO = ticketInfo.oldOrderNo,
                                STATUS = ticketInfo.djdList[i].djdstatus,
                                YE = CommonUtils.MoneyToDouble(ticketInfo.djdList[i].ye),
                                LBDM = "S3"
                            };
                            if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }

                        }
                    }


                }
                //4交易
                else if (ticketInfo.orderFunction == 4)
                {
                    // orderFunction 4 writes a single header for the whole ticket whatever djdList
                    // holds. The sign of totalMoney picks the label: a negative total gives CR2,
                    // zero or positive gives R2.
                    string LBDM = "R2";
                    if (ticketInfo.totalMoney < 0)
                    {
                        LBDM = "CR2";
                    }
                    sqlXml.Length = 0;
                    // This INSERT has no LXDH column. Its optional set also adds XSRQ_JZ and HYID,
                    // and places YE after ORDERNO.
                    sqlXml.Append(@"INSERT INTO SKTDJD(JLBH,DEPTID,SPJE,DJJE,LXR,LR_SKT,LR_SKY,STATUS,SKTJLBH,FDBH,LR_CLSJ,LR_JZRQ ");
                    if (!string.IsNullOrEmpty(projectCode) && projectCode.Equals(ProjectCode.JalroVia.ToString()))
                    {
                        sqlXml.Append(@",LBDM,SKTNO,ORDERNO,YE,XSRQ_JZ,HYID,DJLX,DJLX_CX");
                    }
                    // In the extended form the closing parenthesis comes with the optional
                    // placeholders; otherwise the else branch appends it alone, so both forms end
                    // up balanced.
                    sqlXml.Append(@") VALUES (:JLBH,:DEPTID,:SPJE,:DJJE,:LXR,:LR_SKT,:LR_SKY,:STATUS,:SKTJLBH,:FDBH,");
                    sqlXml.Append(@":LR_CLSJ,:LR_JZRQ ");
                    if (!string.IsNullOrEmpty(projectCode) && projectCode.Equals(ProjectCode.JalroVia.ToString()))
                    {
                        sqlXml.Append(@",:LBDM,:SKTNO,:ORDERNO,:YE,:XSRQ_JZ,:HYID,:DJLX,:DJLX_CX )");
                    }
                    else { sqlXml.Append(" ) "); }
                    // Unlike the orderFunction 1 insert, amounts keep their sign: a total of -50
                    // is stored as -50 in SPJE, DJJE and YE. XSRQ_JZ is the date part of saleTime
                    // written as an eight-digit yyyyMMdd string.
                    sqlParms = new
                    {
                        JLBH = ticketInfo.cashierNo + ticketInfo.flowNo.ToString(),
                        DEPTID = ticketInfo.goodsList[0].deptId,
                        SPJE = CommonUtils.MoneyToDouble(ticketInfo.totalMoney),
                        DJJE = CommonUtils.MoneyToDouble(ticketInfo.totalMoney),
                        LXR = ticketInfo.personID,
                        LR_SKT = lrsj,
                        LR_CLSJ = lrsj,
                        LR_SKY = ticketInfo.cashierNo,
                        FDBH = ticketInfo.personID,
                        LR_JZRQ = ticketInfo.jzrq,
                        DJLX_CX = 0,
                        SKTJLBH = ticketInfo.flowNo.ToString(),
                        STATUS = ticketInfo.storeId,
                        LBDM = LBDM,
                        SKTNO = ticketInfo.cashierNo,
                        ORDERNO = ticketInfo.orderNo,
                        YE = CommonUtils.MoneyToDouble(ticketInfo.totalMoney),
                        XSRQ_JZ = lrsj.Date.ToString("yyyyMMdd"),
                        HYID = ticketInfo.vipid,
                        DJLX = 2,//订单类型，1:unipos销售 2:ipos 销售 3:unipos 商品定 4:ipos的商品定
                        param3 = param3//提单号，如果有，则写入此字段
                    };
                    if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }
                }
                //6 追加单
                else if (ticketInfo.orderFunction == 6)
                {
                    // orderFunction 6 runs the same cancellation as a djdstatus 2 entry, keyed by
                    // oldOrderNo. Any orderFunction other than 1, 4 or 6 writes nothing and the
                    // method returns true.
                    sqlXml.Length = 0;
                    sqlXml.Append(" update SKTDJD set STATUS=:STATUS,FH_CLSJ = :FH_CLSJ,FH_SKT = :FH_SKT,FH_SKY = :FH_SKY,FH_JZRQ = :FH_JZRQ,LBDM = :LBDM where ORDERNO=:ORDERNO");
                    //取消的交易编号
                    sqlParms = new
                    {
                        ORDERNO = ticketInfo.oldOrderNo,
                        STATUS = 1,
                        FH_CLSJ = DateTime.Now,
                        FH_SKT = ticketInfo.cashierNo,
                        FH_SKY = ticketInfo.personID,
                        FH_JZRQ = ticketInfo.jzrq,
                        LBDM = "CR2"
                    };
                    if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into false. Statements that already ran on
                // the caller's provider are not undone here.
                LogHelper.Error("SaveSKTDJD异常！", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 订单明细
        /// </summary>
        /// <param name="ticketInfo"></param>
        /// <returns></returns>
        public static bool SaveSKTDJD_SP(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            // msgInfo is always null on return; success or failure is carried only by the flag.
            msgInfo = null;
            bool result = true;
            try
            {
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();


                // One SKTDJD_SP row is inserted per goods line under the header's JLBH, and INX
                // comes from the goods line itself, not the loop index. An empty goodsList inserts
                // nothing and returns true.
                for (int i = 0; i <= ticketInfo.goodsList.Count - 1; i++)
                {
                    //插入定金单执行
                    sqlXml.Length = 0;
                    sqlXml.Append(@"INSERT INTO SKTDJD_SP(JLBH,INX,SP_ID,LSDJ,SL,JE) ");
                    sqlXml.Append(" VALUES (:JLBH,:INX,:SP_ID,:LSDJ,:SL,:JE) ");
                    sqlParms = new
                    {
                        JLBH = ticketInfo.cashierNo + ticketInfo.flowNo.ToString(),
                        INX = ticketInfo.goodsList[i].inx,
                        SP_ID = ticketInfo.goodsList[i].id,
                        LSDJ = CommonUtils.MoneyToDouble(ticketInfo.goodsList[i].price),
                        SL = ticketInfo.goodsList[i].count,
                        JE = CommonUtils.MoneyToDouble(ticketInfo.goodsList[i].amount)
                    };
                    // A line that does not insert exactly one row marks failure, but the remaining
                    // lines are still inserted.
                    if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveSKTDJD_SP异常！", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 结算
        /// </summary>
        /// <param name="ticketInfo"></param>
        /// <returns></returns>
        public static bool SaveSKTDJD_SK(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            bool result = true;

            try
            {
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();

                // One SKTDJD_SK row is inserted per payment line. SKJE and YE both start at the
                // paid amount, so each payment's balance begins equal to what was paid.
                for (int i = 0; i <= ticketInfo.payList.Count - 1; i++)
                {
                    //插入定金单执行
                    sqlXml.Length = 0;
                    sqlXml.Append(@"INSERT INTO SKTDJD_SK (JLBH,SKFSID,SKJE,YE) ");
                    sqlXml.Append(" VALUES (:JLBH,:SKFSID,:SKJE,:YE) ");

                    sqlParms = new
                    {
                        JLBH = ticketInfo.cashierNo + ticketInfo.flowNo.ToString(),
                        SKFSID = ticketInfo.payList[i].id,
                        SKJE = CommonUtils.MoneyToDouble(ticketInfo.payList[i].money),
                        YE = CommonUtils.MoneyToDouble(ticketInfo.payList[i].money)
                    };
                    if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { result = false; }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveSKTDJD_SK异常！", ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        ///订单批量修改记账日期
        /// </summary>
        /// <param name="ticketInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool UpdateJzrq(R_ModifyOrderJzrqInfo ticketInfo, out MsgInfo msgInfo)
        {
            // Holds the row count of the last UPDATE; only the check against 1 uses it.
            int result = -1;
            object sqlParms = new object();
            msgInfo = null;
            StringBuilder _sqlXml = new StringBuilder();
            // The provider is resolved from the store code in the request. The transaction starts
            // before the try, and every exit below either commits or rolls it back.
            IDataProvider _dataProvider = DbHelper.PosProvider(ticketInfo.storeCode);
            DbHelper.BeginTransaction(_dataProvider);
            try
            {
                for (int i = 0; i <= ticketInfo.orderList.Count - 1; i++)
                {
                    _sqlXml.Length = 0;
                    int count = -1;
                    // Checks for an R2 row with this order number before updating. count stays -1
                    // when the query returns no table or no rows, and that leads to the not-found
                    // branch.
                    _sqlXml.Append(@"select count(*) AS COUNT from SKTDJD where ORDERNO = :ORDERNO AND  LBDM = :LBDM ");
                    sqlParms = new
                    {
                        ORDERNO = ticketInfo.orderList[i].orderNo,
                        LBDM = "R2"
                    };
                    DataTable dtIfExit = DbHelper.SelectAll(_sqlXml.ToString(), sqlParms);
                    if (dtIfExit != null && dtIfExit.Rows.Count > 0)
                    {
                        count = DbUtils.GetInt(dtIfExit.Rows[0]["COUNT"]);
                    }
                    if (count > 0)//找到订单
                    {
                        _sqlXml.Length = 0;
                        // The update matches every SKTDJD row with this ORDERNO, not only R2 rows.
                        // Hyphens are stripped from the date text, so "yyyy-MM-dd" input is stored
                        // as "yyyyMMdd".
                        _sqlXml.Append(" update SKTDJD set XSRQ_JZ=:XSRQ_JZ where ORDERNO = :ORDERNO");
                        sqlParms = new
                        {
                            ORDERNO = ticketInfo.orderList[i].orderNo,
                            XSRQ_JZ = ticketInfo.orderList[i].jzrq.Replace("-", "")
                        };
                        result = DbHelper.InsertOrUpdateSql(_dataProvider, _sqlXml.ToString(), sqlParms);
                        // Exactly one row must change. An order that also has another row under
                        // the same ORDERNO updates two rows, and the whole batch is rolled back.
                        if (result != 1)
                        {
                            //参数错误，操作失败！
                            msgInfo = ErrorMsg.E2001("更新记账日期失败", "UpdateJzrq失败！", TipsMsg.GetTipInfo("20045"));
                            DbHelper.RollBackTransaction(_dataProvider);
                            return false;
                        }
                    }
                    else
                    {
                        //参数错误，没有找到该笔交易！
                        msgInfo = ErrorMsg.E2001("更新记账日期失败", "未找到该笔交易！", TipsMsg.GetTipInfo("20045"));
                        // The first order that is missing aborts the batch, and the rollback also
                        // undoes updates already made for earlier orders in the list.
                        DbHelper.RollBackTransaction(_dataProvider);
                        return false;
                    }
                }
                // Commits only after every order has passed. An empty orderList commits without
                // changes and returns true.
                DbHelper.CommitTransaction(_dataProvider); 
            }
            catch (Exception ex)
            {
                // Any exception rolls back the whole batch and is reported through msgInfo with
                // the E1002 error.
                DbHelper.RollBackTransaction(_dataProvider);
                msgInfo = ErrorMsg.E1002("更新记账日期失败", "", ex, TipsMsg.GetTipInfo("20045"));
                return false;
            }
            return true;
        }
        public static bool UpdateJzrq_105(R_ModifyOrderJzrqInfo ticketInfo, out MsgInfo msgInfo)
        {
            int result = -1;
            object sqlParms = new object();
            msgInfo = null;
            StringBuilder _sqlXml = new StringBuilder();
            IDataProvider _dataProvider = DbHelper.PosProvider(ticketInfo.storeCode);
            // Both conversions happen before the transaction and outside the try, so an unparsable
            // jzrq throws to the caller. dt_now is today's date at midnight.
            DateTime dt = Convert.ToDateTime(ticketInfo.jzrq);
            DateTime dt_now = System.DateTime.Now.Date;
            // For version "105" the new date must be strictly after today: today's date itself
            // fails, tomorrow passes. Other versions skip the check. A null version throws,
            // because Equals is called on it.
            if (ticketInfo.version.Equals("105"))
            {
                if (!(DateTime.Compare(dt, dt_now) > 0))
                {
                    msgInfo = ErrorMsg.E2001("批量修改记账日期必须大于当天！");
                    return false;
                }
            }
            DbHelper.BeginTransaction(_dataProvider);
            try
            {
                int count = ticketInfo.orderList.Count;
                _sqlXml.Length = 0;
                // The order numbers go into the IN list as quoted literals. Embedded single quotes
                // are doubled, and a null order number becomes an empty literal.
                _sqlXml.Append(@" update POS_ORDER set JZRQ=:JZRQ where ORDERNO IN ( ");
                for (int i = 0; i <= ticketInfo.orderList.Count - 1; i++)
                {
                    if (i > 0) { _sqlXml.Append(","); }
                    _sqlXml.Append("'").Append((ticketInfo.orderList[i].orderNo ?? "").Replace("'", "''")).Append("'");
                }
                // Only POS_ORDER rows with DDGN 4 are changed; orders with any other DDGN do not
                // count toward the row total.
                _sqlXml.Append(" ) AND DDGN = 4");

                sqlParms = new
                {
                    JZRQ = dt,
                };
                result = DbHelper.InsertOrUpdateSql(_dataProvider, _sqlXml.ToString(), sqlParms);
                // The row count must equal the number of entries in the request. For example, 3
                // orders of which only 2 match with DDGN 4 give 2 rows, so the update is rolled
                // back. A number listed twice matches one row but counts twice, which also fails.
                if (result != count)
                {
                    //参数错误，操作失败！
                    msgInfo = ErrorMsg.E2001("更新记账日期失败", "UpdateJzrq_105失败！", TipsMsg.GetTipInfo("20045"));
                    DbHelper.RollBackTransaction(_dataProvider);
                    return false;
                }
                DbHelper.CommitTransaction(_dataProvider);
            }
            catch (Exception ex)
            {
                DbHelper.RollBackTransaction(_dataProvider);
                msgInfo = ErrorMsg.E1002("更新记账日期失败", "", ex, TipsMsg.GetTipInfo("20045"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// 更新订单定金单状态105
        /// </summary>
        /// <returns></returns>
        public static bool UpdatePos_orderStatus_105(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out string msg)
        {
            // msg carries only the ORDER_PAY_DJD failure text; failures on POS_ORDER and
            // SKTPOS_ORDER are only logged.
            msg = "";
            bool result = true;
            try
            {
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();
                //更新pos_order
                for (int i = 0; i <= ticketInfo.djdList.Count - 1; i++)
                {
                    //存券
                    if (ticketInfo.djdList[i].djdstatus == 1)
                    {
                        // Only entries with djdstatus 1 are processed; all other entries are
                        // skipped entirely.
                        sqlXml.Length = 0;
                        sqlXml.Append(" update POS_ORDER set DJDSTATUS= " + ticketInfo.djdList[i].djdstatus);
                        if (ticketInfo.djdList[i].djdstatus == 1)
                        {
                            sqlXml.Append(",DJDSYRQ = :DJDSYRQ");
                        }
                        sqlXml.Append(",DJDCLORDERNO =:DJDCLORDERNO ");
                        // The row is looked up by the current ticket's orderNo with DDGN 1 and
                        // gets the deposit order number and saleTime. DJDSTATUS is written into
                        // the SQL text as a number, not as a parameter.
                        sqlXml.Append(" where ORDERNO =:DJDH  AND  DDGN = 1");
                        sqlParms = new
                        {
                            DJDH = ticketInfo.orderNo,
                            DJDCLORDERNO = ticketInfo.djdList[i].djdOrderno,
                            DJDSYRQ = ticketInfo.saleTime
                        };
                        // If POS_ORDER does not update exactly one row, the same update is tried
                        // on SKTPOS_ORDER. A failure there is only logged and leaves result
                        // unchanged.
                        if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1)
                        {
                            //历史订单
                            sqlXml.Length = 0;
                            sqlXml.Append(" update SKTPOS_ORDER set DJDSTATUS= " + ticketInfo.djdList[i].djdstatus);
                            if (ticketInfo.djdList[i].djdstatus == 1)
                            {
                                sqlXml.Append(",DJDSYRQ = :DJDSYRQ");
                            }
                            sqlXml.Append(",DJDCLORDERNO =:DJDCLORDERNO ");
                            sqlXml.Append(" where ORDERNO =:DJDH  AND  DDGN = 1");
                            sqlParms = new
                            {
                                DJDH = ticketInfo.orderNo,
                                DJDCLORDERNO = ticketInfo.djdList[i].djdOrderno,
                                DJDSYRQ = ticketInfo.saleTime
                            };
                            if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { LogHelper.Info("定金单状态更新异常！", ""); }
                        }
                        // result turns false only after an ORDER_PAY_DJD write fails or an
                        // exception occurs, so after the first such failure later entries still
                        // update POS_ORDER but skip ORDER_PAY_DJD.
                        if (result)
                        {   
                            // ORDER_PAY_DJD holds one running total per order number and payment
                            // code. Entries that share a payment code add into the same row.
                            int skje = 0;
                            //保存ORDER_PAY_DJD
                            sqlXml.Length = 0;
                            sqlXml.Append(@"select SKJE from ORDER_PAY_DJD WHERE ORDERNO = :ORDERNO AND SKFS = :SKFS");
                            sqlParms = new
                            {
                                ORDERNO = ticketInfo.orderNo,
                                SKFS = ticketInfo.djdList[i].djdskfsCode
                            };
                            DataTable dtIfExit = DbHelper.SelectAll(sqlXml.ToString(), sqlParms);
                            if (dtIfExit != null && dtIfExit.Rows.Count > 0)
                            {
                                // The stored amount plus this entry's usedMoney becomes the new
                                // total: for example, a stored 3000 and a used 2000 give 5000.
                                skje = DbUtils.GetMoney(dtIfExit.Rows[0]["SKJE"]) + ticketInfo.djdList[i].usedMoney;
                                sqlXml.Length = 0;
                                sqlXml.Append(" UPDATE ORDER_PAY_DJD SET SKJE = :SKJE WHERE ORDERNO = :ORDERNO AND SKFS = :SKFS");
                                sqlParms = new
                                {
                                    ORDERNO = ticketInfo.orderNo,
                                    SKJE = CommonUtils.MoneyToDouble(skje),
                                    SKFS = ticketInfo.djdList[i].djdskfsCode
                                };
                                if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { LogHelper.Info("更新ORDER_PAY_DJD失败！", ""); msg = "更新ORDER_PAY_DJD失败"; result = false; }
                            }
                            else
                            {
                                sqlXml.Length = 0;
                                // The first entry for a payment code inserts the row, with DJDINX
                                // taken from the loop index of that entry in djdList.
                                sqlXml.Append(" INSERT INTO ORDER_PAY_DJD(ORDERNO,SKTNO,JLBH,SKFS,SKJE,DJDH,DJDINX)");
                                sqlXml.Append(" VALUES(:ORDERNO,:SKTNO,:JLBH,:SKFS,:SKJE,:DJDH,:DJDINX)");
                                sqlParms = new
                                {
                                    ORDERNO = ticketInfo.orderNo,
                                    SKTNO = ticketInfo.cashierNo,
                                    JLBH = ticketInfo.flowNo,
                                    SKFS = ticketInfo.djdList[i].djdskfsCode,
                                    SKJE = CommonUtils.MoneyToDouble(ticketInfo.djdList[i].usedMoney),
                                    DJDH = ticketInfo.djdList[i].djdOrderno,
                                    DJDINX = i
                                };
                                if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { LogHelper.Info("保存ORDER_PAY_DJD失败！", ""); msg = "保存ORDER_PAY_DJD失败:" + ticketInfo.djdList[i].djdOrderno + ",付款方式：" + ticketInfo.djdList[i].djdskfsCode; result = false; }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("定金单状态更新异常！", ex);

                result = false;
            }

            return result;
        }
        /// <summary>
        /// 保存定金单流水
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="ticketInfo"></param>
        /// <returns></returns>
        public static bool SaveORDER_DJD_CLJL(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out string msg)
        {
            msg = "";
            bool result = true;
            try
            {

                // Both order numbers start empty. In the payment branch a first entry whose status
                // is neither 0 nor 2 leaves them empty for every row.
                string djdorderno = "";
                string orderno = "";
                //循环保存定金单信息
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();
                //存券
                if (ticketInfo.djdList[0].djdstatus == 1)
                {
                    // The first deposit entry's status picks the mode for the whole ticket, and an
                    // empty djdList throws and returns false. For status 1 one row is written per
                    // deposit entry: ORDERNO is that entry's deposit order and CLORDERNO the
                    // current ticket.
                    for (int i = 0; i <= ticketInfo.djdList.Count - 1; i++)
                    {
                        //存券，销售单号，定金单号
                        djdorderno = ticketInfo.djdList[i].djdOrderno;
                        sqlXml.Length = 0;
                        sqlXml.Append(" INSERT INTO ORDER_DJD_CLJL(ORDERNO,CLORDERNO,CZLX,CLJZRQ,CLSJ,CL_SKY,CL_SKT,SKFS,SKJE,PARAM1,PARAM2,PARAM3,CL_JLBH,GUID)");
                        sqlXml.Append(" VALUES(:ORDERNO,:CLORDERNO,:CZLX,:CLJZRQ,:CLSJ,:CL_SKY,:CL_SKT,:SKFS,:SKJE,:PARAM1,:PARAM2,:PARAM3,:CL_JLBH,:GUID)");
                        sqlParms = new
                        {
                            ORDERNO = djdorderno,
                            CLORDERNO = ticketInfo.orderNo,
                            CZLX = ticketInfo.djdList[i].djdstatus,
                            CLJZRQ = ticketInfo.jzrq,
                            CLSJ = ticketInfo.saleTime,
                            CL_SKY = ticketInfo.personID,
                            CL_SKT = ticketInfo.cashierNo,
                            SKFS = ticketInfo.djdList[i].djdskfsCode,
                            SKJE = CommonUtils.MoneyToDouble(ticketInfo.djdList[i].usedMoney),
                            PARAM1 = ticketInfo.goodsList[0].deptId,
                            PARAM2 = ticketInfo.goodsList[0].deptCode,
                            PARAM3 = ticketInfo.djdList[i].djdVoucherNo,
                            CL_JLBH = ticketInfo.flowNo.ToString(),
                            GUID = Guid.NewGuid().ToString("N")
                        };
                        if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { LogHelper.Info("保存ORDER_DJD_CLJL失败！", ""); msg = "保存ORDER_DJD_CLJL失败:" + ticketInfo.djdList[i].djdOrderno + ",付款方式：" + ticketInfo.djdList[i].djdskfsCode; result = false; }
                    }
                }
                else//支付，退货定金
                {
                    // For any other first status one row is written per payment line, and CZLX,
                    // PARAM3 and both order numbers come from the first deposit entry.
                    for (int i = 0; i <= ticketInfo.payList.Count - 1; i++)
                    {
                        // For status 0 both order numbers are the current ticket's own number.
                        if (ticketInfo.djdList[0].djdstatus == 0)//支付定金单号、订单单号
                        {
                            djdorderno = ticketInfo.orderNo;
                            orderno = ticketInfo.orderNo;
                        }
                        else if (ticketInfo.djdList[0].djdstatus == 2)//退货定金单号、订单单号
                        {
                            // For status 2, ORDERNO is the original order and CLORDERNO is the
                            // current ticket.
                            orderno = ticketInfo.oldOrderNo;
                            djdorderno = ticketInfo.orderNo;
                        }
                        sqlXml.Length = 0;
                        sqlXml.Append(" INSERT INTO ORDER_DJD_CLJL(ORDERNO,CLORDERNO,CZLX,CLJZRQ,CLSJ,CL_SKY,CL_SKT,SKFS,SKJE,PARAM1,PARAM2,PARAM3,CL_JLBH,GUID)");
                        sqlXml.Append(" VALUES(:ORDERNO,:CLORDERNO,:CZLX,:CLJZRQ,:CLSJ,:CL_SKY,:CL_SKT,:SKFS,:SKJE,:PARAM1,:PARAM2,:PARAM3,:CL_JLBH,:GUID)");
                        // SKJE is the paid amount minus its extra amount, e.g. 100 paid with 20
                        // extra records 80. Each row gets a fresh GUID in the 32-digit "N" form
                        // without hyphens. PARAM1 and PARAM2 come from the first goods line.
                        sqlParms = new
                        {
                            ORDERNO = orderno,
                            CLORDERNO = djdorderno,
                            CZLX = ticketInfo.djdList[0].djdstatus,
                            CLJZRQ = ticketInfo.jzrq,
                            CLSJ = ticketInfo.saleTime,
                            CL_SKY = ticketInfo.personID,
                            CL_SKT = ticketInfo.cashierNo,
                            SKFS = ticketInfo.payList[i].id,
                            SKJE = CommonUtils.MoneyToDouble(ticketInfo.payList[i].money - ticketInfo.payList[i].extraMoney),
                            PARAM1 = ticketInfo.goodsList[0].deptId,
                            PARAM2 = ticketInfo.goodsList[0].deptCode,
                            PARAM3 = ticketInfo.djdList[0].djdVoucherNo,
                            CL_JLBH = ticketInfo.flowNo.ToString(),
                            GUID = Guid.NewGuid().ToString("N")
                        };
                        if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { LogHelper.Info("保存ORDER_DJD_CLJL失败！", ""); msg = "保存ORDER_DJD_CLJL失败:" + ticketInfo.djdList[0].djdOrderno + ",付款方式：" + ticketInfo.djdList[0].djdskfsCode; result = false; }

                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error("保存ORDER_DJD_CLJL异常！", ex);
                msg = "保存ORDER_DJD_CLJL失败:" + ex;
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 更新订单定金单状态105
        /// </summary>
        /// <returns></returns>
        public static bool UpdatePos_orderDJDStatus_105(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo, out string msg)
        {
            msg = "";
            bool result = true;
            try
            {
                StringBuilder sqlXml = new StringBuilder();
                var sqlParms = new object();
                //更新退货定金单
                for (int i = 0; i <= ticketInfo.djdList.Count - 1; i++)
                {
                    // For each status 2 entry, the POS_ORDER row of the current ticket moves from
                    // DJDSTATUS 0 to 2 and gets oldOrderNo as its processing order. A row that is
                    // no longer at status 0 is not matched, and the method reports failure.
                    if (ticketInfo.djdList[i].djdstatus == 2)//退货定金单:更新退货定金单状态
                    {
                        sqlXml.Length = 0;
                        sqlXml.Append(" update POS_ORDER set DJDSTATUS= " + ticketInfo.djdList[i].djdstatus);
                        sqlXml.Append(" ,DJDCLORDERNO = :DJDCLORDERNO ");
                        sqlXml.Append(" where ORDERNO =:DJDH AND DJDSTATUS= 0");
                        sqlParms = new
                        {
                            DJDH = ticketInfo.orderNo,
                            DJDCLORDERNO = ticketInfo.oldOrderNo
                        };
                        if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) { 
                            LogHelper.Info("定金单状态更新异常！", "定金单取消单号："+ ticketInfo.djdList[i].djdOrderno); msg = "定金单状态更新异常:"+ ticketInfo.djdList[i].djdOrderno; result = false; }
                    }                   
                }
                // The second pass runs after all status 2 entries are handled and looks only at
                // status 1 entries.
                for (int i = 0; i <= ticketInfo.djdList.Count - 1; i++)//定金单的定金单号
                {
                    if (ticketInfo.djdList[i].djdstatus == 1)//存券:更新定金单的定金单状态(相当于退货定金单)
                    {
                        sqlXml.Length = 0;
                        // The status is set only when the CZLX 1 SKJE amounts in ORDER_DJD_CLJL
                        // for this order add up exactly to its XSJE. Only rows already in that
                        // table count, so processing records written by SaveORDER_DJD_CLJL on the
                        // same provider are included only if it ran first.
                        sqlXml.Append(" update POS_ORDER R set R.DJDSTATUS= " + ticketInfo.djdList[i].djdstatus);
                        sqlXml.Append(" ,R.DJDCLORDERNO = :DJDCLORDERNO ");
                        sqlXml.Append(" where exists(select 1 from ORDER_DJD_CLJL L where R.ORDERNO = L.ORDERNO and L.CZLX=1 having sum(L.SKJE)=R.XSJE )");
                        sqlXml.Append("  AND R.ORDERNO = :DJDH");
                        sqlParms = new
                        {
                            DJDH = ticketInfo.orderNo,
                            DJDCLORDERNO = ticketInfo.djdList[i].djdOrderno
                        };
                        // A deposit not yet used up matches no row. That case sets msg and logs,
                        // but leaves result true.
                        if (DbHelper.InsertOrUpdateSql(_dataProvider, sqlXml.ToString(), sqlParms) != 1) 
                        { LogHelper.Info("定金单状态更新异常！", "定金单使用单号：" + ticketInfo.djdList[i].djdOrderno); msg = "定金单状态更新异常:" + ticketInfo.djdList[i].djdOrderno; }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("定金单状态更新异常！", ex);
                msg = "定金单状态更新异常:"+ex.ToString();
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 读取RCL系统日结表，最大日期
        /// </summary>
        /// <returns></returns>
        public static DateTime getJZRQByRCL()
        {
            // Today's date is the default and the lower bound of the result.
            DateTime RCL_DateTime = DateTime.Now.Date;
            StringBuilder sqlXml = new StringBuilder();
            var sqlParms = new object();
            try
            {
                sqlXml.Length = 0;
                sqlXml.Append(@"SELECT MAX(RQ) RQ FROM RCL");
                DataTable dtRCL = DbHelper.SelectAll(sqlXml.ToString(), sqlParms);
                if (dtRCL != null && dtRCL.Rows.Count > 0)
                {
                    // The latest day in RCL plus one is the next open bookkeeping date: a latest
                    // RQ of today gives tomorrow.
                    RCL_DateTime = DbUtils.GetDateTime(dtRCL.Rows[0]["RQ"]);
                    RCL_DateTime = RCL_DateTime.AddDays(1);//加1
                }
                // A computed date before today is raised to today. For example, a latest RQ three
                // days ago gives two days ago, which becomes today.
                if (DateTime.Compare(RCL_DateTime, DateTime.Now.Date) < 0)
                {
                    RCL_DateTime = DateTime.Now.Date;
                }
                LogHelper.Info("", "getJZRQByRCL", "jzrq=" + RCL_DateTime, "");
            }
            catch (Exception ex)
            {
                LogHelper.Error("订单查找记账日期异常！", ex);
                // On an exception the value computed so far is returned, which is today's date
                // unless the RCL date was already read.
                return RCL_DateTime;
            }
            return RCL_DateTime;
        }
    }
}
