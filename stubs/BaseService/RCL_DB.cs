// Replaces the maker's day-close helper (BaseService.Common.DB.RCL_DB).
using System;

namespace BaseService.Common.DB
{
    public static class RCL_DB
    {
        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static DateTime GetJZRQByRCL_JLGM()
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static DateTime GetJZRQByPOSRCL(string sktno, string storeId)
        {
            throw new NotImplementedException("issue 6");
        }

        // Placeholder until issue 6 (saving third-party POS orders) writes it.
        public static DateTime GetJZRQByPOSRCL(string sktno, string saleTime, string storeId)
        {
            throw new NotImplementedException("issue 6");
        }
    }
}
