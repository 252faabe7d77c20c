/*
 * Static helpers for order handling: goods checks, a payment-code check, a store and till check,
 * an order date update, and identity and trip requests. The goods checks take the caller's goods
 * list and fill fields on its items in place. GetGoodsDeptIdList2 fills deptId from the goods id,
 * and GetGoodsDeptIdList3 picks only lines that already have a deptId, so running 2 before 3 lets
 * the second one fill codes for departments the first just set. Each check returns a bool, and
 * most also return a MsgInfo built by ErrorMsg. The identity and trip methods check request fields
 * and then pass the work to TaxOrderProc, InterFaceProc or TaxOrderDB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CommonService;
using CommonService.Utils.Db;
using CommonService.PubData;
using BaseService.Common;
using BaseService.Common.DB;
using BaseService.Common.Logic;
using OrderService.Data;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Order;
using OrderService.Common;
using CommonService.PubData.CYInterfaceData;

namespace OrderService.Proc
{
    /// <summary>
    /// 普通单使用的处理公共类
    /// </summary>
    public partial class OrderCommProc
    {
        #region 通用校验方法商品校验
        /// <summary>
        /// 查商品所在部门
        /// </summary>
        /// <param name="fdbh"></param>
        /// <param name="goodsList"></param>
        public static bool GetGoodsDeptIdList2(string fdbh, List<R_PosGoodsItemInfo> goodsList,
                                              out MsgInfo msgInfo)
        {
            // msgInfo is set only on the two false returns; on both true returns it stays null.
            msgInfo = null;
            try
            {
                // The lookup assigns this through its out parameter, so the dictionary created
                // here is replaced before it is read.
                Dictionary<int, int> goodsDeptList = new Dictionary<int, int>();
                // Used as a set: key and value are both the goods id, so ContainsKey drops
                // repeated ids and ParseToString reads the values.
                Dictionary<int, int> spidParams = new Dictionary<int, int>();

                // 只有POS传过来的商品才走校验，手机有自己的规则
                for (int i = 0; i < goodsList.Count; i++)
                {
                    // A line is collected only if it has no department yet (deptId zero or below)
                    // and a positive id; other lines are left as they are.
                    if (goodsList[i].deptId <= 0 && goodsList[i].id > 0)
                    {
                        if (!spidParams.ContainsKey(goodsList[i].id))
                        {
                            spidParams.Add(goodsList[i].id, goodsList[i].id);
                        }
                    }
                }
                // Only goods with a positive id and no department yet are collected, and each id
                // appears once. If every item already has a department, there is nothing to fill.
                if (spidParams.Count == 0)
                {
                    return true;
                }
                // Builds a comma list of the collected ids; for ids 1138 and 1189 it gives
                // "1138,1189", in the dictionary's enumeration order.
                string spidStr = ParseToString(spidParams);

                //取POS商品部门
                OrderSave.GetDeptIdListBySpid(fdbh, spidStr, out goodsDeptList);
                // An empty result is an error, but a partial one is not. Lines whose id is missing
                // from the map keep deptId at zero or below, and the method still returns true.
                if (goodsDeptList.Count > 0)
                {
                    // For each returned pair, every line with that id is updated, so several lines
                    // of the same item all get the department.
                    foreach (KeyValuePair<int, int> deptId in goodsDeptList)
                    {
                        for (int i = 0; i < goodsList.Count; i++)
                        {
                            if (deptId.Key.Equals(goodsList[i].id))
                            {
                                // Indexing by the line's id reads the same value as deptId.Value,
                                // because the key was just matched to that id.
                                goodsList[i].deptId = goodsDeptList[goodsList[i].id];
                            }
                        }
                    }
                }
                else
                {
                    msgInfo = ErrorMsg.E2001("未找到商品部门:[" + spidStr + "]");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the lookup, ends in false with a fixed
                // message; the exception detail is not kept.
                msgInfo = ErrorMsg.E2001("查商品所在部门_BYSP_ID失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查商品部门编码
        /// </summary>
        /// <param name="fdbh"></param>
        /// <param name="goodsList"></param>
        public static bool GetGoodsDeptIdList3(string fdbh, List<R_PosGoodsItemInfo> goodsList,
                                              out MsgInfo msgInfo)
        {
            // As in the method above, msgInfo is set only when returning false.
            msgInfo = null;
            try
            {
                // This is also replaced through the lookup's out parameter before it is read.
                Dictionary<int, string> deptLocationCodeList = new Dictionary<int, string>();
                // Key and value are both the department id, so each department is sent once
                // however many lines share it.
                Dictionary<int, int> deptParams = new Dictionary<int, int>();

                // 只有POS传过来的商品才走校验，手机有自己的规则
                for (int i = 0; i < goodsList.Count; i++)
                {
                    // Only lines with a positive deptId and an empty or null deptCode are
                    // collected, so the method depends on deptId being filled first.
                    if (goodsList[i].deptId > 0 && String.IsNullOrEmpty(goodsList[i].deptCode))
                    {
                        if (!deptParams.ContainsKey(goodsList[i].deptId))
                        {
                            deptParams.Add(goodsList[i].deptId, goodsList[i].deptId);
                        }
                    }
                }
                // Only lines that have a department id but no department code are collected. When
                // every line already has a code, there is nothing to fill.
                if (deptParams.Count == 0)
                {
                    return true;
                }
                // The list of department ids, such as "12,40", goes to the code lookup; the
                // callers here only pass positive values.
                string deptIdStr = ParseToString(deptParams);

                //取POS商品部门
                OrderSave.GetDeptCodeList(fdbh, deptIdStr, out deptLocationCodeList);
                // No codes at all is an error; departments missing from a partial result leave
                // their lines' deptCode empty, and the method still returns true.
                if (deptLocationCodeList.Count > 0)
                {
                    // Every line in that department gets the code, so lines sharing a department
                    // are filled together.
                    foreach (KeyValuePair<int, string> locationCode in deptLocationCodeList)
                    {
                        for (int i = 0; i < goodsList.Count; i++)
                        {
                            if (locationCode.Key.Equals(goodsList[i].deptId))
                            {
                                // Lookup by the line's deptId reads the same code as
                                // locationCode.Value, since the key equals that deptId.
                                goodsList[i].deptCode = deptLocationCodeList[goodsList[i].deptId];
                            }
                        }
                    }
                }
                else
                {
                    msgInfo = ErrorMsg.E2001("未找到商品部门:[" + deptIdStr + "]");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions give false with a fixed message and drop the exception detail.
                msgInfo = ErrorMsg.E2001("查商品所在部门_BY_DEPTID失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 将字典转换为字符串(Im成员使用 序号+商品代码 或 序号+商品编码)
        /// </summary>
        /// <param name="parameters">字典(key=序号,value=商品代码)</param>
        /// <returns>"1138,1189,1444"</returns>
        private static string ParseToString(Dictionary<int, int> parameters)
        {
            // Walks the dictionary and joins its values with commas. Keys are ignored.
            var pEnumerator = parameters.GetEnumerator();
            StringBuilder itemIds = new StringBuilder("");
            while (pEnumerator.MoveNext())
            {
                int itemId = pEnumerator.Current.Value;
                // Values at zero or below are skipped, so for values 5, 0 and 7 the builder holds
                // "5,7," and the final comma is cut to give "5,7". Both callers here check Count
                // first and add only positive ids, so the builder is never empty when they call.
                if (itemId > 0)
                {
                    itemIds.Append(itemId).Append(",");
                }
            }
            // 去掉最后一个,
            return itemIds.ToString().Substring(0, itemIds.Length - 1);
        }

        /// <summary>
        /// 将字典转换为字符串(商品ID、商品编码或商品条码)
        /// </summary>
        /// <param name="parameters">字典(key=value=商品ID/编码/条码)</param>
        /// <returns>"1138,1189,1444"，空字典返回""</returns>
        private static string ParseToString(Dictionary<string, string> parameters)
        {
            // Joins every value with commas, without filtering, so an empty string value would
            // give an empty entry between commas.
            var pEnumerator = parameters.GetEnumerator();
            StringBuilder itemIds = new StringBuilder("");
            while (pEnumerator.MoveNext())
            {
                itemIds.Append(pEnumerator.Current.Value).Append(",");
            }
            // 去掉最后一个,（空字典时没有）
            if (itemIds.Length > 0)
            {
                // Shortening Length drops the final comma, so "A,B," becomes "A,B". An empty
                // dictionary skips this and returns "".
                itemIds.Length = itemIds.Length - 1;
            }
            return itemIds.ToString();
        }

        /// <summary>
        /// 校验商品状态
        /// </summary>
        /// <param name="goodsList"></param>
        public static bool CheckGoodsStatusList(string fdbh, List<R_PosGoodsItemInfo> goodsList,
                                                out MsgInfo msgInfo)
        {
            // msgInfo is set only on the false paths: a line with a barred status, or an
            // exception.
            msgInfo = null;
            try
            {
                // The lookup's out parameter replaces this, and the result is read as a map from
                // goods id to status.
                Dictionary<int, int> goodsStatusList = new Dictionary<int, int>();
                // String keys, with key equal to value, make this a set of id strings joined by
                // the string overload of ParseToString.
                Dictionary<string, string> spidParams = new Dictionary<string, string>();

                // 只有POS传过来的商品才走校验，手机有自己的规则
                for (int i = 0; i < goodsList.Count; i++)
                {
                    // An int's ToString is never empty, so every line's id is collected, zero and
                    // negative included; repeated ids are dropped by the key check.
                    if (!String.IsNullOrEmpty(goodsList[i].id.ToString()))
                    {
                        if (!spidParams.ContainsKey(goodsList[i].id.ToString()))
                        {
                            spidParams.Add(goodsList[i].id.ToString(), goodsList[i].id.ToString());
                        }
                    }
                }
                // Ids are joined as "1138,1189"; an empty goods list gives "".
                string spidStr = ParseToString(spidParams);

                //取POS商品状态
                OrderSave.GetGoodsStatusList(fdbh, spidStr, out goodsStatusList);
                // Each returned status is copied to every line with that id. Lines whose id is not
                // returned keep the status they came in with, and that status is still checked
                // below.
                foreach (KeyValuePair<int, int> spStatus in goodsStatusList)
                {
                    for (int i = 0; i < goodsList.Count; i++)
                    {
                        if (spStatus.Key.Equals(goodsList[i].id))
                        {
                            goodsList[i].status = spStatus.Value;
                        }
                    }
                }

                // 校验商品状态
                foreach (R_PosGoodsItemInfo goodsInfo in goodsList)
                {
                    // Only status 0 and 3 pass. The first other status stops the check. For
                    // example, a line with id 1138 and status 2 returns false, with a message
                    // naming 1138 and 2.
                    if (goodsInfo.status != 0 && goodsInfo.status != 3)
                    {
                        msgInfo = ErrorMsg.E2001("商品[" + goodsInfo.id + "]状态为：[" + goodsInfo.status + "]，不能销售");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading or applying statuses gives false with a fixed
                // message.
                msgInfo = ErrorMsg.E2001("查商品状态失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 校验收款方式
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="payList"></param>
        /// <returns></returns>
        public static bool CheckSkfs(string storeId, List<R_PosOrderPayItemInfo> payList)
        {
            // Returns false when a code is not all digits, when no row comes back, when the count
            // does not match, or on an exception; msgInfo is not used here.
            StringBuilder sbSql = new StringBuilder();
            object sqlParam = new object();
            bool bSkfs = false;
            string payMethod = "";
            try
            {
                // Each code must be non-empty and made only of digits. The first bad code returns
                // false before any query, because the codes are written into the SQL IN list as
                // bare, unquoted text.
                for (int i = 0; i < payList.Count; i++)
                {
                    // 收款方式代码只允许数字
                    if (string.IsNullOrEmpty(payList[i].id) || !payList[i].id.All(char.IsDigit))
                    {
                        return false;
                    }
                    // Builds the IN list; for codes "1" and "5" it gives "1,5". A code sent on two
                    // lines appears twice in the list.
                    if (i != 0)
                    {
                        payMethod = payMethod + "," + payList[i].id;
                    }
                    else
                    {
                        payMethod = payList[i].id;
                    }
                }
                #region 校验smg_skfs表是否有改收款方式
                // The builder is new, so resetting its length only keeps the query text starting
                // from empty.
                sbSql.Length = 0;
                sbSql.Append(" SELECT COUNT(1) AS CNT ") ;
                sbSql.Append(" FROM SKFS WHERE CODE IN (" + payMethod + ") ");

                sqlParam = new
                {
                    payId = payMethod
                };
                // 查表 smg_skfs 
                DataTable dtSkfs = DbHelper.SelectAll(sbSql.ToString(), sqlParam,storeId);
                // When no row comes back, bSkfs keeps its starting false.
                if(dtSkfs != null && dtSkfs.Rows.Count >0 )
                {
                    // Example: pay lines "1", "1" and "5" have two distinct codes; when SKFS holds
                    // codes 1 and 5, CNT is 2, the counts match, and the method returns true.
                    int cnt = DbUtils.GetInt(dtSkfs.Rows[0]["CNT"]);
                    // The count of matching SKFS rows must equal the number of distinct payment
                    // codes, since the IN list matches a code sent on two lines only once.
                    if(cnt != payList.Select(p => p.id).Distinct().Count())
                    {
                        bSkfs = false;
                    }
                    else
                    {
                        bSkfs = true;
                    }
                }
                #endregion;
            }
            catch (Exception ex)
            {
                //异常捕获
                LogHelper.Error("GetSkfs异常！", ex);
                //返回异常
                return bSkfs;
            }
            return bSkfs;
        }

        /// <summary>
        /// 校验商品信息
        /// </summary>
        /// <param name="fdbh"></param>
        /// <param name="goodsList"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool CheckGoodsInfoList(string fdbh, List<R_PosGoodsItemInfo> goodsList,
                                              out MsgInfo msgInfo)
        {
            // msgInfo is set only when the list gives no key or an exception happens. A lookup
            // that matches nothing returns false with msgInfo still null.
            msgInfo = null;
            // Stays false until at least one line gets an id from the lookup, or until the lookup
            // by id returns any row.
            bool result = false;
            try
            {
                // Replaced by the lookup's out parameter. It is read as a map from the sent key
                // (code, barcode or id string) to goods id.
                Dictionary<string, int> goodsCodeList = new Dictionary<string, int>();
                Dictionary<string, string> codeParams = new Dictionary<string, string>();
                Dictionary<string, string> barcodeParams = new Dictionary<string, string>();
                Dictionary<string, string> spidParams = new Dictionary<string, string>();

                // Each line goes into just one set, picked by priority: code if present, else
                // barcode, else id. Repeated values are dropped by the key checks.
                for (int i = 0; i < goodsList.Count; i++)
                {
                    if (!String.IsNullOrEmpty(goodsList[i].code.ToString()))
                    {
                        if (!codeParams.ContainsKey(goodsList[i].code.ToString()))
                        {
                            codeParams.Add(goodsList[i].code.ToString(), goodsList[i].code.ToString());
                        }
                    }
                    else if (!string.IsNullOrEmpty(goodsList[i].barcode.ToString()))
                    {
                        if (!barcodeParams.ContainsKey(goodsList[i].barcode.ToString()))
                        {
                            barcodeParams.Add(goodsList[i].barcode.ToString(), goodsList[i].barcode.ToString());
                        }
                    }
                    else if (!String.IsNullOrEmpty(goodsList[i].id.ToString()))
                    {
                        if (!spidParams.ContainsKey(goodsList[i].id.ToString()))
                        {
                            spidParams.Add(goodsList[i].id.ToString(), goodsList[i].id.ToString());
                        }
                    }
                }

                string goodsCodes = "";
                string goodsBarcodes = "";
                string goodsIds = "";
                // Only one kind of key is sent, picked in the order ids, codes, barcodes, which
                // differs from the per-line order above. A list that mixes kinds is looked up only
                // by the kind picked here. For example, one line with code "A" and one with only
                // id 7 sends just "7".
                if (spidParams.Count > 0)
                {
                    goodsIds = ParseToString(spidParams);
                }
                else if (codeParams.Count > 0)
                {
                    goodsCodes = ParseToString(codeParams);
                }
                else if (barcodeParams.Count > 0)
                {
                    goodsBarcodes = ParseToString(barcodeParams);
                }
                else
                {
                    // Since every line falls into one of the three sets, this branch is reached
                    // only when goodsList is empty.
                    msgInfo = ErrorMsg.E2001("传入商品信息无效!");
                    return false;
                }

                //查询商品id
                OrderSave.GetGoodsInfoList(fdbh, goodsIds, goodsCodes, goodsBarcodes, out goodsCodeList);

                // When codes were sent, each line whose code equals a returned key gets that goods
                // id in place.
                if (!String.IsNullOrEmpty(goodsCodes))
                {
                    foreach (KeyValuePair<string, int> goodsCode in goodsCodeList)
                    {
                        for (int i = 0; i < goodsList.Count; i++)
                        {
                            // One match anywhere sets result to true, even when other lines found
                            // nothing and keep their old id.
                            if (goodsCode.Key.Equals(goodsList[i].code))
                            {
                                goodsList[i].id = goodsCode.Value;
                                result = true;
                            }
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(goodsBarcodes))
                {
                    // When barcodes were sent, matching works the same way on the barcode field.
                    foreach (KeyValuePair<string, int> goodsBarCode in goodsCodeList)
                    {
                        for (int i = 0; i < goodsList.Count; i++)
                        {
                            if (goodsBarCode.Key.Equals(goodsList[i].barcode))
                            {
                                goodsList[i].id = goodsBarCode.Value;
                                result = true;
                            }
                        }
                    }
                }
                else
                {
                    // A lookup by id succeeds when it found any of the ids.
                    result = goodsCodeList.Count > 0;
                }
            }
            catch (Exception ex)
            {
                // On an exception result is still false unless a line was already matched before
                // the throw, so this can return true with an error message set.
                msgInfo = ErrorMsg.E2001("查商品信息失败");
                return result;
            }
            return result;
        }

        /// <summary>
        /// 查询分店机器号是否有效
        /// </summary>
        /// <param name="ticketInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool CheckFdAndSktno(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            // Checks in two steps, store first and then till, using the store and till numbers
            // from the ticket.
            StringBuilder sbSql = new StringBuilder();

            #region 参数校验 为空校验
            // msgInfo is never set to anything but null here; the outcome is carried only by the
            // return value.
            msgInfo = null;
            // Starts false and becomes true only if each query it runs returns a row.
            bool bl = false;//分店号，机器号查询存在标识
            object sqlParam = new object();
            DataTable dtData = null;
            try
            {
                #region 查询是否存在分店
                sbSql.Length = 0;
                // The store must exist in FDDEF with FDLXDM equal to 2; the value is bound by name
                // from the anonymous object.
                sbSql.Append("SELECT 1 FROM FDDEF WHERE FDBH = :FDBH and FDLXDM = 2");
                sqlParam = new
                {
                    fdbh = ticketInfo.storeId
                };
                // A null table or one with no rows leaves bl false, which skips the till query and
                // returns false.
                dtData = DbHelper.SelectAll(sbSql.ToString(), sqlParam, ticketInfo.storeId);
                if (dtData != null && dtData.Rows.Count > 0)
                {
                    bl = true;
                }
                #endregion

                // The till query runs only after the store check passes. bl is reset first, so the
                // till query alone decides the result.
                if (bl)
                {
                    #region 查询是否存在机器号
                    bl = false;
                    sbSql.Length = 0;
                    // The till is matched on SKTNO only. The store number is passed just as the
                    // third argument to SelectAll.
                    sbSql.Append("SELECT 1 FROM SKT WHERE SKTNO = :SKTNO ");
                    sqlParam = new
                    {
                        sktno = ticketInfo.cashierNo
                    };
                    dtData = DbHelper.SelectAll(sbSql.ToString(), sqlParam, ticketInfo.storeId);
                    if (dtData != null && dtData.Rows.Count > 0)
                    {
                        bl = true;
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                //异常捕获
                LogHelper.Info("", "CheckFdAndSktno", ex.Message ?? "", "");
                // Exceptions are logged with their message and give false, so the caller cannot
                // tell an error from a missing store or till.
                return false;
            }
            #endregion
            return bl;
        }

        #endregion

        #region 订单相关操作方法
        /// <summary>
        /// 修改订单状态
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean Update_Order_Status(P_PosOrderSatus paramInfo, out MsgInfo msgInfo)
        {
            // msgInfo stays null on every true return. Each false return sets it, apart from
            // exceptions thrown outside the try block.
            msgInfo = null;
            StringBuilder sbSql = new StringBuilder();

            #region 参数校验 为空校验
            // Checks on the request run in order, and the first one that fails sets msgInfo and
            // returns false before anything is read from the database.
            if (string.IsNullOrEmpty(paramInfo.storeId))
            {
                msgInfo = ErrorMsg.E2001("请选择当前门店");
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.orderNum.ToString()))
            {
                msgInfo = ErrorMsg.E2001("请输入记录编号");
                return false;
            }
            // isTradeNo picks the lookup: 1 searches by LSH through POS_DDHL, and 0 searches by
            // SKTNO and JLBH.
            if (paramInfo.isTradeNo != 0 && paramInfo.isTradeNo != 1)
            {
                msgInfo = ErrorMsg.E2001("订单类别不对");
                return false;
            }
            // fhsj is optional. When present it must have 14 characters to match "yyyyMMddHHmmss"
            // later; a 14-character value that is not a valid date passes here and fails at
            // ParseExact inside the try.
            if (!string.IsNullOrEmpty(paramInfo.fhsj) && paramInfo.fhsj.Length != 14)
            {
                msgInfo = ErrorMsg.E2001("发货时间格式错误");
                return false;
            }
            #endregion

            #region 校验订单是否存在

            //获取项目编码
            string projectCode = SKTProc.GetProjectCode(paramInfo.cashierNo, "105");
            string orderNo = "";
            string sktno = "";
            int jlbh = 0;
            // Set from the FLAG column of the lookup, and later picks the table the update writes
            // to.
            int intFlag = 0; //正单 0   上传单 1
            int nStatus = 0; //订单状态

            try
            {
                //查找订单信息
                if (paramInfo.isTradeNo == 1)//流水号
                {
                    // The union tags rows from POS_ORDER with FLAG 0 and rows from SKTPOS_ORDER
                    // with FLAG 1. Only the first row returned is used.
                    sbSql.Length = 0;
                    sbSql.Append("select * FROM(");
                    sbSql.Append(" select B.SKTNO, B.JLBH,B.STATUS,0 FLAG From POS_DDHL A, POS_ORDER B Where A.SKTNO = B.SKTNO AND A.JLBH = B.JLBH AND A.LSH=:LSH");
                    sbSql.Append(" UNION ");
                    sbSql.Append(" select B.SKTNO,B.JLBH,B.STATUS,1 FLAG From POS_DDHL A, SKTPOS_ORDER B Where A.SKTNO = B.SKTNO AND A.JLBH = B.JLBH AND A.LSH=:LSH");
                    sbSql.Append(" )");
                    var sqlParamNew = new
                    {
                        lsh = paramInfo.orderNum.ToString()
                    };

                    //有正单查询正单
                    DataTable dtOrder = DbHelper.SelectAll(sbSql.ToString(), sqlParamNew);
                    if (dtOrder != null && dtOrder.Rows.Count > 0)
                    {
                        sktno = DbUtils.GetString(dtOrder.Rows[0]["sktno"]);
                        jlbh = DbUtils.GetInt(dtOrder.Rows[0]["JLBH"]);
                        intFlag = DbUtils.GetInt(dtOrder.Rows[0]["FLAG"]);
                        nStatus = DbUtils.GetInt(dtOrder.Rows[0]["STATUS"]);
                    }
                    // No row, an empty SKTNO or a JLBH of 0 counts as not found, and the method
                    // returns false with the order number in the message.
                    if (sktno == "" || jlbh == 0)
                    {
                        LogHelper.Info("Update_Order_Status", "未查到交易信息" + paramInfo.orderNum, "", "");
                        msgInfo = ErrorMsg.E2001("未查到此交易信息" + paramInfo.orderNum);
                        return false;
                    }
                }
                else//记录编号
                {

                    // The record-number lookup treats the request's cashierNo as SKTNO and
                    // orderNum as JLBH, and also reads ORDERNO for the update condition.
                    sbSql.Length = 0;
                    sbSql.Append("select * FROM(");
                    sbSql.Append(" select ORDERNO,SKTNO,JLBH,0 FLAG From POS_ORDER Where SKTNO=:SKTNO AND JLBH=:JLBH");
                    sbSql.Append(" UNION ");
                    sbSql.Append(" select ORDERNO,SKTNO,JLBH,1 FLAG From SKTPOS_ORDER Where SKTNO=:SKTNO AND JLBH=:JLBH");
                    sbSql.Append(" )");
                    // jlbh is bound as a string, while the update later binds the int read back
                    // from the row, turned into a string.
                    var sqlParamNew = new
                    {
                        sktno = paramInfo.cashierNo,
                        jlbh = paramInfo.orderNum.ToString(),
                    };

                    DataTable dtOrder = DbHelper.SelectAll(sbSql.ToString(), sqlParamNew);
                    if (dtOrder != null && dtOrder.Rows.Count > 0)
                    {
                        orderNo = DbUtils.GetString(dtOrder.Rows[0]["ORDERNO"]);
                        sktno = DbUtils.GetString(dtOrder.Rows[0]["sktno"]);
                        jlbh = DbUtils.GetInt(dtOrder.Rows[0]["JLBH"]);
                        intFlag = DbUtils.GetInt(dtOrder.Rows[0]["FLAG"]);
                    }
                    // Same not-found rule as the trade-number branch.
                    if (sktno == "" || jlbh == 0)
                    {
                        LogHelper.Info("Update_Order_Status", "未查到交易信息" + paramInfo.orderNum, "", "");
                        msgInfo = ErrorMsg.E2001("未查到此交易信息" + paramInfo.orderNum);
                        return false;
                    }
                }
                #region 总仓SKTNO:JLBH:ORDERNO:JZRQ这四个字段构成的一个唯一，当日第三次提货发货通知时根据此唯一把POS和总仓订单表里的营业日期置成第三次当天的日期

                #region 总仓
                // The date and dispatch time are rewritten only for project code "LANVEZO". For
                // every other project, the method only checks that the order exists and returns
                // true.
                if (!string.IsNullOrEmpty(projectCode) && projectCode == "LANVEZO")
                {
                    // dFhsj is written only when the request carries fhsj, since FHSJ=:FHSJ is
                    // added to the SQL under the same condition. Otherwise this default value is
                    // bound but not used.
                    DateTime dFhsj = DateTime.Now;
                    // The accounting date defaults to the one from the RCL day-close table.
                    // A jzrq supplied in the request takes its place and must be in "yyyyMMdd"
                    // form, or ParseExact throws and the catch returns false.
                    DateTime jzrq = OrderSave.getJZRQByRCL();
                    if (!string.IsNullOrEmpty(paramInfo.jzrq))
                    {
                        // ParseExact with a fixed numeric format; text that does not match throws,
                        // and the catch turns it into false.
                        jzrq = DateTime.ParseExact(paramInfo.jzrq, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    if (!string.IsNullOrEmpty(paramInfo.fhsj))
                    {
                        // Needs all 14 characters in "yyyyMMddHHmmss" form.
                        dFhsj = DateTime.ParseExact(paramInfo.fhsj, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    sbSql.Length = 0;
                    sbSql.Append("update ");
                    // FLAG 0 updates POS_ORDER and FLAG 1 updates SKTPOS_ORDER, so the row changed
                    // is in the table where it was found.
                    if (intFlag == 0)
                    {
                        sbSql.Append("POS_ORDER ");
                    }
                    else
                    {
                        sbSql.Append("SKTPOS_ORDER ");
                    }
                    // With fhsj and an order number, the full text is "update POS_ORDER set
                    // JZRQ=:JZRQ,FHSJ=:FHSJ where SKTNO=:SKTNO AND JLBH=:JLBH AND
                    // ORDERNO=:ORDERNO".
                    sbSql.Append("set JZRQ=:JZRQ");
                    if (!string.IsNullOrEmpty(paramInfo.fhsj))
                    {
                        sbSql.Append(",FHSJ=:FHSJ");
                    }
                    sbSql.Append(" where SKTNO=:SKTNO AND JLBH=:JLBH");
                    // The ORDERNO condition is added only when the lookup found an order number
                    // (isTradeNo 0); otherwise the update matches on till and record number alone.
                    if (!string.IsNullOrEmpty(orderNo))
                    {
                        sbSql.Append(" AND ORDERNO=:ORDERNO");
                    }
                    // The update uses the sktno and jlbh found by the lookup.
                    var sqlParamNew = new
                    {
                        JZRQ = jzrq,
                        FHSJ = dFhsj,
                        sktno = sktno,
                        jlbh = jlbh.ToString(),
                        orderNo = orderNo
                    };

                    // A result of zero or less is treated as failure: no row updated gives false
                    // with the order number in the message.
                    int rst = DbHelper.InsertOrUpdateSqlWithTran(sbSql.ToString(), sqlParamNew);
                    if (rst <= 0)
                    {
                        msgInfo = ErrorMsg.E2001("订单更新失败！" + paramInfo.orderNum);
                        return false;
                    }
                }
                #endregion

                #endregion
            }
            catch (Exception ex)
            {
                //异常捕获
                LogHelper.Info("Update_Order_Status", "", ex.ToString(), "");
                //返回异常
                msgInfo = ErrorMsg.E1002("修改订单状态", "", ex, "");
                // Any exception in the try gives false. This includes failed lookups, date parse
                // errors and update errors, and the message carries the exception.
                return false;
            }

            #endregion

            // Reached when the order exists and either the project code is not the one checked
            // above or the update changed at least one row.
            return true;
        }
        #endregion

        #region 身份及航班类common

        /// <summary>
        /// 绑定身份信息-CAAMS
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="orderIdentityInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean QueryAndBindIdentityInfo(string SMG_hyid, P_OrderIdentityInfo paramInfo,
                                                        out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            // Both out values are cleared first, so every early return leaves them null.
            orderIdentityInfo = null;
            msgInfo = null;
            // The request checks run in order, and the first one that fails returns false with its
            // own message.
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.ddly))
            {
                msgInfo = ErrorMsg.E1003("ddly", "订单来源无效");
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            // An id needs both a number and a positive type.
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0)
            {
                msgInfo = ErrorMsg.E1003("证件信息无效");
                return false;
            }

            // A passenger name is needed only when an order number is given.
            if (!string.IsNullOrEmpty(paramInfo.orderNo)
                && string.IsNullOrEmpty(paramInfo.passengerName))
            {
                msgInfo = ErrorMsg.E1003("顾客姓名无效");
                return false;
            }

            try
            {
                //CAAMS-------------------查询离岛卡-------------
                bool result = TaxOrderProc.QueryAndBindIdentityInfoNew(paramInfo, out orderIdentityInfo, out msgInfo);
                if (!result)
                {
                    orderIdentityInfo = null;
                    return false;
                }
            }
            catch (Exception ex)
            {
                orderIdentityInfo = null;
                // The message carries the order number and the exception.
                msgInfo = ErrorMsg.E1002("绑定身份信息" + paramInfo.orderNo, "", ex, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 修改航班信息
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="orderIdentityInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean ChangeOrderFlightInfo(string SMG_hyid, P_ChangeOrderFlightInfo paramInfo,
                                                        out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            // Both out values start null and stay null on every false return.
            orderIdentityInfo = null;
            msgInfo = null;

            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }

            #region 参数校验为空校验
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "门店号无效");
                return false;
            }

            // Old flight date and old flight number are both needed; if either is empty the
            // request is rejected.
            if (string.IsNullOrEmpty(paramInfo.oldFlightDate) || string.IsNullOrEmpty(paramInfo.oldFlightNo))
            {
                msgInfo = ErrorMsg.E1001("原航班信息");
                return false;
            }

            // The new flight needs both date and number in the same way.
            if (string.IsNullOrEmpty(paramInfo.flightDate) || string.IsNullOrEmpty(paramInfo.flightNo))
            {
                msgInfo = ErrorMsg.E1001("新航班信息");
                return false;
            }
            // An id number and a positive id type are needed, as in the identity binding above.
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0)
            {
                msgInfo = ErrorMsg.E1001("证件信息");
                return false;
            }
            #endregion
            try
            {
                //CAAMS-------------------修改航班-------------
                bool result = TaxOrderProc.ChangeOrderFlightInfoNew(paramInfo, out orderIdentityInfo, out msgInfo);
                if (!result)
                {
                    orderIdentityInfo = null;
                    return false;
                }
            }
            catch (Exception ex)
            {
                orderIdentityInfo = null;
                // An exception gives false with a message naming the order and carrying the
                // exception.
                msgInfo = ErrorMsg.E1002("修改航班信息！" + paramInfo.orderNo, "", ex, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询行程信息
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean QueryTripInfo(string SMG_hyid, P_OrderIdentityInfo paramInfo,
                                            out P_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            // The output is a new P_OrderIdentityInfo built from the trip lookup, not the request
            // object.
            orderIdentityInfo = null;
            msgInfo = null;
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            // Unlike identity binding, this also needs a passenger name.
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0 || string.IsNullOrEmpty(paramInfo.passengerName))
            {
                msgInfo = ErrorMsg.E1003("证件信息无效");
                return false;
            }
            //离岛行程信息
            if (paramInfo.leaveType < 0)
            {
                msgInfo = ErrorMsg.E1003("离岛行程信息无效");
                return false;
            }

            try
            {
                //获取行程信息
                P_TravelInfo travelInfo;
                // On false, msgInfo comes from QueryFlightInfo and the miss is logged under the
                // order number.
                if (!InterFaceProc.QueryFlightInfo(paramInfo, out travelInfo, out msgInfo))
                {
                    LogHelper.Info(paramInfo.orderNo + "没有查询到行程信息！", "");
                    return false;
                }
                // A true result with no travel record is still an error, reported as a failure to
                // parse the flight data.
                if (travelInfo == null)
                {
                    msgInfo = ErrorMsg.E2001("查询顾客航班信息解析出错！");
                    return false;
                }

                // Each output field is copied from the travel record. Both flightDate and
                // leaveDate take travelDate, and idNo takes the record's certNo.
                orderIdentityInfo = new P_OrderIdentityInfo();
                orderIdentityInfo.flightNo = travelInfo.travelNo;
                orderIdentityInfo.flightDate = travelInfo.travelDate;
                orderIdentityInfo.leaveDate = travelInfo.travelDate;
                orderIdentityInfo.flightCabin = travelInfo.depPort;
                orderIdentityInfo.depPort = travelInfo.depPort;
                orderIdentityInfo.arrPort = travelInfo.arrPort;
                orderIdentityInfo.passengerName = travelInfo.pasName;
                orderIdentityInfo.idNo = travelInfo.certNo;
            }
            catch (Exception ex)
            {
                // The output is cleared on an exception, so a half-filled object is never
                // returned.
                orderIdentityInfo = null;
                msgInfo = ErrorMsg.E1002("顾客行程信息查询失败！", "", ex, "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 抓取行程信息
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean QueryCustomerTripInfo(string SMG_hyid, P_OrderIdentityInfo paramInfo,
                                                    out MsgInfo msgInfo)
        {
            // Only msgInfo is returned; the trip data found goes into paramInfo, which is passed
            // to TaxOrderDB.
            msgInfo = null;
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            //校验证件号或手机号
            if (string.IsNullOrEmpty(paramInfo.idNo) && string.IsNullOrEmpty(paramInfo.phone))
            {
                msgInfo = ErrorMsg.E1003("证件信息无效");
                return false;
            }

            try
            {
                //获取行程信息
                int storeCode = int.Parse(paramInfo.storeCode);
                // No trip found gives false with a fixed not-found message and a log line naming
                // the order.
                if (!TaxOrderDB.QueryOrderCertificateInfo(storeCode, paramInfo))
                {
                    LogHelper.Info(paramInfo.orderNo + "没有查询到行程信息！", "");
                    msgInfo = ErrorMsg.E2001("没有查到行程信息！");
                    return false;
                }
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("顾客行程信息查询失败！", "", ex, "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查顾客行程信息
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean CheckTripInfo(string SMG_hyid, P_OrderIdentityInfo paramInfo,
                                            out MsgInfo msgInfo)
        {
            // Returns true only when the checks pass and InterFaceProc.CheckFlightInfo agrees.
            msgInfo = null;
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            // The id number, a positive id type and the passenger name are all needed.
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0 || string.IsNullOrEmpty(paramInfo.passengerName))
            {
                msgInfo = ErrorMsg.E1003("证件信息无效", "证件信息无效");
                return false;
            }
            // A leave date and a flight number are needed, and leaveType must be zero or more.
            if (string.IsNullOrEmpty(paramInfo.leaveDate) || paramInfo.leaveType < 0 || string.IsNullOrEmpty(paramInfo.flightNo))
            {
                msgInfo = ErrorMsg.E1003("航班信息无效");
                return false;
            }

            try
            {
                //获取行程信息
                if (!InterFaceProc.CheckFlightInfo(paramInfo, out msgInfo))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("顾客行程信息检查失败！", "", ex, "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the request, then asks TaxOrderProc.Query_KAB_ED_Info for the customer's data
        /// with its last argument set to false. The identity result is returned only on success,
        /// and on every false return it is null.
        /// </summary>
        public static Boolean QueryKAB_EDInfo(string SMG_hyid, P_OrderIdentityInfo paramInfo,
                                                out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            // Holds the callee's result; the method returns true or false directly rather than
            // returning this.
            bool result = false;
            orderIdentityInfo = null;
            msgInfo = null;
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0)
            {
                msgInfo = ErrorMsg.E1003("证件信息无效");
                return false;
            }

            try
            {
                //-------------------查询顾客额度-------------
                result = TaxOrderProc.Query_KAB_ED_Info(paramInfo, out orderIdentityInfo, out msgInfo, false);
                if (!result)
                {
                    orderIdentityInfo = null;
                    return false;
                }
            }
            catch (Exception ex)
            {
                orderIdentityInfo = null;
                msgInfo = ErrorMsg.E1002("查询顾客额度", "", ex, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取分货单号
        /// </summary>
        /// <param name="SMG_hyid"></param>
        /// <param name="paramInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static Boolean GetSortNo(string SMG_hyid, R_OrderIdentityInfo paramInfo, out MsgInfo msgInfo)
        {
            // msgInfo is set on every false return, from the checks here or from GetTHDH_FHDH.
            msgInfo = null;
            if (paramInfo == null)
            {
                msgInfo = ErrorMsg.E1004();
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.storeCode))
            {
                msgInfo = ErrorMsg.E1003("storeCode", "分店编号无效");
                return false;
            }
            if (string.IsNullOrEmpty(paramInfo.idNo) || paramInfo.idType <= 0)
            {
                msgInfo = ErrorMsg.E1003("证件信息无效");
                return false;
            }
            // A flight number is needed and leaveType must be zero or more.
            if (string.IsNullOrEmpty(paramInfo.flightNo) || paramInfo.leaveType < 0)
            {
                msgInfo = ErrorMsg.E1003("行程信息无效");
                return false;
            }

            try
            {
                // leaveDate is only checked for being readable as a date, and the parsed value is
                // discarded. Convert.ToDateTime is not an exact-format parse, so this pattern
                // guides the parse rather than fixing the accepted forms.
                System.Globalization.DateTimeFormatInfo dtformat = new System.Globalization.DateTimeFormatInfo();
                dtformat.ShortDatePattern = "yyyy-MM-dd hh:mm:ss";
                Convert.ToDateTime(paramInfo.leaveDate, dtformat);
            }
            catch
            {
                // Empty or unreadable leave dates end here with an invalid-date message.
                msgInfo = ErrorMsg.E1003("离岛时间无效");
                return false;
            }

            try
            {
                //CAAMS-------------------获取分货号-------------
                if (!TaxOrderDB.GetTHDH_FHDH(int.Parse(paramInfo.storeCode), paramInfo.orderNo,
                                                    paramInfo, out msgInfo))
                {
                    // On false, msgInfo is the one set by GetTHDH_FHDH.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the caller gets a fixed message without the
                // exception detail.
                LogHelper.Error("获取分货号", ex);
                msgInfo = ErrorMsg.E2001("获取分货单号异常！");
                return false;
            }
            return true;
        }

        #endregion
    }
}
