/*
 * Integration tests that drive the order data layer against a live database through TestDb and
 * DbHelper, covering cart lines, sale-record lines, delivery rows, payment rows and temporary TXD
 * rows. Each test first deletes and reseeds the rows keyed by its T4 codes so that reruns start
 * from the same state. The tests then call the procedures and read the tables back to check what
 * was written.
 */
using System;
using CommonService.PubData;
using CommonService.Utils.Db;
using DataProvider;
using OrderService.Data;
using OrderService.Order;
using Xunit;

namespace OrderService.Tests
{
    public class WxTests
    {
        [Fact]
        public void Cart_count_then_delete_one_line_by_guid_or_the_whole_cart()
        {
            // Two lines for member T4M1 in branch 401, both for goods 4001 in department 41, with
            // quantities 2 and 3.
            TestDb.Exec("delete from ORDER_CART where HYID='T4M1'",
                "insert into ORDER_CART(HYID,FDBH,SP_ID,DEPTID,XSSL,DDLY,GOODGUID) values('T4M1',401,4001,41,2,'1','T4G1')",
                "insert into ORDER_CART(HYID,FDBH,SP_ID,DEPTID,XSSL,DDLY,GOODGUID) values('T4M1',401,4001,41,3,'1','T4G2')");
            // The count sums XSSL over matching lines: 2 + 3 = 5. Department 42 matches no line,
            // so the count is 0 rather than an error.
            Assert.Equal(5, OrderProc_DB_SMG.GetOrderCartGoodsSaleCount("T4M1", 401, "", 4001, 41));
            Assert.Equal(0, OrderProc_DB_SMG.GetOrderCartGoodsSaleCount("T4M1", 401, "", 4001, 42));

            MsgInfo msgInfo;
            Assert.True(OrderProc_DB_SMG.Delete_ORDER_CART_Goods("T4M1", "1", 401, "T4G1", out msgInfo));
            Assert.Null(msgInfo);
            Assert.Equal(3, OrderProc_DB_SMG.GetOrderCartGoodsSaleCount("T4M1", 401, "", 4001, 41));
            Assert.True(OrderProc_DB_SMG.Delete_ORDER_CART_Goods("T4M1", "1", 401, null, out msgInfo));
            Assert.Equal(0, OrderProc_DB_SMG.GetOrderCartGoodsSaleCount("T4M1", 401, "", 4001, 41));
        }

        [Fact]
        public void UpdateXSJEToXSJLC_CART_writes_amount_and_unit_price_or_reports_a_missing_line()
        {
            TestDb.Exec("delete from XSJLC_CART where HYID='T4M1'", "delete from SPXX where SP_ID=4001",
                "insert into SPXX(SP_ID,SPCODE,SPTYPE) values(4001,'T4SP1',0)",
                "insert into XSJLC_CART(HYID,FDBH,DDLY,GOODGUID,INX,SP_ID,XSSL) values('T4M1',401,'1','T4G1',1,4001,3)",
                "insert into XSJLC_CART(HYID,FDBH,DDLY,GOODGUID,INX,SP_ID,XSSL) values('T4M1',401,'1','T4G2',2,4001,1)");
            string rMsg;
            // The amount 10.00 is written to line T4G1, whose quantity is 3. The unit price is
            // 10.00 / 3 = 3.33 at two decimals, and line T4G2 keeps an empty XSJE.
            Assert.True(OrderProc_DB_SMG.UpdateXSJEToXSJLC_CART("T4M1", "1", 401, "T4G1", "10.00", out rMsg));
            Assert.Equal("", rMsg);
            Assert.Equal("10.00|3.33|", string.Join("|", TestDb.Scalar("select XSJE from XSJLC_CART where GOODGUID='T4G1'"),
                TestDb.Scalar("select LSDJ from XSJLC_CART where GOODGUID='T4G1'"), TestDb.Scalar("select XSJE from XSJLC_CART where GOODGUID='T4G2'")));

            // An unknown GUID returns false with a non-empty message instead of silently updating
            // nothing.
            Assert.False(OrderProc_DB_SMG.UpdateXSJEToXSJLC_CART("T4M1", "1", 401, "T4GX", "10.00", out rMsg));
            Assert.NotEqual("", rMsg);
        }

