/*
 * Static helpers for saving POS orders. They look up order, goods, department and store rows
 * through DbHelper.SelectAll and return the results in out parameters or write them into the
 * R_PosOrderInfo objects passed in. Most lookups catch their exceptions, log them through
 * LogHelper and return false, and those that report an error return it as a MsgInfo from ErrorMsg.
 * Several checks search a table first and its SKT-prefixed counterpart second
 * (pos_order/SKTpos_order, order_item/sktorder_item, XSJL/SKTXSJL) and stop at the first hit.
 * GetJLBH and GetMaxJLBH derive the next JLBH for a SKTNO from four tables, and GetOrderNo builds
 * an order number from a store id, today's date and a JLBH. The two proportion methods spread
 * payments over goods lines, and their call order matters because
 * ProportionPreferentialMoneyToGoods skips any order whose first goods line already carries
 * payment data.
 */
using BaseService.Common;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using OrderService.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;

namespace OrderService.Order
{
    public partial class OrderSave
    {
        /// <summary>
        /// 检查原始订单
        /// </summary>
        public static bool CheckOldOrder(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {

            // msgInfo stays null on every path that returns true, and each false return sets it,
            // either to a not-found message or to the generic exception message in the catch.
            msgInfo = null;

            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            // onlineOrOffline records which header table matched: false for pos_order, true for
            // SKTpos_order. The goods check below then reads the item table of the same family.
            bool onlineOrOffline = false;
            try
            {
                #region 检查原始订单
                strBuilder.Length = 0;
                strBuilder.Append("select 1 from pos_order where ORDERNO =:ORDERNO");
                parameters = new { ORDERNO = ticketInfo.oldOrderNo };
                // pos_order is tried first, and SKTpos_order is only queried when pos_order has no
                // row with this ORDERNO.
                DataTable dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                }
                else
                {
                    strBuilder.Length = 0;
                    strBuilder.Append("select 1 from SKTpos_order where ORDERNO =:ORDERNO");
                    parameters = new { ORDERNO = ticketInfo.oldOrderNo };
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        onlineOrOffline = true;
                        blnSuccess = true;
                    }
                    else
                    {
                        // Neither table holds the original order, so the check fails before any
                        // goods line is looked at.
                        msgInfo = ErrorMsg.E2001("原交易[" + ticketInfo.oldOrderNo + "]不存在!");
                        return false;
                    }
                }

                #endregion
                #region 检查商品订单
                // Every goods line must match a row of the original order by ORDERNO, inx_old and
                // id. With an empty goodsList the loop is skipped and the method returns true once
                // the header was found. A null goodsList throws, and the catch turns that into the
                // generic check error.
                for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                {
                    // blnSuccess is reset for each line, but each iteration either sets it back to
                    // true or returns false, so reaching the end means every line matched.
                    blnSuccess = false;
                    strBuilder.Length = 0;
                    strBuilder.Append("select tckt_inx ");
                    if (onlineOrOffline)
                    {
                        // The item table follows the header table that matched: sktorder_item for
                        // SKTpos_order, order_item for pos_order.
                        strBuilder.Append(" from sktorder_item");
                    }
                    else
                    {
                        strBuilder.Append(" from order_item");
                    }
                    strBuilder.Append(" where ORDERNO =:ORDERNO and inx = :INX and sp_id = :SP_ID");
                    parameters = new { ORDERNO = ticketInfo.oldOrderNo, INX = ticketInfo.goodsList[i].inx_old, SP_ID = ticketInfo.goodsList[i].id };
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The matched row's tckt_inx is written back onto the goods line as
                        // tickInx_old, so a passing check also changes ticketInfo. Lines checked
                        // before a failing one keep the value they were given.
                        ticketInfo.goodsList[i].tickInx_old = DbUtils.GetInt(dt.Rows[0]["tckt_inx"]);
                        blnSuccess = true;
                    }
                    else
                    {
                        // The message names the barcode and inx_old, although the row was searched
                        // by id and inx_old.
                        msgInfo = ErrorMsg.E2001("原交易商品[" + ticketInfo.goodsList[i].barcode + "] ，原商品序号[" + ticketInfo.goodsList[i].inx_old + "]不正确!");
                        return false;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Any database or data error ends here. It is logged with the exception and
                // reported to the caller as E2001 naming the original order.
                LogHelper.Error("CheckOldOrder异常！", ex);
                msgInfo = ErrorMsg.E2001("原交易[" + ticketInfo.oldOrderNo + "]检查异常!");
                return false;

            }
            return blnSuccess;
        }
        /// <summary>
        /// GetOrderNo
        /// </summary>
        /// <returns></returns>
        public static string GetOrderNo(string storeId,string storeIdVirtual, string sktno, long jlbh, out MsgInfo msgInfo)
        {
            string orderNo = "";
            // cash_pp starts as the decimal text of jlbh, so 1234567 gives "1234567".
            string cash_pp = jlbh.ToString();
            msgInfo = null;
            // GetProjectCode runs outside the try, so an exception from it reaches the caller
            // instead of producing "".
            string projcode = SKTProc.GetProjectCode("", "105");
            try
            {
                //对于105为了提高效率序列号不用数据库提供了
                if (string.IsNullOrEmpty(cash_pp))
                {
                    // With the SKP project code the sequence is drawn with storeIdVirtual. Any
                    // other or empty code passes an empty string.
                    if (!string.IsNullOrEmpty(projcode) && projcode.Equals(ProjectCode.SKP.ToString()))
                    {
                        cash_pp = CommonService.Utils.Common.CommonUtils.GetNextval(storeIdVirtual);
                    }
                    else
                    {
                        cash_pp = CommonService.Utils.Common.CommonUtils.GetNextval(""); //不能用Random来,因为它有10-15ms的时间开销
                    }
                }
                if (!string.IsNullOrEmpty(cash_pp))
                {
                    // Only the last six digits are kept, so "1234567" becomes "234567". A short
                    // value such as "42" stays as it is and is padded to "000042" below.
                    if (cash_pp.Length > 6)
                    {
                        cash_pp = cash_pp.Substring(cash_pp.Length - 6);
                    }
                    // The layout is storeId padded to at least two characters, today's yyMMdd, a
                    // literal 1, then six digits. For storeId "5" and jlbh 42 this gives "05" +
                    // yyMMdd + "1000042". A storeId longer than two characters is not cut, so the
                    // number then grows longer.
                    orderNo = storeId.PadLeft(2, '0') + DateTime.Now.ToString("yyMMdd") + "1" + cash_pp.PadLeft(6, '0');
                }
                else
                {
                    // Without sequence text the number is a leading 1, the padded storeId and a
                    // timestamp down to milliseconds.
                    orderNo = "1" + storeId.PadLeft(2, '0') + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                }
            }
            catch (Exception)
            {
                // A null storeId, or any other exception in the try, yields an empty order number
                // with nothing logged, so callers must test for "".
                return "";
            }
            return orderNo;
        }
        /// <summary>
        /// 根据BMDM获取店铺ID
        /// </summary>
        /// <param name="storeCode"></param>
        /// <param name="storeId"></param>
        /// <returns></returns>
        public static bool GetStoreId(string storeCode, out string storeId)
        {
            StringBuilder strBuilder = new StringBuilder();
            // storeId stays "-1" when no BM row matches or when the first query fails.
            storeId = "-1";
            object parameters = new object();
            DataTable dt = null;
            bool blnHaveData = false;
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("SELECT FDBH FROM BM WHERE BMDM = :BMDM ");
                parameters = new { BMDM = storeCode };
                // storeCode is both the BMDM bound in the query and the third argument to
                // SelectAll.
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeCode);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The first row is used if several BM rows share this BMDM.
                    storeId =DbUtils.GetInt(dt.Rows[0]["FDBH"]).ToString();
                    blnHaveData = true;
                }
                // blnHaveData guards the row access, because dt is only known to have a row when
                // the first query matched. A NULL FDBH on that row triggers a second lookup that
                // reaches FDBH through FDDEF, joined on the BM row's DEPTID.
                if (blnHaveData && Convert.IsDBNull(dt.Rows[0]["FDBH"]))
                {
                    strBuilder.Length = 0;
                    strBuilder.Append("SELECT F.FDBH FROM BM M,FDDEF F WHERE F.DEPTID = M.DEPTID AND M.BMDM = :BMDM ");
                    parameters = new { BMDM = storeCode };
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeCode);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        storeId = DbUtils.GetInt(dt.Rows[0]["FDBH"]).ToString();
                        blnHaveData = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged at info level with the exception message only, and false is
                // returned.
                LogHelper.Info("", "GetStoreId", ex.Message ?? "", "");
                return false;
            }
            return blnHaveData;
        }
        /// <summary>
        /// 根据BMDM获取部类ID
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        /// 
        public static bool GetDeptIdList(string storeId, string queryString, out Dictionary<string, int> parameters)
        {
            // The dictionary is created before the query, so callers get a non-null map even when
            // the method returns false. On false it may already hold the rows added before the
            // failure.
            parameters = new Dictionary<string, int>();
            StringBuilder strBuilder = new StringBuilder();
            object params1 = new object();
            DataTable dt = null;
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append(" SELECT DEPTID,BMDM FROM BM WHERE BMDM IN ( ");
                // queryString is a comma-joined list of BMDM codes. Entries are not trimmed, so
                // "A, B" looks for "A" and " B". A null queryString throws, and the method returns
                // false.
                string[] strs = queryString.Split(',');
                foreach (string queryStr in strs)
                {
                    // Each code goes in as a quoted literal, with any single quote inside it
                    // doubled, followed by a comma.
                    strBuilder.Append("'").Append(queryStr.Replace("'", "''")).Append("',");
                }
                // This drops the comma after the last code, so "'A','B'," becomes "'A','B'" before
                // the closing parenthesis is added.
                strBuilder.Length = strBuilder.Length - 1;
                strBuilder.Append(" )");
                // params1 is an empty object because every value is already written into the SQL
                // text.
                dt = DbHelper.SelectAll(strBuilder.ToString(), params1, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Keys are BMDM and values are DEPTID. A BMDM returned twice makes Add
                        // throw, so the method returns false.
                        parameters.Add(DbUtils.GetString(dt.Rows[i]["BMDM"]), DbUtils.GetInt(dt.Rows[i]["DEPTID"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetDeptIdList", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// GetDeptCodeList
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="queryString"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool GetDeptCodeList(string storeId, string queryString, out Dictionary<int, string> parameters)
        {
            parameters = new Dictionary<int, string>();
            StringBuilder strBuilder = new StringBuilder();
            object params1 = new object();
            DataTable dt = null;
            try
            {
                strBuilder.Length = 0;
                // The IN list is built the same way as in GetDeptIdList, but over DEPTID, with
                // each id quoted as a string literal.
                strBuilder.Append(" SELECT DEPTID,BMDM FROM BM WHERE DEPTID IN ( ");
                string[] strs = queryString.Split(',');
                foreach (string queryStr in strs)
                {
                    strBuilder.Append("'").Append(queryStr.Replace("'", "''")).Append("',");
                }
                strBuilder.Length = strBuilder.Length - 1;
                strBuilder.Append(" )");
                dt = DbHelper.SelectAll(strBuilder.ToString(), params1, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The map is the reverse of GetDeptIdList's, DEPTID to BMDM. A repeated
                        // DEPTID makes Add throw and the method return false.
                        parameters.Add(DbUtils.GetInt(dt.Rows[i]["DEPTID"]), DbUtils.GetString(dt.Rows[i]["BMDM"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetDeptCodeList", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps each SP_ID in the comma-joined queryString to its DEPTID in GTSP. It keeps the same
        /// contract as GetDeptIdList: a non-null out dictionary, and false on any error.
        /// </summary>
        public static bool GetDeptIdListBySpid(string storeId, string queryString, out Dictionary<int, int> parameters)
        {
            parameters = new Dictionary<int, int>();
            StringBuilder strBuilder = new StringBuilder();
            object params1 = new object();
            DataTable dt = null;
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append(" SELECT DEPTID,SP_ID FROM GTSP WHERE SP_ID IN ( ");

                string[] strs = queryString.Split(',');
                foreach (string queryStr in strs)
                {
                    long goodsId;
                    // Entries are trimmed and kept only if they parse as long, then written
                    // unquoted, so " 12,x,7" yields "12,7,". Entries that do not parse are dropped
                    // without a log entry.
                    if (long.TryParse(queryStr.Trim(), out goodsId))
                    {
                        strBuilder.Append(goodsId).Append(",");
                    }
                }
                strBuilder.Length = strBuilder.Length - 1;
                strBuilder.Append(" )");
                dt = DbHelper.SelectAll(strBuilder.ToString(), params1, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // A good listed under several DEPTID rows in GTSP produces a duplicate
                        // SP_ID key, so Add throws and the method returns false.
                        parameters.Add(DbUtils.GetInt(dt.Rows[i]["SP_ID"]), DbUtils.GetInt(dt.Rows[i]["DEPTID"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetDeptIdListBySpid", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 根据转入方的门店ID和转出方的商品ID，获取转入方的状态
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="queryString"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool GetGoodsStatusList(string storeId, string queryString, out Dictionary<int, int> parameters)
        {
            parameters = new Dictionary<int, int>();
            StringBuilder strBuilder = new StringBuilder();
            object params1 = new object();
            DataTable dt = null;
            try
            {
                strBuilder.Length = 0;
                // The query runs once for each id of the comma-joined queryString.
                strBuilder.Append("SELECT STATUS,SP_ID FROM SPXX WHERE SP_ID IN (:SP_ID) ");
                foreach (string spId in queryString.Split(','))
                {
                    // Each id is bound as the untrimmed piece from the split, so " 7" is sent with
                    // its space.
                    params1 = new { SP_ID = spId };
                    dt = DbHelper.SelectAll(strBuilder.ToString(), params1, storeId);
                    // The dt != null test sits in the loop condition, so a null result simply adds
                    // nothing for that id.
                    for (int i = 0; dt != null && i < dt.Rows.Count; i++)
                    {
                        // The results of all the per-id queries go into one map keyed by SP_ID. An
                        // id repeated in queryString, or a duplicate row, makes Add throw and the
                        // method return false.
                        parameters.Add(DbUtils.GetInt(dt.Rows[i]["SP_ID"]), DbUtils.GetInt(dt.Rows[i]["STATUS"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetGoodsStatusList", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 根据转入方的门店ID和转出方的商品编码，获取转入方的商品ID
        /// </summary>
        /// <param name="queryStringCode"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool GetGoodsInfoList(string storeId, string queryStringId, string queryString, string queryStringBarcode, out Dictionary<string, int> parameters)
        {
            parameters = new Dictionary<string, int>();
            StringBuilder strBuilder = new StringBuilder();
            object params1 = new object();
            DataTable dt = null;
            string codeList = null;
            string barcodeList = null;
            string idList = null;
            try
            {
                strBuilder.Length = 0;
                // Only the first non-empty input is used, in the order ids, codes, barcodes. The
                // later inputs are ignored even when they are filled.
                if (!string.IsNullOrEmpty(queryStringId))
                {
                    string[] strs = queryStringId.Split(',');
                    foreach (string id in strs)
                    {
                        long goodsId;
                        // Ids are trimmed, must parse as long and go into the SQL unquoted. If
                        // none parses, idList stays null and no query text is built.
                        if (long.TryParse(id.Trim(), out goodsId))
                        {
                            idList = idList + goodsId + ",";
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(queryString))
                {
                    string[] strs = queryString.Split(',');
                    foreach (string code in strs)
                    {
                        // Codes are quoted with any single quote inside doubled, and are kept
                        // untrimmed, the same as barcodes below.
                        codeList = codeList + "'" + code.Replace("'", "''") + "',";
                    }
                }
                else if (!string.IsNullOrEmpty(queryStringBarcode))
                {
                    string[] strs = queryStringBarcode.Split(',');
                    foreach (string barcode in strs)
                    {
                        barcodeList = barcodeList + "'" + barcode.Replace("'", "''") + "',";
                    }
                }
                if (!string.IsNullOrEmpty(idList))
                {
                    strBuilder.Append(" SELECT SP_ID,SPCODE FROM SPXX WHERE SP_ID IN ( " + idList);
                }
                else if (!string.IsNullOrEmpty(codeList))
                {
                    strBuilder.Append(" SELECT SP_ID,SPCODE FROM SPXX WHERE SPCODE IN ( " + codeList);
                }
                else if (!string.IsNullOrEmpty(barcodeList))
                {
                    // BARCODE is aliased to SPCODE so the loop below reads one column name for
                    // every kind of lookup.
                    strBuilder.Append(" SELECT SP_ID,BARCODE SPCODE FROM SPXX WHERE BARCODE IN ( " + barcodeList);
                }
                // This removes the trailing comma of the chosen list. If nothing was appended, the
                // builder is empty, setting Length to -1 throws ArgumentOutOfRangeException, and
                // the catch returns false.
                strBuilder.Length = strBuilder.Length - 1;
                strBuilder.Append(" )");
                dt = DbHelper.SelectAll(strBuilder.ToString(), params1, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The result is keyed by SPCODE, or by the barcode when the lookup was by
                        // barcode. Two rows with the same key make the method return false.
                        parameters.Add(DbUtils.GetString(dt.Rows[i]["SPCODE"]), DbUtils.GetInt(dt.Rows[i]["SP_ID"]));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetGoodsInfoList", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查原销售交易流水是否已上传
        /// </summary>
        public static bool CheckOrderOnline_105(string orderNo, string storeId, out DateTime JZRQ, out string SKTNO, out int JLBH)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            // When no row is found the outs keep these defaults: JZRQ is the current time, SKTNO
            // is empty and JLBH is 0. Callers must test the returned bool rather than these
            // values.
            JZRQ = DateTime.Now;
            SKTNO = "";
            JLBH = 0;
            DataTable dt = null;
            DataTable dt1 = null;
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM POS_ORDER X WHERE  X.ORDERNO = :ORDERNO ");
                parameters = new { ORDERNO = orderNo };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                    JZRQ = DbUtils.GetDate(dt.Rows[0]["JZRQ"]);
                    SKTNO = DbUtils.GetString(dt.Rows[0]["SKTNO"]);
                    JLBH = DbUtils.GetInt(dt.Rows[0]["JLBH"]);
                }
                else
                {
                    strBuilder.Length = 0;
                    // This query runs only when POS_ORDER has no row for the ORDERNO.
                    strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM SKTPOS_ORDER X WHERE  X.ORDERNO = :ORDERNO");
                    parameters = new { ORDERNO = orderNo };
                    dt1 = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        JZRQ = DbUtils.GetDate(dt1.Rows[0]["JZRQ"]);
                        SKTNO = DbUtils.GetString(dt1.Rows[0]["SKTNO"]);
                        JLBH = DbUtils.GetInt(dt1.Rows[0]["JLBH"]);
                        blnSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckOrderOnline异常！", ex);
                // Errors are logged and the current blnSuccess is returned, so the outs may hold
                // either the defaults or values read before the failure.
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// 检查原销售交易流水是否已上传
        /// </summary>
        public static bool CheckOrderOnline_105(string sktno, string jlbh, string storeId, out DateTime JZRQ)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            JZRQ = DateTime.Now;
            DataTable dt = null;
            DataTable dt1 = null;
            try
            {
                //Check POSOFFLINE
                strBuilder.Length = 0;
                strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM POS_ORDER X WHERE  X.SKTNO = :SKTNO AND X.JLBH = :JLBH");
                parameters = new { SKTNO = sktno, JLBH = jlbh };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                    JZRQ = DbUtils.GetDate(dt.Rows[0]["JZRQ"]);
                }
                else
                {
                    strBuilder.Length = 0;
                    strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM SKTPOS_ORDER X WHERE X.SKTNO = :SKTNO AND X.JLBH = :JLBH");
                    parameters = new { SKTNO = sktno, JLBH = jlbh };
                    dt1 = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        JZRQ = DbUtils.GetDate(dt1.Rows[0]["JZRQ"]);
                        blnSuccess = true;
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckOrderOnline异常！", ex);
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// 检查原销售交易流水是否已上传
        /// </summary>
        public static bool CheckOrderOnline(string orderNo, string storeId, out DateTime JZRQ, out string SKTNO, out int JLBH)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            JZRQ = DateTime.Now;
            SKTNO = "";
            JLBH = 0;
            DataTable dt = null;
            DataTable dt1 = null;
            try
            {
                //Check POSOFFLINE
                strBuilder.Length = 0;
                strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM ORDERTOXSJL L,XSJL X WHERE  L.ORDERNO = :ORDERNO AND L.SKTNO = X.SKTNO AND L.JLBH = X.JLBH");
                parameters = new { ORDERNO = orderNo };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                    JZRQ = DbUtils.GetDate(dt.Rows[0]["JZRQ"]);
                    SKTNO = DbUtils.GetString(dt.Rows[0]["SKTNO"]);
                    JLBH = DbUtils.GetInt(dt.Rows[0]["JLBH"]);
                }
                else
                {
                    strBuilder.Length = 0;
                    // This query is reached only when the XSJL join returns no row, and the
                    // ORDERTOXSJL link must still exist for it to match.
                    strBuilder.Append("SELECT X.JZRQ,X.SKTNO,X.JLBH FROM ORDERTOXSJL L,SKTXSJL X WHERE  L.ORDERNO = :ORDERNO AND L.SKTNO = X.SKTNO AND L.JLBH = X.JLBH");
                    parameters = new { ORDERNO = orderNo };
                    dt1 = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        JZRQ = DbUtils.GetDate(dt1.Rows[0]["JZRQ"]);
                        SKTNO = DbUtils.GetString(dt1.Rows[0]["SKTNO"]);
                        JLBH = DbUtils.GetInt(dt1.Rows[0]["JLBH"]);
                        blnSuccess = true;
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckOrderOnline异常！", ex);
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// 检查订单是否已转销售开单
        /// </summary>
        public static bool CheckOrderToOpenOrder(string SKTNO, string JLBH, string storeId)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            DataTable dt = null;
            try
            {
                //Check POSOFFLINE
                strBuilder.Length = 0;
                strBuilder.Append("SELECT X.SKTNO,X.JLBH FROM ORDERTOXSJL L,XSJLC_MOBILE X WHERE  L.SKTNO = :SKTNO  AND L.JLBH = :JLBH AND L.SKTNO = X.SKTNO AND L.JLBH = X.JLBH");
                parameters = new { SKTNO = SKTNO, JLBH = JLBH };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckOrderOnline异常！", ex);
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// Computes the next JLBH for a SKTNO as the largest MAX(JLBH)+1 over POS_ORDER,
        /// SKTPOS_ORDER, XSJL and SKTXSJL. Each query runs with storeId as text for the store
        /// argument.
        /// </summary>
        public static long GetJLBH(string sktno, int storeId)
        {
            long pos_order_jlbh = 0;
            long sktpos_order_jlbh = 0;
            long xsjl_jlbh = 0;
            long sktxsjl_jlbh = 0;
            long max_jlbh = 0;

            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            DataTable dt = null;
            try
            {
                strBuilder.Length = 0;
                // Each table query returns its MAX(JLBH)+1, with NVL turning a table with no rows
                // into 0+1. The expression is passed through DbUtils.GetNvl before use.
                strBuilder.Append("select " + DbUtils.GetNvl("NVL(MAX(JLBH),0)+1") + " JLBH ");
                strBuilder.Append(" from POS_ORDER where SKTNO =:SKTNO");
                // POS_ORDER rows with STATUS 4 are left out of the maximum. The other three tables
                // are not filtered by status.
                strBuilder.Append(" and STATUS <> :STATUS");
                parameters = new { SKTNO = sktno, STATUS = 4 };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    pos_order_jlbh = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                }
            }
            catch (Exception ex)
            {
                // A failing query is logged and leaves its value at 0, so it drops out of the
                // maximum.
                LogHelper.Info("", "GetPOS_ORDER", ex.Message ?? "", "");
            }
            // The four results are folded one by one into max_jlbh with Math.Max, so the
            // order of the queries does not change the result.
            max_jlbh = Math.Max(pos_order_jlbh, max_jlbh);     //得到最大值

            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("select " + DbUtils.GetNvl("NVL(MAX(JLBH),0)+1") + " JLBH ");
                strBuilder.Append(" from SKTPOS_ORDER where SKTNO =:SKTNO");
                parameters = new { SKTNO = sktno };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    sktpos_order_jlbh = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetSKTPOS_ORDER", ex.Message ?? "", "");
            }
            max_jlbh = Math.Max(sktpos_order_jlbh, max_jlbh);     //得到最大值
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("select " + DbUtils.GetNvl("NVL(MAX(JLBH),0)+1") + " JLBH ");
                strBuilder.Append(" from XSJL where SKTNO =:SKTNO");
                parameters = new { SKTNO = sktno };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    xsjl_jlbh = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetXSJL", ex.Message ?? "", "");
            }
            max_jlbh = Math.Max(xsjl_jlbh, max_jlbh);     //得到最大值
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("select " + DbUtils.GetNvl("NVL(MAX(JLBH),0)+1") + " JLBH ");
                strBuilder.Append(" from SKTXSJL where SKTNO =:SKTNO");
                parameters = new { SKTNO = sktno };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    sktxsjl_jlbh = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetSKTXSJL", ex.Message ?? "", "");
            }
            max_jlbh = Math.Max(sktxsjl_jlbh, max_jlbh);     //得到最大值
            // For example, POS_ORDER gives 11, SKTPOS_ORDER gives 1 because it has no rows, XSJL
            // gives 16 and SKTXSJL fails with 0, so 16 is returned. If all four queries fail the
            // result is 0.
            return max_jlbh;
        }
        /// <summary>
        /// 获取原订单的收款机和流水编号
        /// </summary>
        /// <param name="oldorderno"></param>
        /// <param name="cashierNoOld"></param>
        /// <param name="flowNoOld"></param>
        /// <returns></returns>
        public static bool GetOldSktnoAndJlbh(string oldorderno, int storeId, out string cashierNoOld, out long flowNoOld)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            DataTable dt = null;
            cashierNoOld = "";
            flowNoOld = 0;
            string projectcode = "";
            try
            {
                projectcode = ConfigurationManager.AppSettings["PROJECTCODE"];
            }
            catch (Exception)
            {

                projectcode = "";
            }
            try
            {
                strBuilder.Length = 0;
                strBuilder.Append("select SKTNO,JLBH ");
                strBuilder.Append(" from POS_ORDER where ORDERNO =:ORDERNO");
                // In both tables only rows with STATUS 1 count as the original order, and a match
                // in POS_ORDER stops the search.
                strBuilder.Append(" and STATUS =1");
                parameters = new { ORDERNO = oldorderno };
                dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                if (dt != null && dt.Rows.Count > 0)
                {
                    flowNoOld = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                    cashierNoOld = DbUtils.GetString(dt.Rows[0]["SKTNO"]);
                }
                else
                {
                    strBuilder.Length = 0;
                    strBuilder.Append("select SKTNO,JLBH ");
                    strBuilder.Append(" from SKTPOS_ORDER where ORDERNO =:ORDERNO");
                    strBuilder.Append(" and STATUS =1");
                    parameters = new { ORDERNO = oldorderno };
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        flowNoOld = DbUtils.GetInt64(dt.Rows[0]["JLBH"]);
                        cashierNoOld = DbUtils.GetString(dt.Rows[0]["SKTNO"]);
                    }
                    else
                    {
                        // When neither table has the order, it is logged, the outs stay "" and 0,
                        // and the method returns false.
                        LogHelper.Info("", "GetOldSktnoAndJlbh:没有找到原订单", "", "");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetOldSktnoAndJlbh", ex.Message ?? "", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查流水是否重复
        /// </summary>
        public static bool CheckOrderXSJL(string sktno, long jlbh, string storeId = "-1")
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            try
            {
                //销售小票查询POSOFFLINE
                strBuilder.Length = 0;
                strBuilder.Append("SELECT 1 FROM XSJL WHERE  JLBH =:JLBH and SKTNO=:SKTNO");
                // JLBH is bound as int on SQL Server and as its decimal string on other databases.
                // The same parameters object is reused for the SKTXSJL query below.
                if (DbUtils.GetCurrentDbType() == CommonService.Utils.Db.DbType.SQLServer)
                {
                    parameters = new { JLBH = (int)jlbh, SKTNO = sktno };
                }
                else
                {
                    parameters = new { JLBH = jlbh.ToString(), SKTNO = sktno };
                }
                // storeId is "-1" when the caller omits it.
                DataTable dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                }
                else
                {
                    strBuilder.Length = 0;
                    strBuilder.Append("SELECT 1 FROM SKTXSJL WHERE  JLBH =:JLBH and SKTNO=:SKTNO");
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        blnSuccess = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and returned as false, which the caller cannot tell apart from
                // "no duplicate found".
                LogHelper.Error("CheckOrderXSJL异常！", ex);
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// 检查部类是否是销售门店的
        /// </summary>
        public static bool CheckDeptID(int deptid, int spid, string storeId, string storeIdVirtual)
        {
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            bool blnSuccess = false;
            DataTable dt = null;
            string projectcode = "";
            try
            {
                // AppSettings returns null for a missing key, which the IsNullOrEmpty tests below
                // handle. The catch covers errors while reading the configuration.
                projectcode = ConfigurationManager.AppSettings["PROJECTCODE"];
            }
            catch (Exception)
            {

                projectcode = "";
            }
            LogHelper.Info("", "CheckDeptID", "deptid=" + deptid + ",spid=" + spid + ",storeId=" + storeId, "");
            try
            {
                // A non-empty storeIdVirtual clears storeId. This removes the FDBH filter below
                // and, for projects other than TJJYB, sends an empty store argument to SelectAll.
                if (!string.IsNullOrEmpty(storeIdVirtual))
                {
                    //虚拟店铺暂时不用这个参数
                    storeId = "";
                }
                strBuilder.Length = 0;
                strBuilder.Append(" select 1 from bm m,gtsp g where m.deptid = g.DEPTID and g.SP_ID =:SP_ID  AND g.DEPTID =:DEPTID ");
                bool withoutStore;
                // The first matching rule decides whether to drop the FDBH filter: an empty
                // storeId drops it, no PROJECTCODE keeps it, SKP or KingR drops it, and otherwise
                // it is dropped only for TJJYB with storeIdVirtual other than "4". For example,
                // PROJECTCODE "SKP", storeId "12" and storeIdVirtual "" give no FDBH filter.
                if (string.IsNullOrEmpty(storeId))
                {
                    withoutStore = true;
                }
                else if (string.IsNullOrEmpty(projectcode))
                {
                    withoutStore = false;
                }
                else if (projectcode.Equals("SKP") || projectcode == ProjectCode.KingR.ToString())
                {
                    withoutStore = true;
                }
                else
                {
                    // storeId is non-empty at this point, so storeIdVirtual was null or empty. A
                    // null value makes Equals throw, and the catch turns that into false.
                    withoutStore = projectcode.Equals("TJJYB") && !storeIdVirtual.Equals("4");
                }
                if (withoutStore)
                {
                    parameters = new { SP_ID = spid, DEPTID = deptid };
                }
                else
                {
                    strBuilder.Append(" AND m.fdbh = :FDBH");
                    parameters = new { SP_ID = spid, DEPTID = deptid, FDBH = storeId };
                }
                // TJJYB runs the query with storeIdVirtual as the store argument. Other projects
                // pass storeId, which may have been cleared above.
                if (!string.IsNullOrEmpty(projectcode) && projectcode.Equals("TJJYB"))
                {
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeIdVirtual);
                }
                else
                {
                    dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeId);
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    blnSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("CheckDeptID异常！", ex);
                return blnSuccess;
            }
            return blnSuccess;
        }
        /// <summary>
        /// 取得BMDM
        /// </summary>
        public static bool CheckGoodsBM(R_PosGoodsItemInfo goods,int shopId, out MsgInfo msgInfo)
        {
            msgInfo = null;
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                object parameters = new object();
                strBuilder.Append("select W.DEPTID,B.BMDM from GTSP W,BM B where W.DEPTID=B.DEPTID and SP_ID =:SP_ID");
                parameters = new { shopId = shopId, SP_ID = goods.id };
                DataTable dt = DbHelper.SelectAll(strBuilder.ToString(), parameters);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used if the good is listed under several DEPTID
                    // values.
                    goods.deptId = DbUtils.GetInt(dt.Rows[0]["DEPTID"]);
                    goods.deptCode = DbUtils.GetString(dt.Rows[0]["BMDM"]);
                }
                else
                {
                    msgInfo = ErrorMsg.E2001("此商品不属于本店铺不能销售！");
                    return false;
                }

            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("CheckGoodsBM", "", ex, "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 把付款部分优惠金额记录按付款比例分摊到商品上
        /// </summary>
        /// <param name="ticketInfo"></param>
        public static void ProportionPreferentialMoneyToGoods(R_PosOrderInfo ticketInfo)
        {
            // There is nothing to spread without both payments and goods.
            if (ticketInfo.payList == null||ticketInfo.payList.Count<=0 || ticketInfo.goodsList == null || ticketInfo.goodsList.Count <= 0)
            {
                return;
            }
            // ProportionPaymentToGoods gives every goods line a fresh goodsPamentDataList and
            // fills it when payments exist. Once it has run, this method returns here and adds
            // nothing, so it must be called first when both are needed.
            if (ticketInfo.goodsList[0].goodsPamentDataList != null && ticketInfo.goodsList[0].goodsPamentDataList.Count > 0)
            {
                return;
            }
            int payPreferential = 0;
            int payTotal = 0;
            // payInfo.type must already be set, as GetSkfs does from SKFS. A null type throws
            // here, and this method has no catch.
            foreach (R_PosOrderPayItemInfo payInfo in ticketInfo.payList)
            {
                payTotal = payTotal + payInfo.money;
                // Types 3, 24 and 44 count as preferential payments and their sum is what gets
                // spread, while payTotal includes every payment.
                if (payInfo.type.Equals("3") || payInfo.type.Equals("24") || payInfo.type.Equals("44"))
                {
                    //因为积分支付不写入t_ajb_yh
                    payPreferential = payPreferential + payInfo.money;
                }
            }
            if (payPreferential == 0)
            {
                //无支付优惠跳过
                return;
            }
            if (payTotal == 0)
            {
                return;
            }
            // zkl is the preferential share of all payments, so 200 out of 1000 gives 0.2.
            double zkl = 0;
            if(payTotal!=0)
                zkl = payPreferential * 1.0 / payTotal;

            int prePrice = 0;
            int temp = 0;
            for (int i = 0; i <= ticketInfo.goodsList.Count - 1; i++)
            {
                R_PosGoodsItemInfo goods = ticketInfo.goodsList[i];
                // The last line takes payPreferential minus what has already been spread, so the
                // amounts added to all lines sum exactly to payPreferential despite rounding.
                if (i == ticketInfo.goodsList.Count - 1)
                {
                    temp = payPreferential - prePrice;
                    goods.preferentialAmount = goods.preferentialAmount + temp;
                    prePrice = payPreferential;
                }
                else
                {
                    // Every other line gets its amount, less any existing preferentialAmount,
                    // times zkl. With zkl 0.2, amount 600 and no prior preferentialAmount,
                    // RoundMoney(120) adds 120. If one last line follows, it receives 200 - 120 =
                    // 80.
                    temp = CommonUtils.RoundMoney((goods.amount - goods.preferentialAmount) * zkl);
                    goods.preferentialAmount = goods.preferentialAmount + temp;
                    prePrice = prePrice + temp;
                }
            }
        }
        /// <summary>
        /// 取门店的订单回流基础数据（营业员、收款员、VAL1..VAL4）。没有定义时返回true，baseInfo为null
        /// </summary>
        public static bool GetBaseInfo(string storeId, string arg2, out BaseInfo baseInfo, out MsgInfo msgInfo, string storeCode = "")
        {
            baseInfo = null;
            msgInfo = null;
            StringBuilder strBuilder = new StringBuilder();
            object parameters = new object();
            try
            {
                // Only the first DDHL_BASEINFO row for the store is read. storeCode, "" by
                // default, is passed as the third argument to SelectAll.
                strBuilder.Append("SELECT SALERID,CASHERID,VAL1,VAL2,VAL3,VAL4 FROM DDHL_BASEINFO WHERE FDBH = :FDBH");
                parameters = new { FDBH = storeId };
                DataTable dt = DbHelper.SelectAll(strBuilder.ToString(), parameters, storeCode);
                if (dt != null && dt.Rows.Count > 0)
                {
                    baseInfo = new BaseInfo();
                    baseInfo.salerId = DbUtils.GetString(dt.Rows[0]["SALERID"]);
                    baseInfo.casherId = DbUtils.GetString(dt.Rows[0]["CASHERID"]);
                    baseInfo.VAL1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);
                    baseInfo.VAL2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);
                    baseInfo.VAL3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);
                    baseInfo.VAL4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);
                }
            }
            catch (Exception ex)
            {
                // Only a failing query gives false, together with an E1002 message.
                LogHelper.Error("GetBaseInfo异常！", ex);
                msgInfo = ErrorMsg.E1002("获取订单回流基础数据", "", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 根据商品编码取商品ID和条码
        /// </summary>
        public static bool GetSpidAndBarcode(string code, out int spid, out string barcode)
        {
            spid = 0;
            barcode = "";
            try
            {
                // Looks up SPXX by SPCODE alone, with no store filter or store argument, and
                // returns the first row's SP_ID and BARCODE.
                DataTable dt = DbHelper.SelectAll("SELECT SP_ID,BARCODE FROM SPXX WHERE SPCODE = :SPCODE", new { SPCODE = code });
                if (dt == null || dt.Rows.Count <= 0)
                {
                    // With no row the result is false, spid 0 and barcode "", the same as on an
                    // error.
                    return false;
                }
                spid = DbUtils.GetInt(dt.Rows[0]["SP_ID"]);
                barcode = DbUtils.GetString(dt.Rows[0]["BARCODE"]);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetSpidAndBarcode异常！", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 取款台所在部门（SKT + BM）
        /// </summary>
        public static bool GetDeptidBySktno(string sktno, out string deptId, out string deptCode, out MsgInfo msgInfo)
        {
            deptId = "";
            deptCode = "";
            msgInfo = null;
            try
            {
                // The SKTNO's department comes from joining SKT to BM on DEPTID, and DEPTID is
                // returned as a string.
                DataTable dt = DbHelper.SelectAll("SELECT B.DEPTID,B.BMDM FROM SKT S,BM B WHERE S.DEPTID = B.DEPTID AND S.SKTNO = :SKTNO", new { SKTNO = sktno });
                if (dt == null || dt.Rows.Count <= 0)
                {
                    msgInfo = ErrorMsg.E2001("款台[" + sktno + "]未定义部门！");
                    return false;
                }
                deptId = DbUtils.GetString(dt.Rows[0]["DEPTID"]);
                deptCode = DbUtils.GetString(dt.Rows[0]["BMDM"]);
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("GetDeptidBySktno", "", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 根据商品编码取本门店（GTSP + BM）的商品ID
        /// </summary>
        public static bool GetSpid(string storeId, string code, out int spid)
        {
            spid = 0;
            try
            {
                // Unlike GetSpidAndBarcode, the code must belong to a GTSP department whose
                // BM.FDBH equals storeId. storeId is both bound and passed as the store argument.
                DataTable dt = DbHelper.SelectAll("SELECT S.SP_ID FROM SPXX S,GTSP G,BM M WHERE S.SP_ID = G.SP_ID AND G.DEPTID = M.DEPTID AND M.FDBH = :FDBH AND S.SPCODE = :SPCODE",
                    new { FDBH = storeId, SPCODE = code }, storeId);
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return false;
                }
                spid = DbUtils.GetInt(dt.Rows[0]["SP_ID"]);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetSpid异常！", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 按SKFS填写每个收款的类型和名称；收款方式不存在时返回false
        /// </summary>
        public static bool GetSkfs(string storeId, ref List<R_PosOrderPayItemInfo> payList, ref List<R_PosOrderYhkItemInfo> yhkList, ref List<R_PosGoodsItemInfo> goodsList)
        {
            try
            {
                // Each payment's id is looked up as an SKFS CODE, and its TYPE and NAME are
                // written back onto the item, where ProportionPreferentialMoneyToGoods later reads
                // the type. The first unknown code stops the loop with false, and items before it
                // stay updated.
                foreach (R_PosOrderPayItemInfo payInfo in payList)
                {
                    DataTable dt = DbHelper.SelectAll("SELECT NAME,TYPE FROM SKFS WHERE CODE = :CODE", new { CODE = payInfo.id }, storeId);
                    if (dt == null || dt.Rows.Count <= 0)
                    {
                        LogHelper.Info("", "GetSkfs", "收款方式不存在:" + payInfo.id, "");
                        return false;
                    }
                    payInfo.type = DbUtils.GetString(dt.Rows[0]["TYPE"]);
                    payInfo.name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetSkfs异常！", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 门店H_ORDER_SEQ的下一个值；门店没有此序列时返回""
        /// </summary>
        public static string GetNextval(string storeId)
        {
            try
            {
                // NEXTVAL FROM DUAL is Oracle sequence syntax, and the value is read back as text.
                // GetOrderNo calls CommonService.Utils.Common.CommonUtils.GetNextval, not this
                // method.
                DataTable dt = DbHelper.SelectAll("SELECT H_ORDER_SEQ.NEXTVAL AS NEXTVAL FROM DUAL", new object(), storeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return DbUtils.GetString(dt.Rows[0]["NEXTVAL"]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Info("", "GetNextval", ex.Message ?? "", "");
            }
            return "";
        }
        /// <summary>
        /// 款台的下一个记录编号（同GetJLBH），int
        /// </summary>
        public static bool GetMaxJLBH(string sktno, out int jlbh, string storeId)
        {
            int intStoreId;
            // A storeId that does not parse becomes 0, so GetJLBH queries with the store argument
            // "0".
            int.TryParse(storeId, out intStoreId);
            long maxJlbh = GetJLBH(sktno, intStoreId);
            // Values outside 1..int.MaxValue map to 0 and false. A 0 from GetJLBH after four
            // failed queries therefore reads as failure, while 16 gives jlbh 16 and true.
            jlbh = maxJlbh > 0 && maxJlbh <= int.MaxValue ? (int)maxJlbh : 0;
            return jlbh > 0;
        }
        /// <summary>
        /// 把每个收款按商品金额分摊到商品上（goodsPamentDataList），最后一个商品取余数
        /// </summary>
        public static void ProportionPaymentToGoods(R_PosOrderInfo ticketInfo)
        {
            if (ticketInfo.payList == null || ticketInfo.payList.Count <= 0 || ticketInfo.goodsList == null || ticketInfo.goodsList.Count <= 0)
            {
                return;
            }
            int goodsTotal = 0;
            // goodsTotal sums the line amounts, and every line's goodsPamentDataList is replaced
            // with an empty list. This discards earlier splits, so calling the method twice does
            // not double them.
            foreach (R_PosGoodsItemInfo goods in ticketInfo.goodsList)
            {
                goodsTotal = goodsTotal + goods.amount;
                goods.goodsPamentDataList = new List<R_PosGoodsPamentData>();
            }
            foreach (R_PosOrderPayItemInfo payInfo in ticketInfo.payList)
            {
                int payId;
                // A payment id that fails TryParse is stored as 0.
                int.TryParse(payInfo.id, out payId);
                int prePrice = 0;
                for (int i = 0; i <= ticketInfo.goodsList.Count - 1; i++)
                {
                    // temp starts as the remainder of the payment, which is the share the last
                    // line keeps.
                    int temp = payInfo.money - prePrice;
                    if (i < ticketInfo.goodsList.Count - 1)
                    {
                        // Every other line gets RoundMoney(amount * money / goodsTotal). Goods of
                        // 600 and 400 with a payment of 700 give 420, and then 700 - 420 = 280 for
                        // the last line. With goodsTotal 0 each earlier line gets 0 and the last
                        // line gets the whole payment.
                        temp = goodsTotal == 0 ? 0 : CommonUtils.RoundMoney(ticketInfo.goodsList[i].amount * (double)payInfo.money / goodsTotal);
                    }
                    prePrice = prePrice + temp;
                    // Each line ends up with one entry per payment, in payList order, carrying the
                    // payment id and that line's share in skje.
                    ticketInfo.goodsList[i].goodsPamentDataList.Add(new R_PosGoodsPamentData { id = payId, skje = temp });
                }
            }
        }
    }
}
