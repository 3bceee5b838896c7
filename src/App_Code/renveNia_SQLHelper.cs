/*
 * Runs SQL Server commands through SqlClient, with PrepareCommand as the shared step: it builds
 * the command on a connection the caller has just created, attaches any parameters and opens it,
 * so each execute method creates its connection, passes it in, and runs the command at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// 数据库访问：每次调用打开自己的连接，读取器关闭时连接随之关闭
/// </summary>
namespace renveNia.CMS
{
    public class renveNia_SQLHelper
    {
        //连接字符串，读取站点 /renveNia.config 的 BaseConfig.DbConnection
        public static readonly string DbConnectionString = renveNia_Function.XMLRead("/renveNia.config", "BaseConfig.DbConnection");

        private static SqlCommand PrepareCommand(SqlConnection conn, CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            // This is null only when a caller passes null explicitly; a call with no parameters
            // gets an empty params array.
            if (commandParameters != null)
            {
                cmd.Parameters.AddRange(commandParameters);
            }
            conn.Open();
            return cmd;
        }

        public static SqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                // The returned reader owns the open connection, so the caller must close or
                // dispose it.
                return PrepareCommand(conn, cmdType, cmdText, commandParameters).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If opening or executing throws, no reader owns the connection, so it is closed
                // here before rethrowing.
                conn.Close();
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                return PrepareCommand(conn, cmdType, cmdText, commandParameters).ExecuteScalar();
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                return PrepareCommand(conn, cmdType, cmdText, commandParameters).ExecuteNonQuery();
            }
        }
    }
}
