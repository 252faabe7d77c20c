/*
 * Builds one member sale ticket in memory and passes it to OrderProc_LANVEZO.SavePosOrderAndCRM,
 * which reports success and returns an R_SaveOrder and a MsgInfo through out parameters. The
 * process exit code gives the outcome. It is 1 on failure, and 0 after the order number, cashier,
 * flow number, booking date and points have been printed.
 */
using System;
using System.Collections.Generic;
using CommonService.PubData;
using OrderService.Data;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Order;

namespace OrderService.Example
{
    /// <summary>
    /// Saves one member sale (version 105) through SavePosOrderAndCRM and prints the result; the
    /// store, goods, payment code and member come from example/data.sql.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            // The amounts agree with each other. The goods line is price 12900 times count 2,
            // which gives amount 25800, and that equals totalMoney and the single payment of
            // 25800.
            R_PosOrderInfo ticketInfo = new R_PosOrderInfo
            {
                version = "105", storeId = "799", cashierNo = "T799", personID = "7999", vipid = 7999, totalMoney = 25800,
                saleTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                goodsList = new List<R_PosGoodsItemInfo>
                {
                    new R_PosGoodsItemInfo { inx = 1, id = 7999, code = "T7SP9", deptId = 7999, deptCode = "T7BM9", price = 12900, count = 2, amount = 25800 }
                },
                payList = new List<R_PosOrderPayItemInfo> { new R_PosOrderPayItemInfo { id = "799", type = "1", money = 25800 } }
            };

            R_SaveOrder res;
            MsgInfo msgInfo;
            if (!OrderProc_LANVEZO.SavePosOrderAndCRM(ticketInfo, out res, out msgInfo))
            {
                // msgInfo is checked for null before msg is read, so a failure without a message
                // still prints the prefix. The points note is added only when res.needBuyCent is
                // true.
                Console.WriteLine("保存失败：" + (msgInfo == null ? "" : msgInfo.msg) + (res.needBuyCent ? "（积分不足）" : ""));
                return 1;
            }
            // The order number comes from ticketInfo, not from res, so it shows whatever the save
            // call left in the passed ticket.
            Console.WriteLine("订单号 " + ticketInfo.orderNo + "，款台 " + res.cashierNo + "，小票号 " + res.flowNo + "，记账日期 " + res.jzrq.ToString("yyyy-MM-dd"));
            Console.WriteLine("会员 " + ticketInfo.vipid + " 本单积分 " + res.cent);
            return 0;
        }
    }
}
