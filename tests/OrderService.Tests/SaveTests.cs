/*
 * Saves POS tickets through OrderProc_LANVEZO.SavePosOrderAndCRM with checkCrm 1 under different
 * project codes and ticket versions, then reads the stored rows back with SQL and the OrderSave
 * check methods. Reset wipes store 601 and the T6 tills and reseeds two goods in department 6001,
 * a till and payment codes 601 (type 1) and 602 (type 24). Ticket builds the base order, each test
 * changes what it exercises, and Save sets PROJECTCODE only for that one call. Amounts in tickets
 * are in hundredths, so the 2400 total is stored as 24.00.
 */
using System;
using System.Collections.Generic;
using CommonService.PubData;
using OrderService.Data;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Order;
using Xunit;

namespace OrderService.Tests
{
    /// <summary>Issue 6: OrderProc_LANVEZO.SavePosOrderAndCRM with checkCrm = 1 (store 601, tills T6*).</summary>
    public class SaveTests
    {
        /// <summary>
        /// Both order keys are cleared: numbers built from the store ("6…") and numbers given by
        /// the till ("T6…"). Deposit-cancel logs are also matched on CLORDERNO, so no row of an
        /// earlier run makes a resend look already saved.
        /// </summary>
        private static void Reset()
        {
            const string orders = " where ORDERNO like '6%' or ORDERNO like 'T6%'";
            const string tills = " where SKTNO like 'T6%'";
            TestDb.Exec("delete from ORDER_ITEM" + orders, "delete from ORDER_ITEM_PAY" + orders, "delete from ORDER_PAY" + orders,
                "delete from ORDER_YYY" + orders, "delete from ORDER_MEM" + orders, "delete from ORDER_PAYMENT_DETAIL" + orders,
                "delete from ORDER_DJD_CLJL" + orders + " or CLORDERNO like '6%'", "delete from POS_ORDER" + tills,
                "delete from XSJL" + tills, "delete from XSJLC" + tills, "delete from XSJLT" + tills, "delete from XSJLM" + tills,
                "delete from XSJLC_MOBILE" + tills, "delete from ORDERTOXSJL" + tills, "delete from POSRCL" + tills,
                "delete from SKT" + tills, "delete from SKTDJD where JLBH like 'T6%'", "delete from SKTDJD_SP where JLBH like 'T6%'",
                "delete from SKTDJD_SK where JLBH like 'T6%'", "delete from SPXX where SP_ID in (6001,6002)",
                "delete from GTSP where SP_ID in (6001,6002)", "delete from BM where BMDM like 'T6%'",
                "delete from SKFS where CODE in ('601','602')", "delete from DDHL_BASEINFO where FDBH between 601 and 699",
                "insert into SPXX(SP_ID,SPCODE,BARCODE,HSFS) values(6001,'T6SP1','T6B1',0)",
                "insert into SPXX(SP_ID,SPCODE,BARCODE,HSFS) values(6002,'T6SP2','T6B2',0)",
                "insert into GTSP(SP_ID,DEPTID) values(6001,6001)", "insert into GTSP(SP_ID,DEPTID) values(6002,6001)",
                "insert into BM(BMDM,DEPTID,FDBH) values('T6BM1',6001,601)", "insert into SKT(SKTNO,DEPTID) values('T6S1',6001)",
                "insert into SKFS(CODE,NAME,TYPE) values('601','现金',1)", "insert into SKFS(CODE,NAME,TYPE) values('602','折扣券',24)");
        }

        private static R_PosGoodsItemInfo Goods(int inx, int id, int price, double count, int discount)
        {
            // Amount is the rounded price x count less the discount. Goods(1, 6001, 1000, 2, 100)
            // gives 2000 - 100 = 1900, and the order checks later refuse a line where this does
            // not hold.
            return new R_PosGoodsItemInfo
            {
                inx = inx, id = id, code = "T6SP" + (id - 6000), deptId = 6001, deptCode = "T6BM1",
                price = price, count = count, discount = discount, amount = (int)Math.Round(price * count) - discount
            };
        }

