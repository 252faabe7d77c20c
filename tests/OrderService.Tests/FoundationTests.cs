/*
 * Covers helpers that build data without the full save path: mapping delivery addresses into
 * customer rows, spreading a discount payment over goods lines, building order numbers, and
 * writing and reading an order's member points. The last test seeds its own POS_ORDER and
 * ORDER_MEM rows and depends on UpdateMember running before GetOrderMember.
 */
using System;
using System.Collections.Generic;
using CommonService.CrmData;
using CommonService.PubData;
using OrderService.Data;
using OrderService.Datas;
using OrderService.Order;
using Xunit;

namespace OrderService.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void GetSaveGKXXParam_maps_deliveries_and_reports_a_null_list()
        {
            string msg;
            var list = PlatProc.GetSaveGKXXParam("12", new List<DELIVERYITEM>
            {
                new DELIVERYITEM { name = "张三", address = "海口路1号", phone = "13800000001", shqyId = "460100" }
            }, out msg);
            Assert.Equal("", msg);
            Assert.Single(list);
            // Name, address, phone and area map to LXR, SHDZ, SJDH and SHQY, and the store code
            // argument fills FDBH.
            Assert.Equal("张三|海口路1号|13800000001|460100|12", string.Join("|", list[0].LXR, list[0].SHDZ, list[0].SJDH, list[0].SHQY, list[0].FDBH));

            // A null list yields an empty list plus a message rather than a null result.
            list = PlatProc.GetSaveGKXXParam("12", null, out msg);
            Assert.Empty(list);
            Assert.NotEqual("", msg);
        }

        [Fact]
        public void ProportionPreferentialMoneyToGoods_spreads_discount_payments_last_line_takes_rest()
        {
            var ticket = new R_PosOrderInfo
            {
                payList = new List<R_PosOrderPayItemInfo>
                {
                    new R_PosOrderPayItemInfo { type = "1", money = 667 },
                    new R_PosOrderPayItemInfo { type = "24", money = 333 }
                },
                goodsList = new List<R_PosGoodsItemInfo>
                {
                    new R_PosGoodsItemInfo { amount = 250 },
                    new R_PosGoodsItemInfo { amount = 250 },
                    new R_PosGoodsItemInfo { amount = 500 }
                }
            };
            // Only the type 24 payment (333) is spread. By line share, 333 × 250 / 1000 = 83.25
            // gives 83 twice, and the last line takes the rest, 333 - 166 = 167.
            OrderSave.ProportionPreferentialMoneyToGoods(ticket);
            Assert.Equal(new[] { 83, 83, 167 }, ticket.goodsList.ConvertAll(g => g.preferentialAmount).ToArray());
        }

        [Fact]
        public void GetOrderNo_builds_store_date_and_serial()
        {
            MsgInfo msgInfo;
            string day = DateTime.Now.ToString("yyMMdd");
            // The store code is padded to two digits and followed by the current yyMMdd; serial
            // 1234567 is kept, while 42 becomes 1000042.
            Assert.Equal("05" + day + "1234567", OrderSave.GetOrderNo("5", "", "01", 1234567, out msgInfo));
            Assert.Equal("12" + day + "1000042", OrderSave.GetOrderNo("12", "", "01", 42, out msgInfo));
            Assert.Null(msgInfo);
        }

        [Fact]
        public void UpdateMember_writes_points_that_GetOrderMember_reads_back()
        {
            TestDb.Exec("delete from POS_ORDER where ORDERNO='T2MEM1'", "delete from ORDER_MEM where ORDERNO='T2MEM1'",
                "insert into POS_ORDER(ORDERNO,SKTNO,JLBH,STATUS) values('T2MEM1','T201',1,1)",
                "insert into ORDER_MEM(ORDERNO,HYID,HYKTYPE,HYKNO,INFO) values('T2MEM1',7,2,'C0007','{\"cardCode\":\"OLD\",\"cent_hdjf\":\"9\"}')");
            MsgInfo msgInfo;
            // Writes 12.5 as the order's points (JYJF) and 3 over the INFO's cent_hdjf of 9.
            Assert.True(OrderProc_DALLETIA.UpdateMember("T2MEM1", 12.5, 100, 3, out msgInfo, true));
            Assert.Null(msgInfo);
            Assert.Equal(12.5m, TestDb.Scalar("select JYJF from POS_ORDER where ORDERNO='T2MEM1'"));

            VipCard card = OrderProc_DALLETIA.GetOrderMember(1, "T2MEM1");
            // The card number comes from the HYKNO column (C0007), not from INFO's cardCode, and
            // cent_hdjf reads back as 3.
            Assert.Equal("7|2|C0007|100|12.5|3", string.Join("|", card.cardId, card.cardTypeId, card.cardCode, card.validCent, card.thisCent, card.cent_hdjf));
            Assert.Null(OrderProc_DALLETIA.GetOrderMember(1, "T2MEM1", 1));

            // An order that does not exist makes UpdateMember fail with code 2001.
            Assert.False(OrderProc_DALLETIA.UpdateMember("T2NONE", 1, 1, 0, out msgInfo, true));
            Assert.Equal(2001, msgInfo.code);
        }
    }
}
