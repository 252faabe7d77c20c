using System;
using CommonService.PubData;
using OrderService.Data;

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

        // Placeholder until issue 7 (the member CRM) writes it.
        public static bool UpdatePosOrder_105(R_PosOrderInfo ticketInfo, double billCent, out MsgInfo msgInfo)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
