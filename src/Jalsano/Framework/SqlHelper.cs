/*
 * Each call opens its own connection, runs one statement and disposes the connection before
 * returning. No connection or transaction spans two calls, so steps that must act together are
 * written as one SQL statement.
 */
using System.Configuration;
using System.Data;
using Npgsql;

namespace Jalsano.Framework
{
    /// <summary>
    /// Runs one SQL statement on the application's database (connection string "TDS"). The values
    /// are bound in order to the parameters @p0, @p1, ...
    /// </summary>
    public static class SqlHelper
    {
        public static int ExecuteNonQuery(string sql, params object[] values)
        {
            using (NpgsqlCommand command = CreateCommand(sql, values))
            using (command.Connection)
            {
                return command.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, params object[] values)
        {
            using (NpgsqlCommand command = CreateCommand(sql, values))
            using (command.Connection)
            {
                return command.ExecuteScalar();
            }
        }

        public static DataTable ExecuteDataTable(string sql, params object[] values)
        {
            using (NpgsqlCommand command = CreateCommand(sql, values))
            using (command.Connection)
            {
                DataTable table = new DataTable();
                // Load reads every row while the connection is still open. The returned table
                // keeps the data after the connection is disposed.
                table.Load(command.ExecuteReader());
                return table;
            }
        }

        private static NpgsqlCommand CreateCommand(string sql, object[] values)
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["TDS"].ConnectionString);
            connection.Open();
            NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // Names follow position, so a value's place in the argument list decides which @pN
                // it fills. The SQL may use one value in several places, as CreateChallan does
                // with @p0.
                command.Parameters.AddWithValue("p" + i, values[i]);
            }
            return command;
        }
    }
}
