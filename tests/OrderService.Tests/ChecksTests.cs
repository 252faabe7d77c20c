/*
 * Tests the checks in OrderSave and OrderCommProc that validate a POS order against database
 * tables: the original order of a return, uploaded sales, the next record number of a till,
 * stores, departments, goods, payment codes and order status updates. Each test deletes and
 * reinserts its own rows, marked by T3 codes and goods ids 3001 to 3999, so it starts from known
 * data whatever ran before. Tests that switch the PROJECTCODE setting restore it to empty in a
 * finally block, because several checks answer differently under it.
 */
using System;
using System.Collections.Generic;
using CommonService.PubData;
using OrderService.Data;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Order;
using OrderService.Proc;
using Xunit;

namespace OrderService.Tests
{
    public class ChecksTests
    {
        /// <summary>
        /// Builds order lines with the given ids, original line index 1 and empty code and barcode;
        /// with no ids it gives an empty list.
        /// </summary>
        private static List<R_PosGoodsItemInfo> Goods(params int[] ids)
        {
            return new List<int>(ids).ConvertAll(id => new R_PosGoodsItemInfo { id = id, inx_old = 1, code = "", barcode = "" });
        }

        [Fact]
        public void Return_checks_find_the_original_order_live_or_uploaded()
        {
            // T3O1 sits in POS_ORDER and T3O2 only in SKTPOS_ORDER, each with one item whose INX 1
            // maps to TCKT_INX 7 or 8; T3O3 has status 4 and no JZRQ.
            TestDb.Exec("delete from POS_ORDER where ORDERNO like 'T3O%'", "delete from SKTPOS_ORDER where ORDERNO like 'T3O%'",
                "delete from ORDER_ITEM where ORDERNO like 'T3O%'", "delete from SKTORDER_ITEM where ORDERNO like 'T3O%'",
                "insert into POS_ORDER(ORDERNO,SKTNO,JLBH,JZRQ,STATUS) values('T3O1','T301',11,'2024-03-01',1)",
                "insert into POS_ORDER(ORDERNO,SKTNO,JLBH,STATUS) values('T3O3','T301',13,4)",
                "insert into SKTPOS_ORDER(ORDERNO,SKTNO,JLBH,JZRQ,STATUS) values('T3O2','T301',12,'2024-03-02',1)",
                "insert into ORDER_ITEM(ORDERNO,TCKT_INX,INX,SP_ID) values('T3O1',7,1,3001)",
                "insert into SKTORDER_ITEM(ORDERNO,TCKT_INX,INX,SP_ID) values('T3O2',8,1,3001)");
            MsgInfo msg;
            var ticket = new R_PosOrderInfo { oldOrderNo = "T3O1", goodsList = Goods(3001) };
            // CheckOldOrder copies the TCKT_INX of the matching original line into tickInx_old,
            // from ORDER_ITEM for T3O1 and from SKTORDER_ITEM for T3O2.
            Assert.True(OrderSave.CheckOldOrder(ticket, out msg));
            Assert.Equal(7, ticket.goodsList[0].tickInx_old);
            ticket.oldOrderNo = "T3O2";
            Assert.True(OrderSave.CheckOldOrder(ticket, out msg));
            Assert.Equal(8, ticket.goodsList[0].tickInx_old);
            // No original line has INX 2, so the check fails with 2001; an unknown order number is
            // then named in the message.
            ticket.goodsList[0].inx_old = 2;
            Assert.False(OrderSave.CheckOldOrder(ticket, out msg));
            Assert.Equal(2001, msg.code);
            ticket.oldOrderNo = "T3O9";
            Assert.False(OrderSave.CheckOldOrder(ticket, out msg));
            Assert.Contains("T3O9", msg.msg);

            string sktno;
            long jlbh;
            Assert.True(OrderSave.GetOldSktnoAndJlbh("T3O1", 301, out sktno, out jlbh));
            Assert.Equal("T301/11", sktno + "/" + jlbh);
            Assert.True(OrderSave.GetOldSktnoAndJlbh("T3O2", 301, out sktno, out jlbh));
            Assert.Equal(12, jlbh);
            // T3O3, the status-4 order, gives no till and record number.
            Assert.False(OrderSave.GetOldSktnoAndJlbh("T3O3", 301, out sktno, out jlbh));

            DateTime jzrq;
            int jlbhInt;
            Assert.True(OrderSave.CheckOrderOnline_105("T3O2", "301", out jzrq, out sktno, out jlbhInt));
            Assert.Equal("2024-03-02/T301/12", jzrq.ToString("yyyy-MM-dd") + "/" + sktno + "/" + jlbhInt);
            Assert.False(OrderSave.CheckOrderOnline_105("T3O9", "301", out jzrq, out sktno, out jlbhInt));
            // This overload finds the order by till and record number, T301 and 11, and gives its
            // date.
            Assert.True(OrderSave.CheckOrderOnline_105("T301", "11", "301", out jzrq));
            Assert.Equal(new DateTime(2024, 3, 1), jzrq);
        }

