// Replaces the maker's database layer (CommonService.Utils.Db and DataProvider) with MySqlConnector
// against MariaDB in Oracle mode: the given Oracle SQL runs as written, ":NAME" placeholders are
// bound from the anonymous object's properties (names matched ignoring case, unused ones ignored).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Text;
using MySqlConnector;

namespace DataProvider
{
    public interface IDataProvider : IDisposable
    {
    }

    /// <summary>A connection of the POS database with at most one open transaction.</summary>
    public class PosDataProvider : IDataProvider
    {
        private readonly string connectionString;
        private MySqlConnection connection;
        internal MySqlTransaction Transaction;

        public PosDataProvider(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal MySqlConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new MySqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                return connection;
            }
        }

        internal void EndTransaction(bool commit)
        {
            if (Transaction == null) return;
            try
            {
                if (commit) Transaction.Commit(); else Transaction.Rollback();
            }
            finally
            {
                Transaction.Dispose();
                Transaction = null;
                Dispose();
            }
        }

        public void Dispose()
        {
            if (Transaction != null)
            {
                Transaction.Dispose();
                Transaction = null;
            }
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }
    }
}

namespace CommonService.Utils.Db
{
    using DataProvider;

    public enum DbType
    {
        Oracle,
        SQLServer
    }

    public static class DbHelper
    {
        /// <summary>The connection string POS_storeId where the host defines one, else POS.</summary>
        private static string ConnectionString(string storeId)
        {
            ConnectionStringSettings settings = null;
            if (!string.IsNullOrEmpty(storeId))
            {
                settings = ConfigurationManager.ConnectionStrings["POS_" + storeId];
            }
            if (settings == null)
            {
                settings = ConfigurationManager.ConnectionStrings["POS"];
            }
            if (settings == null)
            {
                throw new ConfigurationErrorsException("缺少数据库连接字符串 POS");
            }
            return settings.ConnectionString;
        }

        /// <summary>Turns ":NAME" outside quoted text into "@NAME" and binds the matching properties.</summary>
        private static MySqlCommand BuildCommand(MySqlConnection connection, string sql, object param)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (param != null)
            {
                foreach (PropertyInfo property in param.GetType().GetProperties())
                {
                    values[property.Name] = property.GetValue(param, null);
                }
            }
            MySqlCommand command = connection.CreateCommand();
            StringBuilder text = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                if (!quoted && c == ':' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    int end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_'))
                    {
                        end++;
                    }
                    string name = sql.Substring(i + 1, end - i - 1);
                    object value;
                    if (values.TryGetValue(name, out value) && !command.Parameters.Contains("@" + name))
                    {
                        command.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
                    }
                    text.Append('@').Append(name);
                    i = end - 1;
                    continue;
                }
                text.Append(c);
            }
            command.CommandText = text.ToString();
            return command;
        }

        public static DataTable SelectAll(string sql, object param, string storeId = "")
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString(storeId)))
            {
                connection.Open();
                using (MySqlCommand command = BuildCommand(connection, sql, param))
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
            }
        }

        public static IDataProvider PosProvider(string storeCode = "")
        {
            return new PosDataProvider(ConnectionString(storeCode));
        }

        public static void BeginTransaction(IDataProvider provider)
        {
            PosDataProvider pos = (PosDataProvider)provider;
            if (pos.Transaction == null)
            {
                pos.Transaction = pos.Connection.BeginTransaction();
            }
        }

        public static void CommitTransaction(IDataProvider provider)
        {
            ((PosDataProvider)provider).EndTransaction(true);
        }

        public static void RollBackTransaction(IDataProvider provider)
        {
            if (provider != null)
            {
                ((PosDataProvider)provider).EndTransaction(false);
            }
        }

        /// <summary>Runs the statement on the provider, inside its transaction when one is open; rows affected.</summary>
        public static int InsertOrUpdateSql(IDataProvider provider, string sql, object param, int commandTimeout = 0)
        {
            PosDataProvider pos = (PosDataProvider)provider;
            using (MySqlCommand command = BuildCommand(pos.Connection, sql, param))
            {
                command.Transaction = pos.Transaction;
                if (commandTimeout > 0)
                {
                    command.CommandTimeout = commandTimeout;
                }
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs the statement on its own connection and transaction; rows affected.</summary>
        public static int InsertOrUpdateSqlWithTran(string sql, object param)
        {
            using (IDataProvider provider = PosProvider())
            {
                BeginTransaction(provider);
                try
                {
                    int rows = InsertOrUpdateSql(provider, sql, param);
                    CommitTransaction(provider);
                    return rows;
                }
                catch
                {
                    RollBackTransaction(provider);
                    throw;
                }
            }
        }

        /// <summary>0 when the delete ran, -1 when it failed.</summary>
        public static int DeleteSql(IDataProvider provider, string sql, object param)
        {
            try
            {
                InsertOrUpdateSql(provider, sql, param);
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error("DeleteSql", sql, ex);
                return -1;
            }
        }

        /// <summary>0 when the delete ran and was committed, -1 when it failed.</summary>
        public static int DeleteSqlWithTran(string sql, object param)
        {
            try
            {
                InsertOrUpdateSqlWithTran(sql, param);
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error("DeleteSqlWithTran", sql, ex);
                return -1;
            }
        }
    }

    public static class DbUtils
    {
        private static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0);
        }

        public static string GetString(object value)
        {
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
        }

        public static int GetInt(object value)
        {
            return IsNull(value) ? 0 : Convert.ToInt32(value);
        }

        public static long GetInt64(object value)
        {
            return IsNull(value) ? 0 : Convert.ToInt64(value);
        }

        public static double GetDouble(object value)
        {
            return IsNull(value) ? 0 : Convert.ToDouble(value);
        }

        /// <summary>Yuan in the database, fen (rounded) in code.</summary>
        public static int GetMoney(object value)
        {
            return IsNull(value) ? 0 : (int)Math.Round(Convert.ToDecimal(value) * 100m, MidpointRounding.AwayFromZero);
        }

        public static DateTime GetDateTime(object value)
        {
            return IsNull(value) ? DateTime.MinValue : Convert.ToDateTime(value);
        }

        public static DateTime GetDate(object value)
        {
            return GetDateTime(value).Date;
        }

        public static DbType GetCurrentDbType()
        {
            DbType dbType;
            return Enum.TryParse(ConfigurationManager.AppSettings["DBTYPE"] ?? "", true, out dbType) ? dbType : DbType.Oracle;
        }

        /// <summary>The Oracle NVL expression as given, or rewritten to ISNULL for SQL Server.</summary>
        public static string GetNvl(string expr)
        {
            return GetCurrentDbType() == DbType.SQLServer ? expr.Replace("NVL(", "ISNULL(") : expr;
        }
    }
}
