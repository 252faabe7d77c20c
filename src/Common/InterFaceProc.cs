/*
 * Checks a customer's travel against card data that CaamsService.QueryCard returns for the id type
 * and number. QueryFlightInfo takes the first trip that matches the leave type and is dated today
 * or later, and maps it to P_TravelInfo. CheckFlightInfo only confirms that a trip with the given
 * flight number and date exists. Both report failure through ErrorMsg.E2001 and leave their out
 * values null.
 */
using System;
using System.Linq;
using BaseService.Common.Logic;
using CommonService.PubData;
using CommonService.PubData.CYInterfaceData;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Common
{
    /// <summary>
    /// CAAMS 行程接口
    /// </summary>
    public static class InterFaceProc
    {
        /// <summary>
        /// 查询顾客该离岛方式的下一个行程
        /// </summary>
        public static bool QueryFlightInfo(P_OrderIdentityInfo paramInfo, out P_TravelInfo travelInfo, out MsgInfo msgInfo)
        {
            travelInfo = null;
            msgInfo = null;
            CaamsCard card = CaamsService.QueryCard(paramInfo.idType, paramInfo.idNo);
            // FirstOrDefault keeps the card's own trip order, so it picks the first match in the
            // list, not the earliest date. A null card gives a null trip and therefore the
            // not-found message.
            CaamsTrip trip = card == null ? null
                : card.trips.FirstOrDefault(t => t.leaveType == paramInfo.leaveType && t.flightDate >= DateTime.Today);
            if (trip == null)
            {
                msgInfo = ErrorMsg.E2001("没有查到行程信息！");
                return false;
            }
            travelInfo = new P_TravelInfo
            {
                travelNo = trip.flightNo,
                travelDate = trip.flightDate.ToString("yyyy-MM-dd"),
                depPort = trip.depPort,
                arrPort = trip.arrPort,
                pasName = card.name,
                certNo = paramInfo.idNo
            };
            return true;
        }

        /// <summary>
        /// 检查航班号与离岛日期是否为顾客的行程
        /// </summary>
        public static bool CheckFlightInfo(P_OrderIdentityInfo paramInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            DateTime leaveDate;
            CaamsCard card = CaamsService.QueryCard(paramInfo.idType, paramInfo.idNo);
            // An unparseable leaveDate fails the same way as a missing card or trip. Only the date
            // parts are compared, so a trip at any hour of the requested day matches.
            if (card == null || !DateTime.TryParse(paramInfo.leaveDate, out leaveDate)
                || !card.trips.Any(t => t.flightNo == paramInfo.flightNo && t.flightDate.Date == leaveDate.Date))
            {
                msgInfo = ErrorMsg.E2001("航班信息与顾客行程不符！");
                return false;
            }
            return true;
        }
    }
}
