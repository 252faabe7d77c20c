/*
 * Checks the queue in POS_DDHL_TRT: OrderProc_TRTZT reads the pending rows, unpacks REQSTR, posts
 * each request through DoPostOrdertoTRT, and writes STATUS, FSCS, ERRMSG and the request and
 * response texts back to the row. STATUS 1 marks a sent row that is not picked up again. FSCS
 * counts attempts, and the tests show a row at 10 is left alone while rows at 5 or 6 are still
 * tried. Rows whose payload cannot be unpacked are skipped without being changed.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using CommonService.PubData;
using CYInterface_TRTZT.InnerData;
using OrderService.Order;
using Xunit;

namespace OrderService.Tests
{
    public class TrtTests
    {
        /// <summary>A queue row as the queue holds it: REQSTR = Base64 over raw deflate of the UTF-8 JSON.</summary>
        private static string QueueRow(string till, long jlbh, int fscs, string reqstr = null)
        {
            // Without an explicit payload the row gets a valid request whose Jlbh matches its key.
            if (reqstr == null)
            {
                string json = "{\"StoreId\":\"1001\",\"Sktno\":\"" + till + "\",\"Jlbh\":" + jlbh + ",\"Data\":{\"je\":12.5,\"memo\":\"积分\"}}";
                MemoryStream packed = new MemoryStream();
                // DeflateStream writes raw deflate without a zlib header. It must be disposed
                // before ToArray, or its last block is still buffered and the payload would be cut
                // short.
                using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(json);
                    deflate.Write(bytes, 0, bytes.Length);
                }
                reqstr = Convert.ToBase64String(packed.ToArray());
            }
            return "insert into POS_DDHL_TRT (STOREID,SKTNO,JLBH,REQSTR,STATUS,FSCS) values ('1001','" + till + "'," + jlbh + ",'" + reqstr + "',0," + fscs + ")";
        }

        private static DataRow Row(string till, long jlbh)
        {
            return TestDb.Query("select * from POS_DDHL_TRT where STOREID='1001' and SKTNO='" + till + "' and JLBH=" + jlbh).Rows[0];
        }

        [Fact]
        public void Background_pass_sends_good_records_once_and_keeps_refused_ones_queued()
        {
            // Jlbh 1 and 2 are valid, Jlbh 0 is refused by the service, and Jlbh 3 starts at FSCS
            // 10.
            TestDb.Exec("delete from POS_DDHL_TRT", QueueRow("T1001", 1, 0), QueueRow("T1001", 2, 0), QueueRow("T1001", 0, 0), QueueRow("T1001", 3, 10));
            string queued = Convert.ToString(Row("T1001", 1)["REQSTR"]);

            Assert.True(OrderProc_TRTZT.BackgroundThreadPostOrderToTRT());

            foreach (long jlbh in new long[] { 1, 2 })
            {
                DataRow sent = Row("T1001", jlbh);
                // A sent row has STATUS 1, one attempt and an empty ERRMSG. The decoded request is
                // kept in REQJSON and the reply in RESSTR.
                Assert.Equal("1|1|", sent["STATUS"] + "|" + sent["FSCS"] + "|" + sent["ERRMSG"]);
                Assert.Contains("\"jlbh\":" + jlbh, Convert.ToString(sent["RESSTR"]));
                Assert.Contains("\"Sktno\":\"T1001\"", Convert.ToString(sent["REQJSON"]));
            }
            // REQSTR stays as queued, packed form and all; only the other columns are written
            // back.
            Assert.Equal(queued, Convert.ToString(Row("T1001", 1)["REQSTR"]));
            DataRow bad = Row("T1001", 0);
            Assert.Equal("0|1", bad["STATUS"] + "|" + bad["FSCS"]);
            Assert.Contains("小票号", Convert.ToString(bad["ERRMSG"]));
            DataRow late = Row("T1001", 3);
            // The row at FSCS 10 is not attempted: the count stays at 10 and no error is written.
            Assert.Equal("0|10|", late["STATUS"] + "|" + late["FSCS"] + "|" + late["ERRMSG"]);

            // The second pass sends the sent records no more; only the refused one is tried again.
            Assert.True(OrderProc_TRTZT.BackgroundThreadPostOrderToTRT());
            Assert.Equal("1|1", Row("T1001", 1)["STATUS"] + "|" + Row("T1001", 1)["FSCS"]);
            Assert.Equal("1|1", Row("T1001", 2)["STATUS"] + "|" + Row("T1001", 2)["FSCS"]);
            // Only the refused row is counted again, 1 to 2.
            Assert.Equal("0|2", Row("T1001", 0)["STATUS"] + "|" + Row("T1001", 0)["FSCS"]);
        }

        [Fact]
        public void DoPostOrdertoTRT_refuses_null_request_and_repeated_bill_and_reports_a_missing_record()
        {
            MsgInfo msgInfo;
            Assert.False(OrderProc_TRTZT.DoPostOrdertoTRT(null, out msgInfo));
            // A null request fails with code 2001 before anything is posted.
            Assert.Equal(2001, msgInfo.code);

            // Accepted but no queue record to write back: true, msgInfo tells of the write-back.
            TestDb.Exec("delete from POS_DDHL_TRT where STOREID='1001' and SKTNO='T1002'");
            P_Innner_Request req = new P_Innner_Request { StoreId = "1001", Sktno = "T1002", Jlbh = 7, Data = new { je = 1 } };
            // The post is accepted even though no queue row exists. The result stays true and only
            // the message reports the failed write-back.
            Assert.True(OrderProc_TRTZT.DoPostOrdertoTRT(req, out msgInfo));
            Assert.Contains("找到0条记录", msgInfo.msg);

            // The same bill again is refused by the service and written back as not sent.
            TestDb.Exec(QueueRow("T1002", 7, 0));
            // Bill 7 of T1002 was already accepted by the previous call, so the service refuses
            // it. The row is marked not sent with its reason, and msgInfo stays null.
            Assert.False(OrderProc_TRTZT.DoPostOrdertoTRT(req, out msgInfo));
            Assert.Null(msgInfo);
            DataRow row = Row("T1002", 7);
            Assert.Equal("0|1", row["STATUS"] + "|" + row["FSCS"]);
            Assert.Contains("已上传", Convert.ToString(row["ERRMSG"]));
        }

        [Fact]
        public void Broken_payload_is_skipped_and_the_rows_after_it_are_sent()
        {
            TestDb.Exec("delete from POS_DDHL_TRT", QueueRow("T1003", 1, 0), QueueRow("T1003", 2, 5, "not*base64"), QueueRow("T1003", 3, 6));

            MsgInfo msgInfo;
            // The broken row is left out of the pending list without any error being reported.
            Assert.Equal(2, OrderProc_TRTZT.QueryPos_DDHL_TRT(out msgInfo).Count);
            Assert.Null(msgInfo);

            Assert.True(OrderProc_TRTZT.BackgroundThreadPostOrderToTRT());
            Assert.Equal("1|1", Row("T1003", 1)["STATUS"] + "|" + Row("T1003", 1)["FSCS"]);
            Assert.Equal("0|5", Row("T1003", 2)["STATUS"] + "|" + Row("T1003", 2)["FSCS"]);
            // Row 3 started at FSCS 6, is still tried, and ends sent with 7 attempts, while the
            // broken row keeps STATUS 0 and FSCS 5.
            Assert.Equal("1|7", Row("T1003", 3)["STATUS"] + "|" + Row("T1003", 3)["FSCS"]);
        }
    }
}
