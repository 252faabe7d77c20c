// Replaces the maker's shared utilities (CommonService.Utils.Common): JSON through
// JavaScriptSerializer, money in fen (int) against yuan, the version check and an in-process serial.
using System;
using System.Configuration;
using System.Threading;
using System.Web.Script.Serialization;

namespace CommonService.Utils.Common
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return new JavaScriptSerializer().Serialize(obj);
        }

        public static T FromJson<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }
    }

    public static class CommonUtils
    {
        private static long serial = DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 1000000;

        public static double MoneyToDouble(int money)
        {
            return (double)(money / 100m);
        }

        public static string MoneyToString(int money)
        {
            return (money / 100m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static int StringToMoney(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;
            return (int)Math.Round(Convert.ToDecimal(Convert.ToDouble(value)) * 100m, MidpointRounding.AwayFromZero);
        }

        public static int RoundMoney(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>True when appSettings VERSION is a higher version than the given one.</summary>
        public static bool CheckVersionBig(string version)
        {
            Version current, other;
            if (!Version.TryParse(ConfigurationManager.AppSettings["VERSION"] ?? "", out current)) return false;
            if (!Version.TryParse(version ?? "", out other)) return true;
            return current > other;
        }

        public static string GetNextval(string storeId)
        {
            return Interlocked.Increment(ref serial).ToString();
        }
    }
}