        [Fact]
        public void Uploaded_sale_checks_follow_ORDERTOXSJL_to_XSJL_or_SKTXSJL()
        {
            // ORDERTOXSJL maps three orders to till T304, but record 21 is only in XSJL, 22 only
            // in SKTXSJL and 23 in neither; only 21 has an XSJLC_MOBILE row.
            TestDb.Exec("delete from ORDERTOXSJL where ORDERNO like 'T3U%'", "delete from XSJL where SKTNO='T304'",
                "delete from SKTXSJL where SKTNO='T304'", "delete from XSJLC_MOBILE where SKTNO='T304'",
                "insert into ORDERTOXSJL(ORDERNO,SKTNO,JLBH) values('T3U1','T304',21),('T3U2','T304',22),('T3U3','T304',23)",
                "insert into XSJL(SKTNO,JLBH,JZRQ) values('T304',21,'2024-04-01')",
                "insert into SKTXSJL(SKTNO,JLBH,JZRQ) values('T304',22,'2024-04-02')",
                "insert into XSJLC_MOBILE(SKTNO,JLBH) values('T304',21)");
            DateTime jzrq;
            string sktno;
            int jlbh;
            // CheckOrderOnline follows the mapping into whichever sales table holds the record, so
            // T3U3 fails.
            Assert.True(OrderSave.CheckOrderOnline("T3U1", "301", out jzrq, out sktno, out jlbh));
            Assert.Equal("2024-04-01/T304/21", jzrq.ToString("yyyy-MM-dd") + "/" + sktno + "/" + jlbh);
            Assert.True(OrderSave.CheckOrderOnline("T3U2", "301", out jzrq, out sktno, out jlbh));
            Assert.Equal(new DateTime(2024, 4, 2), jzrq);
            Assert.False(OrderSave.CheckOrderOnline("T3U3", "301", out jzrq, out sktno, out jlbh));

            // Only a record with an XSJLC_MOBILE row passes CheckOrderToOpenOrder.
            Assert.True(OrderSave.CheckOrderToOpenOrder("T304", "21", "301"));
            Assert.False(OrderSave.CheckOrderToOpenOrder("T304", "22", "301"));

            // CheckOrderXSJL accepts a record from either XSJL or SKTXSJL.
            Assert.True(OrderSave.CheckOrderXSJL("T304", 21, "301"));
            Assert.True(OrderSave.CheckOrderXSJL("T304", 22, "301"));
            Assert.False(OrderSave.CheckOrderXSJL("T304", 23, "301"));
        }

