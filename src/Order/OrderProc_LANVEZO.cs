/*
 * Validates and saves point-of-sale orders that arrive from outside channels. Project-specific
 * rules are picked by a project code looked up from the cashier number and version.
 * SavePosOrderAndCRM is the main path. It normalises the incoming R_PosOrderInfo in place, checks
 * amounts and duplicates, assigns a flow number and an order number, and sets the accounting date.
 * It then may register the transaction with CRM, saves through a version-specific OrderCommProc
 * method, and confirms the CRM transaction. One request object passes through every stage, so
 * later checks read values that earlier stages wrote, and the stages must keep their order.
 * CheckFP_LANVEZO and SaveORDER_PAY_Coupon are standalone helpers: one checks accounting methods
 * and the other writes coupon payment rows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using BaseService.Common;
using CommonService;
using CommonService.CrmData;
using CommonService.PubData;
using CommonService.Utils;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CrmService.Data;
using CrmService.Deal;
using OrderService.Data;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Proc;
using CrmService.Query;
using DataProvider;
using BaseService.Common.DB;

namespace OrderService.Order
{
    /// <summary>
    /// Has only static members and no fields, so each call works only on its arguments and the
    /// database.
    /// </summary>
    public class OrderProc_LANVEZO
    {
        /// <summary>
        /// 校验核算方式
        /// </summary>
        /// <param name="storeId">门店编号</param>
        /// <param name="orderNo">单据号</param>
        /// <param name="flag">0销售单，1使客套单</param>
        /// <returns></returns>
        public static bool CheckFP_LANVEZO(string storeId, string orderNo, int flag)
        {
            // Returns true only when the query returns a row whose count is 0, meaning none of the
            // order's goods has HSFS 5. A non-zero count, a null table, no rows or an exception
            // all give false. flag 1 reads SKTORDER_ITEM, and any other value reads ORDER_ITEM.
            StringBuilder sbSql = new StringBuilder();
            Object selectParameters = new Object();

            try
            {
                sbSql.Length = 0;
                // COUNT over the join counts matching lines, not distinct goods, so an order with
                // two lines of HSFS 5 gives SL 2.
                sbSql.Append(" SELECT COUNT(X.HSFS) SL FROM  ");
                // Only the table name changes with flag, and it comes from one of two fixed
                // literals. The rest of the statement is the same for both tables.
                if (flag == 1)
                {
                    sbSql.Append(" SKTORDER_ITEM A ,");
                }
                else
                {
                    sbSql.Append(" ORDER_ITEM A ,");
                }
                // The order number is bound as the :ORDERNO parameter rather than concatenated.
                // The join on SP_ID limits the count to lines whose goods have an SPXX row.
                sbSql.Append(" SPXX X WHERE A.SP_ID= X.SP_ID AND A.ORDERNO=:ORDERNO AND X.HSFS=5");
                selectParameters = new { ORDERNO = orderNo };

                DataTable dtTmp = DbHelper.SelectAll(sbSql.ToString(), selectParameters);
                // A null table or an empty result falls through to the final false, the same
                // answer as a non-zero count.
                if (dtTmp != null && dtTmp.Rows.Count > 0)
                {
                    // DbUtils.GetInt converts the SL cell. Example: SL 0 returns true here; SL 3
                    // skips this return and ends at the false below.
                    int count = DbUtils.GetInt(dtTmp.Rows[0]["SL"]);
                    if (count == 0)
                    {
                        //不存在5支付的核算方式
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // A query error is logged and reported as false, so callers get the same answer as
                // for an order that has an HSFS 5 line.
                LogHelper.Error("检查核算方式异常！", e);
                return false;
            }

            return false;
        }

        /// <summary>
        /// 保存优惠券（一单多券）。优化流水次数.
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="ticketInfo"></param>
        public static bool SaveORDER_PAY_Coupon(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo)
        {
            // Starts true and stays true unless an insert affects a row count other than one or an
            // exception is raised. An empty couponList therefore returns true with no rows
            // written.
            bool result = true;

            try
            {
                StringBuilder sbSql = new StringBuilder();
                Object selectParameters = new Object();
                // One INSERT per coupon, in list order. INX is the list position, so three coupons
                // get INX 0, 1 and 2 within the order.
                for (int i = 0; i <= ticketInfo.couponList.Count - 1; i++)
                {
                    // A missing payid is taken from the first payment. An empty or null payList
                    // makes this index throw, and the catch below turns that into false.
                    if (string.IsNullOrEmpty(ticketInfo.couponList[i].payid))
                    {
                        ticketInfo.couponList[i].payid = ticketInfo.payList[0].id;
                    }

                    // Coupons without a type default to "13". Both defaults are written back into
                    // the caller's coupon objects, so the caller sees the filled values after the
                    // call.
                    if (string.IsNullOrEmpty(ticketInfo.couponList[i].paytype))
                    {
                        ticketInfo.couponList[i].paytype = "13";
                    }

                    // The builder is cleared each pass because the same statement text is rebuilt
                    // on every iteration.
                    sbSql.Length = 0;
                    sbSql.Append("insert into ORDER_PAYMENT_DETAIL(ORDERNO,INX,SKFS,SKTNO,JLBH,JYSJ,LX,JYTYPE,SKJE,YHJE,YHJE_SHOP,YHID,KH,CKH,PZH,LSH,STATUS,GUID,ISREPEAT,WBDDH,SHDDH,ORDERSTATUS");
                    sbSql.Append(")");
                    sbSql.Append("values (:ORDERNO,:INX,:SKFS,:SKTNO,:JLBH,:JYSJ,:LX,:JYTYPE,:SKJE,:YHJE,:YHJE_SHOP,:YHID,:KH,:CKH,:PZH,:LSH,:STATUS,:GUID,:ISREPEAT,:WBDDH,:SHDDH,:ORDERSTATUS");
                    sbSql.Append(")");

                    // Only the order number, the position, pay id, cashier, flow number, sale
                    // time, type, amount and coupon code vary per row. The other columns get fixed
                    // zero or empty values. SHDDH gets a fresh GUID in "N" format (32 hex digits,
                    // no dashes), so each row has its own value.
                    selectParameters = new
                    {
                        ORDERNO = ticketInfo.orderNo,
                        INX = i,
                        SKFS = ticketInfo.couponList[i].payid,
                        SKTNO = ticketInfo.cashierNo,
                        JLBH = ticketInfo.flowNo.ToString(),
                        JYSJ = ticketInfo.saleTime,
                        LX = ticketInfo.couponList[i].paytype, // 对应收款方式类型-13券
                        JYTYPE = 0,
                        SKJE = CommonUtils.MoneyToString(ticketInfo.couponList[i].money),
                        YHJE = 0,
                        YHJE_SHOP = 0,
                        YHID = "",
                        KH = ticketInfo.couponList[i].code,
                        CKH = "",
                        PZH = "",
                        LSH = "",
                        STATUS = "",
                        GUID = "",
                        ISREPEAT = 1,
                        WBDDH = 0,
                        SHDDH = System.Guid.NewGuid().ToString("N"),
                        ORDERSTATUS = 1

                    };
                    // The insert runs through the caller's _dataProvider instead of opening its
                    // own access, so the caller chooses the connection it runs on.
                    int affectedRows = DbHelper.InsertOrUpdateSql(_dataProvider, sbSql.ToString(), selectParameters);
                    // The first insert that does not report exactly one affected row stops the
                    // loop. Coupons after it are not attempted, and rows already inserted are not
                    // removed here.
                    if (affectedRows != 1)
                    {
                        LogHelper.Info("SaveORDER_PAY_Coupon保存失败!" + affectedRows, "");

                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including a null couponList or a null ticketInfo, is logged and
                // turned into a false result.
                LogHelper.Error("SaveORDER_PAY_Coupon保存异常！", e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns true when the order is saved, or is found already saved for most projects, and
        /// fills res with the cashier, flow number and accounting date. Returns false when the
        /// order is refused, usually with msgInfo explaining why. The request is changed in place
        /// throughout, so a caller that reuses ticketInfo afterwards sees the defaults and the
        /// server-assigned numbers. The order of steps matters: validation, duplicate checks,
        /// numbering, order number, accounting date, CRM upload, save, then CRM confirmation.
        /// </summary>
        public static bool SavePosOrderAndCRM(R_PosOrderInfo ticketInfo, out R_SaveOrder res, out MsgInfo msgInfo)
        {
            // res is created before any check, so every return, including early refusals, hands
            // back a non-null object.
            res = new R_SaveOrder();
            msgInfo = null;
            string errInfo = "";
            string hiscrmlog = "";
            // Holds the store sequence value as text. Empty means the lookup gave nothing, and
            // numbering falls back to a per-cashier number.
            string nextSeqValue = "";
            // Stays 0 unless a CRM upload or a 705 xfjlId supplies an id. A value of 0 skips CRM
            // confirmation after the save.
            int serverBillId = 0;
            // Reused for several unrelated results in turn: duplicate hits, base-info fetches, the
            // ISSZCP setting and the save result. Each reader depends on the last assignment above
            // it.
            bool bln = false;

            // The project code drives most branches below. A null or empty code runs none of the
            // project-specific branches, and every comparison first tests for emptiness.
            string strProjectCode = SKTProc.GetProjectCode(ticketInfo.cashierNo, ticketInfo.version);

            try
            {
                //客户转第三方平台，没有任何关联表，需要收款员
                if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.LANVEZO.ToString()))
                {
                    // For LANVEZO the version is forced to "105" before any version check below.
                    // This sends the order down the 105 numbering, order number and save paths
                    // whatever the caller sent.
                    ticketInfo.version = "105";
                    // A fixed placeholder accounting date. The LANVEZO accounting-date branch
                    // further down sets the same value again and puts the cashier's POS date into
                    // ysrq.
                    ticketInfo.jzrq = Convert.ToDateTime("2008/01/01");
                    // checkFlow 1 skips the server-side flow-number assignment below, so the
                    // caller's flowNo is kept and used for the duplicate check by cashier and flow
                    // number.
                    ticketInfo.checkFlow = 1; //校验小票号
                    // Any saler list from the caller is replaced by a single entry whose
                    // personCode is personID. Because the list is then non-null, the base-info
                    // step below does not build one.
                    ticketInfo.salerInfoList = new List<R_PosOrderSalerItemInfo>();
                    R_PosOrderSalerItemInfo itemSaler = new R_PosOrderSalerItemInfo();
                    itemSaler.personCode = ticketInfo.personID;
                    ticketInfo.salerInfoList.Add(itemSaler);

                    if (ticketInfo.goodsList != null)
                    {
                        // crmInx copies inx as text. For a negative total, inx_old also copies
                        // inx.
                        foreach (R_PosGoodsItemInfo goodsItem in ticketInfo.goodsList)
                        {
                            goodsItem.crmInx = goodsItem.inx.ToString();
                            if (ticketInfo.totalMoney < 0)
                            {
                                goodsItem.inx_old = goodsItem.inx;
                            }
                        }
                    }

                    //点券，收款类型为23，25，优惠券信息在payment表 ，使客单需求
                    bool hasCoupon = false;
                    // Payments with id 23 or 25 mark the order as using coupons. Payments with no
                    // type take their id as type, and that is written back into the caller's list.
                    if (ticketInfo.payList != null)
                    {
                        foreach (R_PosOrderPayItemInfo payInfo in ticketInfo.payList)
                        {
                            if (payInfo.id == "23" || payInfo.id == "25")
                            {
                                hasCoupon = true;
                            }
                            if (string.IsNullOrEmpty(payInfo.type))
                            {
                                payInfo.type = payInfo.id;
                            }
                        }
                    }
                    // Coupon payments and the coupon list must agree both ways. Coupon payment ids
                    // without a coupon list are refused, and so is a coupon list without coupon
                    // payment ids.
                    if (hasCoupon)
                    {
                        if (ticketInfo.couponList == null || ticketInfo.couponList.Count <= 0)
                        {
                            msgInfo = ErrorMsg.E2001("用券信息不能为空！因为存在券的收款方式");

                            return false;
                        }
                    }
                    else
                    {
                        if (ticketInfo.couponList != null && ticketInfo.couponList.Count > 0)
                        {
                            msgInfo = ErrorMsg.E2001("不存在券的收款方式但存再用券信息！");

                            return false;
                        }
                    }
                }

                OrderService.Data.BaseInfo tmpBaseInfo = null;
                bool blnHasCashierNoOld = false;
                int intCashierNoOld = 0;
                // For ddly 7 or 5, when CommonUtils.CheckVersionBig("1.22") holds, store base info
                // supplies the cashier, the saler and a default cashier number. A missing fetch,
                // record, salerId or casherId refuses the order.
                if (CommonUtils.CheckVersionBig("1.22") && (ticketInfo.ddly == 7 || ticketInfo.ddly == 5))
                {
                    bool gotBaseInfo;
                    // SELMELIA passes storeCode as an extra argument. Every other project uses the
                    // call without it.
                    if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SELMELIA.ToString()))
                    {
                        gotBaseInfo = OrderSave.GetBaseInfo(ticketInfo.storeId, "", out tmpBaseInfo, out msgInfo, ticketInfo.storeCode);
                    }
                    else
                    {
                        gotBaseInfo = OrderSave.GetBaseInfo(ticketInfo.storeId, "", out tmpBaseInfo, out msgInfo);
                    }
                    // A failed fetch returns false with whatever msgInfo GetBaseInfo set, without
                    // adding its own message.
                    if (!gotBaseInfo)
                    { return false; }
                    if (tmpBaseInfo == null)
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流基础数据!");
                        return false;
                    }
                    if (string.IsNullOrEmpty(tmpBaseInfo.salerId))
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流的营业员!");
                        return false;
                    }
                    if (string.IsNullOrEmpty(tmpBaseInfo.casherId))
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流的收款员");
                        return false;
                    }
                    // The cashier from base info always overwrites personID here, even one set
                    // earlier for LANVEZO.
                    ticketInfo.personID = tmpBaseInfo.casherId;
                    // Only an empty cashierNo is replaced by VAL1. For a negative total, the
                    // original-cashier field also gets VAL1, so the return is booked against that
                    // cashier too.
                    if (string.IsNullOrEmpty(ticketInfo.cashierNo))
                    {
                        ticketInfo.cashierNo = tmpBaseInfo.VAL1;
                        if (ticketInfo.totalMoney < 0)
                        {
                            ticketInfo.cashierNoOld = tmpBaseInfo.VAL1;
                        }
                    }
                    // A one-entry saler list is built only when none exists. For LANVEZO the list
                    // made above is kept, so salerId and VAL2 are not applied there.
                    if (ticketInfo.salerInfoList == null)
                    {
                        ticketInfo.salerInfoList = new List<R_PosOrderSalerItemInfo>();
                        R_PosOrderSalerItemInfo itemSaler = new R_PosOrderSalerItemInfo();
                        itemSaler.tickInx = 0;
                        // TryParse leaves personId at 0 when salerId is not numeric, and the order
                        // is not refused.
                        int.TryParse(tmpBaseInfo.salerId, out itemSaler.personId);
                        itemSaler.personDeptId = tmpBaseInfo.VAL2;
                        ticketInfo.salerInfoList.Add(itemSaler);
                    }

                    if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SELMELIA.ToString()))
                    {
                        // For SELMELIA, VAL3 "Y" plus a non-empty VAL4 sets these two locals.
                        // Nothing after this point reads them.
                        if (!string.IsNullOrEmpty(tmpBaseInfo.VAL3) && tmpBaseInfo.VAL3.Equals("Y")
                        && !string.IsNullOrEmpty(tmpBaseInfo.VAL4)) //包含退货标记勾选 并且标记类型为原小票号
                        {
                            blnHasCashierNoOld = true;
                            int.TryParse(tmpBaseInfo.VAL4, out intCashierNoOld);
                        }
                    }

                }

                // Runs only for SOLVEVAN and before the general input checks. It refuses a repeat,
                // checks the referenced original order, and fills missing goods ids and barcodes.
                if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                {
                    //判断线上订单是否已经保存过。防止重复保存。
                    DateTime timeSaleTime;
                    string cashierNo;
                    int flowNo;
                    // For SOLVEVAN a resubmitted order number is refused outright. The general
                    // duplicate check further down instead returns success for some versions.
                    if (OrderSave.CheckOrderOnline(ticketInfo.orderNo, ticketInfo.storeId, out timeSaleTime, out cashierNo, out flowNo))
                    {
                        msgInfo = ErrorMsg.E2001("此订单已保存，请勿重复提交！");

                        return false;
                    }

                    //校验原线上订单单据号
                    if (!string.IsNullOrEmpty(ticketInfo.oldOrderNo))
                    {
                        DateTime oldSaleTime;
                        string oldCashierNo;
                        int oldFlowNo;
                        if (!OrderSave.CheckOrderOnline(ticketInfo.oldOrderNo, ticketInfo.storeId, out oldSaleTime, out oldCashierNo, out oldFlowNo))
                        {
                            msgInfo = ErrorMsg.E2001("未查询到原订单信息，请检查！");

                            return false;
                        }

                        if (ticketInfo.flowNoOld <= 0)
                        {
                            ticketInfo.flowNoOld = oldFlowNo;
                        }

                        if (string.IsNullOrEmpty(ticketInfo.cashierNoOld))
                        {
                            ticketInfo.cashierNoOld = oldCashierNo;
                        }

                        if (ticketInfo.flowNoOld != oldFlowNo || ticketInfo.cashierNoOld != oldCashierNo)
                        {
                            msgInfo = ErrorMsg.E2001("原订单信息与传入参数不符，请检查！");

                            return false;
                        }
                    }

                    // goodsList is read here before the general empty-list check below, so for
                    // SOLVEVAN a null list throws rather than returning an error message.
                    for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                    {
                        // A missing crmInx defaults to the line's inx as text, matching what
                        // LANVEZO does for every line.
                        if (string.IsNullOrEmpty(ticketInfo.goodsList[i].crmInx))
                        {
                            ticketInfo.goodsList[i].crmInx = ticketInfo.goodsList[i].inx.ToString();
                        }

                        // The lookup by code runs only when id is 0 or barcode is empty, and only
                        // the missing one of the two is overwritten. A failed lookup refuses the
                        // whole order.
                        if (ticketInfo.goodsList[i].id == 0 || string.IsNullOrEmpty(ticketInfo.goodsList[i].barcode))
                        {
                            int spid;
                            string barcode;
                            if (!OrderSave.GetSpidAndBarcode(ticketInfo.goodsList[i].code, out spid, out barcode))
                            {
                                msgInfo = ErrorMsg.E2001("获取商品ID失败！");

                                return false;
                            }
                            if (ticketInfo.goodsList[i].id == 0)
                            {
                                ticketInfo.goodsList[i].id = spid;
                            }
                            if (string.IsNullOrEmpty(ticketInfo.goodsList[i].barcode))
                            {
                                ticketInfo.goodsList[i].barcode = barcode;
                            }
                        }
                    }
                }

                // ddly 8 requires storeCode. Otherwise version 105 requires storeId. Other
                // versions check neither here.
                if (ticketInfo.ddly == 8)//无小票销售单根据分店编码获取分店编码
                {
                    if (string.IsNullOrEmpty(ticketInfo.storeCode))
                    {
                        msgInfo = ErrorMsg.E2001("分店编码[storeCode]无效!");
                        return false;
                    }
                }
                else if (ticketInfo.version.Equals("105"))
                {
                    if (string.IsNullOrEmpty(ticketInfo.storeId))
                    {
                        msgInfo = ErrorMsg.E2001("分店编号[storeId]不能为空");
                        return false;
                    }
                }
                // From here the checks apply to every project. An empty goods list is refused for
                // all of them.
                if (ticketInfo.goodsList == null || ticketInfo.goodsList.Count <= 0)
                {
                    msgInfo = ErrorMsg.E2001("商品信息[goodsList]不能为空");
                    return false;
                }

                if (ticketInfo.orderFunction != 8)//如果是使客单则收款方式可以为空，其他功能必须存在收款
                {
                    // For orderFunction 8, payList may be null or empty. The zero-amount filter
                    // below also skips those orders, so it never touches a null list.
                    if (ticketInfo.payList == null || ticketInfo.payList.Count <= 0)
                    {
                        msgInfo = ErrorMsg.E2001("付款信息[payList]不能为空");
                        return false;
                    }
                }

                // A zero total is refused. Negative totals are allowed, and the return-specific
                // paths below test for them.
                if (ticketInfo.totalMoney == 0)
                {
                    msgInfo = ErrorMsg.E2001("订单金额[totalMoney]不能为0");
                    return false;
                }

                if (ticketInfo.orderFunction != 8) //使客单的iitpay顺序不符合口袋取支付方式的sql顺序，会导致实际金额统计出现问题
                {
                    // Zero-amount payments are dropped. The i-- re-examines the same index after a
                    // removal, so adjacent zero entries are all removed. Example: amounts [0, 0,
                    // 50] become [50].
                    for (int i = 0; i < ticketInfo.payList.Count; i++)
                    {
                        if (ticketInfo.payList[i].money == 0)
                        {
                            ticketInfo.payList.Remove(ticketInfo.payList[i]);
                            i--;
                        }
                    }
                }

                // Each goods line needs at least one of id, barcode or code. A line with all three
                // empty refuses the whole order.
                for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                {
                    if (ticketInfo.goodsList[i].id == 0 && string.IsNullOrEmpty(ticketInfo.goodsList[i].barcode)
                        && string.IsNullOrEmpty(ticketInfo.goodsList[i].code))
                    {
                        msgInfo = ErrorMsg.E2001("商品信息[id/barcode/code]同时为空，不能保存");
                        return false;
                    }
                    // The department check on each goods line runs only when checkDeptid is
                    // non-zero. For SOLVEVAN that flag is set later from base info, after this
                    // loop has already run.
                    if (ticketInfo.checkDeptid != 0)
                    {
                        if (ticketInfo.goodsList[i].deptId == 0 && string.IsNullOrEmpty(ticketInfo.goodsList[i].deptCode))
                        {
                            msgInfo = ErrorMsg.E2001("商品信息[deptId与deptCode]同时为空，不能保存");
                            return false;
                        }
                    }
                }

                // For orderFunction 1 with a deposit list, only the first entry's djdstatus is
                // read. A status of 2 requires oldOrderNo.
                if (ticketInfo.orderFunction == 1 && ticketInfo.djdList != null && ticketInfo.djdList.Count > 0)
                {
                    if (ticketInfo.djdList[0].djdstatus == 2 && string.IsNullOrEmpty(ticketInfo.oldOrderNo))
                    {
                        msgInfo = ErrorMsg.E2001("取消定金单[oldOrderNo]不能为空");
                        return false;
                    }
                }

                //线上以及自定义校验。分摊过程统一处理
                if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                {
                    //不走下面的校验
                }
                else
                {
                    // Money is integer here. Each line must satisfy amount + discount =
                    // RoundMoney(price × count). Example: price × count rounding to 1000 passes
                    // with amount 950 and discount 50, but fails with discount 40. Line splits
                    // must add up to the line amount, and line amounts must add up to totalMoney.
                    if (ticketInfo.ddly != 8)//无小票销售单不用计算金额
                    {
                        List<R_PosGoodsPamentData> goodsPayList = new List<R_PosGoodsPamentData>();
                        int sumGoodsMoney = 0;
                        foreach (R_PosGoodsItemInfo item in ticketInfo.goodsList)
                        {
                            if (item.amount + item.discount != CommonUtils.RoundMoney(item.price * item.count))
                            {
                                msgInfo = ErrorMsg.E2001("商品（销售金额+折扣金额）与（单价*数量）不平！");
                                return false;
                            }
                            sumGoodsMoney += item.amount;

                            if (item.goodsPamentDataList != null)
                            {
                                int goodsPayMoney = 0;
                                foreach (R_PosGoodsPamentData itemGoodsPay in item.goodsPamentDataList)
                                {
                                    goodsPayMoney += itemGoodsPay.skje;

                                    goodsPayList.Add(itemGoodsPay);
                                }
                                if (goodsPayMoney != item.amount)
                                {
                                    msgInfo = ErrorMsg.E2001("商品销售金额与分摊的金额不平！");
                                    return false;
                                }
                            }
                        }

                        if (ticketInfo.totalMoney != sumGoodsMoney)
                        {
                            msgInfo = ErrorMsg.E2001("订单金额与商品售价不平！");
                            return false;
                        }

                        // Payment totals are compared only when at least one line carries splits.
                        // Each payment must equal the splits sharing its id, and all payments must
                        // add up to totalMoney. Orders without any splits skip both checks.
                        if (goodsPayList != null && goodsPayList.Count > 0)
                        {
                            int sumPayMoney = 0;
                            foreach (R_PosOrderPayItemInfo item in ticketInfo.payList)
                            {
                                sumPayMoney += item.money;
                                int sumGoodsPayMoney = 0;
                                foreach (R_PosGoodsPamentData itemGoodsPay in goodsPayList)
                                {
                                    // Splits are matched to a payment by turning the numeric split
                                    // id into text and comparing it with the payment id string. A
                                    // payment id written as "05" would therefore match no split of
                                    // id 5.
                                    if (itemGoodsPay.id.ToString() == item.id)
                                    {
                                        sumGoodsPayMoney += itemGoodsPay.skje;
                                    }
                                }
                                if (sumGoodsPayMoney != item.money)
                                {
                                    msgInfo = ErrorMsg.E2001("收款金额与分摊的收款总金额不平！");
                                    return false;
                                }
                            }
                            if (ticketInfo.totalMoney != sumPayMoney)
                            {
                                msgInfo = ErrorMsg.E2001("订单收款金额与订单金额不平！");
                                return false;
                            }
                        }
                    }
                }

                // Duplicate detection by order number, chosen by version. 801 without
                // orderFunction 8, and 105, look up the stored online order. 801 with
                // orderFunction 8 checks the cashier and flow number. Other versions skip this
                // step.
                if (!string.IsNullOrEmpty(ticketInfo.orderNo))//根据单据号查询此小票是否保存过
                {
                    DateTime saleTime;
                    string cashierNo;
                    int flowNo = 0;
                    // For 801 without orderFunction 8, a repeat returns success with the stored
                    // cashier, flow number and date. SOLVEVAN makes the same CheckOrderOnline call
                    // with the same arguments earlier and is refused there.
                    if (ticketInfo.version.Equals("801") && ticketInfo.orderFunction != 8)
                    {
                        bln = false;
                        //深圳那边商品库存扣的虚拟店，订单中心需要根据虚拟店扣店，所以查询字段需要为虚拟店
                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))  //订单中心需求
                        {
                            // VELVIDOR looks up by the virtual store. Sales stock is booked there,
                            // per the existing comment.
                            bln = OrderSave.CheckOrderOnline(ticketInfo.orderNo, ticketInfo.storeId_virtual, out saleTime, out cashierNo, out flowNo);
                        }
                        else
                        {
                            bln = OrderSave.CheckOrderOnline(ticketInfo.orderNo, ticketInfo.storeId, out saleTime, out cashierNo, out flowNo);
                        }
                        if (bln)
                        {
                            //已保存过的直接返回成功。
                            res.cashierNo = cashierNo;
                            res.flowNo = flowNo;
                            res.jzrq = saleTime;
                            return true;
                        }
                    }
                    else if (ticketInfo.version.Equals("801") && ticketInfo.orderFunction == 8)
                    {
                        // Version 801 with orderFunction 8 checks by cashier and flow number
                        // instead of order number. SOLVEVAN turns a hit into an error; other
                        // projects return success with the caller's numbers.
                        if (ticketInfo.orderFunction == 8)
                        {
                            // The flow number passed is the caller's value, because server
                            // numbering happens only later in the method.
                            bln = OrderSave.CheckOrderToOpenOrder(ticketInfo.cashierNo, ticketInfo.flowNo.ToString(), ticketInfo.storeId);
                        }

                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                        {
                            if (bln)
                            {
                                msgInfo = ErrorMsg.E2001("此订单已保存，请勿重复提交！");

                                return false;
                            }
                        }

                        if (bln)
                        {
                            //已保存过的直接返回成功。
                            res.cashierNo = ticketInfo.cashierNo;
                            // Unlike the other duplicate branches, jzrq is not filled here, so res
                            // keeps its default date.
                            res.flowNo = ticketInfo.flowNo;
                            return true;
                        }
                    }
                    else if (ticketInfo.version.Equals("105"))
                    {
                        bln = false;
                        //深圳那边商品库存扣的虚拟店，订单中心需要根据虚拟店扣店，所以查询字段需要为虚拟店
                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))  //订单中心需求
                        {
                            bln = OrderSave.CheckOrderOnline_105(ticketInfo.orderNo, ticketInfo.storeId_virtual, out saleTime, out cashierNo, out flowNo);
                        }
                        else
                        {
                            bln = OrderSave.CheckOrderOnline_105(ticketInfo.orderNo, ticketInfo.storeId, out saleTime, out cashierNo, out flowNo);
                        }
                        // The 105 path follows the same rule: a duplicate is an error for SOLVEVAN
                        // and an idempotent success for everyone else.
                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                        {
                            if (bln)
                            {
                                msgInfo = ErrorMsg.E2001("此订单已保存，请勿重复提交！");

                                return false;
                            }
                        }

                        if (bln)
                        {
                            //已保存过的直接返回成功。
                            res.cashierNo = cashierNo;
                            res.flowNo = flowNo;
                            res.jzrq = saleTime;
                            return true;
                        }
                    }
                }

                // LANVEZO and RALLENIA check cashier plus flow number before any numbering, so a
                // resend under the same receipt returns the first save's date.
                if (!string.IsNullOrEmpty(strProjectCode) && (strProjectCode.Equals(ProjectCode.LANVEZO.ToString()) || strProjectCode.Equals(ProjectCode.RALLENIA.ToString())))  //自动获取小票号
                {
                    //先校验此单是否已经保存过。自动获取小票号前先校验。
                    DateTime saleTime;
                    // Takes the cashier and flow number as text instead of orderNo. For LANVEZO,
                    // flowNo is the caller's value because checkFlow was forced to 1 above.
                    if (OrderSave.CheckOrderOnline_105(ticketInfo.cashierNo, ticketInfo.flowNo.ToString(), ticketInfo.storeId, out saleTime))
                    {
                        res.cashierNo = ticketInfo.cashierNo;
                        res.flowNo = ticketInfo.flowNo;
                        res.jzrq = saleTime;
                        return true;
                    }
                }
                // For SOLVEVAN, the department is loaded by cashier and base info is loaded with
                // "-1" as the extra argument. personID, checkDeptid, every line's deptId, deptCode
                // and id are then overwritten, and payments are remapped through GetSkfs.
                if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                {
                    string deptId;
                    string deptCode;
                    // A failure replaces the msgInfo from GetDeptidBySktno with a generic message.
                    if (!OrderSave.GetDeptidBySktno(ticketInfo.cashierNo, out deptId, out deptCode, out msgInfo))
                    {
                        msgInfo = ErrorMsg.E2001("获取订单回流部门数据失败！");

                        return false;
                    }
                    ticketInfo.deptId = deptId;
                    ticketInfo.deptCode = deptCode;

                    tmpBaseInfo = null;

                    bln = OrderSave.GetBaseInfo(ticketInfo.storeId, "", out tmpBaseInfo, out msgInfo, "-1");
                    if (!bln) //使用默认的分类
                    {
                        msgInfo = ErrorMsg.E2001("获取订单回流自定义数据失败！");
                        return false;
                    }
                    if (tmpBaseInfo == null)
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流基础数据!");
                        return false;
                    }
                    if (string.IsNullOrEmpty(tmpBaseInfo.salerId))
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流的营业员!");
                        return false;
                    }
                    if (string.IsNullOrEmpty(tmpBaseInfo.casherId))
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流的收款员");
                        return false;
                    }
                    // VAL2 must be present because it becomes checkDeptid, which decides whether
                    // the department check further down runs.
                    if (string.IsNullOrEmpty(tmpBaseInfo.VAL2))
                    {
                        msgInfo = ErrorMsg.E2001("未定义订单回流校验商品标记");
                        return false;
                    }

                    // TryParse leaves checkDeptid 0 when VAL2 is not numeric.
                    int.TryParse(tmpBaseInfo.VAL2, out ticketInfo.checkDeptid);
                    ticketInfo.personID = tmpBaseInfo.casherId;
                    if (ticketInfo.salerInfoList == null)
                    {
                        ticketInfo.salerInfoList = new List<R_PosOrderSalerItemInfo>();
                        R_PosOrderSalerItemInfo itemSaler = new R_PosOrderSalerItemInfo();
                        itemSaler.tickInx = 0;
                        int.TryParse(tmpBaseInfo.salerId, out itemSaler.personId);
                        itemSaler.personDeptId = deptId;
                        ticketInfo.salerInfoList.Add(itemSaler);
                    }
                    for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                    {
                        // Every goods line takes the cashier's department, and its id is replaced
                        // by the store lookup by code even when the caller gave one.
                        int.TryParse(deptId, out ticketInfo.goodsList[i].deptId);
                        ticketInfo.goodsList[i].deptCode = deptCode;
                        int spid = 0;
                        if (!OrderSave.GetSpid(ticketInfo.storeId, ticketInfo.goodsList[i].code, out spid))
                        {
                            msgInfo = ErrorMsg.E2001("获取商品ID失败！");
                            return false;
                        }

                        ticketInfo.goodsList[i].id = spid;
                    }

                    // payList, yhkList and goodsList are passed by ref, so GetSkfs may replace the
                    // lists themselves, not just their items.
                    if (!OrderSave.GetSkfs(ticketInfo.storeId, ref ticketInfo.payList, ref ticketInfo.yhkList, ref ticketInfo.goodsList))
                    {
                        msgInfo = ErrorMsg.E2001("获取收款方式失败！");
                        return false;
                    }
                }

                // For a version 105 return (negative total, not ddly 8) that gives oldOrderNo,
                // cashierNoOld and flowNoOld come from the original order. int.Parse throws on a
                // non-numeric storeId.
                if (!string.IsNullOrEmpty(ticketInfo.orderNo) && ticketInfo.version.Equals("105")
                    && ticketInfo.totalMoney < 0 && ticketInfo.ddly != 8)
                {
                    string cashierNo;
                    long flowNo = 0;
                    if (!string.IsNullOrEmpty(ticketInfo.oldOrderNo))
                    {
                        if (OrderSave.GetOldSktnoAndJlbh(ticketInfo.oldOrderNo, int.Parse(ticketInfo.storeId), out cashierNo, out flowNo))
                        {
                            ticketInfo.cashierNoOld = cashierNo;
                            ticketInfo.flowNoOld = flowNo;
                        }
                        else
                        {
                            msgInfo = ErrorMsg.E2001("原订单号[ticketInfo.orderNo]不存在");
                            return false;
                        }
                    }
                }

                // checkFlow 0 means the server assigns flowNo. Version 105 reads the store
                // sequence as a long, and otherwise falls back to GetJLBH per cashier, refusing a
                // result of 0 or below. Other versions read the sequence as an int, and otherwise
                // fall back to GetMaxJLBH.
                if (ticketInfo.checkFlow == 0)
                {
                    int intflowNo = 0;
                    if (ticketInfo.version.Equals("105"))
                    {
                        //小票号在销售表中是bigint类型，当小票号大于2147483647时候，原sktno自动获取方法无法满足，需要统一使用H_ORDER_SEQ.NextVal
                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))
                        {
                            nextSeqValue = OrderSave.GetNextval(ticketInfo.storeId_virtual);
                        }
                        else
                        {
                            nextSeqValue = OrderSave.GetNextval(ticketInfo.storeId);
                        }

                        if (!string.IsNullOrEmpty(nextSeqValue))
                        {
                            long.TryParse(nextSeqValue, out ticketInfo.flowNo);
                        }
                        else  //没有h_order_seq的门店
                        {
                            if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))
                            {
                                ticketInfo.flowNo = OrderSave.GetJLBH(ticketInfo.cashierNo, int.Parse(ticketInfo.storeId_virtual));  //深圳那边商品库存扣的虚拟店，订单中心需要根据虚拟店扣店，所以查询字段需要为虚拟店

                            }
                            else
                            {
                                ticketInfo.flowNo = OrderSave.GetJLBH(ticketInfo.cashierNo, int.Parse(ticketInfo.storeId));

                            }

                            if (ticketInfo.flowNo <= 0)
                            {
                                msgInfo = ErrorMsg.E2001("记录编号获取失败！");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Outside 105, SOLVEVAN reads the sequence and the highest number from the
                        // virtual store, and every other project from the real store.
                        if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                        {
                            nextSeqValue = OrderSave.GetNextval(ticketInfo.storeId_virtual);
                        }
                        else
                        {
                            nextSeqValue = OrderSave.GetNextval(ticketInfo.storeId);
                        }

                        if (!string.IsNullOrEmpty(nextSeqValue))
                        {
                            // int.TryParse leaves intflowNo at 0 when the text is not a valid int,
                            // and that 0 is then stored as flowNo.
                            int.TryParse(nextSeqValue, out intflowNo);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                            {
                                bln = OrderSave.GetMaxJLBH(ticketInfo.cashierNo, out intflowNo, ticketInfo.storeId_virtual);
                            }
                            else
                            {
                                bln = OrderSave.GetMaxJLBH(ticketInfo.cashierNo, out intflowNo, ticketInfo.storeId);
                            }
                            if (!bln)
                            {
                                msgInfo = ErrorMsg.E2001("获取最大记录编号失败");
                                LogHelper.Info("", "获取最大记录编号失败，款台:" + ticketInfo.cashierNo + " 小票号：" + ticketInfo.flowNo, "SavePosOrder");

                                return false;
                            }
                        }
                        ticketInfo.flowNo = intflowNo;
                    }
                }

                // Non-105 versions refuse a cashier and flow number that already exist in the
                // sales records, checked after numbering so it tests the final number. Version 105
                // skips this check.
                if (!ticketInfo.version.Equals("105"))
                {
                    bln = false;
                    //只有销售扣虚拟门店，优惠扣实际门店，store_id存储的是门店名字，会导致款台销售-覆盖优惠，只验证销售
                    if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                    {
                        bln = OrderSave.CheckOrderXSJL(ticketInfo.cashierNo, ticketInfo.flowNo, ticketInfo.storeId_virtual);
                    }
                    else
                    {
                        bln = OrderSave.CheckOrderXSJL(ticketInfo.cashierNo, ticketInfo.flowNo, ticketInfo.storeId);
                    }
                    if (bln)
                    {
                        LogHelper.Info("", "订单保存过了，款台:" + ticketInfo.cashierNo + " 小票号：" + ticketInfo.flowNo, "SavePosOrder");
                        msgInfo = ErrorMsg.E2001("该小票号已经存在，不能再次保存");

                        return false;
                    }
                }

                // Version 105 without orderNo gets one built from both store ids, the cashier and
                // the flow number just settled, so numbering must come before this step.
                if (ticketInfo.version.Equals("105") && string.IsNullOrEmpty(ticketInfo.orderNo)) //获取订单编号
                {
                    ticketInfo.orderNo = OrderSave.GetOrderNo(ticketInfo.storeId, ticketInfo.storeId_virtual, ticketInfo.cashierNo, ticketInfo.flowNo, out msgInfo);
                    if (string.IsNullOrEmpty(ticketInfo.orderNo))
                    {
                        msgInfo = ErrorMsg.E2001("订单号获取失败！");
                        return false;
                    }
                }

                LogHelper.Info("", "SavePosOrder", "小票号:" + ticketInfo.flowNo + " 线上订单号：" + ticketInfo.orderNo, "");

                //是否深圳的海外订单
                bln = false;
                try
                {
                    // A missing ISSZCP key makes Equals throw on null, which the catch turns into
                    // false. From here until the save, bln means this setting.
                    bln = ConfigurationManager.AppSettings["ISSZCP"].Equals("Y");
                }
                catch (Exception)
                {
                    bln = false;
                }

                // For 705, each saler's personDeptId that equals a goods line's deptId as text is
                // replaced by that line's deptCode. With several matches the later lines are still
                // compared, now against the replaced code.
                if (ticketInfo.version.Equals("705"))
                {
                    for (int j = 0; j < ticketInfo.salerInfoList.Count; j++)
                    {
                        {
                            for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                            {
                                if (ticketInfo.goodsList[i].deptId.ToString() == ticketInfo.salerInfoList[j].personDeptId)
                                {
                                    ticketInfo.salerInfoList[j].personDeptId = ticketInfo.goodsList[i].deptCode;
                                }
                            }
                        }
                    }
                }

                // The goods department check runs only for 801 and 105 with checkDeptid 0 and
                // ISSZCP off. RALLENIA and SOLVEVAN check via CheckGoodsBM; all others must find
                // the goods in the department given.
                if (ticketInfo.checkDeptid == 0)
                {
                    // The department check runs only when ISSZCP is off. It fails on the first
                    // goods line that does not pass.
                    if (ticketInfo.version.Equals("801") ||
                         ticketInfo.version.Equals("105"))
                    {
                        if (!bln)
                        {
                            for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                            {
                                //商品不维护部门，需要跳过校验
                                if (!string.IsNullOrEmpty(strProjectCode) && (strProjectCode.Equals(ProjectCode.RALLENIA.ToString())
                                    || strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString())))
                                {
                                    if (!OrderSave.CheckGoodsBM(ticketInfo.goodsList[i], 0, out msgInfo))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    // The VELVIDOR branch and the general branch make the same
                                    // CheckDeptID call with both store ids.
                                    if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))
                                    {
                                        if (!OrderSave.CheckDeptID(ticketInfo.goodsList[i].deptId, ticketInfo.goodsList[i].id, ticketInfo.storeId, ticketInfo.storeId_virtual))
                                        {
                                            msgInfo = ErrorMsg.E2001("未找到此商品的部门！");
                                            return false;
                                        } //深圳那边商品库存扣的虚拟店，订单中心需要根据虚拟店扣店，所以查询字段需要为虚拟店

                                    }
                                    else
                                    {
                                        if (!OrderSave.CheckDeptID(ticketInfo.goodsList[i].deptId, ticketInfo.goodsList[i].id, ticketInfo.storeId, ticketInfo.storeId_virtual))
                                        {
                                            msgInfo = ErrorMsg.E2001("未找到此商品的部门！");
                                            return false;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                //将orderInfo的记账日期获取
                if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.NORRIMEX.ToString()))
                {
                    ticketInfo.jzrq = OrderSave.getJZRQByRCL();
                }
                else if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))
                {
                    ticketInfo.jzrq = RCL_DB.GetJZRQByPOSRCL(ticketInfo.cashierNo, ticketInfo.storeId_virtual);
                }
                else if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.LANVEZO.ToString()))
                {
                    ticketInfo.jzrq = Convert.ToDateTime("2008/01/01");
                    // ysrq is the cashier's POS date formatted as yyyy/MM/dd. Lines without a
                    // barcode then take their goods code as barcode.
                    ticketInfo.ysrq = RCL_DB.GetJZRQByPOSRCL(ticketInfo.cashierNo, ticketInfo.storeId).ToString("yyyy/MM/dd");

                    for (int i = 0; i < ticketInfo.goodsList.Count; i++)
                    {
                        if (string.IsNullOrEmpty(ticketInfo.goodsList[i].barcode))
                        {
                            ticketInfo.goodsList[i].barcode = ticketInfo.goodsList[i].code;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.SOLVEVAN.ToString()))
                {
                    ticketInfo.jzrq = RCL_DB.GetJZRQByPOSRCL(ticketInfo.cashierNo, ticketInfo.saleTime, ticketInfo.storeId_virtual);
                }
                else if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.RALLENIA.ToString()))
                {
                    //默认的方式
                }
                else
                {
                    if (ticketInfo.ddly == 8 && ticketInfo.version.Equals("105"))
                    {
                        // DateTime.Compare is negative only for a caller date earlier than the
                        // fixed bound, so a date equal to or after the bound passes.
                        DateTime boundTime = Convert.ToDateTime("2023/03/30");

                        int jzrqCompare = DateTime.Compare(ticketInfo.jzrq, boundTime);

                        if (jzrqCompare < 0)
                        {
                            msgInfo = ErrorMsg.E2001("请传入正确的记账日期!");
                            return false;
                        }
                    }
                    else
                    {
                        ticketInfo.jzrq = RCL_DB.GetJZRQByPOSRCL(ticketInfo.cashierNo, ticketInfo.storeId);
                    }
                }

                //默认需要会员系统校验
                if (ticketInfo.checkCrm == 0)
                {
                    // Only the literal "IXTENO" resolves the member from condType and condValue.
                    // A lookup failure refuses the order.
                    if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals("IXTENO"))
                    {
                        // Runs only for the literal code "IXTENO" with a positive condType. The
                        // card found sets vipid, and a failed lookup returns the msgInfo that
                        // CrmQuery set.
                        if (ticketInfo.condType > 0)
                        {
                            QueryMemberInfoReq req = new QueryMemberInfoReq();
                            req.condType = ticketInfo.condType;
                            req.condValue = ticketInfo.condValue;
                            req.sktno = ticketInfo.cashierNo;
                            req.storeCode = ticketInfo.storeCode;
                            msgInfo = new MsgInfo();
                            VipCard vipCard = new VipCard();
                            if (!CrmQuery.GetVipCard(req, ref vipCard, ref msgInfo))
                            {
                                return false;
                            }
                            ticketInfo.vipid = vipCard.cardId;
                        }
                    }

                    //会员卡有效，但是CRM没订单提交的返回
                    if (ticketInfo.vipid > 0)
                    {
                        string vipNo = ""; int vipType = -1; string vipTypeName = "";
                        // bln still holds the ISSZCP setting here. When it is set, member fields
                        // come from a local lookup or are blanked, and CRM upload and prepare are
                        // skipped, leaving serverBillId at 0.
                        if (bln)
                        {
                            if (OrderDB.getHYXX_NORNENO(ticketInfo.vipid, out vipNo, out vipType, out vipTypeName))
                            {
                                ticketInfo.vipType = vipType.ToString();
                                ticketInfo.vipNo = vipNo;
                                ticketInfo.vipTypeName = vipTypeName;
                            }
                            else
                            {
                                ticketInfo.vipType = "";
                                ticketInfo.vipNo = "";
                                ticketInfo.vipTypeName = "";
                            }
                        }
                        else
                        {
                            // A return (flowNoOld above 0 or a negative total) is uploaded as a
                            // back transaction, and a sale as a consume transaction. Either one
                            // supplies the serverBillId used in saving and confirmation.
                            if (ticketInfo.flowNoOld > 0 || ticketInfo.totalMoney < 0)
                            {
                                BackUploadGoodsToCrmOutputParam retClient = new BackUploadGoodsToCrmOutputParam();

                                if (!OrderCRM.UpGoodsToCRMForBack_FromThirdParty(ticketInfo, out retClient, out msgInfo))
                                {
                                    LogHelper.Info("UpGoodsToCRMForBack_FromThirdParty", "前置机中转:BackUpLoadGoodsToCrm:报错了");

                                    return false;
                                }

                                serverBillId = retClient.serverBillId;
                                LogHelper.Info("UpGoodsToCRMForBack_FromThirdParty", "", "前置机中转:BackUpLoadGoodsToCrm:" + serverBillId);
                            }
                            else
                            {
                                ConsumUploadGoodsToCrmOutputParam retClient = new ConsumUploadGoodsToCrmOutputParam();
                                if (!OrderCRM.UpGoodsToCRM_FromThirdParty(ticketInfo, out retClient, out msgInfo))
                                {
                                    return false;
                                }
                                serverBillId = retClient.serverBillId;
                            }
                        }

                        if (!bln)
                        {
                            LogHelper.Info("SavePosOrderAndCRM", "", "开始前置机中转:PrepareTransaction_FromThirdParty:prepare");
                            JsCrmReturnParamfromJmPrepareCheckOut retClientPrepare = new JsCrmReturnParamfromJmPrepareCheckOut();
                            // Prepare runs after the upload with the new serverBillId. A failure
                            // or NeedBuyCent refuses the order before anything is saved locally.
                            var prepared = OrderCRM.PrepareTransaction_FromThirdParty(ticketInfo, serverBillId, 0, 0,
                                out retClientPrepare, out errInfo);
                            if (!prepared)
                            {
                                LogHelper.Info("SavePosOrderAndCRM", "PrepareTransaction_FromThirdParty失败",
                                    "前置机失败");
                                msgInfo = ErrorMsg.E2001("CRM操作失败！" + errInfo);
                                return false;
                            }

                            // needBuyCent is copied into res so the caller can tell this refusal
                            // from the others.
                            if (retClientPrepare.NeedBuyCent)
                            {
                                res.needBuyCent = retClientPrepare.NeedBuyCent;

                                msgInfo = ErrorMsg.E2001("积分不足，请联系会员服务中心");
                                return false;
                            }
                        }
                    }
                }

                // For ddly 7, preferential amounts are spread over the goods lines before any
                // version save runs.
                if (ticketInfo.ddly == 7)
                {
                    OrderSave.ProportionPreferentialMoneyToGoods(ticketInfo);
                }

                //保存POS小票
                //版本标志：
                //801：8.1接口
                //705:705接口
                //805:桂林的使客套，销售套
                bln = false;
                // A version not listed below leaves bln false, so the order ends as a failure
                // without any save being attempted.
                if (ticketInfo.version.Equals("801"))
                {
                    if (ticketInfo.orderFunction == 8)
                    {
                        bln = OrderCommProc.SaveXSJLC_MOBILE(ticketInfo, out msgInfo);
                    }
                    else
                    {
                        bln = OrderCommProc.SavePosOrder_801(ticketInfo, out msgInfo, serverBillId);
                    }
                }
                else if (ticketInfo.version.Equals("705"))
                {
                    if (ticketInfo.orderFunction == 1)
                    { //定金单
                        bln = OrderCommProc.SaveSKTDJD_705(ticketInfo, out msgInfo);
                    }
                    else
                    {
                        //使客单时取原交易返回的xfjl_id
                        if (ticketInfo.xfjlId > 0)
                        {
                            // For a 705 sale, a positive xfjlId replaces serverBillId, including
                            // an id issued by CRM above.
                            serverBillId = ticketInfo.xfjlId;
                        }
                        bln = OrderCommProc.SavePosOrder_705(ticketInfo, out msgInfo, serverBillId);
                    }

                }
                else if (ticketInfo.version.Equals("105"))
                {
                    // A null cashierNoOld becomes empty text before the 105 save.
                    if (string.IsNullOrEmpty(ticketInfo.cashierNoOld))
                    {
                        ticketInfo.cashierNoOld = "";
                    }

                    // Only the first goods line is tested for splits. If it has none, payments are
                    // apportioned across all goods before saving.
                    if (ticketInfo.goodsList[0].goodsPamentDataList == null) //分摊款台项目没有传入分摊的收款方式，为保证收款方式视图保存完整，需要做收款分摊到商品上
                    {
                        OrderSave.ProportionPaymentToGoods(ticketInfo);
                    }

                    bln = OrderCommProc.SavePosOrder_105(ticketInfo, out msgInfo, serverBillId);
                }
                else if (ticketInfo.version.Equals("805"))//客套单
                {
                    bln = OrderCommProc.SavePosOrder_805(ticketInfo, out msgInfo);

                }

                // Stays true when no confirmation runs. After a confirmation, it records whether
                // CRM accepted the transaction.
                bool blError = true;
                if (bln)
                {
                    if (ticketInfo.checkCrm == 0)
                    {
                        JsCrmReturnParamFromCheckOut retClient = null;
                        // CRM confirmation follows only a successful save, checkCrm 0 and a
                        // non-zero serverBillId. VELVIDOR confirms against the virtual store.
                        if (serverBillId > 0)
                        {
                            blError = false;
                            //深圳那边商品库存扣的虚拟店，订单中心需要根据虚拟店扣店，所以查询字段需要为虚拟店
                            if (!string.IsNullOrEmpty(strProjectCode) && strProjectCode.Equals(ProjectCode.VELVIDOR.ToString()))  //订单中心需求
                            {
                                blError = OrderCRM.ConfirmCommitTransaction(ticketInfo.storeId_virtual, ticketInfo.cashierNo, ticketInfo.orderNo,
                                    serverBillId, 0, "", out retClient, out errInfo);
                            }
                            else
                            {
                                blError = OrderCRM.ConfirmCommitTransaction(ticketInfo.storeId, ticketInfo.cashierNo, ticketInfo.orderNo,
                                    serverBillId, 0, "", out retClient, out errInfo);
                            }
                            // A failed confirmation is only logged, and the method still returns
                            // true for the saved order.
                            if (!blError)
                            {
                                LogHelper.Info("SavePosOrderAndCRM", "CRM正式提交失败！" + ticketInfo.flowNo, errInfo);
                            }
                            else
                            {
                                blError = true;

                                if (ticketInfo.version.Equals("105") && ticketInfo.ddly != 8)
                                {
                                    // 105 orders other than ddly 8 are updated with the points
                                    // that CRM returned in BillCent, which is also copied into
                                    // res.
                                    bln = OrderCommProc.UpdatePosOrder_105(ticketInfo, retClient.BillCent, out msgInfo);
                                }
                                LogHelper.Info("SavePosOrderAndCRM", "CRM正式提交成功！" + ticketInfo.flowNo);

                                res.cent = retClient.BillCent;
                            }

                            // For a negative total, DeleteCancel is called for the cashier and
                            // flow number. This happens only when a confirmation ran and
                            // succeeded.
                            if (blError && ticketInfo.totalMoney < 0)
                            {
                                CrmDeal.DeleteCancel(null, ticketInfo.cashierNo,
                                    Convert.ToInt32(CrmCancelType.BillingCancel), ticketInfo.flowNo);
                            }
                        }
                    }
                    // res gets the numbers actually used, which may have been assigned by the
                    // server above rather than sent by the caller.
                    res.flowNo = ticketInfo.flowNo;
                    res.cashierNo = ticketInfo.cashierNo;
                    res.jzrq = ticketInfo.jzrq;
                    // serverBillId is returned unless the project code is empty or MELVAVAN. In
                    // those two cases it goes into the CRM log instead.
                    if (!string.IsNullOrEmpty(strProjectCode) && !strProjectCode.Equals(ProjectCode.MELVAVAN.ToString()))
                    {
                        res.serverBillId = serverBillId;
                    }
                    else
                    {
                        High_CRMLog.SaveCrmLog(ticketInfo.flowNo, serverBillId, hiscrmlog);
                    }
                }
                else
                {
                    // When the save fails for a negative total, CheckCRMJYBZIsExist runs for the
                    // cashier and flow number before false is returned. msgInfo is whatever the
                    // save method set.
                    if (ticketInfo.totalMoney < 0)
                    {
                        CrmDeal.CheckCRMJYBZIsExist(ticketInfo.cashierNo, (int)CrmCancelType.BillingCancel, ticketInfo.flowNo, ref errInfo);
                    }

                    return false;
                }
            }
            finally
            {
            }

            // Reached only after a successful save; every failure returns earlier.
            return true;
        }
    }
}
