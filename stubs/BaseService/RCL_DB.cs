// Replaces the maker's day-close helper (BaseService.Common.DB.RCL_DB): the accounting date of a
// till from its day-close records (POSRCL).
using System;
using System.Data;
using CommonService;
using CommonService.Utils.Db;

namespace BaseService.Common.DB
{
    public static class RCL_DB
    {
        /// <summary>The day after the till's last day-close, never before today.</summary>
        public static DateTime GetJZRQByPOSRCL(string sktno, string storeId)
        {
            DateTime jzrq = DateTime.Now.Date;
            try
            {
                DataTable dt = DbHelper.SelectAll("SELECT MAX(RQ) RQ FROM POSRCL WHERE SKTNO = :SKTNO", new { SKTNO = sktno }, storeId);
                if (dt != null && dt.Rows.Count > 0 && DbUtils.GetDate(dt.Rows[0]["RQ"]).AddDays(1) > jzrq)
                {
                    jzrq = DbUtils.GetDate(dt.Rows[0]["RQ"]).AddDays(1);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetJZRQByPOSRCL异常！", ex);
            }
            return jzrq;
        }

        /// <summary>As above, and never before the day of the sale.</summary>
        public static DateTime GetJZRQByPOSRCL(string sktno, string saleTime, string storeId)
        {
            DateTime jzrq = GetJZRQByPOSRCL(sktno, storeId);
            DateTime saleDay;
            if (DateTime.TryParse(saleTime, out saleDay) && saleDay.Date > jzrq)
            {
                jzrq = saleDay.Date;
            }
            return jzrq;
        }
    }
}
