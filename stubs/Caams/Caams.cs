// Replaces CAAMS, the duty-free customs system (BaseService.Common.Logic): the traveller's off-island
// card (name, mobile, yearly quota and quota used) and trips, kept in CAAMS_CARD and CAAMS_TRIP.
using System;
using System.Collections.Generic;
using System.Data;
using CommonService.Utils.Db;

namespace BaseService.Common.Logic
{
    public class CaamsTrip
    {
        public string flightNo;
        public DateTime flightDate;
        public string depPort;
        public string arrPort;
        public int leaveType;
    }

    public class CaamsCard
    {
        public string name;
        public string mobile;
        /// <summary>Yearly quota and quota used, fen.</summary>
        public int quota;
        public int quotaUsed;
        /// <summary>Trips by flight date.</summary>
        public List<CaamsTrip> trips = new List<CaamsTrip>();
    }

    public static class CaamsService
    {
        /// <summary>The off-island card of the certificate with its trips; null when CAAMS has none.</summary>
        public static CaamsCard QueryCard(int idType, string idNo)
        {
            object param = new { IDTYPE = idType, IDNO = idNo };
            DataTable dt = DbHelper.SelectAll("SELECT NAME,MOBILE,QUOTA,QUOTA_USED FROM CAAMS_CARD WHERE IDTYPE=:IDTYPE AND IDNO=:IDNO", param);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            CaamsCard card = new CaamsCard
            {
                name = DbUtils.GetString(dt.Rows[0]["NAME"]),
                mobile = DbUtils.GetString(dt.Rows[0]["MOBILE"]),
                quota = DbUtils.GetMoney(dt.Rows[0]["QUOTA"]),
                quotaUsed = DbUtils.GetMoney(dt.Rows[0]["QUOTA_USED"])
            };
            dt = DbHelper.SelectAll("SELECT FLIGHTNO,FLIGHTDATE,DEPPORT,ARRPORT,LEAVETYPE FROM CAAMS_TRIP WHERE IDTYPE=:IDTYPE AND IDNO=:IDNO ORDER BY FLIGHTDATE", param);
            foreach (DataRow row in dt.Rows)
            {
                card.trips.Add(new CaamsTrip
                {
                    flightNo = DbUtils.GetString(row["FLIGHTNO"]),
                    flightDate = DbUtils.GetDateTime(row["FLIGHTDATE"]),
                    depPort = DbUtils.GetString(row["DEPPORT"]),
                    arrPort = DbUtils.GetString(row["ARRPORT"]),
                    leaveType = DbUtils.GetInt(row["LEAVETYPE"])
                });
            }
            return card;
        }
    }
}
