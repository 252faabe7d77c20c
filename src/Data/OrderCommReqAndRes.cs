/*
 * Request and result classes with public fields for saving orders, updating status, binding
 * identities and changing flights. None of them has logic. P_OrderIdentityInfo is used for both
 * input and output, because TaxOrderDB.QueryOrderCertificateInfo writes the stored binding back
 * into it, and GetTHDH_FHDH fills R_OrderIdentityInfo.sortNo.
 */
using System;

namespace OrderService.Data.OrderCommReqAndRes
{
    /// <summary>保存订单结果</summary>
    public class R_SaveOrder
    {
        public string cashierNo;
        public long flowNo;
        public DateTime jzrq;
        public bool needBuyCent;
        /// <summary>
        /// The example program prints this as the sale's points after a successful save.
        /// </summary>
        public double cent;
        public int serverBillId;
    }

    /// <summary>订单状态更新请求</summary>
    public class P_PosOrderSatus
    {
        public string storeId;
        public string cashierNo;
        public long orderNum;
        public int isTradeNo;
        public string jzrq;
        public string fhsj;
    }

    /// <summary>身份及行程请求</summary>
    public class P_OrderIdentityInfo
    {
        public string ddly;
        public string storeCode;
        public string orderNo;
        public int idType;
        public string idNo;
        public string passengerName;
        public string phone;
        public int leaveType;
        public string leaveDate;
        public string flightNo;
        /// <summary>
        /// QueryOrderCertificateInfo fills this with the same text as leaveDate.
        /// </summary>
        public string flightDate;
        public string flightCabin;
        public string depPort;
        public string arrPort;
    }

    /// <summary>身份结果</summary>
    public class R_OrderIdentityInfo
    {
        public string storeCode;
        public string orderNo;
        public int idType;
        public string idNo;
        public string flightNo;
        public int leaveType;
        public string leaveDate;
        public string passengerName;
        public string phone;
        /// <summary>离岛卡年度额度、已用与剩余额度（分）</summary>
        public int totalQuota;
        public int usedQuota;
        public int remainQuota;
        /// <summary>分货单号</summary>
        public int sortNo;
    }

    /// <summary>修改航班请求</summary>
    public class P_ChangeOrderFlightInfo
    {
        public string storeCode;
        public string orderNo;
        public int idType;
        public string idNo;
        public string oldFlightNo;
        /// <summary>
        /// oldFlightNo and oldFlightDate must equal the stored binding, otherwise ChangeOrderFlight
        /// updates no row and fails.
        /// </summary>
        public string oldFlightDate;
        public string flightNo;
        public string flightDate;
    }
}
