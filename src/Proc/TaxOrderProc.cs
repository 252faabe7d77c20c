/*
 * Serves island duty-free orders by bringing together a customer's island card, quota and flight,
 * and optionally tying them to an order. QueryAndBindIdentityInfoNew first calls Query_KAB_ED_Info
 * with flag true to get the card and quota. It then checks the name and asks InterFaceProc for the
 * next flight. It saves to TaxOrderDB only when an order number is given. ChangeOrderFlightInfoNew
 * validates the new flight with InterFaceProc before TaxOrderDB changes the order, and each method
 * returns false with msgInfo set by the step that failed.
 */
using BaseService.Common.Logic;
using CommonService.PubData;
using CommonService.PubData.CYInterfaceData;
using OrderService.Common;
using OrderService.Data.OrderCommReqAndRes;

namespace OrderService.Proc
{
    /// <summary>
    /// 离岛免税：身份、航班与额度
    /// </summary>
    public static class TaxOrderProc
    {
        /// <summary>
        /// 查询离岛卡及下一个行程，有订单号时把身份绑定到订单
        /// </summary>
        public static bool QueryAndBindIdentityInfoNew(P_OrderIdentityInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            //离岛卡及额度，本单金额计入已用额度
            if (!Query_KAB_ED_Info(paramInfo, out orderIdentityInfo, out msgInfo, true))
            {
                return false;
            }
            // An empty or null passengerName skips this check; otherwise it must match the card's
            // name exactly, character for character.
            if (!string.IsNullOrEmpty(paramInfo.passengerName) && paramInfo.passengerName != orderIdentityInfo.passengerName)
            {
                msgInfo = ErrorMsg.E2001("顾客姓名与离岛卡不符！");
                return false;
            }
            P_TravelInfo travelInfo;
            // If this lookup fails, orderIdentityInfo still holds the card and quota data even
            // though false is returned.
            if (!InterFaceProc.QueryFlightInfo(paramInfo, out travelInfo, out msgInfo))
            {
                return false;
            }
            orderIdentityInfo.flightNo = travelInfo.travelNo;
            orderIdentityInfo.leaveDate = travelInfo.travelDate;
            orderIdentityInfo.leaveType = paramInfo.leaveType;
            // Without an order number the identity is only returned, not saved; with one, the
            // result is whatever SaveOrderIdentity reports.
            return string.IsNullOrEmpty(paramInfo.orderNo) || TaxOrderDB.SaveOrderIdentity(orderIdentityInfo, out msgInfo);
        }

        /// <summary>
        /// 订单绑定的原航班改为顾客在CAAMS的新航班
        /// </summary>
        public static bool ChangeOrderFlightInfoNew(P_ChangeOrderFlightInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo)
        {
            orderIdentityInfo = null;
            P_OrderIdentityInfo newFlight = new P_OrderIdentityInfo
            {
                idType = paramInfo.idType,
                idNo = paramInfo.idNo,
                flightNo = paramInfo.flightNo,
                leaveDate = paramInfo.flightDate
            };
            // The || short-circuits, so the order is changed only after the new flight passes the
            // check, and msgInfo comes from whichever call failed.
            if (!InterFaceProc.CheckFlightInfo(newFlight, out msgInfo) || !TaxOrderDB.ChangeOrderFlight(paramInfo, out msgInfo))
            {
                return false;
            }
            // Built from the request alone, so name, phone and quota fields stay unset; on any
            // failure the caller gets null.
            orderIdentityInfo = new R_OrderIdentityInfo
            {
                storeCode = paramInfo.storeCode,
                orderNo = paramInfo.orderNo,
                idType = paramInfo.idType,
                idNo = paramInfo.idNo,
                flightNo = paramInfo.flightNo,
                leaveDate = paramInfo.flightDate
            };
            return true;
        }

        /// <summary>
        /// 查询离岛卡额度；flag为true时本单金额计入已用额度
        /// </summary>
        public static bool Query_KAB_ED_Info(P_OrderIdentityInfo paramInfo, out R_OrderIdentityInfo orderIdentityInfo, out MsgInfo msgInfo, bool flag)
        {
            orderIdentityInfo = null;
            msgInfo = null;
            CaamsCard card = CaamsService.QueryCard(paramInfo.idType, paramInfo.idNo);
            if (card == null)
            {
                msgInfo = ErrorMsg.E2001("没有查到离岛卡信息！");
                return false;
            }
            orderIdentityInfo = new R_OrderIdentityInfo
            {
                storeCode = paramInfo.storeCode,
                orderNo = paramInfo.orderNo,
                idType = paramInfo.idType,
                idNo = paramInfo.idNo,
                passengerName = card.name,
                phone = card.mobile,
                totalQuota = card.quota,
                usedQuota = card.quotaUsed + (flag ? TaxOrderDB.GetOrderMoney(paramInfo.orderNo) : 0)
            };
            // Computed after the initializer because it reads two fields set there. For example,
            // quota 1000, quotaUsed 300 and order money 200 with flag true give used 500 and
            // remain 500. Nothing here keeps the remainder from going below zero.
            orderIdentityInfo.remainQuota = orderIdentityInfo.totalQuota - orderIdentityInfo.usedQuota;
            return true;
        }
    }
}
