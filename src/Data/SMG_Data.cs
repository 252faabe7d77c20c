/*
 * Nested data classes grouped under SMG_Data and SMG_DataReqAndRes, which only act as containers,
 * plus a top-level Goods class. None of them has behaviour. P_UpdateOrderDeliveryInfo pairs an
 * order and its sktno and jlbh with a DeliveryInfo that holds the sender, receiver, address and
 * district.
 */
using System;

namespace OrderService.Data
{
    /// <summary>
    /// Referenced as SMG_Data.PaymentInfo, because the outer class has no members of its own.
    /// </summary>
    public class SMG_Data
    {
        /// <summary>移动支付记录</summary>
        public class PaymentInfo
        {
            public string skfs;
            public string skfsType;
            public string jlbh;
            public string outTradeNo;
            public DateTime orderTime;
        }
    }

    public class SMG_DataReqAndRes
    {
        public class P_UpdateOrderDeliveryInfo
        {
            public string orderNo;
            public string sktno;
            /// <summary>
            /// A long, the same type as flowNo in R_PosOrderInfo.
            /// </summary>
            public long jlbh;
            public DeliveryInfo deliveryInfo;
        }

        public class DeliveryInfo
        {
            public string userId;
            public string userName;
            public string userMphone;
            public string recvUserName;
            public string recvMphone;
            public string recvAddress;
            public string remark;
            public int deliveryType;
            public string districtCode;
            public string districtName;
        }
    }

    /// <summary>条形动态码订单的商品</summary>
    public class Goods
    {
        public int id;
        public string code;
        public string barcode;
    }
}
