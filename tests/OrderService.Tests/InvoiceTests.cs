/*
 * Drives the electronic-invoice reversal in SKPFPCH.dzfpCanclePay against a local WebService1 that
 * records every request it accepts. Each test seeds one sale on its own till with Sale, builds the
 * return with Return, and then checks the SOAP element the service recorded, the FPJL_XDTH
 * bookkeeping row, or the result and message of the call. The constructor reseeds goods 9001 and
 * 9002 and payment codes 901 and 902 before each test, so every test starts from the same tax and
 * payment rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommonService.PubData;
using EInvoice;
using OrderService.Data;
using OrderService.Proc;
using OrderService.SKPDZFP;
using Xunit;

namespace OrderService.Tests
{
    public class InvoiceTests
    {
        /// <summary>
        /// The namespace of every element in the recorded requests. Both the call element and its
        /// BillingDetail lines are read through it.
        /// </summary>
        private static readonly XNamespace T = "http://tempuri.org/";

        /// <summary>
        /// Goods 9001 carries a 13% rate and is taxed. Goods 9002 has MS_BJ 1, and the tests expect
        /// it invoiced at rate 0 with lslbs 1 even though XXSL is 0.09. Payment 901 has KPBJ 1 and
        /// 902 has KPBJ 0, which is why only the 901 share of a sale is reversed.
        /// </summary>
        public InvoiceTests()
        {
            TestDb.Exec("delete from SPXX where SP_ID between 9001 and 9999", "delete from SKFS where CODE in ('901','902')",
                "insert into SPXX(SP_ID,XXSL,MS_BJ,SSDM) values(9001,0.13,0,'T9SS1')",
                "insert into SPXX(SP_ID,XXSL,MS_BJ,SSDM) values(9002,0.09,1,'T9SS2')",
                "insert into SKFS(CODE,NAME,TYPE,KPBJ,YHQID) values('901','现金',1,1,0)",
                "insert into SKFS(CODE,NAME,TYPE,KPBJ,YHQID) values('902','积分',3,0,0)");
        }

        /// <summary>
        /// Sale 1 of the till (store = till without 'T') in the XSJL or, cross-day, SKTXSJL tables: lines
        /// "TCKT_INX,INX,SP_ID,XSSL,XSJE", payments "SKFS,SKJE"; its invoice record ends with
        /// "BJ_QDFP,BJ_NBG,FPQQLSH"; the store's invoice settings point at the given addresses.
        /// </summary>
        private static void Sale(string till, bool crossDay, string fpjl, string chUrl, string qdUrl, string[] lines, params string[] pays)
        {
            var sql = new List<string>();
            // Clears every row of this till first, including the FPJL_CH_SP rows of earlier
            // reversals and the return till's other tables, so tests sharing a database do not see
            // each other's sales.
            foreach (string table in new[] { "XSJL", "XSJLC", "XSJLT", "XSJLM", "SKTXSJL", "SKTXSJLC", "SKTXSJLT", "SKTXSJLM", "QTTHSL", "FPJL", "FPJL_XDTH", "FPJL_CH_SP", "SKT" })
            {
                sql.Add("delete from " + table + " where SKTNO='" + till + "'");
            }
            // The store number is the till without its first character, so "T901" gives store 901.
            string x = crossDay ? "SKTXSJL" : "XSJL", store = till.Substring(1);
            sql.Add("delete from DZFP_DZB where FDBH=" + store);
            sql.Add("insert into SKT(SKTNO) values('" + till + "')");
            // The header amount is the sum of the fifth field of each line: for "1,1,9001,2,226"
            // and "1,2,9002,1,100" that is 226 + 100 = 326.
            sql.Add("insert into " + x + "(SKTNO,JLBH,DZFPDJ_BJ,XSJE,SKY) values('" + till + "',1,1," + lines.Sum(l => decimal.Parse(l.Split(',')[4])) + ",'T9SKY')");
            // Exactly one ticket row is written for each distinct TCKT_INX, because the detail
            // lines join their ticket row on it.
            foreach (string tcktInx in lines.Select(l => l.Split(',')[0]).Distinct())
            {
                sql.Add("insert into " + x + "T(SKTNO,JLBH,TCKT_INX) values('" + till + "',1," + tcktInx + ")");
            }
            foreach (string line in lines)
            {
                sql.Add("insert into " + x + "C(SKTNO,JLBH,TCKT_INX,INX,SP_ID,XSSL,XSJE,ZKJE) values('" + till + "',1," + line + ",0)");
            }
            foreach (string pay in pays)
            {
                sql.Add("insert into " + x + "M(SKTNO,JLBH,SKFS,SKJE,YYJE) values('" + till + "',1," + pay + ",0)");
            }
            // The fpjl argument supplies the last three columns. "0,0,''" is a plain invoice with
            // no serial, and "1,1,'T9QD0002'" is an all-electronic one whose serial the cross-day
            // reversal must send back.
            sql.Add("insert into FPJL(SKTNO,JLBH,STATUS,BUYERNAME,KPRQ,FPDM,FPHM,BJ_QDFP,BJ_NBG,FPQQLSH) values('" + till + "',1,0,'T9买方',now(),'T9DM','T9HM'," + fpjl + ")");
            // HTTP_CH and HTTP_DZFP_QD take the two service addresses. A test points only the one
            // it expects to be called at the live WebService1.
            sql.Add("insert into DZFP_DZB(FDBH,KPRMC,SH,SH_NG,SFRZ_NN,HTTP_CH,HTTP_DZFP_QD) values(" + store + ",'T9开票人','T9SH','T9SHNG','T9RZ','" + chUrl + "','" + qdUrl + "')");
            TestDb.Exec(sql.ToArray());
        }

        /// <summary>The return (till+"R", flow 7) of goods from sale 1 of the till.</summary>
        private static R_PosOrderInfo Return(string till, params R_PosGoodsItemInfo[] goods)
        {
            // Item amounts are in hundredths, so 11300 returns 113.00. The return always points at
            // flow 1 on the original till, which is the only sale Sale writes.
            return new R_PosOrderInfo { storeId = till.Substring(1), cashierNo = till + "R", flowNo = 7, cashierNoOld = till, flowNoOld = 1, orderNo = till + "R7", goodsList = goods.ToList() };
        }

        /// <summary>The given fields of the request's detail lines, "a,b;a,b".</summary>
        private static string Lines(XElement call, params string[] names)
        {
            // Reads the named child of every BillingDetail in document order. A missing child
            // becomes an empty field, as with taxrate of the exempt line and lslbs of the taxed
            // one.
            return string.Join(";", call.Descendants(T + "BillingDetail").Select(d => string.Join(",", names.Select(n => (string)d.Element(T + n)))));
        }

        [Fact]
        public void HelloWorld_answers_through_the_generated_client()
        {
            using (var service = new WebService1())
            {
                // Calls through the generated client with the binding name and the address of the
                // running service, so the client and the service agree on the contract.
                Assert.Equal("Hello World", new WebService1SoapClient("WebService1Soap", service.Url).HelloWorld());
            }
        }

        [Fact]
        public void Same_day_return_reverses_prorated_negative_detail_through_CancelPay()
        {
            using (var service = new WebService1())
            {
                // 326.00 of goods, 300.00 paid with an invoiced payment, 26.00 with a non-invoiced one.
                Sale("T901", false, "0,0,''", service.Url, "", new[] { "1,1,9001,2,226", "1,2,9002,1,100" }, "'901',300", "'902',26");
                MsgInfo msgInfo;
                Assert.True(SKPFPCH.dzfpCanclePay(Return("T901",
                    new R_PosGoodsItemInfo { id = 9001, inx_old = 1, tickInx_old = 1, count = 1, amount = 11300 },
                    new R_PosGoodsItemInfo { id = 9002, inx_old = 2, tickInx_old = 1, count = 1, amount = 10000 }), out msgInfo));

                XElement call = service.Accepted["AAT9010000000001"];
                // The header totals are the sums of the two negated lines: -(103.99 + 92.02) =
                // -196.01 incl. tax, -(92.03 + 92.02) = -184.05 excl. tax, and tax -11.96 from the
                // taxed line only. kptype 1 and the seller tax number SH select the plain
                // reversal.
                Assert.Equal("CancelPay|-196.01|-184.05|-11.96|1|T9SH|T9DM|T9HM", string.Join("|", call.Name.LocalName,
                    (string)call.Element(T + "hsje"), (string)call.Element(T + "bhsje"), (string)call.Element(T + "se"),
                    (string)call.Element(T + "kptype"), (string)call.Element(T + "saletaxnum"), (string)call.Element(T + "fpdm"), (string)call.Element(T + "fphm")));
                // 113.00 x 300/326 = 103.99 with 13% tax 11.96; the exempt line 92.02 without tax.
                Assert.Equal("-1,1,-103.99,-92.03,-11.96,0.13,;-1,2,-92.02,-92.02,-0,0,1", Lines(call, "num", "inx", "hsje", "bhsje", "se", "taxrate", "lslbs"));
                // The reversal is booked once per return till and flow, with the invoiced part
                // 300.00 beside the sale total 326.00.
                Assert.Equal("300.00/326.00", TestDb.Scalar("select HSJE||'/'||JYJE from FPJL_XDTH where SKTNO='T901' and SKTNO_TH='T901R' and JLBH_TH=7"));

                // The service refuses the same reversal again, and the call says so.
                Assert.False(SKPFPCH.dzfpCanclePay(Return("T901", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, tickInx_old = 1, count = 1, amount = 11300 }), out msgInfo));
            }
        }
        [Fact]
        public void Cross_day_all_electronic_invoice_is_reversed_through_CancelPay_SKP_with_the_original_serial()
        {
            using (var service = new WebService1())
            {
                // HTTP_CH is the older service's address and serves nothing here.
                Sale("T902", true, "1,1,'T9QD0002'", "http://127.0.0.1:1/WebService1.asmx", service.Url, new[] { "1,1,9001,1,113" }, "'901',113");
                // HTTP_CH points at a closed port, so the call can only pass if the cross-day,
                // all-electronic path uses HTTP_DZFP_QD.
                MsgInfo msgInfo;
                // crmInx "4" is passed on the returned item, and the recorded detail line carries
                // inx 5.
                Assert.True(SKPFPCH.dzfpCanclePay(Return("T902", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, tickInx_old = 1, count = 1, amount = 11300, crmInx = "4" }), out msgInfo));

                XElement call = service.Accepted["AAT9020000000001"];
                // This path sends the original serial taken from FPJL.FPQQLSH, the BJ_NBG flag as
                // nbgbj, and the tax number SH_NG in place of SH.
                Assert.Equal("CancelPay_SKP|T9QD0002|1|T9SHNG|-113", string.Join("|", call.Name.LocalName, (string)call.Element(T + "oldfpqqlsh"),
                    (string)call.Element(T + "nbgbj"), (string)call.Element(T + "saletaxnum"), (string)call.Element(T + "hsje")));
                // Unlike the plain reversal, the detail lines stay positive and only the header
                // amount is negative. 113 at 13% splits into 100 excl. tax and 13 tax.
                Assert.Equal("1,5,113,100,13", Lines(call, "num", "inx", "hsje", "bhsje", "se"));
            }
        }

        [Fact]
        public void Sale_returned_twice_asks_for_a_manual_invoice_without_calling_the_service()
        {
            using (var service = new WebService1())
            {
                Sale("T903", false, "0,0,''", service.Url, "", new[] { "1,1,9001,1,113" }, "'901',113");
                // A second FPJL row for the same sale makes the invoice ambiguous. The call then
                // returns true with a message, and neither the service nor FPJL_XDTH is touched.
                TestDb.Exec("insert into FPJL(SKTNO,JLBH,STATUS) values('T903',1,0)");
                MsgInfo msgInfo;
                Assert.True(SKPFPCH.dzfpCanclePay(Return("T903", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, count = 1, amount = 11300 }), out msgInfo));
                Assert.Contains("请开具手工发票", msgInfo.msg);
                Assert.Empty(service.Accepted);
                Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from FPJL_XDTH where SKTNO='T903'")));
            }
        }

        [Fact]
        public void Line_whose_whole_quantity_is_returned_takes_the_rest_left_in_FPJL_CH_SP()
        {
            using (var service = new WebService1())
            {
                // Line INX 1 of ticket line TCKT_INX 2: 3 sold for 339.00, 2 reversed before for 226.01, all 3 now returned.
                Sale("T904", false, "0,0,''", service.Url, "", new[] { "2,1,9001,3,339" }, "'901',339");
                // QTTHSL says 3 of the line are returned in total, and FPJL_CH_SP holds 2 already
                // reversed for 226.01 / 200.01 / 26 at 13%.
                TestDb.Exec("insert into QTTHSL(SKTNO,JLBH,TCKT_INX,INX,SP_ID,THSL) values('T904',1,2,1,9001,3)",
                    "insert into FPJL_CH_SP(SKTNO,JLBH,TCKT_INX,INX,SP_ID,XSSL,HSJE,BHSJE,SE,SL) values('T904',1,2,1,9001,2,226.01,200.01,26,0.13)");
                MsgInfo msgInfo;
                Assert.True(SKPFPCH.dzfpCanclePay(Return("T904", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, tickInx_old = 2, count = 1, amount = 11300 }), out msgInfo));
                // The last unit takes what is left instead of a prorated share: 339 - 226.01 =
                // 112.99 incl. tax, 300 - 200.01 = 99.99 excl. tax (339 / 1.13 = 300), and 39 - 26
                // = 13 tax. The unit price stays 113.
                Assert.Equal("-112.99,-99.99,-13,113", Lines(service.Accepted["AAT9040000000001"], "hsje", "bhsje", "se", "price"));
            }
        }

        [Fact]
        public void Sale_without_invoice_record_is_not_reversed()
        {
            using (var service = new WebService1())
            {
                Sale("T906", false, "0,0,''", service.Url, "", new[] { "1,1,9001,1,113" }, "'901',113");
                // With no FPJL row there is no invoice to reverse, so the call fails before any
                // request or bookkeeping.
                TestDb.Exec("delete from FPJL where SKTNO='T906'");
                MsgInfo msgInfo;
                Assert.False(SKPFPCH.dzfpCanclePay(Return("T906", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, count = 1, amount = 11300 }), out msgInfo));
                Assert.Empty(service.Accepted);
                Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from FPJL_XDTH where SKTNO='T906'")));
            }
        }

        [Fact]
        public void Unreachable_service_gives_false()
        {
            string url;
            using (var service = new WebService1())
            {
                // The service is disposed here, so the address saved for the sale no longer
                // answers when dzfpCanclePay runs.
                url = service.Url;
            }
            Sale("T905", false, "0,0,''", url, "", new[] { "1,1,9001,1,113" }, "'901',113");
            MsgInfo msgInfo;
            Assert.False(SKPFPCH.dzfpCanclePay(Return("T905", new R_PosGoodsItemInfo { id = 9001, inx_old = 1, count = 1, amount = 11300 }), out msgInfo));
        }
    }
}