        [Fact]
        public void GetJLBH_is_one_above_the_highest_of_four_tables_without_status_4()
        {
            // Highest number per table for T302: POS_ORDER 10 (50 has status 4 and is skipped),
            // SKTPOS_ORDER 12, XSJL 15, SKTXSJL 14, so the first answer is 16.
            TestDb.Exec("delete from POS_ORDER where SKTNO='T302'", "delete from SKTPOS_ORDER where SKTNO='T302'",
                "delete from XSJL where SKTNO='T302'", "delete from SKTXSJL where SKTNO='T302'",
                "insert into POS_ORDER(ORDERNO,SKTNO,JLBH,STATUS) values('T3J1','T302',10,1),('T3J2','T302',50,4)",
                "insert into SKTPOS_ORDER(ORDERNO,SKTNO,JLBH,STATUS) values('T3J3','T302',12,1)",
                "insert into XSJL(SKTNO,JLBH) values('T302',15)", "insert into SKTXSJL(SKTNO,JLBH) values('T302',14)");
            Assert.Equal(16, OrderSave.GetJLBH("T302", 301));
            // Each delete drops the current maximum: 14 + 1 = 15, then 12 + 1 = 13, then 10 + 1 =
            // 11; a till with no rows at all starts at 1.
            TestDb.Exec("delete from XSJL where SKTNO='T302'");
            Assert.Equal(15, OrderSave.GetJLBH("T302", 301));
            TestDb.Exec("delete from SKTXSJL where SKTNO='T302'");
            Assert.Equal(13, OrderSave.GetJLBH("T302", 301));
            TestDb.Exec("delete from SKTPOS_ORDER where SKTNO='T302'");
            Assert.Equal(11, OrderSave.GetJLBH("T302", 301));
            Assert.Equal(1, OrderSave.GetJLBH("T399", 301));
        }

        private static void DeptRows()
        {
            // T3B1 is department 3001 of store 301 and T3B2 department 3002 of store 302; goods
            // 3001 and 3002 belong to those departments.
            TestDb.Exec("delete from BM where BMDM like 'T3%'", "delete from GTSP where SP_ID between 3001 and 3999",
                "insert into BM(BMDM,DEPTID,FDBH) values('T3B1',3001,301),('T3B2',3002,302)",
                "insert into GTSP(SP_ID,DEPTID) values(3001,3001),(3002,3002)");
        }

        [Fact]
        public void Store_department_and_goods_department_lookups()
        {
            DeptRows();
            string storeId;
            Assert.True(OrderSave.GetStoreId("T3B1", out storeId));
            Assert.Equal("301", storeId);
            // An unknown department code fails and sets the store to -1.
            Assert.False(OrderSave.GetStoreId("T3B9", out storeId));
            Assert.Equal("-1", storeId);

            Dictionary<string, int> deptIds;
            // The codes come as one comma-separated string; both are expected even though T3B2
            // belongs to store 302, not the 301 passed.
            Assert.True(OrderSave.GetDeptIdList("301", "T3B1,T3B2", out deptIds));
            Assert.Equal(3002, deptIds["T3B2"]);
            Assert.Equal(2, deptIds.Count);

            MsgInfo msg;
            var goods = Goods(3001, 3002, 3001);
            // The repeated goods 3001 is filled like the first; List2 fills deptId and List3
            // deptCode.
            Assert.True(OrderCommProc.GetGoodsDeptIdList2("301", goods, out msg));
            Assert.Equal(new[] { 3001, 3002, 3001 }, goods.ConvertAll(g => g.deptId).ToArray());
            Assert.True(OrderCommProc.GetGoodsDeptIdList3("301", goods, out msg));
            Assert.Equal("T3B1,T3B2,T3B1", string.Join(",", goods.ConvertAll(g => g.deptCode)));
            // Goods 3999 has no GTSP row, and the message names it.
            Assert.False(OrderCommProc.GetGoodsDeptIdList2("301", Goods(3999), out msg));
            Assert.Contains("3999", msg.msg);

            var item = new R_PosGoodsItemInfo { id = 3002 };
            // CheckGoodsBM fills both deptId and deptCode on the single item; an unknown goods
            // gives 2001.
            Assert.True(OrderSave.CheckGoodsBM(item, 301, out msg));
            Assert.Equal("3002/T3B2", item.deptId + "/" + item.deptCode);
            Assert.False(OrderSave.CheckGoodsBM(new R_PosGoodsItemInfo { id = 3999 }, 301, out msg));
            Assert.Equal(2001, msg.code);
        }