        [Fact]
        public void Deliveries_copied_from_B2C_or_taken_from_request_and_deleted_by_order()
        {
            TestDb.Exec("delete from ORDER_DELIVERY where ORDERNO like 'T4O%'", "delete from B2C_DELIVERY where DELIVERYGUID='T4D1'",
                "insert into B2C_DELIVERY(DELIVERYGUID,USERNAME,USERPHONE,RECVUSERNAME,RECVPHONE,RECVADDRESS,DISTRICTCODE,DISTRICTNAME) values('T4D1','张三','1381','李四','1390','海口路1号','460100','海口')");
            MsgInfo msgInfo;
            IDataProvider provider = DbHelper.PosProvider();
            DbHelper.BeginTransaction(provider);
            // Copies the receiver fields of B2C delivery T4D1 into ORDER_DELIVERY with INX 1,
            // delivery type 2 and the given remark.
            Assert.True(OrderProc_DB_SMG.Save_Order_Delivery(provider, "T4M1", "401", "T4O1", "T401", 7, "T4D1", 2, "门口", out msgInfo));
            var request = new SMG_DataReqAndRes.P_UpdateOrderDeliveryInfo
            {
                orderNo = "T4O1", sktno = "T401", jlbh = 7,
                deliveryInfo = new SMG_DataReqAndRes.DeliveryInfo { userId = "T4M2", recvUserName = "王五", recvAddress = "三亚路2号", deliveryType = 1 }
            };
            // This overload takes its fields from the request, and the row's USERID comes from
            // deliveryInfo.userId (T4M2), not from a separate argument.
            Assert.True(OrderProc_DB_SMG.Save_Order_Delivery(provider, request, out msgInfo));
            DbHelper.CommitTransaction(provider);
            Assert.Equal("1|T4M1|李四|海口路1号|门口|2|海口", string.Join("|", TestDb.Query(
                "select INX,USERID,RECVUSERNAME,RECVADDRESS,REMARK,DELIVERYTYPE,DISTRICTNAME from ORDER_DELIVERY where ORDERNO='T4O1' and USERID='T4M1'").Rows[0].ItemArray));
            Assert.Equal("王五|三亚路2号|1", string.Join("|", TestDb.Query(
                "select RECVUSERNAME,RECVADDRESS,DELIVERYTYPE from ORDER_DELIVERY where ORDERNO='T4O1' and USERID='T4M2'").Rows[0].ItemArray));

            provider = DbHelper.PosProvider();
            DbHelper.BeginTransaction(provider);
            Assert.True(OrderProc_DB_SMG.Delete_Order_Delivery(provider, "T4M1", "1", "401", "T4O1", out msgInfo));
            // An unknown delivery GUID fails with code 2001 and inserts nothing.
            Assert.False(OrderProc_DB_SMG.Save_Order_Delivery(provider, "T4M1", "401", "T4O2", "T401", 8, "T4DX", 2, "", out msgInfo));
            Assert.Equal(2001, msgInfo.code);
            DbHelper.CommitTransaction(provider);
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar("select count(*) from ORDER_DELIVERY where ORDERNO like 'T4O%'")));
        }

        [Fact]
        public void SMG_FKFS_second_call_replaces_the_row_and_is_read_by_order_or_trade_number()
        {
            TestDb.Exec("delete from SMG_FKFS where ORDERNO='T4O5'");
            Func<string, int, PaymentLib.PayInfo> pay = (tradeNo, je) => new PaymentLib.PayInfo { OrderNumber = tradeNo, Je = je, Ip = "127.0.0.1", OrderTime = "2024-05-06 07:08:09" };
            Assert.True(OrderProc_DB_SMG.UpdateSMG_FKFS("401", "5", "2", "0", "T4O5", "", "", "T401", 9, pay("T4T1", 1234), "W1"));
            // The second call for order T4O5 replaces the first row. Je 500 is stored as JE 5.00,
            // so the amount is divided by 100.
            Assert.True(OrderProc_DB_SMG.UpdateSMG_FKFS("401", "5", "2", "1", "T4O5", "", "", "T401", 9, pay("T4T2", 500), "W2"));
            // a failing insert rolls the delete back
            Assert.False(OrderProc_DB_SMG.UpdateSMG_FKFS("401", "5", "2", "1", "T4O5", "", "", "T401", 9, null, "W3"));
            Assert.Equal("T4T2|5.00|W2", string.Join("|", TestDb.Query("select OUTTRADENO,JE,TRADENO from SMG_FKFS where ORDERNO='T4O5'").Rows[0].ItemArray));
            Assert.Equal(1L, Convert.ToInt64(TestDb.Scalar("select count(*) from SMG_FKFS where ORDERNO='T4O5'")));

            MsgInfo msgInfo;
            // Lookup is by branch, order, register and record number. The row's jlbh carries the
            // order number, and another register (T499) yields null.
            var list = OrderProc_DB_SMG.GetSMG_FKFSList_SMG("401", "T4O5", "T401", 9, out msgInfo);
            Assert.Equal("5|2|T4O5|T4T2", string.Join("|", list[0].skfs, list[0].skfsType, list[0].jlbh, list[0].outTradeNo));
            Assert.Null(OrderProc_DB_SMG.GetSMG_FKFSList_SMG("401", "T4O5", "T499", 9, out msgInfo));

            // Lookup by the external trade number finds only the current row. The replaced T4T1
            // gives null with msgInfo left null, so a miss is not treated as an error.
            SMG_Data.PaymentInfo info = OrderProc_DB_SMG.GetSMG_FKFS("T4T2", out msgInfo);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), info.orderTime);
            Assert.Equal("T4O5", info.jlbh);
            Assert.Null(OrderProc_DB_SMG.GetSMG_FKFS("T4T1", out msgInfo));
            Assert.Null(msgInfo);
        }

        [Fact]
        public void TXD_temp_row_saved_and_updated_gives_the_order_goods()
        {
            TestDb.Exec("delete from TXD_TEMP where ORDERNO like 'T4O%'", "delete from ORDER_ITEM where ORDERNO='T4O7'", "delete from SPXX where SP_ID in (4011,4012)",
                "insert into SPXX(SP_ID,SPCODE,BARCODE) values(4011,'T4SP11','6901')", "insert into SPXX(SP_ID,SPCODE,BARCODE) values(4012,'T4SP12','6902')",
                "insert into ORDER_ITEM(ORDERNO,TCKT_INX,INX,SP_ID) values('T4O7',1,2,4012)", "insert into ORDER_ITEM(ORDERNO,TCKT_INX,INX,SP_ID) values('T4O7',1,1,4011)");
            // Saves the temporary row with POS and store IDs. UpdateTXD_TEMP then fills USERID,
            // and an unknown order returns false with a message.
            Assert.True(OrderProc_TXD_DB.SaveTXD_TEMP(401, "T401", "T4O7", "P1", "S401"));
            string msg;
            Assert.True(OrderProc_TXD_DB.UpdateTXD_TEMP(401, "T401", "T4O7", "U9", out msg));
            Assert.Equal("P1|S401|U9", string.Join("|", TestDb.Query("select POS_NO,STORE_ID,USERID from TXD_TEMP where ORDERNO='T4O7'").Rows[0].ItemArray));
            Assert.False(OrderProc_TXD_DB.UpdateTXD_TEMP(401, "T401", "T4O8", "U9", out msg));
            Assert.NotEqual("", msg);

            MsgInfo msgInfo;
            // The goods come back as 4011 then 4012, even though 4012's item was inserted first.
            // Each entry pairs the SPXX code and barcode with the SP_ID.
            var goods = OrderProc_TXD.GetTradeCertify(401, "T401", "T4O7", out msgInfo);
            Assert.Null(msgInfo);
            Assert.Equal("4011 T4SP11 6901|4012 T4SP12 6902", string.Join("|", goods.ConvertAll(g => g.id + " " + g.code + " " + g.barcode)));
            // An unknown register gives null with code 2001.
            Assert.Null(OrderProc_TXD.GetTradeCertify(401, "T402", "T4O7", out msgInfo));
            Assert.Equal(2001, msgInfo.code);

            // Blank register, blank order or branch 0 each give null, with a message containing
            // the fixed text checked on the next line.
            Assert.Null(OrderProc_TXD.GetTradeCertify(401, "", "T4O7", out msgInfo));
            Assert.Contains("收款台号", msgInfo.msg);
            Assert.Null(OrderProc_TXD.GetTradeCertify(401, "T401", "", out msgInfo));
            Assert.Contains("订单号", msgInfo.msg);
            Assert.Null(OrderProc_TXD.GetTradeCertify(0, "T401", "T4O7", out msgInfo));
            Assert.Contains("分店号", msgInfo.msg);
        }
    }
}
