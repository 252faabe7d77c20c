/*
 * Reverses the electronic invoice of an earlier sale when goods from it are returned. The original
 * sale is identified by cashierNoOld and flowNoOld, and the returned goods come in
 * ticketInfo.goodsList. The code first rebuilds the original sale from the database: its flag,
 * goods lines, already-returned quantities, tax rates and payments. It then spreads the invoiced
 * payment total across those goods and computes tax, and records the link in FPJL_XDTH. Next it
 * loads the store's invoicing settings and the goods tax codes, and nets out amounts already
 * reversed for fully returned lines. Finally it builds the BillingDetail rows and calls one of two
 * web service operations, chosen by the BJ_QDFP flag of the FPJL record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using CommonService.Utils.Db;
using CommonService.Utils.Common;
using CommonService.PubData;
using DataProvider;
using OrderService.Data;
using CommonService.Utils;
using CommonService;
using System.Runtime.Serialization.Json;
using OrderService.SKPDZFP;

namespace OrderService.Proc
{
    /// <summary>
    /// Holds only the static reversal routine and keeps no state between calls.
    /// </summary>
    public class SKPFPCH
    {
        /// <summary>
        /// 电子发票撤单
        /// </summary>
        /// <param name="ticketInfo"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool dzfpCanclePay(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            // Lookup failures clear bResult but do not stop processing, so every later query still
            // runs before the check just ahead of the service call.
            bool bResult = true;
            // msgInfo stays null unless the FPJL count rule or the FPJL_XDTH insert sets it.
            msgInfo = null;

            // The original sale is rebuilt here from the database, while ticketInfo supplies only
            // the old keys and the goods being returned now.
            R_PosOrderInfo tickPosOrderInfo = new R_PosOrderInfo();
            tickPosOrderInfo.goodsList = new List<R_PosGoodsItemInfo>();
            tickPosOrderInfo.payList = new List<R_PosOrderPayItemInfo>();

            try
            {
                StringBuilder sbSql = new StringBuilder();
                // prms keeps the old cashier and flow keys and is reused by the queries up to the
                // FPJL_XDTH insert, which replaces it with the insert values; later queries assign
                // their own keys before use.
                object prms = new object();
                object prms2 = new object();


                #region 查询退货单(存在退货单后再次退货开具手工发票)

                //查询上一个单是否退货过
                sbSql.Length = 0;
                int cnt = 0;
                // COUNT(*) returns one row even when nothing matches, so cnt is 0 unless FPJL
                // already holds rows for the old sale.
                sbSql.Append("select COUNT(*) AS COUNT from FPJL WHERE SKTNO= :SKTNO AND JLBH = :JLBH ");
                prms = new { SKTNO = ticketInfo.cashierNoOld, JLBH = (int)ticketInfo.flowNoOld };
                DataTable dtCnt = DbHelper.SelectAll(sbSql.ToString(), prms);
                if (dtCnt != null && dtCnt.Rows.Count > 0)
                {
                    cnt = DbUtils.GetInt(dtCnt.Rows[0]["COUNT"]);
                }
                else
                {
                    LogHelper.Info("查FPJL失败！", "");
                    bResult = false;
                }

                // With two or more FPJL rows for the old sale, the method sets the message and
                // returns true at once, without any reversal or service call.
                if (cnt > 1)
                {
                    msgInfo = ErrorMsg.E2001("请开具手工发票！");
                    return true;
                }
                #endregion

                //查询销售是否跨天
                sbSql.Length = 0;
                bool skyFlag = false;
                sbSql.Append("select SKY from SKTXSJL WHERE SKTNO = :SKTNO AND JLBH = :JLBH ");
                // Any row in SKTXSJL for the old sale sets skyFlag, which switches the header,
                // goods and payment queries below from the XSJL tables to the SKTXSJL tables.
                dtCnt = DbHelper.SelectAll(sbSql.ToString(), prms);
                if (dtCnt != null && dtCnt.Rows.Count > 0)
                {
                    skyFlag = true;
                }

                #region 查询销售标记

                int dzfpdjbj = 0;
                int xsje = 0;
                sbSql.Length = 0;
                // DZFPDJ_BJ read here decides later whether a FPJL_XDTH row is written.
                sbSql.Append("select DZFPDJ_BJ,XSJE from ");
                if (skyFlag)
                {
                    sbSql.Append(" SKTXSJL ");
                }
                else
                {
                    sbSql.Append(" XSJL ");
                }
                sbSql.Append(" WHERE SKTNO= :SKTNO AND JLBH = :JLBH ");

                DataTable dt = DbHelper.SelectAll(sbSql.ToString(), prms);

                if (dt != null && dt.Rows.Count > 0)
                {
                    dzfpdjbj = DbUtils.GetInt(dt.Rows[0]["DZFPDJ_BJ"]);
                    // xsje keeps the sale's XSJE as read. It is stored later as JYJE in FPJL_XDTH,
                    // while totalMoney is overwritten with the invoiced amount further down.
                    xsje = DbUtils.GetMoney(dt.Rows[0]["XSJE"]);
                    tickPosOrderInfo.totalMoney = xsje;
                }
                else
                {
                    LogHelper.Info("查XSJL失败！", "");
                    bResult = false;
                }

                #endregion

                #region 查询对应商品与支付信息

                sbSql.Length = 0;
                // Goods lines are joined with the matching T table on SKTNO, JLBH and TCKT_INX, so
                // a line without a partner row there is not returned.
                sbSql.Append(" select A.TCKT_INX,A.INX,A.SP_ID,A.XSSL, A.LSDJ, A.XSJE, A.YHJE, A.ZKJE from");

                if (skyFlag)
                {
                    sbSql.Append(" SKTXSJLC A,SKTXSJLT B");
                }
                else
                {
                    sbSql.Append(" XSJLC A,XSJLT B ");
                }

                sbSql.Append(" where A.SKTNO=B.SKTNO and A.JLBH=B.JLBH and A.TCKT_INX =B.TCKT_INX ");
                sbSql.Append(" AND A.SKTNO= :SKTNO AND A.JLBH = :JLBH ");

                DataTable goodsdt = DbHelper.SelectAll(sbSql.ToString(), prms);

                if (goodsdt != null && goodsdt.Rows.Count > 0)
                {
                    for (int j = 0; j < goodsdt.Rows.Count; j++)
                    {
                        R_PosGoodsItemInfo g = new R_PosGoodsItemInfo();

                        g.tickInx_old = DbUtils.GetInt(goodsdt.Rows[j]["TCKT_INX"]);
                        g.inx_old = DbUtils.GetInt(goodsdt.Rows[j]["INX"]);
                        g.id = DbUtils.GetInt(goodsdt.Rows[j]["SP_ID"]);
                        g.count = DbUtils.GetDouble(goodsdt.Rows[j]["XSSL"]);
                        g.price = DbUtils.GetMoney(goodsdt.Rows[j]["LSDJ"]);
                        g.amount = DbUtils.GetMoney(goodsdt.Rows[j]["XSJE"]);
                        g.discount = DbUtils.GetMoney(goodsdt.Rows[j]["ZKJE"]);
                        // totalMoney is added to here, but it is overwritten with the invoiced
                        // amount after the payment split, so this running sum is not the value
                        // passed on.
                        tickPosOrderInfo.totalMoney += g.amount;
                        //查询已退货商品数量
                        sbSql.Length = 0;
                        // THSL is the quantity already returned for this exact line, matched by
                        // ticket index, line index and goods id; a missing row counts as 0.
                        sbSql.Append(" select THSL from QTTHSL");
                        sbSql.Append(" where SKTNO= :SKTNO AND JLBH = :JLBH AND TCKT_INX = :TCKT_INX AND INX = :INX AND SP_ID = :SP_ID ");

                        prms2 = new
                        {
                            SKTNO = ticketInfo.cashierNoOld,
                            JLBH = (int)ticketInfo.flowNoOld,
                            TCKT_INX = g.tickInx_old,
                            INX = g.inx_old,
                            SP_ID = g.id
                        };

                        DataTable dtItem = DbHelper.SelectAll(sbSql.ToString(), prms2);

                        if (dtItem != null && dtItem.Rows.Count > 0)
                        {
                            g.ythcount = DbUtils.GetDouble(dtItem.Rows[0]["THSL"]);
                        }
                        else
                        {
                            g.ythcount = 0;
                        }

                        sbSql.Length = 0;
                        // MS_BJ equal to 1 forces a zero rate, and a goods id missing from SPXX
                        // also leaves xxsl at 0.
                        sbSql.Append(" select XXSL,MS_BJ from SPXX   where  SP_ID = :SP_ID");
                        prms2 = new { SP_ID = g.id };
                        dtItem = DbHelper.SelectAll(sbSql.ToString(), prms2);

                        if (dtItem != null && dtItem.Rows.Count > 0)
                        {
                            g.taxfree = DbUtils.GetInt(dtItem.Rows[0]["MS_BJ"]);

                            if (g.taxfree == 1)
                            {
                                g.xxsl = 0;
                            }
                            else
                            {
                                g.xxsl = DbUtils.GetDouble(dtItem.Rows[0]["XXSL"]);
                            }
                        }
                        else
                        {
                            g.xxsl = 0;
                        }

                        tickPosOrderInfo.goodsList.Add(g);
                    }
                }
                else
                {
                    LogHelper.Info("查商品信息失败！", "");
                    bResult = false;
                }

                sbSql.Length = 0;
                // Payment rows join SKFS on the payment code, which supplies the name, type, KPBJ
                // and YHQID, and join SKT on the cashier number.
                sbSql.Append(" select A.SKFS,B.NAME,B.TYPE,A.SKJE,A.YYJE,B.KPBJ,B.YHQID from ");

                if (skyFlag)
                {
                    sbSql.Append(" SKTXSJLM ");
                }
                else
                {
                    sbSql.Append(" XSJLM ");
                }

                sbSql.Append(" A, SKFS B ,SKT C ");
                sbSql.Append(" where  A.SKFS = B.CODE and A.SKTNO = C.SKTNO ");
                sbSql.Append(" AND A.SKTNO= :SKTNO AND A.JLBH = :JLBH ");

                DataTable paydt = DbHelper.SelectAll(sbSql.ToString(), prms);

                if (paydt != null && paydt.Rows.Count > 0)
                {
                    for (int i = 0; i < paydt.Rows.Count; i++)
                    {
                        R_PosOrderPayItemInfo p = new R_PosOrderPayItemInfo();

                        p.id = DbUtils.GetInt(paydt.Rows[i]["SKFS"]).ToString();
                        p.name = DbUtils.GetString(paydt.Rows[i]["NAME"]);
                        p.type = DbUtils.GetInt(paydt.Rows[i]["TYPE"]).ToString();
                        p.money = DbUtils.GetMoney(paydt.Rows[i]["SKJE"]);
                        p.extraMoney = DbUtils.GetMoney(paydt.Rows[i]["YYJE"]);
                        p.kpbj = DbUtils.GetInt(paydt.Rows[i]["KPBJ"]);
                        p.yhqid = DbUtils.GetInt(paydt.Rows[i]["YHQID"]);
                        // A payment's total includes its YYJE part, which matters only for
                        // payments with KPBJ set to 1.
                        p.totalMoney = p.money + p.extraMoney;
                        tickPosOrderInfo.payList.Add(p);
                    }
                }
                else
                {
                    LogHelper.Info("查支付信息失败！", "");
                    bResult = false;
                }

                #endregion



                #region 处理支付溢余部分


                // 开票金额（就是发票上填写的不含税金额）
                int kpAmount = 0;
                int tempAmount = 0;

                // KPBJ equal to 1 adds the payment's full total, including YYJE, to the invoiced
                // amount. Other payments add only SKJE to tempAmount.
                for (int p = 0; p < tickPosOrderInfo.payList.Count; p++)
                {
                    R_PosOrderPayItemInfo pay = tickPosOrderInfo.payList[p];
                    if (pay.kpbj == 1)
                    {
                        kpAmount += pay.totalMoney;
                    }
                    else
                    {
                        tempAmount += pay.money;
                    }
                }

                int goodsAmount = 0;
                for (int j = 0; j < tickPosOrderInfo.goodsList.Count; j++)
                {
                    R_PosGoodsItemInfo goods = tickPosOrderInfo.goodsList[j];
                    goodsAmount += goods.amount;
                }

                // 不开发票的金额，有可能是溢余，有可能是优惠
                if (kpAmount > goodsAmount)
                {
                    tempAmount = tempAmount + (kpAmount - goodsAmount);
                    kpAmount = goodsAmount;
                }

                int i_kjje = kpAmount;

                // From here totalMoney holds the capped invoiced amount, and this is the value
                // stored as HSJE in FPJL_XDTH.
                tickPosOrderInfo.totalMoney=  i_kjje;

                double factorKpAmount = 0.0;
                // Share of the goods value that is invoiced, for example 9000 / 10000 = 0.9. If
                // goodsAmount is 0, this double division gives NaN or infinity instead of throwing.
                factorKpAmount = (double)i_kjje / (double)goodsAmount;
                int tempkpAmount = 0;

                
                for (int j = 0; j < tickPosOrderInfo.goodsList.Count; j++)
                {
                    R_PosGoodsItemInfo goods = tickPosOrderInfo.goodsList[j];

                    // The last line gets the remainder rather than its own prorated share, so the
                    // je values sum exactly to i_kjje despite rounding. For goods of 6000 and 4000
                    // with i_kjje 9000, the first line gets 5400 and the last gets 9000 - 5400 =
                    // 3600.
                    if (j == tickPosOrderInfo.goodsList.Count - 1)
                    {
                        tempkpAmount = i_kjje - tempkpAmount;
                        goods.je = tempkpAmount;
                        // Tax is taken out of a tax-inclusive amount: je × rate / (1 + rate). For
                        // je 5400 at a rate of 0.13, that is 702 / 1.13 ≈ 621.24 before
                        // RoundMoney.
                        goods.se = CommonUtils.RoundMoney((goods.je * goods.xxsl) / (1 + goods.xxsl));
                        tickPosOrderInfo.taxtotal = tickPosOrderInfo.taxtotal + goods.se;
                    }
                    else
                    {
                        goods.je = CommonUtils.RoundMoney(goods.amount * factorKpAmount);
                        tempkpAmount += goods.je;
                        goods.se = CommonUtils.RoundMoney((goods.je * goods.xxsl) / (1 + goods.xxsl));
                        tickPosOrderInfo.taxtotal = tickPosOrderInfo.taxtotal + goods.se;
                    }
                }
                //计算含税单价
                int j_thj = 0;
                foreach (R_PosGoodsItemInfo goods in tickPosOrderInfo.goodsList)
                {
                    // j_thj walks in step with the foreach over the same list, so the indexed
                    // element is the current goods. A count of 0 makes the double division give
                    // infinity or NaN instead of throwing.
                    double hsdj = Math.Round(tickPosOrderInfo.goodsList[j_thj].je / tickPosOrderInfo.goodsList[j_thj].count, 8);
                    goods.thPrice = hsdj;
                    //开票的不含税金额
                    goods.taxfreeamt = CommonUtils.MoneyToDouble(tickPosOrderInfo.goodsList[j_thj].je - tickPosOrderInfo.goodsList[j_thj].se);

                    goods.tax = CommonUtils.MoneyToDouble(tickPosOrderInfo.goodsList[j_thj].se);
                    goods.taxamt = CommonUtils.MoneyToDouble(tickPosOrderInfo.goodsList[j_thj].je);

                    j_thj++;
                }

                #endregion



                bool hasInput = true;
                int printflag = -1;
                string buyername = "";
                string tel = "";
                string jyrq = "";
                string sdzssbm = "";
                string sspjdm = "";
                string kprmc = "";
                string fdlxdh = "";
                string fddz = "";
                string sh = "";
                string chURL = "";
                string identity = "";
                int bj_nbg = 0;
                int bj_qdfp = 0;
                string qdURL = "";
                string fpqqlsh = "";


                sbSql.Length = 0;
                sbSql.Append(" select STATUS,BUYERNAME,PHONE,KPRQ,FPDM,FPHM ,FPQQLSH,BJ_NBG,BJ_QDFP from FPJL  ");
                sbSql.Append(" WHERE SKTNO= :SKTNO AND JLBH = :JLBH ");

                DataTable dt2 = DbHelper.SelectAll(sbSql.ToString(), prms);

                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    // Buyer, date and invoice number fields are filled only when STATUS is 0;
                    // otherwise they stay empty strings for the service call.
                    printflag = DbUtils.GetInt(dt2.Rows[0]["STATUS"]);

                    if (printflag == 0)
                    {
                        buyername = DbUtils.GetString(dt2.Rows[0]["BUYERNAME"]);
                        tel = DbUtils.GetString(dt2.Rows[0]["PHONE"]);
                        jyrq = DbUtils.GetDate(dt2.Rows[0]["KPRQ"]).ToString();
                        sdzssbm = DbUtils.GetString(dt2.Rows[0]["FPDM"]);
                        sspjdm = DbUtils.GetString(dt2.Rows[0]["FPHM"]);
                        bj_qdfp = DbUtils.GetInt(dt2.Rows[0]["BJ_QDFP"]);
                        LogHelper.Info("全电发票标记：", bj_qdfp.ToString(), ticketInfo.orderNo);
                        // BJ_NBG and FPQQLSH are read only when BJ_QDFP is 1, so with BJ_QDFP 0
                        // bj_nbg stays 0 and the SH column is chosen below.
                        if (bj_qdfp == 1)
                        {
                            bj_nbg = DbUtils.GetInt(dt2.Rows[0]["BJ_NBG"]);
                            fpqqlsh = DbUtils.GetString(dt2.Rows[0]["FPQQLSH"]);
                        }

                    }
                }
                else
                {
                    hasInput = false;
                    LogHelper.Info("开票记录查询失败！", "");
                    bResult = false;
                }

                //记录收银机销售退货信息
                int result = -1;

                // The insert below runs through posDB, and this same provider is rolled back when
                // that insert does not report exactly one affected row.
                IDataProvider posDB = DbHelper.PosProvider();

                // The single & evaluates both operands; the row is written only when the sale flag
                // is 1 and the FPJL record was found.
                if (dzfpdjbj == 1 & hasInput)
                {
                    sbSql.Length = 0;
                    sbSql.Append(" insert into FPJL_XDTH(SKTNO_TH,JLBH_TH,KPRQ,HSJE,SKTNO,JLBH,JYJE)  ");
                    sbSql.Append(" values(:SKTNO_TH,:JLBH_TH,:KPRQ,:HSJE,:SKTNO,:JLBH,:JYJE)  ");

                    // JLBH_TH and SKTNO_TH are the new return's keys. SKTNO and JLBH point back to
                    // the original sale.
                    prms = new
                    {
                        SKTNO_TH = ticketInfo.cashierNo,
                        JLBH_TH = (int)ticketInfo.flowNo,
                        KPRQ = DateTime.Now,
                        HSJE = CommonUtils.MoneyToDouble(tickPosOrderInfo.totalMoney),
                        SKTNO = ticketInfo.cashierNoOld,
                        JLBH = (int)ticketInfo.flowNoOld,
                        JYJE = CommonUtils.MoneyToDouble(xsje)
                    };

                    result = DbHelper.InsertOrUpdateSql(posDB, sbSql.ToString(), prms, 0);

                    if (result != 1)
                    {
                        msgInfo = ErrorMsg.E2001("FPJL_XDTH", "保存失败！", "");
                        DbHelper.RollBackTransaction(posDB);
                        return false;
                    }
                }
                #region 查询开票单位信息

                sbSql.Length = 0;
                // Store invoicing settings are looked up by storeId. They supply the seller
                // details, the tax number, both service URLs and the SFRZ_NN identity string.
                sbSql.Append(" select KPRMC,FDLXDH,FDDZ,SH,HTTP_CH,SFRZ_NN,SH_NG,HTTP_DZFP_QD from DZFP_DZB WHERE FDBH = :FDBH  ");
                prms = new { FDBH = ticketInfo.storeId };
                dt2 = DbHelper.SelectAll(sbSql.ToString(), prms);
               
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    kprmc = DbUtils.GetString(dt2.Rows[0]["KPRMC"]);
                    fdlxdh = DbUtils.GetString(dt2.Rows[0]["FDLXDH"]);
                    fddz = DbUtils.GetString(dt2.Rows[0]["FDDZ"]);
                    // bj_nbg picks the SH_NG tax number instead of SH, and it can only be non-zero
                    // when the FPJL record had BJ_QDFP equal to 1.
                    if (bj_nbg == 0)
                    {
                        sh = DbUtils.GetString(dt2.Rows[0]["SH"]);
                    }
                    else
                    {
                        sh = DbUtils.GetString(dt2.Rows[0]["SH_NG"]);
                    }

                    chURL = DbUtils.GetString(dt2.Rows[0]["HTTP_CH"]);
                    qdURL = DbUtils.GetString(dt2.Rows[0]["HTTP_DZFP_QD"]);
                    identity = DbUtils.GetString(dt2.Rows[0]["SFRZ_NN"]);
                }
                else
                {
                    hasInput = true;
                    LogHelper.Info("开票信息查询失败！", "");
                    bResult = false;
                }

                // Tax rate, exemption flag and SSDM are loaded onto the returned goods in
                // ticketInfo, which are the rows that become BillingDetail lines. SSDM ends up in
                // spbm.
                for (int j = 0; j < ticketInfo.goodsList.Count; j++)
                {
                    sbSql.Length = 0;
                    sbSql.Append(" select XXSL,SSDM,MS_BJ from SPXX WHERE SP_ID = :SP_ID ");
                    prms = new { SP_ID = ticketInfo.goodsList[j].id };
                    dt2 = DbHelper.SelectAll(sbSql.ToString(), prms);

                    if (dt2 != null && dt2.Rows.Count > 0)
                    {
                        ticketInfo.goodsList[j].taxfree = DbUtils.GetInt(dt2.Rows[0]["MS_BJ"]);

                        if (ticketInfo.goodsList[j].taxfree == 1)
                        {
                            ticketInfo.goodsList[j].xxsl = 0;
                        }
                        else
                        {
                            ticketInfo.goodsList[j].xxsl = DbUtils.GetDouble(dt2.Rows[0]["XXSL"]);
                        }

                        ticketInfo.goodsList[j].ssdm = DbUtils.GetString(dt2.Rows[0]["SSDM"]);
                    }
                    else
                    {
                        hasInput = true;
                        LogHelper.Info("开票信息查询失败！", "");
                        bResult = false;
                    }
                }
                #endregion

                #region 修改商品金额
                foreach (R_PosGoodsItemInfo tickgood in tickPosOrderInfo.goodsList)
                {
                    foreach (R_PosGoodsItemInfo goodsNew in ticketInfo.goodsList)
                    {
                        //部分退货
                        if ((tickgood.count - tickgood.ythcount == 0) && (goodsNew.inx_old == tickgood.inx_old) && (goodsNew.id == tickgood.id))
                        {
                            sbSql.Length = 0;
                            sbSql.Append(" select SUM(XSSL) AS XSSL,SUM(HSJE) AS HSJE,SUM(BHSJE) AS BHSJE,SUM(SE) AS SE,SUM(SL) AS SL from FPJL_CH_SP  ");
                            sbSql.Append(" where SKTNO = :SKTNO AND JLBH =  :JLBH  AND TCKT_INX = :TCKT_INX AND INX = :INX AND SP_ID = :SP_ID");
                            prms = new
                            {
                                SKTNO = ticketInfo.cashierNoOld,
                                JLBH = (int)ticketInfo.flowNoOld,
                                TCKT_INX = tickgood.tickInx_old,
                                INX = tickgood.inx_old,
                                SP_ID = tickgood.id
                            };

                            dt2 = DbHelper.SelectAll(sbSql.ToString(), prms);

                            if (dt2 != null && dt2.Rows.Count > 0)
                            {
                                goodsNew.thPrice = tickgood.thPrice;
                                int temphsje = DbUtils.GetMoney(dt2.Rows[0]["HSJE"]);
                                int tempbhsje = DbUtils.GetMoney(dt2.Rows[0]["BHSJE"]);
                                int tempse = DbUtils.GetMoney(dt2.Rows[0]["SE"]);


                                // StringToMoney parses the double's text form back into the
                                // integer money used by temphsje, and the difference is converted
                                // back to a double.
                                goodsNew.taxamt = CommonUtils.MoneyToDouble(CommonUtils.StringToMoney(tickgood.taxamt + "") - temphsje);
                                goodsNew.taxfreeamt = CommonUtils.MoneyToDouble(CommonUtils.StringToMoney(tickgood.taxfreeamt + "") - tempbhsje);
                                goodsNew.tax = CommonUtils.MoneyToDouble(CommonUtils.StringToMoney(tickgood.tax + "") - tempse);
                                // end marks the line as done, so the proration loop below leaves
                                // its amounts untouched.
                                goodsNew.end = true;
                            }
                            // The break ends the search after the first matching returned line,
                            // even when the FPJL_CH_SP query gave no rows and end stays false.
                            break;
                        }
                    }
                }
                #endregion

                #region 发票机
                // The array has one BillingDetail per returned goods line in ticketInfo, not per
                // line of the original sale.
                SKPDZFP.BillingDetail[] goodsList = new SKPDZFP.BillingDetail[ticketInfo.goodsList.Count];

                for (int i = 0; i < ticketInfo.goodsList.Count(); i++)
                {
                    if (!ticketInfo.goodsList[i].end)//部分商品退货的商品在上面的逻辑已经处理
                    {
                        R_PosGoodsItemInfo goods = ticketInfo.goodsList[i];
                        // Returned lines not handled above are prorated on their own amount with
                        // the same factor as the original sale, without the last-line remainder
                        // step.
                        goods.je = CommonUtils.RoundMoney(goods.amount * factorKpAmount);
                        goods.se = CommonUtils.RoundMoney((goods.je * goods.xxsl) / (1 + goods.xxsl));
                        double hsdj = Math.Round(ticketInfo.goodsList[i].je / ticketInfo.goodsList[i].count, 8);
                        goods.thPrice = hsdj;
                        //开票的不含税金额
                        goods.taxfreeamt = CommonUtils.MoneyToDouble(goods.je - goods.se);

                        goods.tax = CommonUtils.MoneyToDouble(goods.se);
                        goods.taxamt = CommonUtils.MoneyToDouble(goods.je);

                        LogHelper.Info("开票：", "退货商品的goods.taxfreeamt = " + goods.taxfreeamt + "    goods.tax == " + goods.tax + "    goods.taxamt == " + goods.taxamt, ticketInfo.orderNo);
                    }

                }


                for (int i = 0; i < ticketInfo.goodsList.Count(); i++)
                {
                    SKPDZFP.BillingDetail temp = new SKPDZFP.BillingDetail();
                    // thPrice is divided by 100 and sent as text, so the service receives a scaled
                    // unit price.
                    temp.price = (ticketInfo.goodsList[i].thPrice / 100) + "";
                    temp.taxrate = ticketInfo.goodsList[i].xxsl.ToString();
                    temp.unit = ticketInfo.goodsList[i].unit;

                    if (string.IsNullOrEmpty(temp.unit))
                    {
                        temp.unit = "";
                    }
                    temp.goodsname = "";
                    temp.hsbz = "1";//都不含税
                    temp.spbm = ticketInfo.goodsList[i].ssdm;
                    temp.fphxz = "0";
                    temp.tckt_inx = ticketInfo.goodsList[i].tickInx_old;
                    temp.sp_id = ticketInfo.goodsList[i].id;
                    temp.xssl = ticketInfo.goodsList[i].count;
                    temp.sl = ticketInfo.goodsList[i].xxsl;
                    // With BJ_QDFP 0, quantity and amounts are sent negated and the original line
                    // index is kept. With BJ_QDFP 1, quantity and amounts are sent as positive
                    // values and the line index is crminx plus 1.
                    if (bj_qdfp == 0)
                    {
                        temp.num = "-" + ticketInfo.goodsList[i].count;//退货就一行，整单退的，数量是负一
                        temp.inx = ticketInfo.goodsList[i].inx_old;
                        temp.taxfreeamt = (ticketInfo.goodsList[i].taxfreeamt * -1) + "";
                        temp.tax = (ticketInfo.goodsList[i].tax * -1) + "";
                        temp.taxamt = (ticketInfo.goodsList[i].taxamt * -1) + "";
                        temp.hsje = ticketInfo.goodsList[i].taxamt * -1;
                        temp.bhsje = ticketInfo.goodsList[i].taxfreeamt * -1;
                        temp.se = ticketInfo.goodsList[i].tax * -1;
                    }
                    else
                    {
                        temp.num = Math.Abs(ticketInfo.goodsList[i].count) + "";//退货就一行，整单退的，数量是绝对值
                        temp.inx = ticketInfo.goodsList[i].crminx + 1;   //INX 序号从CRM 获取
                        temp.taxfreeamt = ticketInfo.goodsList[i].taxfreeamt + "";
                        temp.tax = ticketInfo.goodsList[i].tax + "";
                        temp.taxamt = ticketInfo.goodsList[i].taxamt + "";
                        temp.hsje = ticketInfo.goodsList[i].taxamt;
                        temp.bhsje = ticketInfo.goodsList[i].taxfreeamt;
                        temp.se = ticketInfo.goodsList[i].tax;
                    }
                    temp.spec = "";
                    temp.zsbm = "";//商品税收编码
                    temp.yhzcbs = "";//yhzcbs  1 表示享受
                    temp.zzstsgl = "";//zzstsgl   当yhzcbs为1时， 表示免税，  13%
                    temp.lslbs = "";//lslbs    空白表示不使用零税率政策，  //  1   表示使用零税率政策
                    //每行商品是否免税
                    if (ticketInfo.goodsList[i].taxfree == 1)
                    {
                        temp.lslbs = "1";
                        temp.yhzcbs = "1";
                        temp.zzstsgl = "免税";
                    }
                    goodsList[i] = temp;
                }

                string fpopinfo = "";
                string hm = "";
                string tt = "1";//退货标志为1，不退货为2

                //汇总发票价税金额
                int invojeHsAll = 0;
                int invojeBhsAll = 0;
                int invojeSeAll = 0;

                // Absolute values are summed, so the totals come out positive in either sign
                // branch; the call then negates all three totals.
                for (int i = 0; i < goodsList.Length; i++)
                {
                    LogHelper.Info("开票2：", "退货商品的goods.taxfreeamt = " + goodsList[i].taxfreeamt + "    goods.tax == " + goodsList[i].tax + "    goods.taxamt == " + goodsList[i].taxamt, ticketInfo.orderNo);
                    // Each total adds StringToMoney of the line's text amount, so it is built from
                    // the same strings that are sent in the detail rows.
                    invojeHsAll += Math.Abs(CommonUtils.StringToMoney(goodsList[i].taxamt));
                    invojeBhsAll += Math.Abs(CommonUtils.StringToMoney(goodsList[i].taxfreeamt));
                    invojeSeAll += Math.Abs(CommonUtils.StringToMoney(goodsList[i].tax));
                }

                // A failed lookup above stops the reversal before the service is called.
                if (!bResult)
                {
                    return false;
                }
                try
                {
                    SKPDZFP.WebService1SoapClient proxy = null;
                    int cancelResult;
                
                    // The request number is the old cashier number left-padded with 'A' to 6
                    // characters plus the flow number left-padded with '0' to 10. For example,
                    // cashier "12" and flow 345 give "AAAA12" + "0000000345".
                    string fpqqlsh_flow = ticketInfo.flowNoOld.ToString().PadLeft(10, '0');
                    string fpqqlsh_cashier = ticketInfo.cashierNoOld.PadLeft(6, 'A');

                    string fpqqlsh_temp = fpqqlsh_cashier + fpqqlsh_flow;
                    // BJ_QDFP 0 calls CancelPay at the HTTP_CH address. Otherwise CancelPay_SKP is
                    // called at the HTTP_DZFP_QD address, with the stored FPQQLSH and BJ_NBG
                    // placed in front of the same arguments.
                    if (bj_qdfp == 0)
                    {
  
                        proxy = new SKPDZFP.WebService1SoapClient("WebService1Soap", chURL);
                        LogHelper.Info("dzfpCanclePay调用发票接口URL：", chURL, ticketInfo.orderNo);
                        
                        // hm and fpopinfo are passed by ref, but this method does not read them
                        // after the call returns.
                        cancelResult = proxy.CancelPay(CommonUtils.MoneyToDouble(invojeHsAll*-1), CommonUtils.MoneyToDouble(invojeBhsAll*-1), CommonUtils.MoneyToDouble(invojeSeAll*-1), chURL, identity, buyername, tel, fpqqlsh_temp, jyrq, kprmc, fdlxdh, fddz, sh, tt, sdzssbm, sspjdm, goodsList, ref hm, ref fpopinfo);
                    }
                    else
                    {
                        proxy = new SKPDZFP.WebService1SoapClient("WebService1Soap", qdURL);
                        LogHelper.Info("dzfpCanclePay调用全电发票接口URL：", qdURL, ticketInfo.orderNo);

                        cancelResult = proxy.CancelPay_SKP(fpqqlsh, bj_nbg, CommonUtils.MoneyToDouble(invojeHsAll*-1), CommonUtils.MoneyToDouble(invojeBhsAll*-1), CommonUtils.MoneyToDouble(invojeSeAll*-1), chURL, identity, buyername, tel, fpqqlsh_temp, jyrq, kprmc, fdlxdh, fddz, sh, tt, sdzssbm, sspjdm, goodsList, ref hm, ref fpopinfo);
                        LogHelper.Info("dzfpCanclePay调用全电发票接口返回：", cancelResult.ToString(), ticketInfo.orderNo);
                    }

                    // The service answers 0 when it accepted the reversal.
                    return cancelResult == 0;
                }
                catch (Exception ex)
                {
                    // A service failure is logged and returns false here, so it never reaches the
                    // outer handler.
                    LogHelper.Error("dzfpCanclePay调用发票接口异常！", ex);
                    return false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The outer handler covers the database lookups, the insert and the line building
                // that come before the service call.
                LogHelper.Error("dzfpCanclePay异常！", ex);
                // Outside the service call, any exception falls through to bResult.
                bResult = false;
            }

            // This point is reached only through the outer catch, so the value returned here is
            // false.
            return bResult;
        }
     
    }
}