        [Fact]
        public void CheckDeptID_filters_by_store_unless_the_project_or_a_virtual_store_drops_it()
        {
            DeptRows();
            try
            {
                // Department 3001 belongs to store 301, so asking for store 302 fails unless the
                // fourth argument is 9 or PROJECTCODE is SKP or TJJYB; under LANVEZO the store
                // still filters.
                Assert.True(OrderSave.CheckDeptID(3001, 3001, "301", ""));
                Assert.False(OrderSave.CheckDeptID(3001, 3001, "302", ""));
                Assert.True(OrderSave.CheckDeptID(3001, 3001, "302", "9"));
                TestDb.SetSetting("PROJECTCODE", "SKP");
                Assert.True(OrderSave.CheckDeptID(3001, 3001, "302", ""));
                TestDb.SetSetting("PROJECTCODE", "TJJYB");
                Assert.True(OrderSave.CheckDeptID(3001, 3001, "302", ""));
                TestDb.SetSetting("PROJECTCODE", "LANVEZO");
                Assert.False(OrderSave.CheckDeptID(3001, 3001, "302", ""));
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
        }

        [Fact]
        public void Goods_status_and_goods_info_checks()
        {
            // Goods 3001 has status 0 and 3002 status 2; the line's status 9 is expected to be
            // overwritten with the table's 0.
            TestDb.Exec("delete from SPXX where SP_ID between 3001 and 3999",
                "insert into SPXX(SP_ID,SPCODE,BARCODE,STATUS) values(3001,'T3SP1','T3BC1',0),(3002,'T3SP2','T3BC2',2)");
            MsgInfo msg;
            var goods = Goods(3001);
            goods[0].status = 9;
            Assert.True(OrderCommProc.CheckGoodsStatusList("301", goods, out msg));
            Assert.Equal(0, goods[0].status);
            Assert.False(OrderCommProc.CheckGoodsStatusList("301", Goods(3002), out msg));
            Assert.Contains("3002", msg.msg);
            // An empty list passes.
            Assert.True(OrderCommProc.CheckGoodsStatusList("301", Goods(), out msg));

            // Lines with id 0 are identified by code, and both lines with T3SP2 get id 3002.
            goods = Goods(0, 0);
            goods[0].code = "T3SP2";
            goods[1].code = "T3SP2";
            Assert.True(OrderCommProc.CheckGoodsInfoList("301", goods, out msg));
            Assert.Equal(new[] { 3002, 3002 }, goods.ConvertAll(g => g.id).ToArray());
            goods = Goods(0);
            goods[0].code = "T3SP9";
            // An unknown code fails.
            Assert.False(OrderCommProc.CheckGoodsInfoList("301", goods, out msg));
            // A line identified only by its id is looked up by id.
            Assert.True(OrderCommProc.CheckGoodsInfoList("301", Goods(3001), out msg));
            // An id with no SPXX row fails.
            Assert.False(OrderCommProc.CheckGoodsInfoList("301", Goods(3999), out msg));
        }

        [Fact]
        public void Goods_status_check_reads_the_status_of_every_goods_of_the_list()
        {
            TestDb.Exec("delete from SPXX where SP_ID between 3001 and 3999",
                "insert into SPXX(SP_ID,STATUS) values(3001,0),(3002,2)");
            MsgInfo msg;
            // The first goods is saleable but the second is not, so every line must be read; the
            // message gives the refused id and its status.
            Assert.False(OrderCommProc.CheckGoodsStatusList("301", Goods(3001, 3002), out msg));
            Assert.Equal("商品[3002]状态为：[2]，不能销售", msg.msg);
        }

        [Fact]
        public void Goods_info_check_matches_codes_whatever_their_order()
        {
            TestDb.Exec("delete from SPXX where SP_ID between 3001 and 3999",
                "insert into SPXX(SP_ID,SPCODE) values(3001,'T3SPA'),(3002,'T3SPB')");
            MsgInfo msg;
            // Both orders of the two codes must pass, so each line has to be matched by its own
            // code rather than by position.
            foreach (var codes in new[] { new[] { "T3SPA", "T3SPB" }, new[] { "T3SPB", "T3SPA" } })
            {
                var goods = Goods(0, 0);
                goods[0].code = codes[0];
                goods[1].code = codes[1];
                Assert.True(OrderCommProc.CheckGoodsInfoList("301", goods, out msg));
            }
        }

        [Fact]
        public void Goods_info_check_gives_a_barcode_line_its_id()
        {
            TestDb.Exec("delete from SPXX where SP_ID between 3001 and 3999",
                "insert into SPXX(SP_ID,SPCODE,BARCODE) values(3001,'T3SP1','T3BC1')");
            MsgInfo msg;
            var goods = Goods(0);
            goods[0].barcode = "T3BC1";
            // A line with only a barcode gets the id of the goods with that barcode.
            Assert.True(OrderCommProc.CheckGoodsInfoList("301", goods, out msg));
            Assert.Equal(3001, goods[0].id);
        }

        [Fact]
        public void Department_lookups_with_nothing_to_fill_succeed()
        {
            MsgInfo msg;
            // Lines that already carry deptId and deptCode need no database rows; both calls
            // succeed and leave msg null.
            var goods = new List<R_PosGoodsItemInfo> { new R_PosGoodsItemInfo { id = 3001, deptId = 3001, deptCode = "T3B1" } };
            Assert.True(OrderCommProc.GetGoodsDeptIdList2("301", goods, out msg));
            Assert.True(OrderCommProc.GetGoodsDeptIdList3("301", goods, out msg));
            Assert.Null(msg);
        }

        [Fact]
        public void GetStoreId_takes_the_store_from_FDDEF_when_BM_has_no_FDBH()
        {
            // DeptRows deletes every BM code starting with T3, including a T3B8 left by an earlier
            // run, before this row without FDBH is added; store 832 then comes from FDDEF through
            // department 3008.
            DeptRows();
            TestDb.Exec("insert into BM(BMDM,DEPTID) values('T3B8',3008)", "delete from FDDEF where FDBH=832",
                "insert into FDDEF(FDBH,DEPTID) values(832,3008)");
            string storeId;
            Assert.True(OrderSave.GetStoreId("T3B8", out storeId));
            Assert.Equal("832", storeId);
        }

        [Fact]
        public void Payment_codes_store_and_till_checks()
        {
            // Payment codes 301 and 302 exist; store 301 has FDLXDM 2 and store 303 FDLXDM 1; till
            // T305 exists.
            TestDb.Exec("delete from SKFS where CODE in ('301','302')", "insert into SKFS(CODE,NAME) values('301','T3现金'),('302','T3卡')",
                "delete from FDDEF where FDBH in (301,303)", "insert into FDDEF(FDBH,DEPTID,FDLXDM) values(301,3001,2),(303,3003,1)",
                "delete from SKT where SKTNO='T305'", "insert into SKT(SKTNO) values('T305')");
            Func<string[], List<R_PosOrderPayItemInfo>> pays = ids => new List<string>(ids).ConvertAll(id => new R_PosOrderPayItemInfo { id = id });
            Assert.True(OrderCommProc.CheckSkfs("301", pays(new[] { "301", "302" })));
            // A repeated code passes, while 399 and 30A, neither in SKFS, fail.
            Assert.True(OrderCommProc.CheckSkfs("301", pays(new[] { "301", "301" })));
            Assert.False(OrderCommProc.CheckSkfs("301", pays(new[] { "301", "399" })));
            Assert.False(OrderCommProc.CheckSkfs("301", pays(new[] { "301", "30A" })));

            MsgInfo msg;
            Assert.True(OrderCommProc.CheckFdAndSktno(new R_PosOrderInfo { storeId = "301", cashierNo = "T305" }, out msg));
            Assert.False(OrderCommProc.CheckFdAndSktno(new R_PosOrderInfo { storeId = "301", cashierNo = "T399" }, out msg));
            // Store 303 is in FDDEF and the till exists, yet it is refused; the only seeded
            // difference from 301 is its FDLXDM.
            Assert.False(OrderCommProc.CheckFdAndSktno(new R_PosOrderInfo { storeId = "303", cashierNo = "T305" }, out msg));
        }

        [Fact]
        public void Update_Order_Status_rewrites_dates_only_for_LANVEZO_by_record_or_serial_number()
        {
            // Two POS_ORDER rows share till T303 and record 31; serial 39303032 in POS_DDHL points
            // to record 32, held only in SKTPOS_ORDER.
            TestDb.Exec("delete from POS_ORDER where SKTNO='T303'", "delete from SKTPOS_ORDER where SKTNO='T303'",
                "delete from POS_DDHL where SKTNO='T303'",
                "insert into POS_ORDER(ORDERNO,SKTNO,JLBH,JZRQ,STATUS) values('T3S1','T303',31,'2024-01-01',1),('T3S1B','T303',31,'2024-01-01',1)",
                "insert into SKTPOS_ORDER(ORDERNO,SKTNO,JLBH,JZRQ,STATUS) values('T3S2','T303',32,'2024-01-01',1)",
                "insert into POS_DDHL(SKTNO,JLBH,LSH) values('T303',32,'39303032')");
            MsgInfo msg;
            var byRecord = new P_PosOrderSatus { storeId = "301", cashierNo = "T303", orderNum = 31, jzrq = "20240615", fhsj = "20240615103000" };
            var bySerial = new P_PosOrderSatus { storeId = "301", cashierNo = "T303", orderNum = 39303032, isTradeNo = 1 };
            // isTradeNo 2 is refused with 2001.
            Assert.False(OrderCommProc.Update_Order_Status(new P_PosOrderSatus { storeId = "301", isTradeNo = 2 }, out msg));
            Assert.Equal(2001, msg.code);
            // Without LANVEZO the update succeeds but no date may change.
            Assert.True(OrderCommProc.Update_Order_Status(byRecord, out msg));
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar("select count(*) from POS_ORDER where SKTNO='T303' and JZRQ<>'2024-01-01'")));
            // Record 39 does not exist, and its number appears in the message.
            Assert.False(OrderCommProc.Update_Order_Status(new P_PosOrderSatus { storeId = "301", cashierNo = "T303", orderNum = 39 }, out msg));
            Assert.Contains("39", msg.msg);
            try
            {
                TestDb.SetSetting("PROJECTCODE", "LANVEZO");
                // Under LANVEZO jzrq 20240615 and fhsj 20240615103000 are written, and exactly one
                // of the two record-31 rows must carry the new date, with FHSJ 10:30:00.
                Assert.True(OrderCommProc.Update_Order_Status(byRecord, out msg));
                var rows = TestDb.Query("select JZRQ,FHSJ from POS_ORDER where SKTNO='T303' and JZRQ='2024-06-15'");
                Assert.Equal(1, rows.Rows.Count);
                Assert.Equal(new DateTime(2024, 6, 15, 10, 30, 0), rows.Rows[0]["FHSJ"]);

                // By serial, the new date comes from getJZRQByRCL, read before the call for
                // comparison; FHSJ stays null because bySerial gives none.
                DateTime expected = OrderSave.getJZRQByRCL();
                Assert.True(OrderCommProc.Update_Order_Status(bySerial, out msg));
                Assert.Equal(expected, TestDb.Scalar("select JZRQ from SKTPOS_ORDER where ORDERNO='T3S2'"));
                Assert.Equal(DBNull.Value, TestDb.Scalar("select FHSJ from SKTPOS_ORDER where ORDERNO='T3S2'"));

                // jzrq 2024-6-15, unlike 20240615, is refused.
                byRecord.jzrq = "2024-6-15";
                Assert.False(OrderCommProc.Update_Order_Status(byRecord, out msg));
            }
            finally
            {
                TestDb.SetSetting("PROJECTCODE", "");
            }
        }
    }
}
