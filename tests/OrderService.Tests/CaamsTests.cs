/*
 * Exercises the CAAMS identity and trip methods of OrderCommProc against the test database. Each
 * test first calls Card with its own idNo and store code, so the tests share no rows, then binds
 * or queries and compares the returned objects and the ORDER_IDENTITY table. Outcomes are read
 * from the bool result and MsgInfo.code: 2001 when a card, trip, name or binding does not match,
 * and 1004, 1003 or 1001 for a null request or missing fields. Quotas come back in cents, so the
 * seeded 100000 reads as 10000000.
 */
using System;
using CommonService.PubData;
using OrderService.Data.OrderCommReqAndRes;
using OrderService.Proc;
using Xunit;

namespace OrderService.Tests
{
    public class CaamsTests
    {
        /// <summary>
        /// Dates are taken from today so the seeded trips stay two days past or a few days ahead
        /// whenever the tests run; the yyyy-MM-dd form is the one compared with leaveDate and with
        /// LEAVEDATE read back.
        /// </summary>
        private static string Day(int days)
        {
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// CAAMS card idNo (李四, mobile 1880000+store, quota 100000 yuan of which 20000 used) with trips:
        /// D800 two days ago and D803 in 4 days by train (1), CZ801 in 3 days and CZ802 in 5 days by plane (0);
        /// no bindings in the store.
        /// </summary>
        private static void Card(string idNo, string store)
        {
            // The trip rows are positional inserts, so their values must follow the column order
            // of CAAMS_TRIP; the last value is the kind that leaveType selects (1 for the D trips,
            // 0 for the CZ ones). Deleting the card, its trips and every ORDER_IDENTITY row of the
            // store first lets a rerun start from the same data.
            string trip = "insert into CAAMS_TRIP values (1,'" + idNo + "',";
            TestDb.Exec("delete from CAAMS_CARD where IDNO='" + idNo + "'", "delete from CAAMS_TRIP where IDNO='" + idNo + "'",
                "delete from ORDER_IDENTITY where FDBH=" + store,
                "insert into CAAMS_CARD values (1,'" + idNo + "','李四','1880000" + store + "',100000,20000)",
                trip + "'D800','" + Day(-2) + "','HAK','SZX',1)", trip + "'D803','" + Day(4) + "','HAK','SZX',1)",
                trip + "'CZ801','" + Day(3) + "','HAK','PEK',0)", trip + "'CZ802','" + Day(5) + "','HAK','CAN',0)");
        }

        /// <summary>
        /// Binds with ddly 5 and idType 1, the certificate type of every seeded card here; callers
        /// that only need the binding as setup ignore the result.
        /// </summary>
        private static bool Bind(string store, string orderNo, string idNo, string name, out R_OrderIdentityInfo r, out MsgInfo msg)
        {
            return OrderCommProc.QueryAndBindIdentityInfo("", new P_OrderIdentityInfo
            {
                ddly = "5", storeCode = store, orderNo = orderNo, idType = 1, idNo = idNo, passengerName = name
            }, out r, out msg);
        }

        [Fact]
        public void QueryAndBindIdentityInfo_binds_card_and_next_flight_to_the_order_once()
        {
            Card("T8B1", "801");
            R_OrderIdentityInfo r;
            MsgInfo msg;
            // The first bind must succeed and fill r.
            Assert.True(Bind("801", "T8B1", "T8B1", "李四", out r, out msg));
            // Binding the same order again is not checked for its result, but afterwards only one
            // ORDER_IDENTITY row may exist for it.
            Bind("801", "T8B1", "T8B1", "李四", out r, out msg);
            // CZ801 is the nearest coming trip of kind 0, since D800 is past and D803 is kind 1.
            // remainQuota is (100000 − 20000) × 100 = 8000000, as this test adds no POS_ORDER row
            // for the order.
            Assert.Equal("李四|CZ801|" + Day(3) + "|8000000", string.Join("|", r.passengerName, r.flightNo, r.leaveDate, r.remainQuota));
            // The stored mobile is the card's: 1880000 followed by the store code.
            var rows = TestDb.Query("select IDNO,MOBILE,FLIGHTNO,LEAVEDATE from ORDER_IDENTITY where ORDERNO='T8B1' and FDBH=801");
            Assert.Single(rows.Rows);
            Assert.Equal("T8B1|1880000801|CZ801|" + Day(3),
                string.Join("|", rows.Rows[0][0], rows.Rows[0][1], rows.Rows[0][2], ((DateTime)rows.Rows[0][3]).ToString("yyyy-MM-dd")));

            // Another order for the same card under a different passenger name is refused with
            // 2001 and no result object.
            Assert.False(Bind("801", "T8B1X", "T8B1", "王五", out r, out msg));
            Assert.Equal(2001, msg.code);
            Assert.Null(r);
            // An idNo with no card is refused too, and neither refusal may leave an ORDER_IDENTITY
            // row for T8B1X.
            Assert.False(Bind("801", "T8B1X", "T8B0", "李四", out r, out msg));
            Assert.Equal(2001, msg.code);
            Assert.Equal(0L, Convert.ToInt64(TestDb.Scalar("select count(*) from ORDER_IDENTITY where ORDERNO='T8B1X'")));
        }

        [Fact]
        public void ChangeOrderFlightInfo_moves_the_binding_from_the_old_to_a_known_new_flight()
        {
            Card("T8C1", "802");
            R_OrderIdentityInfo r;
            MsgInfo msg;
            Bind("802", "T8C1", "T8C1", "李四", out r, out msg);
            var change = new P_ChangeOrderFlightInfo
            {
                storeCode = "802", orderNo = "T8C1", idType = 1, idNo = "T8C1",
                oldFlightNo = "CZ802", oldFlightDate = Day(3), flightNo = "CZ802", flightDate = Day(5)
            };
            // The old flight must match the binding: the order was bound to CZ801 on Day(3), so
            // CZ802 on Day(3) is refused with 2001.
            Assert.False(OrderCommProc.ChangeOrderFlightInfo("", change, out r, out msg));
            Assert.Equal(2001, msg.code);
            change.oldFlightNo = "CZ801";
            change.flightNo = "CZ809";
            // With the right old flight, a new flight that is not among the card's trips is
            // refused and the binding must keep CZ801.
            Assert.False(OrderCommProc.ChangeOrderFlightInfo("", change, out r, out msg));
            Assert.Equal("CZ801", TestDb.Scalar("select FLIGHTNO from ORDER_IDENTITY where ORDERNO='T8C1'"));

            change.flightNo = "CZ802";
            // CZ802 on Day(5) is a seeded trip, so the row moves to it; the scalar joins flight
            // and date into one string to check both.
            Assert.True(OrderCommProc.ChangeOrderFlightInfo("", change, out r, out msg));
            Assert.Equal("CZ802", r.flightNo);
            Assert.Equal("CZ802|" + Day(5), TestDb.Scalar("select FLIGHTNO||'|'||DATE_FORMAT(LEAVEDATE,'%Y-%m-%d') from ORDER_IDENTITY where ORDERNO='T8C1'"));
        }

        [Fact]
        public void QueryTripInfo_gives_the_next_trip_of_the_leave_type_or_refuses()
        {
            Card("T8Q1", "803");
            var req = new P_OrderIdentityInfo { storeCode = "803", idType = 1, idNo = "T8Q1", passengerName = "李四", leaveType = 1 };
            P_OrderIdentityInfo trip;
            MsgInfo msg;
            // leaveType 1 picks the D trips: D800 is two days past, so D803 in four days is
            // expected, with flightCabin holding HAK and arrPort SZX from the trip row.
            Assert.True(OrderCommProc.QueryTripInfo("", req, out trip, out msg));
            Assert.Equal("D803|" + Day(4) + "|HAK|SZX|李四|T8Q1",
                string.Join("|", trip.flightNo, trip.leaveDate, trip.flightCabin, trip.arrPort, trip.passengerName, trip.idNo));

            req.idNo = "T8Q0";
            // An idNo with no card gives 2001.
            Assert.False(OrderCommProc.QueryTripInfo("", req, out trip, out msg));
            Assert.Equal(2001, msg.code);
        }

        [Fact]
        public void QueryCustomerTripInfo_finds_the_stored_trip_by_mobile_in_the_store()
        {
            Card("T8M1", "804");
            R_OrderIdentityInfo r;
            MsgInfo msg;
            Bind("804", "T8M1", "T8M1", "李四", out r, out msg);
            var req = new P_OrderIdentityInfo { storeCode = "804", phone = "1880000804" };
            // QueryCustomerTripInfo has no result object: it fills orderNo, idNo, flightNo and
            // leaveDate into the request it is given, found by the mobile stored at bind time.
            Assert.True(OrderCommProc.QueryCustomerTripInfo("", req, out msg));
            Assert.Equal("T8M1|T8M1|CZ801|" + Day(3), string.Join("|", req.orderNo, req.idNo, req.flightNo, req.leaveDate));

            // The same phone in store 805, where nothing is bound, is refused.
            req = new P_OrderIdentityInfo { storeCode = "805", phone = "1880000804" };
            Assert.False(OrderCommProc.QueryCustomerTripInfo("", req, out msg));
            Assert.Equal(2001, msg.code);
        }

        [Fact]
        public void CheckTripInfo_accepts_a_trip_of_the_traveller_and_refuses_a_wrong_date()
        {
            Card("T8K1", "806");
            var req = new P_OrderIdentityInfo
            {
                storeCode = "806", idType = 1, idNo = "T8K1", passengerName = "李四", flightNo = "CZ802", leaveDate = Day(5) + " 10:30:00"
            };
            MsgInfo msg;
            // The leaveDate carries a time of day and is still accepted for CZ802 on Day(5).
            Assert.True(OrderCommProc.CheckTripInfo("", req, out msg));
            // CZ802 flies on Day(5), so Day(3) is refused with 2001.
            req.leaveDate = Day(3);
            Assert.False(OrderCommProc.CheckTripInfo("", req, out msg));
            Assert.Equal(2001, msg.code);
        }

        [Fact]
        public void QueryKAB_EDInfo_gives_the_card_quota_while_binding_counts_the_order()
        {
            Card("T8E1", "807");
            // Binding adds this order's 1500.50 to the used quota: used (20000 + 1500.50) × 100 =
            // 2150050 and remain 10000000 − 2150050 = 7849950.
            TestDb.Exec("delete from POS_ORDER where ORDERNO='T8E1'", "insert into POS_ORDER(ORDERNO,XSJE) values ('T8E1',1500.50)");
            R_OrderIdentityInfo r;
            MsgInfo msg;
            Assert.True(Bind("807", "T8E1", "T8E1", "李四", out r, out msg));
            Assert.Equal(new[] { 10000000, 2150050, 7849950 }, new[] { r.totalQuota, r.usedQuota, r.remainQuota });

            var req = new P_OrderIdentityInfo { storeCode = "807", orderNo = "T8E1", idType = 1, idNo = "T8E1" };
            // QueryKAB_EDInfo for the same order gives the card figures alone, 2000000 used and
            // 8000000 left.
            Assert.True(OrderCommProc.QueryKAB_EDInfo("", req, out r, out msg));
            Assert.Equal(new[] { 10000000, 2000000, 8000000 }, new[] { r.totalQuota, r.usedQuota, r.remainQuota });
        }

        [Fact]
        public void GetSortNo_keeps_an_orders_number_and_numbers_the_next_order_on()
        {
            Card("T8S1", "808");
            R_OrderIdentityInfo r;
            MsgInfo msg;
            Bind("808", "T8S1A", "T8S1", "李四", out r, out msg);
            Bind("808", "T8S1B", "T8S1", "李四", out r, out msg);
            // Success gives the sort number and failure the negated error code, so every outcome
            // fits in one int array.
            Func<string, int> sortNo = orderNo =>
            {
                var req = new R_OrderIdentityInfo
                {
                    storeCode = "808", orderNo = orderNo, idType = 1, idNo = "T8S1", flightNo = "CZ801", leaveDate = Day(3)
                };
                return OrderCommProc.GetSortNo("", req, out msg) ? req.sortNo : -msg.code;
            };
            // T8S1A keeps 1 when asked twice, T8S1B, bound second, gets 2, and T8S1C, never bound,
            // gives -2001.
            Assert.Equal(new[] { 1, 1, 2, -2001 }, new[] { sortNo("T8S1A"), sortNo("T8S1A"), sortNo("T8S1B"), sortNo("T8S1C") });
        }

        [Fact]
        public void Identity_methods_refuse_null_request_missing_store_and_bad_certificate()
        {
            var noStore = new P_OrderIdentityInfo { ddly = "5", idType = 1, idNo = "T8X1", passengerName = "李四" };
            var badCert = new P_OrderIdentityInfo { ddly = "5", storeCode = "809", idType = 1, idNo = "", passengerName = "李四" };
            R_OrderIdentityInfo r;
            P_OrderIdentityInfo p;
            MsgInfo m;
            // Each lambda gives null on success, so a call that unexpectedly succeeds makes .code
            // throw a NullReferenceException and fails the test rather than passing it.
            Func<P_OrderIdentityInfo, MsgInfo>[] calls =
            {
                q => OrderCommProc.QueryAndBindIdentityInfo("", q, out r, out m) ? null : m,
                q => OrderCommProc.QueryTripInfo("", q, out p, out m) ? null : m,
                q => OrderCommProc.QueryCustomerTripInfo("", q, out m) ? null : m,
                q => OrderCommProc.CheckTripInfo("", q, out m) ? null : m,
                q => OrderCommProc.QueryKAB_EDInfo("", q, out r, out m) ? null : m
            };
            foreach (var call in calls)
            {
                // For all five methods: null request 1004, no store 1003, and a store with an
                // empty idNo 1003.
                Assert.Equal(new[] { 1004, 1003, 1003 }, new[] { call(null).code, call(noStore).code, call(badCert).code });
            }

            var change = new P_ChangeOrderFlightInfo { oldFlightNo = "CZ801", oldFlightDate = Day(3), flightNo = "CZ802", flightDate = Day(5), idType = 1 };
            Assert.False(OrderCommProc.ChangeOrderFlightInfo("", null, out r, out m));
            Assert.Equal(1004, m.code);
            Assert.False(OrderCommProc.ChangeOrderFlightInfo("", change, out r, out m));
            Assert.Equal(1003, m.code);
            change.storeCode = "809";
            Assert.False(OrderCommProc.ChangeOrderFlightInfo("", change, out r, out m));
            // Unlike the other methods, ChangeOrderFlightInfo with a store but no idNo answers
            // 1001, not 1003.
            Assert.Equal(1001, m.code);

            var sort = new R_OrderIdentityInfo { idType = 1, idNo = "T8X1", flightNo = "CZ801", leaveDate = Day(3) };
            Assert.False(OrderCommProc.GetSortNo("", null, out m));
            Assert.Equal(1004, m.code);
            Assert.False(OrderCommProc.GetSortNo("", sort, out m));
            Assert.Equal(1003, m.code);
            sort.storeCode = "809";
            sort.idType = 0;
            // GetSortNo with a store but idType 0 is refused with 1003.
            Assert.False(OrderCommProc.GetSortNo("", sort, out m));
            Assert.Equal(1003, m.code);
        }
    }
}
