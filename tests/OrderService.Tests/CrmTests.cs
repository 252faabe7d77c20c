/*
 * Runs member sales and returns through SavePosOrderAndCRM against the test database and checks
 * the CRM bill, the card balance and the order's member rows. Each test first calls Reset, which
 * wipes store 701 orders and members 7001-7099 and seeds two CRM cards, one local member, a card
 * type and goods and department rows. Ticket builds a one-line order, and Save sets PROJECTCODE
 * only for the duration of the call, so the project branch is chosen by the setting rather than by
 * the ticket. Tests share the database, so each depends on Reset running first.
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
    /// <summary>Issue 7: SavePosOrderAndCRM with checkCrm = 0 and a member (store 701, tills T7*, members 7001-7099).</summary>
    public class CrmTests
    {
        /// <summary>
        /// Deletes run in dependency order: HIS_CRMLOG rows are found through CRM_BILL, so they
        /// must be removed before CRM_BILL is cleared. Card 7001 starts with 100 points and 7002
        /// with 50; member 7004 exists only in HYK_HYXX, not in CRM_HYK.
        /// </summary>
        private static void Reset()
        {
            const string orders = " where ORDERNO like '701%'";
            const string members = " where HYID between 7001 and 7099";
            // Every delete is scoped to the test store, tills or member range, so rows written by
            // other test classes are left alone.
            TestDb.Exec("delete from HIS_CRMLOG where XFJL_ID in (select BILLID from CRM_BILL" + members + ")",
                "delete from ORDER_ITEM" + orders, "delete from ORDER_ITEM_PAY" + orders, "delete from ORDER_PAY" + orders,
                "delete from ORDER_YYY" + orders, "delete from ORDER_MEM" + orders, "delete from POS_ORDER" + orders,
                "delete from CRM_BILL" + members, "delete from CRM_CANCEL where SKTNO like 'T7%'", "delete from CRM_HYK" + members,
                "delete from HYK_HYXX" + members, "delete from HYKDEF where HYKTYPE=7001",
                "delete from GTSP where SP_ID=7001", "delete from BM where BMDM='T7BM1'",
                "insert into GTSP(SP_ID,DEPTID) values(7001,7001)", "insert into BM(BMDM,DEPTID,FDBH) values('T7BM1',7001,701)",
                "insert into CRM_HYK(HYID,HYKNO,HYKTYPE,SJHM,JF) values(7001,'T7C001',7001,'18700007001',100)",
                "insert into CRM_HYK(HYID,HYKNO,HYKTYPE,SJHM,JF) values(7002,'T7C002',7001,'18700007002',50)",
                "insert into HYK_HYXX(HYID,HYKNO,HYKTYPE) values(7004,'T7L004',7001)", "insert into HYKDEF(HYKTYPE,HYKNAME) values(7001,'金卡')");
        }

        /// <summary>A 105 member order of one goods line; a negative money is a return.</summary>
        private static R_PosOrderInfo Ticket(string till, int vipid, int money)
        {
            // The sign of money drives both the line count (Math.Sign gives 1 or -1) and the
            // amount, while price stays positive. For -3099 the line is price 3099, count -1,
            // amount -3099.
            return new R_PosOrderInfo
            {
                version = "105", storeId = "701", cashierNo = till, personID = "7201", totalMoney = money, vipid = vipid,
                saleTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                goodsList = new List<R_PosGoodsItemInfo>
                {
                    new R_PosGoodsItemInfo { inx = 1, id = 7001, code = "T7SP1", deptId = 7001, deptCode = "T7BM1", price = Math.Abs(money), count = Math.Sign(money), amount = money }
                },
                payList = new List<R_PosOrderPayItemInfo> { new R_PosOrderPayItemInfo { id = "701", type = "1", money = money } }
            };
        }

        /// <summary>Saves under a project code.</summary>
        private static bool Save(R_PosOrderInfo ticket, string project, out MsgInfo msgInfo, out R_SaveOrder res)
        {
            // The try/finally clears PROJECTCODE even when the save throws, so a failing test does
            // not leave the project branch switched on for later tests.
            TestDb.SetSetting("PROJECTCODE", project);
            try
            {
                return OrderProc_LANVEZO.SavePosOrderAndCRM(ticket, out res, out msgInfo);
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
        }

        [Fact]
        public void Member_sale_confirms_the_bill_records_its_points_on_the_order_and_raises_the_balance()
        {
            // From 12345 the test expects 123 points. The bill stores 123.45 as money and 123.00
            // as points, so points are the whole part of the amount divided by 100.
            Reset();
            MsgInfo msg;
            R_SaveOrder res;
            R_PosOrderInfo sale = Ticket("T7A1", 7001, 12345);
            Assert.True(Save(sale, "JalroVia", out msg, out res));
            Assert.Equal(123, res.cent);
            string bill = TestDb.Row("select BILLID||'|'||STATUS||'|'||JE||'|'||JF||'|'||ORDERNO||'|'||JLBH from CRM_BILL where HYID=7001");
            // The confirmed bill (STATUS 1) links back to the order by ORDERNO and to the save by
            // JLBH, which is the flow number returned in res.
            Assert.Equal(res.serverBillId + "|1|123.45|123.00|" + sale.orderNo + "|" + res.flowNo, bill);
            // Card 7001 starts at 100 points, so 100 + 123 = 223.
            Assert.Equal("223.00", TestDb.Row("select JF from CRM_HYK where HYID=7001"));
            string where = " where ORDERNO='" + sale.orderNo + "'";
            // The order carries the points it earned (JYJF) and the CRM bill id (XFJL_ID), and
            // ORDER_MEM carries this order's points (BCJF) and the new balance (LJJF).
            Assert.Equal("123.00|" + res.serverBillId, TestDb.Row("select JYJF||'|'||XFJL_ID from POS_ORDER" + where));
            Assert.Equal("7001|123.00|223.00", TestDb.Row("select HYID||'|'||BCJF||'|'||LJJF from ORDER_MEM" + where));
        }

        [Fact]
        public void Member_return_takes_points_back_and_clears_its_cancel_record_and_a_return_beyond_the_balance_is_refused()
        {
            Reset();
            MsgInfo msg;
            R_SaveOrder res;
            // A return of -3099 gives -30.99 money and -30 points; card 7002 goes from 50 to 20.
            R_PosOrderInfo back = Ticket("T7B1", 7002, -3099);
            Assert.True(Save(back, "JalroVia", out msg, out res));
            Assert.Equal(-30, res.cent);
            Assert.Equal("20.00", TestDb.Row("select JF from CRM_HYK where HYID=7002"));
            Assert.Equal("-30.99|-30.00|1", TestDb.Row("select JE||'|'||JF||'|'||STATUS from CRM_BILL where BILLID=" + res.serverBillId));
            Assert.Equal("-30.00|20.00", TestDb.Row("select BCJF||'|'||LJJF from ORDER_MEM where ORDERNO='" + back.orderNo + "'"));
            // A successful return leaves no CRM_CANCEL row for its till.
            Assert.Equal("0", TestDb.Row("select count(*) from CRM_CANCEL where SKTNO='T7B1'"));

            // The next return of -2100 would take 21 points from a balance of 20, so the save is
            // refused with needBuyCent set and the insufficient-points message.
            R_PosOrderInfo tooMuch = Ticket("T7B2", 7002, -2100);
            Assert.False(Save(tooMuch, "JalroVia", out msg, out res));
            Assert.True(res.needBuyCent);
            Assert.Contains("积分不足", msg.msg);
            // No order row is written for the refused return, the balance stays at 20 and its CRM
            // bill is left with STATUS 0.
            Assert.Equal("0", TestDb.Row("select count(*) from POS_ORDER where ORDERNO='" + tooMuch.orderNo + "'"));
            Assert.Equal("20.00|0", TestDb.Row("select JF||'|'||(select STATUS from CRM_BILL where SKTNO='T7B2') from CRM_HYK where HYID=7002"));
        }

        [Fact]
        public void Ixteno_resolves_the_member_from_its_mobile_and_refuses_an_unknown_member()
        {
            Reset();
            MsgInfo msg;
            R_SaveOrder res;
            // vipid 0 with condType 3 makes the member be looked up by mobile number; 18700007002
            // is card 7002, so 1000 earns 10 points and its 50 becomes 60.
            R_PosOrderInfo sale = Ticket("T7C1", 0, 1000);
            sale.condType = 3;
            sale.condValue = "18700007002";
            Assert.True(Save(sale, "IXTENO", out msg, out res));
            Assert.Equal(10, res.cent);
            Assert.Equal("7002|10.00|60.00", TestDb.Row("select HYID||'|'||BCJF||'|'||LJJF from ORDER_MEM where ORDERNO='" + sale.orderNo + "'"));

            // condType 2 looks the member up by card number; T7X001 matches no card, so the save
            // fails with the member-not-found message and no order row is written.
            R_PosOrderInfo unknown = Ticket("T7C2", 0, 1000);
            unknown.condType = 2;
            unknown.condValue = "T7X001";
            Assert.False(Save(unknown, "IXTENO", out msg, out res));
            Assert.Contains("会员不存在", msg.msg);
            Assert.Equal("0", TestDb.Row("select count(*) from POS_ORDER where SKTNO='T7C2'"));
        }

        [Fact]
        public void With_ISSZCP_member_fields_come_from_local_data_and_no_crm_bill_is_made()
        {
            Reset();
            MsgInfo msg;
            R_SaveOrder res;
            // ISSZCP is cleared in finally for the same reason PROJECTCODE is cleared in Save.
            TestDb.SetSetting("ISSZCP", "Y");
            try
            {
                R_PosOrderInfo local = Ticket("T7D1", 7004, 1000);
                Assert.True(Save(local, "JalroVia", out msg, out res));
                // With ISSZCP set, the ticket's card number, type and type name are filled from
                // HYK_HYXX and HYKDEF, and serverBillId stays 0 because no CRM bill is made.
                Assert.Equal("T7L004|7001|金卡", local.vipNo + "|" + local.vipType + "|" + local.vipTypeName);
                Assert.Equal("7004|7001|T7L004", TestDb.Row("select HYID||'|'||HYKTYPE||'|'||HYKNO from ORDER_MEM where ORDERNO='" + local.orderNo + "'"));
                Assert.Equal(0, res.serverBillId);

                // a member unknown locally is saved with blank member fields
                R_PosOrderInfo unknown = Ticket("T7D2", 7001, 1000);
                // Member 7001 exists only in CRM_HYK, not in HYK_HYXX, so its ticket member fields
                // stay blank; the save still succeeds.
                Assert.True(Save(unknown, "JalroVia", out msg, out res));
                Assert.Equal("||", unknown.vipNo + "|" + unknown.vipType + "|" + unknown.vipTypeName);
                // Neither sale creates a CRM bill, and card 7001 keeps its starting 100 points.
                Assert.Equal("0", TestDb.Row("select count(*) from CRM_BILL where HYID in (7001,7004)"));
                Assert.Equal("100.00", TestDb.Row("select JF from CRM_HYK where HYID=7001"));
            }
            finally
            {
                TestDb.SetSetting("ISSZCP", "");
            }
        }

        [Fact]
        public void Without_project_code_or_for_MELVAVAN_the_bill_id_goes_to_the_crm_log()
        {
            Reset();
            MsgInfo msg;
            R_SaveOrder res;
            // Both an empty project code and the second project code take the path where the bill
            // id is recorded in HIS_CRMLOG rather than returned in serverBillId.
            foreach (string project in new[] { "", "MELVAVAN" })
            {
                // Each pass uses a different till, T7E0 and then T7E8, so the log lookup by till
                // finds only that pass's bill.
                R_PosOrderInfo sale = Ticket("T7E" + project.Length, 7001, 1000);
                Assert.True(Save(sale, project, out msg, out res));
                Assert.Equal(0, res.serverBillId);
                Assert.Equal(10, res.cent);
                // The log row's JLBH must equal the flow number of the save.
                Assert.Equal(res.flowNo.ToString(), TestDb.Row("select L.JLBH from HIS_CRMLOG L,CRM_BILL B where L.XFJL_ID=B.BILLID and B.SKTNO='" + sale.cashierNo + "'"));
            }
        }
    }
}
