/*
 * Data carriers for a POS ticket: the header R_PosOrderInfo and its lists of goods, payment,
 * saler, coupon and deposit lines, plus classes for batch booking-date changes and order backflow.
 * OrderCommProc copies these fields into SQL parameters. Money values pass through
 * CommonUtils.MoneyToDouble, while inx and tickInx act as the keys that tie goods, payment shares
 * and saler tickets together. Nothing is validated here.
 */
using System;
using System.Collections.Generic;

namespace OrderService.Data
{
    /// <summary>
    /// POS小票（订单）信息. Amounts are int fen; negative totalMoney is a return.
    /// </summary>
    public class R_PosOrderInfo
    {
        public string version;
        public string storeId;
        public string storeCode;
        public string storeId_virtual;
        public string cashierNo;
        public long flowNo;
        public string orderNo;
        public string saleTime;
        /// <summary>
        /// Bound as JZRQ in the POS_ORDER and XSJL header rows.
        /// </summary>
        public DateTime jzrq;
        public string ysrq;
        public int checkFlow;
        public int checkCrm;
        public int checkDeptid;
        public int ddly;
        /// <summary>
        /// Written as DDGN in POS_ORDER.
        /// </summary>
        public int orderFunction;
        public int totalMoney;
        public int taxtotal;
        public string personID;
        public string deptId;
        public string deptCode;
        public string cashierNoOld;
        public long flowNoOld;
        public string oldOrderNo;
        public int condType;
        public string condValue;
        /// <summary>
        /// A value above 0 makes SavePosOrder_105 write an ORDER_MEM row. The same value is the
        /// member key sent to CRM.
        /// </summary>
        public int vipid;
        /// <summary>
        /// Kept as text. SavePosOrder_105 parses it with int.TryParse, so non-numeric text is
        /// stored as card type 0.
        /// </summary>
        public string vipType;
        public string vipNo;
        public string vipTypeName;
        public int xfjlId;
        public string param1;
        /// <summary>
        /// The save methods loop over goodsList without a null check, so it must be set. The other
        /// lists may be null.
        /// </summary>
        public List<R_PosGoodsItemInfo> goodsList;
        public List<R_PosOrderPayItemInfo> payList;
        public List<R_PosOrderYhkItemInfo> yhkList;
        public List<R_PosOrderSalerItemInfo> salerInfoList;
        public List<R_PosOrderCouponItemInfo> couponList;
        public List<R_PosOrderDjdItemInfo> djdList;
    }

    /// <summary>商品行</summary>
    public class R_PosGoodsItemInfo
    {
        /// <summary>
        /// Keys the goods line and its ORDER_ITEM_PAY shares. Payment rows use their list position
        /// instead.
        /// </summary>
        public int inx;
        public int inx_old;
        public int tickInx_old;
        public int id;
        public string code;
        public string barcode;
        public int deptId;
        public string deptCode;
        public int price;
        /// <summary>
        /// A double, so fractional quantities pass through to XSSL unconverted.
        /// </summary>
        public double count;
        public int amount;
        public int discount;
        public int preferentialAmount;
        public int status;
        public string unit;
        /// <summary>
        /// Splits this line's amount by payment id. It may be null, in which case no shares are
        /// written.
        /// </summary>
        public List<R_PosGoodsPamentData> goodsPamentDataList;
        /// <summary>CRM行号, kept as text; crminx reads the same value as a number.</summary>
        public string crmInx;
        public int crminx
        {
            // TryParse leaves 0 when crmInx is null, empty or not a whole number. For example, "3"
            // gives 3 and "3a" gives 0.
            get { int value; int.TryParse(crmInx, out value); return value; }
        }
        public double ythcount;
        public int taxfree;
        public double xxsl;
        public string ssdm;
        public int je;
        public int se;
        public double thPrice;
        public double taxfreeamt;
        public double tax;
        public double taxamt;
        public bool end;
    }

    /// <summary>付款行</summary>
    public class R_PosOrderPayItemInfo
    {
        /// <summary>
        /// Written as SKFS, while type is written as LX.
        /// </summary>
        public string id;
        public string type;
        public string name;
        public int money;
        public int extraMoney;
        public int totalMoney;
        public int kpbj;
        public int yhqid;
    }

    /// <summary>商品行按付款方式的分摊</summary>
    public class R_PosGoodsPamentData
    {
        public int id;
        public int skje;
    }

    /// <summary>营业员</summary>
    public class R_PosOrderSalerItemInfo
    {
        public int personId;
        public string personCode;
        public string personDeptId;
        /// <summary>
        /// The first saler's tickInx becomes the ticket index of every goods line.
        /// </summary>
        public int tickInx;
    }

    /// <summary>券</summary>
    public class R_PosOrderCouponItemInfo
    {
        public string payid;
        public string paytype;
        public string code;
        public int money;
    }

    /// <summary>定金单行</summary>
    public class R_PosOrderDjdItemInfo
    {
        public int djdstatus;
        public string djdOrderno;
        public string djdskfsCode;
        public string djdVoucherNo;
        public string phone;
        public int ye;
        public int usedMoney;
    }

    /// <summary>银行卡/优惠卡行</summary>
    public class R_PosOrderYhkItemInfo
    {
    }

    /// <summary>订单回流基础数据</summary>
    public class BaseInfo
    {
        public string salerId;
        public string casherId;
        public string VAL1;
        public string VAL2;
        public string VAL3;
        public string VAL4;
    }

    /// <summary>批量修改记账日期</summary>
    public class R_ModifyOrderJzrqInfo
    {
        public string storeCode;
        public string jzrq;
        public string version;
        public List<R_ModifyOrderJzrqItemInfo> orderList;
    }

    /// <summary>
    /// One order and its new booking date, held in R_ModifyOrderJzrqInfo.orderList.
    /// </summary>
    public class R_ModifyOrderJzrqItemInfo
    {
        public string orderNo;
        public string jzrq;
    }
}
