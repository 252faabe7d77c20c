using System;
using CommonService.CrmData;
using CommonService.PubData;
using CommonService.Utils.Db;
using CrmService.Data;
using CrmService.Query;
using OrderService.Data;
using OrderService.Order;

namespace OrderService.Proc
{
    public partial class OrderCommProc
    {
        // Placeholder until issue 5 (deposit orders) writes it.
        public static bool SaveSKTDJD_705(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 5");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static bool SavePosOrder_105(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static bool SavePosOrder_801(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static bool SavePosOrder_705(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo, int serverBillId)
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static bool SavePosOrder_805(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static bool SaveXSJLC_MOBILE(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 6");
        }

        /// <summary>
        /// 105订单记入CRM确认的本次积分，累计积分为会员记账后的积分余额
        /// </summary>
        public static bool UpdatePosOrder_105(R_PosOrderInfo ticketInfo, double billCent, out MsgInfo msgInfo)
        {
            QueryMemberInfoReq req = new QueryMemberInfoReq();
            req.condType = 1;
            req.condValue = ticketInfo.vipid.ToString();
            req.sktno = ticketInfo.cashierNo;
            req.storeCode = ticketInfo.storeCode;
            VipCard vipCard = new VipCard();
            msgInfo = null;
            if (!CrmQuery.GetVipCard(req, ref vipCard, ref msgInfo))
            {
                return false;
            }
            return OrderProc_DALLETIA.UpdateMember(ticketInfo.orderNo, billCent, DbUtils.GetDouble(vipCard.validCent), 0, out msgInfo, true);
        }
    }
}