        /// <summary>Two lines (1900 + 500), paid 1800 cash (601) and 600 with code 602.</summary>
        private static R_PosOrderInfo Ticket(string version, string till)
        {
            // Goods 1900 + 500 and payments 1800 + 600 both make the 2400 total. Tests that change
            // one side must keep the sums equal unless they test the refusal.
            return new R_PosOrderInfo
            {
                version = version, storeId = "601", cashierNo = till, checkCrm = 1, personID = "6201", totalMoney = 2400,
                saleTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                goodsList = new List<R_PosGoodsItemInfo> { Goods(1, 6001, 1000, 2, 100), Goods(2, 6002, 500, 1, 0) },
                payList = new List<R_PosOrderPayItemInfo>
                {
                    new R_PosOrderPayItemInfo { id = "601", type = "1", money = 1800 },
                    new R_PosOrderPayItemInfo { id = "602", type = "1", money = 600 }
                },
                salerInfoList = new List<R_PosOrderSalerItemInfo> { new R_PosOrderSalerItemInfo { personId = 6101, personCode = "T6Y1", personDeptId = "6001" } }
            };
        }

        /// <summary>Runs the save under a project code; the result, or null when the order is refused.</summary>
        private static R_SaveOrder Save(R_PosOrderInfo ticket, string project, out MsgInfo msgInfo)
        {
            // PROJECTCODE picks the project rules inside the save. It is cleared in finally, even
            // when the save throws, so the next test does not run under this code.
            TestDb.SetSetting("PROJECTCODE", project);
            try
            {
                R_SaveOrder res;
                // A false result is turned into null, so tests assert on refusal with Assert.Null
                // and read the reason from msgInfo.
                return OrderProc_LANVEZO.SavePosOrderAndCRM(ticket, out res, out msgInfo) ? res : null;
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
        }

        [Fact]
        public void Version105_numbers_saves_resend_returns_first_save_and_return_takes_original()
        {
            Reset();
            // A POSRCL row two days ahead for this till; the save then reports an accounting date
            // of today + 3.
            TestDb.Exec("insert into POSRCL(SKTNO,RQ) values('T6A1',CURDATE() + INTERVAL 2 DAY)");
            MsgInfo msg;
            R_PosOrderInfo sale = Ticket("105", "T6A1");
            R_SaveOrder res = Save(sale, "JalroVia", out msg);
            Assert.NotNull(res);
            Assert.True(res.flowNo > 0);
            // Without an order number, a version 105 save builds one from the store, the date, a 1
            // and the last six digits of the flow number. For example, flow 1000042 on a day in
            // 2024 gives "601yyMMdd1000042".
            Assert.Equal("601" + DateTime.Now.ToString("yyMMdd") + "1" + (res.flowNo % 1000000).ToString("D6"), sale.orderNo);
            Assert.Equal(DateTime.Today.AddDays(3), res.jzrq);
            string where = " where ORDERNO='" + sale.orderNo + "'";
            Assert.Equal("T6A1|" + res.flowNo + "|1|0|24.00|601|6201", TestDb.Row("select SKTNO||'|'||JLBH||'|'||STATUS||'|'||DDGN||'|'||XSJE||'|'||FDBH||'|'||SKY from POS_ORDER" + where));
            Assert.Equal("2|40.00", TestDb.Row("select count(*)||'|'||sum(XSJE+ZKJE+LSDJ) from ORDER_ITEM" + where + " and DEPTID=6001"));
            // payments spread over the goods by amount, the last line taking the rest
            Assert.Equal("14.25|3.75|4.75|1.25", TestDb.Row("select group_concat(SKJE order by SKFS,INX separator '|') from ORDER_ITEM_PAY" + where));
            Assert.Equal("601:18.00|602:6.00", TestDb.Row("select group_concat(SKFS||':'||SKJE order by INX separator '|') from ORDER_PAY" + where));
            Assert.Equal("6101|T6Y1", TestDb.Row("select YYYID||'|'||YYYDM from ORDER_YYY" + where));

            R_PosOrderInfo resend = Ticket("105", "T6A2");
            // The same order number from another till is recognised as already saved. The first
            // save's till, flow and date come back, and no second POS_ORDER row is written.
            resend.orderNo = sale.orderNo;
            R_SaveOrder again = Save(resend, "JalroVia", out msg);
            Assert.Equal("T6A1|" + res.flowNo + "|" + res.jzrq, again.cashierNo + "|" + again.flowNo + "|" + again.jzrq);
            Assert.Equal("1", TestDb.Row("select count(*) from POS_ORDER where SKTNO like 'T6A%'"));

            R_PosOrderInfo ret = Ticket("105", "T6A1");
            ret.totalMoney = -1000;
            // The return links to the sale by oldOrderNo. The save resolves it to the sale's till
            // and flow and stores them as SKTNO_OLD and JLBH_OLD beside the negative total.
            ret.oldOrderNo = sale.orderNo;
            ret.orderNo = "T6A0002";
            ret.goodsList = new List<R_PosGoodsItemInfo> { Goods(1, 6001, 1000, -1, 0) };
            ret.payList = new List<R_PosOrderPayItemInfo> { new R_PosOrderPayItemInfo { id = "601", type = "1", money = -1000 } };
            Assert.NotNull(Save(ret, "JalroVia", out msg));
            Assert.Equal("T6A1|" + res.flowNo + "|" + sale.orderNo + "|-10.00",
                TestDb.Row("select SKTNO_OLD||'|'||JLBH_OLD||'|'||ORDERNO_OLD||'|'||XSJE from POS_ORDER where ORDERNO='" + ret.orderNo + "'"));
        }

        [Fact]
        public void Lanvezo_saves_coupons_refuses_coupon_pay_without_coupons_and_resend_returns_first_date()
        {
            Reset();
            // Each call builds a fresh ticket, so a failed or successful save cannot leave changes
            // on the next one. The second payment becomes code 23 with no type, and that code
            // needs a coupon list.
            Func<R_PosOrderInfo> lanvezo = () =>
            {
                R_PosOrderInfo t = Ticket("801", "T6L1");
                t.flowNo = 61001;
                t.personID = "T6P1";
                t.payList[1].id = "23";
                t.payList[1].type = null;
                return t;
            };
            MsgInfo msg;
            Assert.Null(Save(lanvezo(), "LANVEZO", out msg));
            Assert.Contains("用券信息不能为空", msg.msg);

            R_PosOrderInfo ticket = lanvezo();
            ticket.couponList = new List<R_PosOrderCouponItemInfo> { new R_PosOrderCouponItemInfo { payid = "23", code = "T6Q1", money = 600 } };
            R_SaveOrder res = Save(ticket, "LANVEZO", out msg);
            Assert.NotNull(res);
            // This project code always reports the fixed accounting date 2008-01-01, while YSRQ
            // keeps today's date.
            Assert.Equal(new DateTime(2008, 1, 1), res.jzrq);
            string where = " where ORDERNO='" + ticket.orderNo + "'";
            Assert.Equal("61001|2008-01-01 00:00:00|" + DateTime.Today.ToString("yyyy/MM/dd"), TestDb.Row("select JLBH||'|'||JZRQ||'|'||YSRQ from POS_ORDER" + where));
            // The coupon becomes an ORDER_PAYMENT_DETAIL row with LX 13, its code as KH, and 6.00
            // as its share.
            Assert.Equal("23|13|T6Q1|6.00", TestDb.Row("select SKFS||'|'||LX||'|'||KH||'|'||SKJE from ORDER_PAYMENT_DETAIL" + where));
            Assert.Equal("23:23", TestDb.Row("select SKFS||':'||LX from ORDER_PAY" + where + " and INX=1"));
            Assert.Equal("T6P1", TestDb.Row("select YYYDM from ORDER_YYY" + where));
            // The invoice check passes while both goods have HSFS 0. It fails once goods 6002 is
            // switched to HSFS 5.
            Assert.True(OrderProc_LANVEZO.CheckFP_LANVEZO("601", ticket.orderNo, 0));
            TestDb.Exec("update SPXX set HSFS=5 where SP_ID=6002");
            Assert.False(OrderProc_LANVEZO.CheckFP_LANVEZO("601", ticket.orderNo, 0));

            R_PosOrderInfo resend = lanvezo();
            resend.couponList = ticket.couponList;
            // The resend comes back with the first save's date and adds no row.
            Assert.Equal(new DateTime(2008, 1, 1), Save(resend, "LANVEZO", out msg).jzrq);
            Assert.Equal("1", TestDb.Row("select count(*) from POS_ORDER where SKTNO='T6L1'"));
        }

        [Fact]
        public void Version801_sale_and_open_order_are_read_back_and_resends_return_success()
        {
            Reset();
            MsgInfo msg;
            R_PosOrderInfo sale = Ticket("801", "T6B1");
            sale.orderNo = "T6B0001";
            R_SaveOrder res = Save(sale, "JalroVia", out msg);
            Assert.NotNull(res);
            DateTime jzrq;
            string sktno;
            int jlbh;
            // CheckOrderOnline finds the saved order by number and store and returns its till,
            // flow and accounting date, which here is today.
            Assert.True(OrderSave.CheckOrderOnline("T6B0001", "601", out jzrq, out sktno, out jlbh));
            Assert.Equal("T6B1|" + res.flowNo + "|" + DateTime.Today, sktno + "|" + jlbh + "|" + jzrq);
            Assert.True(OrderSave.CheckOrderXSJL("T6B1", res.flowNo, "601"));
            // the lines join their saler's ticket the way SKPFPCH reads them
            Assert.Equal("2|6101", TestDb.Row("select count(*)||'|'||max(B.YYYID) from XSJLC A,XSJLT B where A.SKTNO=B.SKTNO and A.JLBH=B.JLBH and A.TCKT_INX=B.TCKT_INX and A.SKTNO='T6B1'"));
            Assert.Equal("24.00|24.00", TestDb.Row("select (select XSJE from XSJL where SKTNO='T6B1')||'|'||sum(SKJE) from XSJLM where SKTNO='T6B1'"));
            R_PosOrderInfo resend = Ticket("801", "T6B1");
            resend.orderNo = "T6B0001";
            // A resend of the same order number returns the existing flow instead of failing.
            Assert.Equal(res.flowNo, Save(resend, "JalroVia", out msg).flowNo);

            R_PosOrderInfo open = Ticket("801", "T6B2");
            // orderFunction 8 with a flow given by the till and no payments is kept as an open
            // order in XSJLC_MOBILE, not as a sale in XSJL.
            open.orderFunction = 8;
            open.checkFlow = 1;
            open.flowNo = 62001;
            open.orderNo = "T6B0002";
            open.payList = null;
            Assert.NotNull(Save(open, "JalroVia", out msg));
            Assert.True(OrderSave.CheckOrderToOpenOrder("T6B2", "62001", "601"));
            Assert.Equal("2|24.00", TestDb.Row("select count(*)||'|'||sum(XSJE) from XSJLC_MOBILE where SKTNO='T6B2'"));
            Assert.False(OrderSave.CheckOrderXSJL("T6B2", 62001, "601"));
            // Saving the open order again returns its flow without adding lines.
            Assert.Equal(62001, Save(open, "JalroVia", out msg).flowNo);
            Assert.Equal("2", TestDb.Row("select count(*) from XSJLC_MOBILE where SKTNO='T6B2'"));
        }

        [Fact]
        public void Version705_sale_keeps_xfjlId_and_dept_code_and_refuses_a_duplicate_receipt()
        {
            Reset();
            MsgInfo msg;
            // checkFlow 1 uses the till's flow 63001 as the receipt number. That is why the second
            // identical save is refused as a duplicate receipt instead of being answered as a
            // resend.
            Func<R_PosOrderInfo> ticket = () =>
            {
                R_PosOrderInfo t = Ticket("705", "T6C1");
                t.checkFlow = 1;
                t.flowNo = 63001;
                t.xfjlId = 6789;
                return t;
            };
            Assert.NotNull(Save(ticket(), "JalroVia", out msg));
            Assert.True(OrderSave.CheckOrderXSJL("T6C1", 63001, "601"));
            // The ticket's xfjlId is stored in XSJL, and the XSJLT DEPTID column holds the
            // department code T6BM1 rather than the numeric id.
            Assert.Equal("6789|T6BM1", TestDb.Row("select XFJL_ID||'|'||(select DEPTID from XSJLT where SKTNO='T6C1') from XSJL where SKTNO='T6C1'"));

            Assert.Null(Save(ticket(), "JalroVia", out msg));
            Assert.Contains("该小票号已经存在", msg.msg);
        }

        [Fact]
        public void Version705_deposit_order_is_saved_through_SaveSKTDJD_705()
        {
            Reset();
            MsgInfo msg;
            R_PosOrderInfo t = Ticket("705", "T6D1");
            t.orderFunction = 1;
            t.checkFlow = 1;
            t.flowNo = 64001;
            t.orderNo = "T6D0001";
            // A deposit order (orderFunction 1) with an open deposit line (djdstatus 0) is written
            // to SKTDJD under the key till + flow, "T6D1" + "64001" = "T6D164001".
            t.djdList = new List<R_PosOrderDjdItemInfo> { new R_PosOrderDjdItemInfo { djdstatus = 0, phone = "13800006001", ye = 2400 } };
            Assert.NotNull(Save(t, "JalroVia", out msg));
            // The deposit amount equals the 24.00 total, with both goods lines and both payments
            // copied under the same key.
            Assert.Equal("24.00|2|2", TestDb.Row("select DJJE||'|'||(select count(*) from SKTDJD_SP where JLBH='T6D164001')||'|'||(select count(*) from SKTDJD_SK where JLBH='T6D164001') from SKTDJD where JLBH='T6D164001'"));
        }

        [Fact]
        public void Version805_is_saved_without_crm_bill_and_read_back_with_the_NORRIMEX_accounting_date()
        {
            Reset();
            MsgInfo msg;
            R_PosOrderInfo t = Ticket("805", "T6F1");
            t.orderNo = "T6F0001";
            t.xfjlId = 6789;
            R_SaveOrder res = Save(t, "NORRIMEX", out msg);
            // Under this project code the reported date comes from OrderSave.getJZRQByRCL instead
            // of the sale time. The xfjlId of 6789 is not kept, so XFJL_ID stays 0.
            Assert.Equal(OrderSave.getJZRQByRCL(), res.jzrq);
            DateTime jzrq;
            string sktno;
            int jlbh;
            Assert.True(OrderSave.CheckOrderOnline("T6F0001", "601", out jzrq, out sktno, out jlbh));
            Assert.Equal(res.flowNo, jlbh);
            Assert.Equal("0", TestDb.Row("select XFJL_ID from XSJL where SKTNO='T6F1'"));
        }

        [Fact]
        public void Solvevan_fills_goods_department_payments_and_staff_from_lookups_and_base_data()
        {
            Reset();
            // Base data for store 601 supplies the saler 6102 and the cashier 6202, because the
            // ticket carries no saler list.
            TestDb.Exec("insert into DDHL_BASEINFO(FDBH,SALERID,CASHERID,VAL2) values(601,'6102','6202','0')");
            MsgInfo msg;
            Func<R_PosOrderInfo> ticket = () =>
            {
                R_PosOrderInfo t = Ticket("801", "T6S1");
                t.storeId_virtual = "601";
                t.orderNo = "T6S0001";
                t.saleTime = DateTime.Today.AddDays(5).ToString("yyyy-MM-dd") + " 10:00:00";
                t.salerInfoList = null;
                // Goods ids and departments are cleared and must be found again from the goods
                // codes T6SP1 and T6SP2. The barcode, department 6001 and code T6BM1 come back
                // from SPXX, GTSP and BM.
                foreach (R_PosGoodsItemInfo g in t.goodsList) { g.id = 0; g.deptId = 0; g.deptCode = null; }
                // The payment types are cleared and must be filled from SKFS. Code 602 gets type
                // 24 and its name.
                t.payList[0].type = t.payList[1].type = null;
                return t;
            };
            R_PosOrderInfo sale = ticket();
            R_SaveOrder res = Save(sale, "SOLVEVAN", out msg);
            Assert.NotNull(res);
            // The accounting date follows the sale time five days ahead, not today.
            Assert.Equal(DateTime.Today.AddDays(5), res.jzrq);
            Assert.Equal("T6B2|24|折扣券", sale.goodsList[1].barcode + "|" + sale.payList[1].type + "|" + sale.payList[1].name);
            Assert.Equal("6202|6102|6001", TestDb.Row("select SKY||'|'||(select YYYID||'|'||DEPTID from XSJLT where SKTNO='T6S1') from XSJL where SKTNO='T6S1'"));
            Assert.Equal("6001:6001:T6BM1|6002:6001:T6BM1", TestDb.Row("select group_concat(SP_ID||':'||DEPTID||':'||BMDM order by INX separator '|') from XSJLC where SKTNO='T6S1'"));

            Assert.Null(Save(ticket(), "SOLVEVAN", out msg));
            Assert.Contains("此订单已保存", msg.msg);
            R_PosOrderInfo unknownPay = ticket();
            // A new order number keeps the duplicate check out of the way, so each of the next two
            // refusals comes from its own missing lookup.
            unknownPay.orderNo = "T6S0002";
            unknownPay.payList[1].id = "699";
            Assert.Null(Save(unknownPay, "SOLVEVAN", out msg));
            Assert.Contains("获取收款方式失败", msg.msg);
            TestDb.Exec("delete from DDHL_BASEINFO where FDBH=601");
            unknownPay.payList[1].id = "602";
            Assert.Null(Save(unknownPay, "SOLVEVAN", out msg));
            Assert.Contains("未定义订单回流基础数据", msg.msg);
        }

        [Fact]
        public void Ddly5_and_7_need_base_data_from_version_1_22_and_take_till_cashier_and_saler_from_it()
        {
            Reset();
            MsgInfo msg;
            // No till is given, so with ddly 5 the till must come from the base data, and there is
            // none yet.
            R_PosOrderInfo t = Ticket("105", null);
            t.ddly = 5;
            t.salerInfoList = null;
            Assert.Null(Save(t, "JalroVia", out msg));
            Assert.Contains("未定义订单回流基础数据", msg.msg);
            // With VERSION 1.20 and a till on the ticket, the same ddly 5 ticket is saved without
            // base data. VERSION is then set back to 1.30 for the other tests.
            TestDb.SetSetting("VERSION", "1.20");
            try
            {
                t.cashierNo = "T6E1";
                Assert.NotNull(Save(t, "JalroVia", out msg));
            }
            finally
            {
                TestDb.SetSetting("VERSION", "1.30");
            }

            // VAL1 gives the till T6E2 and VAL2 the department 6001; SALERID and CASHERID give the
            // saler and cashier.
            TestDb.Exec("insert into DDHL_BASEINFO(FDBH,SALERID,CASHERID,VAL1,VAL2) values(601,'6103','6203','T6E2','6001')");
            R_PosOrderInfo ddly7 = Ticket("105", null);
            ddly7.ddly = 7;
            ddly7.salerInfoList = null;
            ddly7.payList[1].type = "24";
            R_SaveOrder res = Save(ddly7, "JalroVia", out msg);
            Assert.Equal("T6E2", res.cashierNo);
            string where = " where ORDERNO='" + ddly7.orderNo + "'";
            Assert.Equal("6203|6103|6001", TestDb.Row("select SKY||'|'||(select YYYID||'|'||DEPTID from ORDER_YYY" + where + ") from POS_ORDER" + where));
            // the discount payment (type 24) is spread over the goods as preferential money
            Assert.Equal("4.75|1.25", TestDb.Row("select group_concat(YHJE order by INX separator '|') from ORDER_ITEM" + where));
        }

        [Fact]
        public void Version105_deposit_cancel_is_saved_and_a_failing_deposit_line_rolls_the_order_back()
        {
            Reset();
            MsgInfo msg;
            // Builds a deposit-cancel order with the given number of cancel lines (djdstatus 2),
            // all pointing at deposit T6G0000.
            Func<int, R_PosOrderInfo> cancel = lines =>
            {
                R_PosOrderInfo t = Ticket("105", "T6G1");
                t.orderFunction = 1;
                t.oldOrderNo = "T6G0000";
                t.djdList = new List<R_PosOrderDjdItemInfo>();
                for (int i = 0; i < lines; i++) t.djdList.Add(new R_PosOrderDjdItemInfo { djdstatus = 2, djdOrderno = "T6G0000" });
                return t;
            };
            R_PosOrderInfo one = cancel(1);
            Assert.NotNull(Save(one, "JalroVia", out msg));
            string where = " where ORDERNO='" + one.orderNo + "'";
            // The order keeps the cancel status and the cancelled deposit's number, and the
            // assertion expects two ORDER_DJD_CLJL rows for its single cancel line.
            Assert.Equal("2|T6G0000|2", TestDb.Row("select DJDSTATUS||'|'||DJDCLORDERNO||'|'||(select count(*) from ORDER_DJD_CLJL where CLORDERNO='" + one.orderNo + "') from POS_ORDER" + where));

            // the second cancel line finds the deposit already cancelled: nothing of the order stays
            R_PosOrderInfo two = cancel(2);
            Assert.Null(Save(two, "JalroVia", out msg));
            Assert.Contains("定金单状态更新异常", msg.msg);
            // The failure rolls back the whole save, so neither the header nor the lines of that
            // order number remain.
            Assert.Equal("0|0", TestDb.Row("select count(*)||'|'||(select count(*) from ORDER_ITEM where ORDERNO='" + two.orderNo + "') from POS_ORDER where ORDERNO='" + two.orderNo + "'"));
        }

        [Fact]
        public void Orders_that_do_not_add_up_are_refused()
        {
            Reset();
            MsgInfo msg;
            // Each case breaks one rule of an otherwise balanced ticket and names a fragment of
            // the expected refusal. The discount of 50 leaves amount 1900 against 2000 - 50, and
            // 400 of payment 601 on the 500 line no longer matches the 1800 : 600 split.
            var cases = new List<KeyValuePair<string, Action<R_PosOrderInfo>>>
            {
                new KeyValuePair<string, Action<R_PosOrderInfo>>("商品信息[goodsList]不能为空", t => t.goodsList.Clear()),
                new KeyValuePair<string, Action<R_PosOrderInfo>>("订单金额[totalMoney]不能为0", t => t.totalMoney = 0),
                new KeyValuePair<string, Action<R_PosOrderInfo>>("与（单价*数量）不平", t => t.goodsList[0].discount = 50),
                new KeyValuePair<string, Action<R_PosOrderInfo>>("订单金额与商品售价不平", t => t.totalMoney = 2500),
                new KeyValuePair<string, Action<R_PosOrderInfo>>("分摊的金额不平", t => t.goodsList[1].goodsPamentDataList = new List<R_PosGoodsPamentData> { new R_PosGoodsPamentData { id = 601, skje = 400 } }),
                new KeyValuePair<string, Action<R_PosOrderInfo>>("原订单号", t => { t.totalMoney = -2400; t.orderNo = "T6H0001"; t.oldOrderNo = "T6NONE"; t.goodsList.ForEach(g => { g.count = -g.count; g.amount = -g.amount; g.discount = -g.discount; }); })
            };
            foreach (var c in cases)
            {
                // Each case starts from a new ticket, so only its own change can cause the
                // refusal.
                R_PosOrderInfo t = Ticket("105", "T6H1");
                c.Value(t);
                Assert.Null(Save(t, "JalroVia", out msg));
                Assert.Contains(c.Key, msg.msg);
            }
            // No refused case leaves a header behind.
            Assert.Equal("0", TestDb.Row("select count(*) from POS_ORDER where SKTNO='T6H1'"));
        }
    }
}
