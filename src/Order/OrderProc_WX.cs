/*
 * Static data-access routines for an order service that run named-parameter SQL (":NAME" bound
 * from anonymous objects) through DbHelper against cart, delivery, payment-method and temporary
 * tables. Each method builds its statement in a StringBuilder, runs it, checks the affected-row
 * count or the returned rows, and reports the outcome as a bool or null result plus a MsgInfo, a
 * string message or a log entry. No state is shared between methods. The barcode methods depend on
 * call order: GetTradeCertify finds order goods only through a TXD_TEMP row, so SaveTXD_TEMP must
 * have written that row first, and UpdateTXD_TEMP only changes an existing one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CommonService.PubData;
using DataProvider;
using OrderService.Data;

namespace OrderService.Order
{
    /// <summary>
    /// Groups the SMG operations: summing a product's cart quantity, deleting cart lines, repricing
    /// a cart line, deleting and saving an order's delivery record, and writing and reading the
    /// SMG_FKFS payment-method rows by order or by external trade number.
    /// </summary>
    public class OrderProc_DB_SMG
    {
        #region SMG相关
        /// <summary>
        /// 查询购物车中某商品已选的销售数量
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="storeId"></param>
        /// <param name="orderNo"></param>
        /// <param name="spid"></param>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public static double GetOrderCartGoodsSaleCount(string SMG_hyid, int storeId, string orderNo, int spid, int deptid)
        {
            // Returns 0 both when no cart line matches and when the query throws, so a caller
            // cannot tell an empty cart from a failure by the value alone.
            double result = 0;
            StringBuilder sbSql = new StringBuilder();
            object parms = new object();
            try
            {
                // An aggregate without GROUP BY always yields one row, even when nothing matches;
                // the inner NVL turns the resulting NULL sum into 0, so YXSSL is numeric whenever
                // a row comes back.
                sbSql.Append("select " + DbUtils.GetNvl("NVL(SUM(XSSL),0)") + " YXSSL from ORDER_CART");
                // Matches on member, store, product and department only; the orderNo argument is
                // not part of the filter.
                sbSql.Append("  where HYID =:HYID AND FDBH =:FDBH AND SP_ID =:SP_ID AND DEPTID =:DEPTID");
                parms = new { HYID = SMG_hyid, FDBH = storeId, DEPTID = deptid, SP_ID = spid };

                DataTable dataTable = DbHelper.SelectAll(sbSql.ToString(), parms);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    result = DbUtils.GetDouble(dataTable.Rows[0]["YXSSL"]);
                }
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Info("", "GetOrderCartGoodsSaleCount", "购物车商品销售数量查找异常！" + ex.Message, "");
                return result;
            }
            return result;
        }

        /// <summary>
        /// 删除该订单已下载的商品基本信息
        /// </summary>
        /// <param name="smg_hyid"></param>
        /// <param name="ddly"></param>
        /// <param name="storeId"></param>
        /// <param name="guid"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool Delete_ORDER_CART_Goods(string smg_hyid,string ddly, int storeId, string guid, out MsgInfo msgInfo)
        {
            bool result = false;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = null;
            try
            {               
            // Cart lines are removed through DbHelper's WithTran helper rather than a
            // caller-supplied provider, unlike the delivery methods below.
            sbSql.Length = 0;
            sbSql.Append(" delete from ORDER_CART where HYID = :HYID AND FDBH =:FDBH AND DDLY = :DDLY");
            // With an empty guid the GOODGUID filter is left off, so the delete covers every cart
            // line for this member, store and order source.
            if (!string.IsNullOrEmpty(guid))
            {
                sbSql.Append(" AND GOODGUID = :GOODGUID");
            }
            // GOODGUID is bound even when the SQL has no :GOODGUID placeholder.
            parms = new { HYID = smg_hyid, FDBH = storeId, DDLY = ddly, GOODGUID = guid }; 
        
            int i = DbHelper.DeleteSqlWithTran(sbSql.ToString(), parms);
            if (i != 0)
            {
                msgInfo = ErrorMsg.E2001("购物车操作", "购物车商品删除失败！");
                return false;
            }
            result = true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("购物车操作", "", ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 计算后更新基本信息price与折前价格
        /// </summary>
        /// <param name="smg_hyid"></param>
        /// <param name="ddly"></param>
        /// <param name="storeId"></param>
        /// <param name="goodguid"></param>
        /// <param name="xsje"></param>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public static bool UpdateXSJEToXSJLC_CART(string smg_hyid, string ddly, int storeId, string goodguid, string xsje, out string rMsg)
        {
            rMsg = string.Empty;
            bool result = false;
            StringBuilder sbSql = new StringBuilder();

            try
            {
                sbSql.Length = 0;
                // The join to SPXX drops any cart line whose SP_ID has no product row, and such a
                // line is then reported as missing.
                sbSql.AppendLine(" select C.INX,C.XSSL,X.SPTYPE from XSJLC_CART C,SPXX X WHERE  C.DDLY = :DDLY and C.GOODGUID = :GOODGUID");
                sbSql.AppendLine(" AND C.HYID = :HYID AND C.FDBH = :FDBH");
                sbSql.AppendLine(" AND C.SP_ID = X.SP_ID ");
                DataTable dataTable = DbHelper.SelectAll(sbSql.ToString(), new { DDLY = ddly, GOODGUID = goodguid, HYID = smg_hyid, FDBH = storeId });
                if (dataTable == null || dataTable.Rows.Count == 0)
                {
                    rMsg = "购物车商品不存在！";
                    return result;
                }

                // 金额写入行金额，单价由金额与数量算出
                int je = CommonUtils.StringToMoney(xsje);
                // XSSL is read as a double, so the division is floating-point and the int amount
                // is not truncated. For example, je 1000 with XSSL 4 gives 250.0, which RoundMoney
                // turns back into an int unit price.
                int lsdj = CommonUtils.RoundMoney(je / DbUtils.GetDouble(dataTable.Rows[0]["XSSL"]));
                sbSql.Length = 0;
                sbSql.Append(" update XSJLC_CART set XSJE=:XSJE,LSDJ=:LSDJ");
                // Only the first matching row's INX is used, so the update is pinned to exactly
                // one cart row even if the select returned several.
                sbSql.Append(" where DDLY=:DDLY AND GOODGUID=:GOODGUID AND HYID=:HYID AND FDBH=:FDBH AND INX=:INX");
                int i = DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), new { XSJE = CommonUtils.MoneyToDouble(je), LSDJ = CommonUtils.MoneyToDouble(lsdj), DDLY = ddly, GOODGUID = goodguid, HYID = smg_hyid, FDBH = storeId, INX = DbUtils.GetInt(dataTable.Rows[0]["INX"]) });
                // Anything other than exactly one updated row, including zero when the row
                // vanished after the select, is treated as failure.
                if (i != 1)
                {
                    rMsg = "购物车商品价格更新失败！";
                    return result;
                }
                result = true;
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                return result;
            }
            return result;
            
        }

        /// <summary>
        /// 删除单号对应的配送方式及相关配送主体信息
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="smg_hyid"></param>
        /// <param name="ddly"></param>
        /// <param name="storeId"></param>
        /// <param name="orderNo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool Delete_Order_Delivery(IDataProvider _dataProvider, string smg_hyid, string ddly, string storeId, string orderNo, out MsgInfo msgInfo)
        {

            bool result = false;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = null;
            try
            {
            sbSql.Length = 0;
            // Rows are matched by order number alone; member, source and store arguments play no
            // part in the statement.
            sbSql.Append(" delete from ORDER_DELIVERY where ORDERNO=:ORDERNO");
            parms = new { ORDERNO = orderNo };

            // Runs on the caller's provider, so the delete uses whatever connection or transaction
            // the caller set up for it.
            int i = DbHelper.DeleteSql(_dataProvider, sbSql.ToString(), parms);
            if (i != 0)
            {
                msgInfo = ErrorMsg.E2001("订单配送信息删除", "配送信息删除失败！");
                return false;
            }
            result = true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("订单配送信息删除操作" + orderNo, "", ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 保存订单配送信息，订单配送主体信息从配送表复制
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="smg_hyid"></param>
        /// <param name="storeId"></param>
        /// <param name="orderNo"></param>
        /// <param name="sktno"></param>
        /// <param name="jlbh"></param>
        /// <param name="deliveryGuid"></param>
        /// <param name="deliveryType"></param>
        /// <param name="remark"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool Save_Order_Delivery(IDataProvider _dataProvider, string smg_hyid
            , string storeId, string orderNo, string sktno, long jlbh, string deliveryGuid, int deliveryType, string remark, out MsgInfo msgInfo)
        {
            bool result = false;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = null;
            try
            {
            sbSql.Length = 0;
            // INSERT ... SELECT copies the contact and address columns from the saved B2C_DELIVERY
            // entry picked by deliveryGuid. The order, register, record number, member, remark and
            // delivery type come from the arguments, and INX is fixed at 1.
            sbSql.Append("insert into ORDER_DELIVERY(ORDERNO,SKTNO,JLBH,INX,USERID,USERNAME,USERPHONE,RECVUSERNAME,RECVPHONE,RECVADDRESS,DISTRICTCODE,REMARK,DELIVERYTYPE,DISTRICTNAME)");
            sbSql.Append(" SELECT :ORDERNO,:SKTNO,:JLBH,1,:USERID,B.USERNAME,B.USERPHONE,B.RECVUSERNAME,B.RECVPHONE,B.RECVADDRESS,B.DISTRICTCODE,:REMARK,:DELIVERYTYPE,B.DISTRICTNAME ");
            sbSql.Append(" FROM B2C_DELIVERY B WHERE B.DELIVERYGUID=:DELIVERYGUID");
            parms = new { ORDERNO = orderNo, USERID = smg_hyid, SKTNO = sktno, JLBH = jlbh, DELIVERYTYPE = deliveryType, REMARK = remark, DELIVERYGUID = deliveryGuid };

            int i = DbHelper.InsertOrUpdateSql(_dataProvider, sbSql.ToString(), parms);
            // A guid that matches no B2C_DELIVERY row inserts nothing, and one that matches
            // several inserts more than one row; both give a count other than 1 and are reported
            // as failure.
            if (i != 1)
            {
                msgInfo = ErrorMsg.E2001("订单配送信息保存操作", "订单配送信息保存失败！");
                return false;
            }
            result = true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("订单配送信息保存操作", "", ex);
                return result;
            }
            return result;
        }

       
        /// <summary>
        /// 保存订单配送信息
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool Save_Order_Delivery(IDataProvider _dataProvider, SMG_DataReqAndRes.P_UpdateOrderDeliveryInfo paramInfo, out MsgInfo msgInfo)
        {
            bool result = false;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = null;
            //订单配送信息保存
            try
            {
                sbSql.Length = 0;
                // Unlike the overload above, this one inserts literal values taken from the
                // request and writes no INX column.
                sbSql.Append("insert into ORDER_DELIVERY(ORDERNO,SKTNO,JLBH,USERID,USERNAME,USERPHONE,RECVUSERNAME,RECVPHONE,RECVADDRESS,DISTRICTCODE,REMARK,DELIVERYTYPE,DISTRICTNAME)");
                sbSql.Append("values (:ORDERNO,:SKTNO,:JLBH,:USERID,:USERNAME,:USERPHONE,:RECVUSERNAME,:RECVPHONE,:RECVADDRESS,:DISTRICTCODE,:REMARK,:DELIVERYTYPE,:DISTRICTNAME)");
                parms = new
                {
                    ORDERNO = paramInfo.orderNo,
                    SKTNO = paramInfo.sktno,
                    JLBH = paramInfo.jlbh,
                    USERID = paramInfo.deliveryInfo.userId,
                    USERNAME = paramInfo.deliveryInfo.userName,
                    USERPHONE = paramInfo.deliveryInfo.userMphone,
                    RECVUSERNAME = paramInfo.deliveryInfo.recvUserName,
                    RECVPHONE = paramInfo.deliveryInfo.recvMphone,
                    RECVADDRESS = paramInfo.deliveryInfo.recvAddress,
                    REMARK = paramInfo.deliveryInfo.remark,
                    DELIVERYTYPE = paramInfo.deliveryInfo.deliveryType,
                    DISTRICTCODE = paramInfo.deliveryInfo.districtCode,
                    DISTRICTNAME = paramInfo.deliveryInfo.districtName
                };

                int i = DbHelper.InsertOrUpdateSql(_dataProvider, sbSql.ToString(), parms);
                if (i != 1)
                {
                    msgInfo = ErrorMsg.E2001("订单配送信息保存操作", "订单配送信息保存失败！");
                    return false;
                }
                result = true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("订单配送信息保存操作", "", ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 更新SMG_FKFS表信息,这个和PAYMENT表应该是屏蔽的,改为写入辅助表，用于支付通知的支付方式过来后查找。
        /// </summary>
        /// <param name="storeCode"></param>
        /// <param name="skfsCode"></param>
        /// <param name="skfsType"></param>
        /// <param name="status"></param>
        /// <param name="orderNo"></param>
        /// <param name="add"></param>
        /// <param name="req"></param>
        /// <param name="sktno"></param>
        /// <param name="jlbh"></param>
        /// <param name="info"></param>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public static bool UpdateSMG_FKFS(string storeCode, string skfsCode, string skfsType, string status, string orderNo, string add, string req, string sktno, long jlbh, PaymentLib.PayInfo info,string tradeNo)
        {
            bool result = false;
            StringBuilder sbSql = new StringBuilder();
            object parms = null;
            // All SMG_FKFS writes go to the POS provider inside one explicit transaction, so the
            // delete and insert below either both commit or are both rolled back.
            DataProvider.IDataProvider iPosProvider = DbHelper.PosProvider();
            try
            {
                DbHelper.BeginTransaction(iPosProvider);

                sbSql.Length = 0;
                // Deleting any earlier row for the same payment code, order and register first
                // makes repeated calls replace that row rather than add duplicates. The delete
                // count is not checked, so a first-time write with nothing to delete proceeds
                // normally.
                sbSql.Append(" delete from SMG_FKFS where CODE=:CODE AND ORDERNO=:ORDERNO AND SKTNO=:SKTNO");
                parms = new { CODE = skfsCode, ORDERNO = orderNo, SKTNO = sktno };
                int i = DbHelper.DeleteSql(iPosProvider,sbSql.ToString(), parms);

                sbSql.Length = 0;
                sbSql.Append("insert into SMG_FKFS(ORDERNO,SKTNO,JLBH,CODE,TYPE,OUTTRADENO,JE,IP,ORDERTIME,STATUS,ADD_STR,REQ_STR,TRADENO)");
                sbSql.Append(" values (:ORDERNO,:SKTNO,:JLBH,:CODE,:TYPE,:OUTTRADENO,:JE,:IP,:ORDERTIME,:STATUS,:ADD_STR,:REQ_STR,:TRADENO)");
                parms = new
                {
                    ORDERNO = orderNo,
                    SKTNO = sktno,
                    JLBH = jlbh.ToString(),
                    CODE = skfsCode,
                    TYPE = skfsType,
                    OUTTRADENO = info.OrderNumber,
                    JE = CommonUtils.MoneyToDouble(info.Je).ToString(),
                    IP = info.Ip,
                    ORDERTIME = info.OrderTime,
                    STATUS = status,
                    ADD_STR = add,
                    REQ_STR = req,
                    TRADENO = tradeNo
                };

                i = DbHelper.InsertOrUpdateSql(iPosProvider, sbSql.ToString(), parms);
                // A count other than 1 rolls back, which also undoes the preceding delete, so the
                // earlier row survives a failed insert.
                if (i != 1)
                {
                    DbHelper.RollBackTransaction(iPosProvider);
                    CommonService.LogHelper.Info("UpdateSMG_FKFS", "更新SMG_FKFS表！" + orderNo, "UpdateSMG_FKFS保存失败！","");
                    return result;
                }
                else
                {
                    DbHelper.CommitTransaction(iPosProvider);
                }

                result = true;

            }
            catch (Exception ex)
            {
                // The rollback also runs when the exception came from BeginTransaction or the
                // delete, so the transaction is never left open on this provider.
                DbHelper.RollBackTransaction(iPosProvider);
                CommonService.LogHelper.Error("UpdateSMG_FKFS操作异常！" + orderNo, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 根据单号查询支付方式，用于SMG订单查询
        /// </summary>
        /// <param name="storeCode"></param>
        /// <param name="orderNo"></param>
        /// <param name="sktno"></param>
        /// <param name="jlbh"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static List<SMG_Data.PaymentInfo> GetSMG_FKFSList_SMG(string storeCode, string orderNo, string sktno, long jlbh, out MsgInfo msgInfo)
        {
            // Stays null rather than becoming an empty list when no row matches, so callers must
            // handle null as "no payment methods".
            List<SMG_Data.PaymentInfo> paymentList = null;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = new object();
            try
            {
            sbSql.Length = 0;
            sbSql.Append(" select CODE,TYPE,JLBH,OUTTRADENO,ORDERTIME,ORDERNO ");
            sbSql.Append(" from SMG_FKFS");
            // Filters by order and register only; storeCode and jlbh are not used in the query.
            sbSql.Append(" WHERE ORDERNO=:ORDERNO AND SKTNO=:SKTNO");
            parms = new { ORDERNO = orderNo, SKTNO = sktno }; 
                
            DataTable dataTable = DbHelper.SelectAll(sbSql.ToString(), parms);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                paymentList = new List<SMG_Data.PaymentInfo>();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    SMG_Data.PaymentInfo payInfo = new SMG_Data.PaymentInfo();
                    // CODE and TYPE pass through GetInt before ToString, so the strings hold the
                    // integer form of the stored values.
                    payInfo.skfs = DbUtils.GetInt(dataTable.Rows[i]["CODE"]).ToString();
                    payInfo.skfsType = DbUtils.GetInt(dataTable.Rows[i]["TYPE"]).ToString();
                    payInfo.jlbh = DbUtils.GetString(dataTable.Rows[i]["ORDERNO"]);
                    payInfo.outTradeNo = DbUtils.GetString(dataTable.Rows[i]["OUTTRADENO"]);
                    payInfo.orderTime = DbUtils.GetDateTime(dataTable.Rows[i]["ORDERTIME"]);
                    paymentList.Add(payInfo);
                }
            }
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Error("GetSMG_FKFSList_SMG", "查询支付参数信息异常", ex);
                msgInfo = ErrorMsg.E2001("查询支付参数信息", "查询支付参数信息异常!");
                return paymentList;
            }
            return paymentList;
        }


        /// <summary>
        /// 根据外部交易号查询支付方式
        /// </summary>
        /// <param name="outTradeNo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static SMG_Data.PaymentInfo GetSMG_FKFS(string outTradeNo, out MsgInfo msgInfo)
        {
            // A missing trade number returns null with msgInfo still null, while a query failure
            // returns null with msgInfo set; that difference is the only sign that separates the
            // two cases.
            SMG_Data.PaymentInfo payInfo = null;
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();
            object parms = new object();
            try
            {
                sbSql.Length = 0;
                sbSql.Append(" select A.CODE,A.TYPE,A.OUTTRADENO,A.ORDERTIME,A.ORDERNO");
                sbSql.Append(" from SMG_FKFS A");
                sbSql.Append(" WHERE A.OUTTRADENO=:OUTTRADENO");
                parms = new { OUTTRADENO = outTradeNo }; 
                     
                DataTable dataTable = DbHelper.SelectAll(sbSql.ToString(), parms);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Only the first row is read; if several rows share the same external trade
                    // number, the rest are ignored.
                    payInfo = new OrderService.Data.SMG_Data.PaymentInfo
                    {
                        skfs = DbUtils.GetInt(dataTable.Rows[0]["CODE"]).ToString(),
                        skfsType = DbUtils.GetInt(dataTable.Rows[0]["TYPE"]).ToString(),
                        jlbh = DbUtils.GetString(dataTable.Rows[0]["ORDERNO"]),
                        outTradeNo = DbUtils.GetString(dataTable.Rows[0]["OUTTRADENO"]),
                        orderTime = DbUtils.GetDateTime(dataTable.Rows[0]["ORDERTIME"]),
                    };
                }
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Error("GetSMG_FKFS", "查询支付参数信息异常", ex);
                msgInfo = ErrorMsg.E2001("查询支付参数信息", "查询支付参数信息异常!");
                return payInfo;
            }

            return payInfo;
        }
        #endregion
    }

    #region 条形动态码相关 added on 2018-09-17
    /// <summary>
    /// Reads the goods of an order that was registered in TXD_TEMP for a given store and register,
    /// for the dynamic barcode feature.
    /// </summary>
    public class OrderProc_TXD
    {
        /// <summary>
        /// 获取条形动态码
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="sktno"></param>
        /// <param name="orderNo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static List<Goods> GetTradeCertify(int storeId, string sktno, string orderNo, out MsgInfo msgInfo)
        {
            List<Goods> result = null;
            msgInfo = null;

            // The checks run in this order and stop at the first failure: register number, then
            // order number, then store number, which must be positive.
            if (string.IsNullOrEmpty(sktno))
            {
                msgInfo = ErrorMsg.E1001("收款台号", "");
                return result;
            }

            if (string.IsNullOrEmpty(orderNo))
            {
                msgInfo = ErrorMsg.E1001("订单号", "");
                return result;
            }

            if (storeId <= 0)
            {
                msgInfo = ErrorMsg.E1001("分店号", "");
                return result;
            }


            try
            {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select I.SP_ID,X.SPCODE,X.BARCODE from TXD_TEMP T,ORDER_ITEM I,SPXX X");
            // The inner join to TXD_TEMP means goods are returned only after SaveTXD_TEMP has
            // recorded this store, register and order. Sorting by TCKT_INX and then INX keeps the
            // item order of the order lines.
            sbSql.Append(" where T.FDBH=:FDBH AND T.SKTNO=:SKTNO AND T.ORDERNO=:ORDERNO AND I.ORDERNO=T.ORDERNO AND I.SP_ID=X.SP_ID order by I.TCKT_INX,I.INX");
            DataTable dataTable = DbHelper.SelectAll(sbSql.ToString(), new { FDBH = storeId, SKTNO = sktno, ORDERNO = orderNo });
            // An order with no TXD_TEMP row, or with no items that join to SPXX, ends with E2001
            // and a null list rather than an empty one.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                msgInfo = ErrorMsg.E2001("获取条形动态码", "未找到订单商品信息！");
                return result;
            }
            result = new List<Goods>();
            foreach (DataRow row in dataTable.Rows)
            {
                // Each order line produces one Goods entry, so a product that appears on several
                // lines appears several times in the result.
                result.Add(new Goods { id = DbUtils.GetInt(row["SP_ID"]), code = DbUtils.GetString(row["SPCODE"]), barcode = DbUtils.GetString(row["BARCODE"]) });
            }
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Error("GetTradeCertify", "获取条形动态码异常", ex);
                msgInfo = ErrorMsg.E1002("获取条形动态码", "", ex);
                // Returns null instead of the list filled so far, so a failure partway through the
                // rows never yields partial goods.
                return null;
            }

            return result;
        }
    }

    /// <summary>
    /// Writes and updates the TXD_TEMP rows that tie an order to a store and register;
    /// GetTradeCertify later looks orders up through these rows.
    /// </summary>
    public class OrderProc_TXD_DB
    {
        /// <summary>
        /// 插入条形动态码关联的订单临时表
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="sktno"></param>
        /// <param name="orderNo"></param>
        /// <param name="pos_no"></param>
        /// <param name="store_id"></param>
        /// <returns></returns>
        public static bool SaveTXD_TEMP(int storeId, string sktno, string orderNo, string pos_no, string store_id)
        {
            bool result = false;
            StringBuilder sbSql = new StringBuilder();
            try
            {
                sbSql.Append("insert into TXD_TEMP(FDBH,SKTNO,ORDERNO,POS_NO,STORE_ID,CLSJ)");
                // CLSJ is filled by the database clock through SYSDATE, not by the application.
                sbSql.Append(" values (:FDBH,:SKTNO,:ORDERNO,:POS_NO,:STORE_ID,SYSDATE)");
                int i = DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), new { FDBH = storeId, SKTNO = sktno, ORDERNO = orderNo, POS_NO = pos_no, STORE_ID = store_id });
                // Succeeds only when exactly one row was inserted. An exception is logged and
                // returned as false, with no message passed back to the caller.
                result = i == 1;
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Error("SaveTXD_TEMP", "条形动态码订单临时表保存异常" + orderNo, ex);
                return result;
            }
            return result;
        }

        /// <summary>
        /// 更新条形动态码关联的订单临时表
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="sktno"></param>
        /// <param name="orderNo"></param>
        /// <param name="userid"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool UpdateTXD_TEMP(int storeId, string sktno, string orderNo, string userid, out string msg)
        {
            msg = "";
            bool result = false;
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // Only USERID changes; the row must already exist under the same store, register
                // and order used by SaveTXD_TEMP.
                sbSql.Append("update TXD_TEMP set USERID=:USERID where FDBH=:FDBH AND SKTNO=:SKTNO AND ORDERNO=:ORDERNO");
                int i = DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), new { USERID = userid, FDBH = storeId, SKTNO = sktno, ORDERNO = orderNo });
                // Zero updated rows means no matching TXD_TEMP row and gets its own message, while
                // any nonzero count, including several rows, is treated as success.
                if (i == 0)
                {
                    msg = "未找到条形动态码订单信息！";
                    return result;
                }
                result = true;
            }
            catch (Exception ex)
            {
                CommonService.LogHelper.Error("UpdateTXD_TEMP", "条形动态码订单临时表更新异常" + orderNo, ex);
                // On an exception the caller receives the raw exception message, while the log
                // entry also records the order number.
                msg = ex.Message;
                return result;
            }
            return result;
        }
    }
    #endregion
}
