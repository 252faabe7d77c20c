/*
 * Writes a POS ticket into the store database in one of two ways. Version 105 goes to order tables
 * (POS_ORDER with ORDER_ITEM, ORDER_PAY, ORDER_YYY and ORDER_MEM), while 801, 705 and 805 go to
 * sales-record tables (XSJL with XSJLT, XSJLC and XSJLM). There are also a deposit-slip path and a
 * mobile path. Each save runs its inserts through SaveWithTran, which opens one transaction on the
 * store's provider and commits only if the delegate does not throw. InsertRow throws unless a
 * statement affects exactly one row, so any bad line rolls back the whole ticket.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonService;
using CommonService.CrmData;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CrmService.Data;
using CrmService.Query;
using DataProvider;
using OrderService.Data;
using OrderService.Order;

namespace OrderService.Proc
{
    public partial class OrderCommProc
    {
        /// <summary>
        /// 705定金单：定金单、商品明细、收款在同一事务中保存
        /// </summary>
        public static bool SaveSKTDJD_705(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            IDataProvider _dataProvider = null;
            try
            {
                _dataProvider = DbHelper.PosProvider(ticketInfo.storeId);
                DbHelper.BeginTransaction(_dataProvider);
                // The three steps run in order and stop at the first false. The msgInfo from the
                // failing step is then replaced by the generic message below.
                if (OrderSave.SaveSKTDJD_IPOS(_dataProvider, ticketInfo, out msgInfo)
                    && OrderSave.SaveSKTDJD_SP(_dataProvider, ticketInfo, out msgInfo)
                    && OrderSave.SaveSKTDJD_SK(_dataProvider, ticketInfo, out msgInfo))
                {
                    DbHelper.CommitTransaction(_dataProvider);
                    return true;
                }
                DbHelper.RollBackTransaction(_dataProvider);
                msgInfo = ErrorMsg.E2001("保存定金单失败！");
                return false;
            }
            catch (Exception ex)
            {
                DbHelper.RollBackTransaction(_dataProvider);
                LogHelper.Error("SaveSKTDJD_705异常！", ex);
                msgInfo = ErrorMsg.E1002("保存定金单失败", "", ex);
                return false;
            }
        }

        /// <summary>
        /// 保存105订单：POS_ORDER、ORDER_ITEM、收款、商品收款分摊、营业员、会员、用券及定金单
        /// </summary>
        public static bool SavePosOrder_105(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            return SaveWithTran(ticketInfo, "SavePosOrder_105", delegate (IDataProvider _dataProvider)
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("INSERT INTO POS_ORDER(ORDERNO,SKTNO,JLBH,JZRQ,STATUS,DDGN,XSJE,FDBH,JYSJ,SKY,DDLY,HYID,XFJL_ID,YSRQ,SKTNO_OLD,JLBH_OLD,ORDERNO_OLD)");
                sbSql.Append(" VALUES(:ORDERNO,:SKTNO,:JLBH,:JZRQ,1,:DDGN,:XSJE,:FDBH,:JYSJ,:SKY,:DDLY,:HYID,:XFJL_ID,:YSRQ,:SKTNO_OLD,:JLBH_OLD,:ORDERNO_OLD)");
                // STATUS is the literal 1 in the SQL. OrderRow supplies the other values, and the
                // statement binds only the names it lists.
                InsertRow(_dataProvider, sbSql.ToString(), OrderRow(ticketInfo, serverBillId));
                foreach (R_PosGoodsItemInfo goods in ticketInfo.goodsList)
                {
                    InsertRow(_dataProvider, "INSERT INTO ORDER_ITEM(ORDERNO,TCKT_INX,INX,INX_OLD,SP_ID,DEPTID,BMDM,XSSL,LSDJ,XSJE,ZKJE,YHJE) VALUES(:ORDERNO,:TCKT_INX,:INX,:INX_OLD,:SP_ID,:DEPTID,:BMDM,:XSSL,:LSDJ,:XSJE,:ZKJE,:YHJE)",
                        GoodsRow(ticketInfo, goods));
                    if (goods.goodsPamentDataList != null)
                    {
                        foreach (R_PosGoodsPamentData goodsPay in goods.goodsPamentDataList)
                        {
                            // Each share is keyed by the goods line's inx and by the payment id as
                            // text. A null share list skips this loop.
                            InsertRow(_dataProvider, "INSERT INTO ORDER_ITEM_PAY(ORDERNO,INX,SKFS,SKJE) VALUES(:ORDERNO,:INX,:SKFS,:SKJE)",
                                new { ORDERNO = ticketInfo.orderNo, INX = goods.inx, SKFS = goodsPay.id.ToString(), SKJE = CommonUtils.MoneyToDouble(goodsPay.skje) });
                        }
                    }
                }
                // The loop condition guards against a null payList. PayRow writes the position i
                // as INX, so the first payment is always 0.
                for (int i = 0; ticketInfo.payList != null && i < ticketInfo.payList.Count; i++)
                {
                    InsertRow(_dataProvider, "INSERT INTO ORDER_PAY(ORDERNO,INX,SKFS,LX,SKJE,YYJE) VALUES(:ORDERNO,:INX,:SKFS,:LX,:SKJE,:YYJE)", PayRow(ticketInfo, i));
                }
                if (ticketInfo.salerInfoList != null)
                {
                    foreach (R_PosOrderSalerItemInfo saler in ticketInfo.salerInfoList)
                    {
                        InsertRow(_dataProvider, "INSERT INTO ORDER_YYY(ORDERNO,TCKT_INX,YYYID,YYYDM,DEPTID) VALUES(:ORDERNO,:TCKT_INX,:YYYID,:YYYDM,:DEPTID)", SalerRow(ticketInfo, saler));
                    }
                }
                // The member row is written only for vipid above 0. Zero or a negative value means
                // no member.
                if (ticketInfo.vipid > 0)
                {
                    int vipType;
                    int.TryParse(ticketInfo.vipType, out vipType);
                    InsertRow(_dataProvider, "INSERT INTO ORDER_MEM(ORDERNO,HYID,HYKTYPE,HYKNO) VALUES(:ORDERNO,:HYID,:HYKTYPE,:HYKNO)",
                        new { ORDERNO = ticketInfo.orderNo, HYID = ticketInfo.vipid, HYKTYPE = vipType, HYKNO = ticketInfo.vipNo });
                }
                // Coupon saving uses the same provider and transaction. Throwing here makes
                // SaveWithTran roll back everything written so far.
                if (ticketInfo.couponList != null && ticketInfo.couponList.Count > 0 && !OrderProc_LANVEZO.SaveORDER_PAY_Coupon(_dataProvider, ticketInfo))
                {
                    throw new Exception("保存用券信息失败！");
                }
                string msg = "";
                // The three deposit-slip steps run in order and stop at the first false. msg then
                // holds that step's text, which becomes the exception message.
                if (ticketInfo.djdList != null && ticketInfo.djdList.Count > 0
                    && !(OrderSave.UpdatePos_orderStatus_105(_dataProvider, ticketInfo, out msg)
                        && OrderSave.SaveORDER_DJD_CLJL(_dataProvider, ticketInfo, out msg)
                        && OrderSave.UpdatePos_orderDJDStatus_105(_dataProvider, ticketInfo, out msg)))
                {
                    throw new Exception(msg);
                }
            }, out msgInfo);
        }

        /// <summary>
        /// 保存8.1接口的销售
        /// </summary>
        public static bool SavePosOrder_801(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            return SaveXSJL(ticketInfo, serverBillId, "SavePosOrder_801", out msgInfo);
        }

        /// <summary>
        /// 保存705接口的销售
        /// </summary>
        public static bool SavePosOrder_705(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            return SaveXSJL(ticketInfo, serverBillId, "SavePosOrder_705", out msgInfo);
        }

        /// <summary>
        /// 保存805客套单（没有CRM单据）
        /// </summary>
        public static bool SavePosOrder_805(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            // XFJL_ID is written as 0 because this ticket has no CRM bill.
            return SaveXSJL(ticketInfo, 0, "SavePosOrder_805", out msgInfo);
        }

        /// <summary>
        /// 保存使客单（orderFunction 8）：XSJLC_MOBILE及ORDERTOXSJL
        /// </summary>
        public static bool SaveXSJLC_MOBILE(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            return SaveWithTran(ticketInfo, "SaveXSJLC_MOBILE", delegate (IDataProvider _dataProvider)
            {
                foreach (R_PosGoodsItemInfo goods in ticketInfo.goodsList)
                {
                    // No header row is written on this path, only goods lines and the order link.
                    // GoodsRow supplies SKTNO, JLBH, FDBH and JYSJ.
                    InsertRow(_dataProvider, "INSERT INTO XSJLC_MOBILE(SKTNO,JLBH,INX,SP_ID,DEPTID,XSSL,LSDJ,XSJE,ZKJE,FDBH,JYSJ) VALUES(:SKTNO,:JLBH,:INX,:SP_ID,:DEPTID,:XSSL,:LSDJ,:XSJE,:ZKJE,:FDBH,:JYSJ)",
                        GoodsRow(ticketInfo, goods));
                }
                SaveOrderToXsjl(_dataProvider, ticketInfo);
            }, out msgInfo);
        }

        /// <summary>
        /// 销售记录：XSJL、XSJLT（营业员小票）、XSJLC（商品）、XSJLM（收款）及ORDERTOXSJL
        /// </summary>
        private static bool SaveXSJL(R_PosOrderInfo ticketInfo, int serverBillId, string saveName, out MsgInfo msgInfo)
        {
            return SaveWithTran(ticketInfo, saveName, delegate (IDataProvider _dataProvider)
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("INSERT INTO XSJL(SKTNO,JLBH,JZRQ,XSJE,DZFPDJ_BJ,SKY,FDBH,JYSJ,DDLY,HYID,XFJL_ID,SKTNO_OLD,JLBH_OLD)");
                sbSql.Append(" VALUES(:SKTNO,:JLBH,:JZRQ,:XSJE,0,:SKY,:FDBH,:JYSJ,:DDLY,:HYID,:XFJL_ID,:SKTNO_OLD,:JLBH_OLD)");
                // Uses the same OrderRow as POS_ORDER. DZFPDJ_BJ is fixed at 0 in the SQL, and the
                // order-only names are not bound.
                InsertRow(_dataProvider, sbSql.ToString(), OrderRow(ticketInfo, serverBillId));
                List<R_PosOrderSalerItemInfo> salers = ticketInfo.salerInfoList;
                // The placeholder saler has default fields, so tickInx and personId are 0 and code
                // and dept are null. Index 0 matches GoodsRow's fallback ticket index.
                if (salers == null || salers.Count <= 0)
                {
                    // 没有营业员时也写一张小票，商品行才有所属的小票
                    salers = new List<R_PosOrderSalerItemInfo> { new R_PosOrderSalerItemInfo() };
                }
                foreach (R_PosOrderSalerItemInfo saler in salers)
                {
                    InsertRow(_dataProvider, "INSERT INTO XSJLT(SKTNO,JLBH,TCKT_INX,YYYID,YYYDM,DEPTID) VALUES(:SKTNO,:JLBH,:TCKT_INX,:YYYID,:YYYDM,:DEPTID)", SalerRow(ticketInfo, saler));
                }
                // A null goodsList throws inside the transaction, so the save rolls back and
                // returns false.
                foreach (R_PosGoodsItemInfo goods in ticketInfo.goodsList)
                {
                    InsertRow(_dataProvider, "INSERT INTO XSJLC(SKTNO,JLBH,TCKT_INX,INX,INX_OLD,SP_ID,DEPTID,BMDM,XSSL,LSDJ,XSJE,YHJE,ZKJE) VALUES(:SKTNO,:JLBH,:TCKT_INX,:INX,:INX_OLD,:SP_ID,:DEPTID,:BMDM,:XSSL,:LSDJ,:XSJE,:YHJE,:ZKJE)",
                        GoodsRow(ticketInfo, goods));
                }
                for (int i = 0; ticketInfo.payList != null && i < ticketInfo.payList.Count; i++)
                {
                    InsertRow(_dataProvider, "INSERT INTO XSJLM(SKTNO,JLBH,SKFS,SKJE,YYJE) VALUES(:SKTNO,:JLBH,:SKFS,:SKJE,:YYJE)", PayRow(ticketInfo, i));
                }
                // The link row is written last, inside the same transaction as the sales record.
                SaveOrderToXsjl(_dataProvider, ticketInfo);
            }, out msgInfo);
        }

        /// <summary>
        /// 订单号与销售记录的对应
        /// </summary>
        private static void SaveOrderToXsjl(IDataProvider _dataProvider, R_PosOrderInfo ticketInfo)
        {
            // serverBillId 0 does not matter here, because the statement binds only ORDERNO, SKTNO
            // and JLBH.
            InsertRow(_dataProvider, "INSERT INTO ORDERTOXSJL(ORDERNO,SKTNO,JLBH) VALUES(:ORDERNO,:SKTNO,:JLBH)", OrderRow(ticketInfo, 0));
        }

        /// <summary>
        /// 订单头（POS_ORDER、XSJL）的值；SQL里没有占位符的值不绑定
        /// </summary>
        private static object OrderRow(R_PosOrderInfo ticketInfo, int serverBillId)
        {
            // FDBH is bound from storeId as text. JZRQ takes the DateTime field, while JYSJ takes
            // saleTime as text.
            return new
            {
                ORDERNO = ticketInfo.orderNo,
                SKTNO = ticketInfo.cashierNo,
                JLBH = ticketInfo.flowNo,
                JZRQ = ticketInfo.jzrq,
                DDGN = ticketInfo.orderFunction,
                XSJE = CommonUtils.MoneyToDouble(ticketInfo.totalMoney),
                FDBH = ticketInfo.storeId,
                JYSJ = ticketInfo.saleTime,
                SKY = ticketInfo.personID,
                DDLY = ticketInfo.ddly,
                HYID = ticketInfo.vipid,
                XFJL_ID = serverBillId,
                YSRQ = ticketInfo.ysrq,
                SKTNO_OLD = ticketInfo.cashierNoOld,
                JLBH_OLD = ticketInfo.flowNoOld,
                ORDERNO_OLD = ticketInfo.oldOrderNo
            };
        }

        /// <summary>
        /// 商品行（ORDER_ITEM、XSJLC、XSJLC_MOBILE）的值；商品行属于第一个营业员的小票，没有营业员时为小票0
        /// </summary>
        private static object GoodsRow(R_PosOrderInfo ticketInfo, R_PosGoodsItemInfo goods)
        {
            return new
            {
                ORDERNO = ticketInfo.orderNo,
                SKTNO = ticketInfo.cashierNo,
                JLBH = ticketInfo.flowNo,
                TCKT_INX = ticketInfo.salerInfoList != null && ticketInfo.salerInfoList.Count > 0 ? ticketInfo.salerInfoList[0].tickInx : 0,
                INX = goods.inx,
                INX_OLD = goods.inx_old,
                SP_ID = goods.id,
                DEPTID = goods.deptId,
                BMDM = goods.deptCode,
                XSSL = goods.count,
                LSDJ = CommonUtils.MoneyToDouble(goods.price),
                XSJE = CommonUtils.MoneyToDouble(goods.amount),
                ZKJE = CommonUtils.MoneyToDouble(goods.discount),
                YHJE = CommonUtils.MoneyToDouble(goods.preferentialAmount),
                FDBH = ticketInfo.storeId,
                JYSJ = ticketInfo.saleTime
            };
        }

        /// <summary>
        /// 收款行（ORDER_PAY、XSJLM）的值
        /// </summary>
        private static object PayRow(R_PosOrderInfo ticketInfo, int inx)
        {
            // inx is the position from the caller's loop, and it is also written as INX.
            R_PosOrderPayItemInfo payInfo = ticketInfo.payList[inx];
            return new
            {
                ORDERNO = ticketInfo.orderNo,
                SKTNO = ticketInfo.cashierNo,
                JLBH = ticketInfo.flowNo,
                INX = inx,
                SKFS = payInfo.id,
                LX = payInfo.type,
                SKJE = CommonUtils.MoneyToDouble(payInfo.money),
                YYJE = CommonUtils.MoneyToDouble(payInfo.extraMoney)
            };
        }

        /// <summary>
        /// 营业员小票（ORDER_YYY、XSJLT）的值
        /// </summary>
        private static object SalerRow(R_PosOrderInfo ticketInfo, R_PosOrderSalerItemInfo saler)
        {
            return new
            {
                ORDERNO = ticketInfo.orderNo,
                SKTNO = ticketInfo.cashierNo,
                JLBH = ticketInfo.flowNo,
                TCKT_INX = saler.tickInx,
                YYYID = saler.personId,
                YYYDM = saler.personCode,
                DEPTID = saler.personDeptId
            };
        }

        /// <summary>
        /// 写入一行；影响行数不是1时抛出异常，整个保存回滚
        /// </summary>
        private static void InsertRow(IDataProvider _dataProvider, string strSql, object parameters)
        {
            // A count of 0, or of more than one, throws with the SQL text. SaveWithTran catches it
            // and turns it into E1002.
            if (DbHelper.InsertOrUpdateSql(_dataProvider, strSql, parameters) != 1)
            {
                throw new Exception("保存失败：" + strSql);
            }
        }

        /// <summary>
        /// 在门店的一个事务里执行save，任何失败都回滚并返回消息
        /// </summary>
        private static bool SaveWithTran(R_PosOrderInfo ticketInfo, string saveName, Action<IDataProvider> save, out MsgInfo msgInfo)
        {
            msgInfo = null;
            // The provider is obtained before the try, so an exception here reaches the caller
            // instead of becoming false.
            IDataProvider _dataProvider = DbHelper.PosProvider(ticketInfo.storeId);
            try
            {
                DbHelper.BeginTransaction(_dataProvider);
                // The delegate can signal failure only by throwing, because it returns nothing.
                save(_dataProvider);
                DbHelper.CommitTransaction(_dataProvider);
            }
            catch (Exception ex)
            {
                // The rollback covers every insert the delegate made, including the coupon and
                // deposit-slip steps.
                DbHelper.RollBackTransaction(_dataProvider);
                LogHelper.Error(saveName + "保存订单异常！", ex);
                msgInfo = ErrorMsg.E1002(saveName, "保存订单失败！", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 105订单记入CRM确认的本次积分，累计积分为会员记账后的积分余额
        /// </summary>
        public static bool UpdatePosOrder_105(R_PosOrderInfo ticketInfo, double billCent, out MsgInfo msgInfo)
        {
            // The card is looked up with condType 1 and vipid as text, together with the ticket's
            // cashier and store code.
            QueryMemberInfoReq req = new QueryMemberInfoReq();
            req.condType = 1;
            req.condValue = ticketInfo.vipid.ToString();
            req.sktno = ticketInfo.cashierNo;
            req.storeCode = ticketInfo.storeCode;
            VipCard vipCard = new VipCard();
            msgInfo = null;
            // If the card lookup fails, the order is not updated and the message from GetVipCard
            // is returned.
            if (!CrmQuery.GetVipCard(req, ref vipCard, ref msgInfo))
            {
                return false;
            }
            // billCent is this sale's points, and the card's validCent, converted by
            // DbUtils.GetDouble, is passed as the balance after booking.
            return OrderProc_DALLETIA.UpdateMember(ticketInfo.orderNo, billCent, DbUtils.GetDouble(vipCard.validCent), 0, out msgInfo, true);
        }
    }
}
