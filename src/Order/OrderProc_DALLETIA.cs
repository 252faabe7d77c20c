/*
 * Reads and writes the member points stored against an order, and reports failures through a
 * MsgInfo or a log entry instead of throwing. UpdateMember writes this-order, accumulated and
 * activity points into ORDER_MEM by order number, and can first write the this-order figure into
 * POS_ORDER. GetOrderMember reads one member row from ORDER_MEM or SKTORDER_MEM and builds a
 * VipCard from the JSON INFO column and the separate card and points columns.
 */
using DataProvider;
using OrderService.Data;
using System;
using System.Data;
using System.Linq;
using System.Text;
using OrderService.Datas;
using CommonService.Utils.Db;
using CommonService.PubData;
using CommonService;
using PlatformService.Data;
using CommonService.Utils.Common;
using CommonService.CrmData;

namespace OrderService.Order
{
    //订单操作类
    /// <summary>
    /// 会员积分
    /// </summary>
    class OrderProc_DALLETIA
    {
        /// <summary>
        /// Returns true only when each update it issues reports exactly one affected row. Zero rows
        /// (an unknown order number) and more than one row both count as failure.
        /// </summary>
        public static bool UpdateMember(string orderNo, double bcjf, double ljjf, double hdjf, out MsgInfo msgInfo, bool upDataPosOrder=false)
        {
            msgInfo = null;
            int iRstPos = -1;
            StringBuilder strSql = new StringBuilder();
            object objWhere = new object();
            try
            {
                // POS_ORDER is updated before ORDER_MEM, so if the first update does not hit
                // exactly one row, ORDER_MEM is never touched. If POS_ORDER succeeds and ORDER_MEM
                // then fails, the method returns false after the first write was already issued.
                if (upDataPosOrder)
                {
                    strSql.Length = 0;
                    strSql.Append(" update POS_ORDER set JYJF=:JYJF");
                    strSql.Append(" where ORDERNO =:ORDERNO ");
                    objWhere = new { ORDERNO = orderNo, JYJF = bcjf.ToString() };
                    iRstPos = DbHelper.InsertOrUpdateSqlWithTran(strSql.ToString(), objWhere);
                    if (iRstPos != 1)
                    {
                        msgInfo = ErrorMsg.E2001("会员积分信息更新", "更新失败！");
                        return false;
                    }
                }
                strSql.Length = 0;
                strSql.Append(" update ORDER_MEM set BCJF=:BCJF,LJJF=:LJJF,PARAM1=:PARAM1 ");
                strSql.Append(" where ORDERNO =:ORDERNO ");
                // Points are passed as strings from double.ToString(). hdjf goes into the PARAM1
                // column, which GetOrderMember reads back as cent_hdjf.
                objWhere = new { ORDERNO = orderNo, BCJF = bcjf.ToString(), LJJF = ljjf.ToString(), PARAM1 = hdjf.ToString() };
                iRstPos = DbHelper.InsertOrUpdateSqlWithTran(strSql.ToString(), objWhere);
                if (iRstPos != 1)
                {
                    msgInfo = ErrorMsg.E2001("会员积分信息更新", "更新失败！");
                    return false;
                }
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("会员积分信息更新", "", ex);
                return false;
            }
            return true;
        }

        public static VipCard GetOrderMember(int storeId, string orderNo, int flag = 0)
        {
            VipCard vipCard = null;
            StringBuilder strSql = new StringBuilder();
            object objWhere = new object();
            try
            {
                strSql.Append("select ORDERNO,HYID,HYKTYPE,HYKNO,LJJF,BCJF,INFO,PARAM1 ");
                // A flag of 1 selects SKTORDER_MEM; 0 or any other value selects ORDER_MEM.
                if (flag == 1)
                {

                    strSql.Append(" from SKTORDER_MEM");//营销的订单
                }
                else
                {
                    strSql.Append(" from ORDER_MEM");//pos的订单
                }
                strSql.Append(" where ORDERNO =:ORDERNO");
                objWhere = new { ORDERNO = orderNo };
                DataTable dtObj = DbHelper.SelectAll(strSql.ToString(), objWhere);
                if (dtObj != null && dtObj.Rows.Count > 0)
                {
                    string tempInfoData = DbUtils.GetString(dtObj.Rows[0]["INFO"]);
                    vipCard = new VipCard();
                    // An empty INFO leaves a blank VipCard. Otherwise the deserialized card
                    // replaces it, and the column values below overwrite whatever the JSON held
                    // for those fields, so the columns take precedence.
                    if (!string.IsNullOrEmpty(tempInfoData))
                    {
                        vipCard = JsonHelper.FromJson<VipCard>(tempInfoData);
                    }
                    vipCard.cardId = DbUtils.GetInt(dtObj.Rows[0]["HYID"]);
                    vipCard.cardTypeId = DbUtils.GetInt(dtObj.Rows[0]["HYKTYPE"]);
                    vipCard.cardCode = DbUtils.GetString(dtObj.Rows[0]["HYKNO"]);
                    // Points pass through double before becoming strings, so a stored LJJF of
                    // 120.50 comes back as "120.5".
                    vipCard.validCent = DbUtils.GetDouble(dtObj.Rows[0]["LJJF"]).ToString();
                    vipCard.thisCent = DbUtils.GetDouble(dtObj.Rows[0]["BCJF"]).ToString();
                    vipCard.cent_hdjf = DbUtils.GetDouble(dtObj.Rows[0]["PARAM1"]).ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("订单" + orderNo + "会员查找异常！", ex);
                return null;
            }
            // Null means either no row exists for the order or a logged failure occurred; the
            // caller cannot tell these apart.
            return vipCard;
        }

    }
}
