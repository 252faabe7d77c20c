using System.Reflection;
using System.Configuration;
using System.Data;
using System.Linq;
using CommonService.Utils.Db;
using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OrderService.Tests
{
    /// <summary>Test data and settings: SQL run against the database from db/start.sh.</summary>
    internal static class TestDb
    {
        public static void Exec(params string[] statements)
        {
            foreach (string sql in statements)
            {
                DbHelper.InsertOrUpdateSqlWithTran(sql, new object());
            }
        }

        public static DataTable Query(string sql)
        {
            return DbHelper.SelectAll(sql, new object());
        }

        /// <summary>Every row of the result, its cells and rows joined with "|".</summary>
        public static string Row(string sql)
        {
            return string.Join("|", Query(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        public static object Scalar(string sql)
        {
            DataTable table = Query(sql);
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        /// <summary>
        /// Changes an appSettings value of the running test host: under Mono ConfigurationManager
        /// builds AppSettings anew from its loaded configuration on every read.
        /// </summary>
        public static void SetSetting(string key, string value)
        {
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration config = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
        }
    }
}
