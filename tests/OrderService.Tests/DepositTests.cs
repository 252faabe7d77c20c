/*
 * Tests deposit saving, deposit use and cancellation, and account-date changes against the test
 * database, using store 501 and till T501. Clean removes every T5 deposit, order and log row and
 * then runs the given seed inserts. Ticket builds an order with one goods line, one payment with
 * extraMoney 100, and optional deposit items made by Djd. Several tests chain calls whose later
 * assertions depend on rows written by earlier calls within the same test. Settings such as
 * PROJECTCODE are restored in finally blocks so later tests see the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonService.PubData;
using CommonService.Utils.Db;
using DataProvider;
using OrderService.Data;
using OrderService.Order;
using OrderService.Proc;
using Xunit;

namespace OrderService.Tests
{
    public class DepositTests
    {
        /// <summary>
        /// Used as the ticket's account date (its Date part) and compared with stored sale or close
        /// times.
        /// </summary>
        private static readonly DateTime SaleTime = new DateTime(2024, 5, 1, 10, 0, 0);

        /// <summary>
        /// SKTDJD rows are deleted by either JLBH or ORDERNO because some seeds set only one of the
        /// two.
        /// </summary>
        private static void Clean(params string[] inserts)
        {
            TestDb.Exec("delete from SKTDJD where JLBH like 'T5%' or ORDERNO like 'T5%'", "delete from SKTDJD_SP where JLBH like 'T5%'",
                "delete from SKTDJD_SK where JLBH like 'T5%'", "delete from POS_ORDER where ORDERNO like 'T5%'",
                "delete from SKTPOS_ORDER where ORDERNO like 'T5%'", "delete from ORDER_PAY_DJD where ORDERNO like 'T5%'",
                "delete from ORDER_DJD_CLJL where ORDERNO like 'T5%'");
            TestDb.Exec(inserts);
        }

        /// <summary>
        /// totalMoney is in cents and is reused as the line amount and the payment money, so 30000
        /// gives 300.00 throughout.
        /// </summary>
        private static R_PosOrderInfo Ticket(long flowNo, int orderFunction, string orderNo, string oldOrderNo, int totalMoney, params R_PosOrderDjdItemInfo[] djd)
        {
            return new R_PosOrderInfo
            {
                storeId = "501", cashierNo = "T501", flowNo = flowNo, orderFunction = orderFunction, orderNo = orderNo,
                oldOrderNo = oldOrderNo, totalMoney = totalMoney, personID = "P5", vipid = 55, saleTime = "2024-05-01 10:00:00",
                jzrq = SaleTime.Date, djdList = djd.ToList(),
                goodsList = new List<R_PosGoodsItemInfo> { new R_PosGoodsItemInfo { inx = 1, id = 5001, deptId = 501, deptCode = "D501", price = 15000, count = 2, amount = totalMoney } },
                payList = new List<R_PosOrderPayItemInfo> { new R_PosOrderPayItemInfo { id = "501", money = totalMoney, extraMoney = 100 } }
            };
        }

        /// <summary>
        /// money is set as both the remaining balance (ye) and the used amount (usedMoney); status
        /// picks the branch: 0 new, 1 payment or use, 2 cancel or return.
        /// </summary>
        private static R_PosOrderDjdItemInfo Djd(int status, string djdOrderno = "", string skfs = "501", int money = 0)
        {
            return new R_PosOrderDjdItemInfo { djdstatus = status, djdOrderno = djdOrderno, djdskfsCode = skfs, djdVoucherNo = "V5", phone = "13800000005", ye = money, usedMoney = money };
        }

        [Fact]
        public void SaveSKTDJD_705_saves_a_new_deposit_with_its_goods_and_payments()
        {
            Clean();
            MsgInfo msgInfo;
            try
            {
                TestDb.SetSetting("PROJECTCODE", "JalroVia");
                // Under the project code the deposit row gets LBDM R2, the order number and the
                // type columns.
                Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(1, 1, "T5D1", "", 30000, Djd(0, money: 50)), out msgInfo));
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
            // JLBH is the till plus the flow number (T501 and 1 give T5011); 30000 becomes DJJE
            // 300.00, and the deposit item's 50 becomes YE 0.50.
            Assert.Equal("R2|T5D1|300.00|0.50|2|0|501", TestDb.Row("select LBDM,ORDERNO,DJJE,YE,DJLX,DJLX_CX,STATUS from SKTDJD where JLBH='T5011'"));
            Assert.Equal(SaleTime, TestDb.Scalar("select LR_CLSJ from SKTDJD where JLBH='T5011'"));
            // The goods line is stored as unit price 150.00 (15000), quantity 2 and amount 300.00.
            Assert.Equal("1|5001|150.00|2.0000|300.00", TestDb.Row("select INX,SP_ID,LSDJ,SL,JE from SKTDJD_SP where JLBH='T5011'"));
            Assert.Equal("501|300.00|300.00", TestDb.Row("select SKFSID,SKJE,YE from SKTDJD_SK where JLBH='T5011'"));

            // Without the project the extended columns stay empty.
            Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(2, 1, "T5D2", "", 30000, Djd(0)), out msgInfo));
            Assert.Equal("||300.00|501", TestDb.Row("select LBDM,ORDERNO,DJJE,STATUS from SKTDJD where JLBH='T5012'"));
        }

        /// <summary>
        /// Two existing deposits, T5D0 and T5D6, are seeded with status 0 so the payment, cancel
        /// and return branches have rows to update.
        /// </summary>
        [Fact]
        public void SaveSKTDJD_705_payment_cancel_return_and_append_branches_and_rollback()
        {
            Clean("insert into SKTDJD(JLBH,ORDERNO,LBDM,STATUS) values('T5010','T5D0','R2','0')",
                "insert into SKTDJD(JLBH,ORDERNO,LBDM,STATUS) values('T5016','T5D6','R2','0')");
            MsgInfo msgInfo;
            // A status-1 item updates the old deposit named by oldOrderNo: STATUS 1, LBDM S3 and
            // YE 50.00 from 5000.
            Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(3, 1, "T5D3", "T5D0", 10000, Djd(1, money: 5000)), out msgInfo));
            Assert.Equal("1|S3|50.00|", TestDb.Row("select STATUS,LBDM,YE,FH_SKT from SKTDJD where ORDERNO='T5D0'"));
            // A status-2 item on the same deposit turns it into CR2 and records the till and
            // cashier that closed it.
            Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(4, 1, "T5D4", "T5D0", 10000, Djd(2)), out msgInfo));
            Assert.Equal("1|CR2|T501|P5", TestDb.Row("select STATUS,LBDM,FH_SKT,FH_SKY from SKTDJD where ORDERNO='T5D0'"));
            // orderFunction 6 with no deposit items also closes the old deposit T5D6 as CR2.
            Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(6, 6, "T5D7", "T5D6", 10000), out msgInfo));
            Assert.Equal("1|CR2|T501", TestDb.Row("select STATUS,LBDM,FH_SKT from SKTDJD where ORDERNO='T5D6'"));
            try
            {
                TestDb.SetSetting("PROJECTCODE", "JalroVia");
                // orderFunction 4 with a negative total writes a new CR2 row with negative money,
                // the account date as yyyyMMdd, the member id 55 and DJLX 2.
                Assert.True(OrderCommProc.SaveSKTDJD_705(Ticket(5, 4, "T5D5", "", -30000), out msgInfo));
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
            Assert.Equal("CR2|-300.00|-300.00|20240501|55|2", TestDb.Row("select LBDM,DJJE,YE,XSRQ_JZ,HYID,DJLX from SKTDJD where JLBH='T5015'"));

            // A failing payment part rolls back the deposit and goods rows already written.
            R_PosOrderInfo broken = Ticket(8, 1, "T5D8", "", 30000, Djd(0));
            // A null payList makes the payment part fail after the deposit and goods rows were
            // written; code 2001 and zero rows for T5018 in both tables show that all of it was
            // rolled back.
            broken.payList = null;
            Assert.False(OrderCommProc.SaveSKTDJD_705(broken, out msgInfo));
            Assert.Equal(2001, msgInfo.code);
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar("select count(*) from SKTDJD where JLBH='T5018'")) + Convert.ToInt64(TestDb.Scalar("select count(*) from SKTDJD_SP where JLBH='T5018'")));
        }

        /// <summary>
        /// Every listed order gets the same account date as the batch.
        /// </summary>
        private static R_ModifyOrderJzrqInfo Jzrq(string version, string jzrq, params string[] orders)
        {
            return new R_ModifyOrderJzrqInfo
            {
                storeCode = "501", version = version, jzrq = jzrq,
                orderList = orders.Select(o => new R_ModifyOrderJzrqItemInfo { orderNo = o, jzrq = jzrq }).ToList()
            };
        }

        [Fact]
        public void UpdateJzrq_changes_deposit_dates_and_leaves_a_batch_with_a_missing_order_unchanged()
        {
            Clean("insert into SKTDJD(ORDERNO,LBDM,XSRQ_JZ) values('T5J1','R2','20240101')",
                "insert into SKTDJD(ORDERNO,LBDM,XSRQ_JZ) values('T5J2','R2','20240101')");
            MsgInfo msgInfo;
            // An empty version updates SKTDJD.XSRQ_JZ, stored as yyyyMMdd; TestDb.Row joins the
            // two rows with '|'.
            Assert.True(OrderSave.UpdateJzrq(Jzrq("", "2030-01-02", "T5J1", "T5J2"), out msgInfo));
            Assert.Equal("20300102|20300102", TestDb.Row("select XSRQ_JZ from SKTDJD where ORDERNO like 'T5J%'"));

            // T5JX does not exist, so the batch fails with 2001 and T5J1 keeps its earlier date.
            Assert.False(OrderSave.UpdateJzrq(Jzrq("", "2031-01-01", "T5J1", "T5JX"), out msgInfo));
            Assert.Equal(2001, msgInfo.code);
            Assert.Equal("20300102", TestDb.Scalar("select XSRQ_JZ from SKTDJD where ORDERNO='T5J1'"));
            // No transaction is left holding the row.
            TestDb.Exec("update SKTDJD set XSRQ_JZ='20300103' where ORDERNO='T5J1'");
        }

        [Fact]
        public void UpdateJzrq_105_moves_DDGN_4_orders_to_a_later_day_and_rejects_a_count_mismatch()
        {
            Clean("insert into POS_ORDER(ORDERNO,DDGN,JZRQ) values('T5P1',4,DATE '2024-01-01')",
                "insert into POS_ORDER(ORDERNO,DDGN,JZRQ) values('T5P2',4,DATE '2024-01-01')");
            MsgInfo msgInfo;
            DateTime tomorrow = DateTime.Today.AddDays(1);
            // Version 105 works on POS_ORDER rows with DDGN 4 and refuses today's date; the order
            // keeps its old date.
            Assert.False(OrderSave.UpdateJzrq_105(Jzrq("105", DateTime.Today.ToString("yyyy-MM-dd"), "T5P1"), out msgInfo));
            Assert.Equal(new DateTime(2024, 1, 1), TestDb.Scalar("select JZRQ from POS_ORDER where ORDERNO='T5P1'"));

            Assert.True(OrderSave.UpdateJzrq_105(Jzrq("105", tomorrow.ToString("yyyy-MM-dd"), "T5P1", "T5P2"), out msgInfo));
            Assert.Equal(2L, Convert.ToInt64(TestDb.Scalar("select count(*) from POS_ORDER where ORDERNO like 'T5P%' and JZRQ=DATE '" + tomorrow.ToString("yyyy-MM-dd") + "'")));

            // Listing T5P1 twice gives a mismatch between the orders listed and the rows updated,
            // so the call fails with 2001 and the earlier date stays; the next line restores the
            // seed date.
            Assert.False(OrderSave.UpdateJzrq_105(Jzrq("105", tomorrow.AddDays(1).ToString("yyyy-MM-dd"), "T5P1", "T5P1"), out msgInfo));
            Assert.Equal(2001, msgInfo.code);
            Assert.Equal(tomorrow, TestDb.Scalar("select JZRQ from POS_ORDER where ORDERNO='T5P1'"));
            TestDb.Exec("update POS_ORDER set JZRQ=DATE '2024-01-01' where ORDERNO='T5P1'");
        }

        [Fact]
        public void Deposit_use_105_marks_the_order_adds_payments_and_logs_each_use()
        {
            // T5U1 is an order with XSJE 3 and already has a 0.5 payment of type 501 from deposit
            // T5U0 at index 0.
            Clean("insert into POS_ORDER(ORDERNO,DDGN,DJDSTATUS,XSJE) values('T5U1',1,0,3)",
                "insert into ORDER_PAY_DJD(ORDERNO,SKTNO,JLBH,SKFS,SKJE,DJDH,DJDINX) values('T5U1','T501',1,'501',0.5,'T5U0',0)");
            R_PosOrderInfo ticket = Ticket(9, 1, "T5U1", "", 30000, Djd(1, "T5U0", "501", 100), Djd(1, "T5U0", "502", 200));
            string msg;
            IDataProvider provider = DbHelper.PosProvider("501");
            // The three calls share one transaction on the store provider and are committed
            // together.
            DbHelper.BeginTransaction(provider);
            Assert.True(OrderSave.UpdatePos_orderStatus_105(provider, ticket, out msg));
            Assert.True(OrderSave.SaveORDER_DJD_CLJL(provider, ticket, out msg));
            Assert.True(OrderSave.UpdatePos_orderDJDStatus_105(provider, ticket, out msg));
            DbHelper.CommitTransaction(provider);

            Assert.Equal("1|T5U0|" + SaleTime, TestDb.Row("select DJDSTATUS,DJDCLORDERNO,DJDSYRQ from POS_ORDER where ORDERNO='T5U1'"));
            // The existing 501 payment grows from 0.50 to 1.50 by the item's 1.00, and the 502
            // item adds a new row at index 1.
            Assert.Equal("501|1.50|T5U0|0|502|2.00|T5U0|1", TestDb.Row("select SKFS,SKJE,DJDH,DJDINX from ORDER_PAY_DJD where ORDERNO='T5U1' order by SKFS"));
            // Each use is logged under the deposit order T5U0 with the using order, operation type
            // 1, amount, the ticket's payment id, the voucher and the flow number 9.
            Assert.Equal("T5U1|1|501|1.00|501|V5|9|T5U1|1|502|2.00|501|V5|9", TestDb.Row("select CLORDERNO,CZLX,SKFS,SKJE,PARAM1,PARAM3,CL_JLBH from ORDER_DJD_CLJL where ORDERNO='T5U0' order by SKFS"));
        }

        [Fact]
        public void Deposit_status_105_full_and_partial_use_cancel_history_order_and_return_log()
        {
            // XSJE is 3 on each order; T5F1 has use records of 1 and 2 (total 3) and T5F2 only 1,
            // which decides full against partial use.
            Clean("insert into POS_ORDER(ORDERNO,DDGN,DJDSTATUS,XSJE) values('T5F1',1,0,3)",
                "insert into POS_ORDER(ORDERNO,DDGN,DJDSTATUS,XSJE) values('T5F2',1,0,3)",
                "insert into POS_ORDER(ORDERNO,DDGN,DJDSTATUS,XSJE) values('T5F3',1,0,3)",
                "insert into SKTPOS_ORDER(ORDERNO,DDGN,DJDSTATUS,XSJE) values('T5F4',1,0,3)",
                "insert into ORDER_DJD_CLJL(ORDERNO,CZLX,SKJE) values('T5F1',1,1)", "insert into ORDER_DJD_CLJL(ORDERNO,CZLX,SKJE) values('T5F1',1,2)",
                "insert into ORDER_DJD_CLJL(ORDERNO,CZLX,SKJE) values('T5F2',1,1)");
            string msg;
            using (IDataProvider provider = DbHelper.PosProvider("501"))
            {
                // Full use marks T5F1 status 1 with the deposit number and no message; T5F2's
                // partial use returns a message and leaves status 0 and no deposit number.
                Assert.True(OrderSave.UpdatePos_orderDJDStatus_105(provider, Ticket(10, 1, "T5F1", "", 300, Djd(1, "T5S1")), out msg));
                Assert.Equal("", msg);
                Assert.True(OrderSave.UpdatePos_orderDJDStatus_105(provider, Ticket(11, 1, "T5F2", "", 300, Djd(1, "T5S2")), out msg));
                Assert.NotEqual("", msg);
                Assert.Equal("1|T5S1|0|", TestDb.Row("select DJDSTATUS,DJDCLORDERNO from POS_ORDER where ORDERNO in ('T5F1','T5F2') order by ORDERNO"));

                // Cancelling works once, from status 0 only.
                Assert.True(OrderSave.UpdatePos_orderDJDStatus_105(provider, Ticket(12, 1, "T5F3", "T5S3", 300, Djd(2)), out msg));
                // The first cancel sets status 2 and the old order number; the repeat returns
                // false because the status is no longer 0.
                Assert.False(OrderSave.UpdatePos_orderDJDStatus_105(provider, Ticket(12, 1, "T5F3", "T5S3", 300, Djd(2)), out msg));
                Assert.Equal("2|T5S3", TestDb.Row("select DJDSTATUS,DJDCLORDERNO from POS_ORDER where ORDERNO='T5F3'"));

                // An order no longer in POS_ORDER is marked in the history table.
                Assert.True(OrderSave.UpdatePos_orderStatus_105(provider, Ticket(13, 1, "T5F4", "", 300, Djd(1, "T5S4", "503", 100)), out msg));
                Assert.Equal("1|T5S4", TestDb.Row("select DJDSTATUS,DJDCLORDERNO from SKTPOS_ORDER where ORDERNO='T5F4'"));

                // A returned deposit is logged against the old order, net of the extra money.
                Assert.True(OrderSave.SaveORDER_DJD_CLJL(provider, Ticket(14, 1, "T5F5", "T5F6", 300, Djd(2)), out msg));
                Assert.Equal("T5F5|2|501|2.00", TestDb.Row("select CLORDERNO,CZLX,SKFS,SKJE from ORDER_DJD_CLJL where ORDERNO='T5F6'"));
            }
        }

        [Fact]
        public void GetJZRQByRCL_is_the_day_after_the_last_close_never_before_today()
        {
            // A close day 321 days ahead gives a result 322 days ahead; a close day long past
            // gives today.
            string far = DateTime.Today.AddDays(321).ToString("yyyy-MM-dd");
            try
            {
                TestDb.Exec("insert into RCL(RQ) values(DATE '" + far + "')");
                Assert.Equal(DateTime.Today.AddDays(322), OrderSave.getJZRQByRCL());
                TestDb.Exec("delete from RCL where RQ=DATE '" + far + "'", "insert into RCL(RQ) values(DATE '2000-01-03')");
                Assert.Equal(DateTime.Today, OrderSave.getJZRQByRCL());
            }
            finally
            {
                // Both inserted close days are removed even if an assertion fails.
                TestDb.Exec("delete from RCL where RQ in (DATE '" + far + "', DATE '2000-01-03')");
            }
        }
    }
}
