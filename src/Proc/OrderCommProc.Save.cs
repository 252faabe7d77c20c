using System;
using CommonService.PubData;
using OrderService.Data;

namespace OrderService.Proc
{
    public partial class OrderCommProc
    {
        /// <summary>
        /// 705定金单：定金单、商品明细、收款在同一事务中保存
        /// </summary>
        public static bool SaveSKTDJD_705(R_PosOrderInfo ticketInfo, out MsgInfo msgInfo)
        {
            msgInfo = null;
            DataProvider.IDataProvider _dataProvider = null;
            try
            {
                _dataProvider = CommonService.Utils.Db.DbHelper.PosProvider(ticketInfo.storeId);
                CommonService.Utils.Db.DbHelper.BeginTransaction(_dataProvider);
                if (Order.OrderSave.SaveSKTDJD_IPOS(_dataProvider, ticketInfo, out msgInfo)
                    && Order.OrderSave.SaveSKTDJD_SP(_dataProvider, ticketInfo, out msgInfo)
                    && Order.OrderSave.SaveSKTDJD_SK(_dataProvider, ticketInfo, out msgInfo))
                {
                    CommonService.Utils.Db.DbHelper.CommitTransaction(_dataProvider);
                    return true;
                }
                CommonService.Utils.Db.DbHelper.RollBackTransaction(_dataProvider);
                msgInfo = ErrorMsg.E2001("保存定金单失败！");
                return false;
            }
            catch (Exception ex)
            {
                CommonService.Utils.Db.DbHelper.RollBackTransaction(_dataProvider);
                CommonService.LogHelper.Error("SaveSKTDJD_705异常！", ex);
                msgInfo = ErrorMsg.E1002("保存定金单失败", "", ex);
                return false;
            }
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
