/*
 * Gives the controllers one shared entry point to the data services, plus a helper that runs
 * parameterised SQL over MariaDB through MySqlConnector. DataSet, Table, Scalar and Execute each
 * open their own connection from a named connection string and dispose it before returning.
 * Command instead runs on a connection, and optional transaction, that the caller already holds,
 * as CommonService.CustRegister does. Row and Set build in-memory results without touching the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace SSDal
{
    /// <summary>The data layer's entry point: the services the controllers call.</summary>
    public sealed class SSDal
    {
        /// <summary>
        /// Built once when the type initialises. The three services below are also built once, so
        /// every caller shares the same instances.
        /// </summary>
        public static SSDal Instance { get; } = new SSDal();

        public CommonService CommonService { get; } = new CommonService();
        public ShoppingCartService ShoppingCartService { get; } = new ShoppingCartService();
        public StoresService StoresService { get; } = new StoresService();
    }

    /// <summary>Runs SQL against the MariaDB database named by an environment's connection string.
    /// Parameters come as name/value pairs: "@name", value, ...</summary>
    public static class Db
    {
        public static MySqlConnection Open(string environment)
        {
            // The environment is the name of a connectionStrings entry. The connection comes back
            // open and the caller must dispose it.
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings[environment].ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>A command on an open connection (and transaction, when given) with its parameters.</summary>
        public static MySqlCommand Command(MySqlConnection connection, MySqlTransaction transaction, string sql, params object[] parameters)
        {
            var command = new MySqlCommand(sql, connection, transaction);
            // Arguments are read in pairs. A trailing name without a value is skipped, and a null
            // value is sent as DBNull so it reaches SQL as NULL, which makes the "@x IS NULL"
            // filters work.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }

        public static DataSet DataSet(string environment, string sql, params object[] parameters)
        {
            using (var connection = Open(environment))
            using (var adapter = new MySqlDataAdapter(Command(connection, null, sql, parameters)))
            {
                var ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>A one-row table: column name, value, ...</summary>
        public static DataTable Row(params object[] nameValues)
        {
            var table = new DataTable();
            var values = new List<object>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                // Each column takes the type of its value, and a null value gets a string column.
                // Example: Row("Res", "OK", "Count", 3) gives a string column and an int column in
                // one row.
                table.Columns.Add((string)nameValues[i], nameValues[i + 1]?.GetType() ?? typeof(string));
                values.Add(nameValues[i + 1]);
            }
            table.Rows.Add(values.ToArray());
            return table;
        }

        public static DataSet Set(DataTable table)
        {
            var set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        public static DataTable Table(string environment, string sql, params object[] parameters)
        {
            var ds = DataSet(environment, sql, parameters);
            // A statement that returns no result set yields an empty table rather than failing on
            // Tables[0].
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public static object Scalar(string environment, string sql, params object[] parameters)
        {
            using (var connection = Open(environment))
            {
                var value = Command(connection, null, sql, parameters).ExecuteScalar();
                // Null means either that no row came back or that the value was NULL, so callers
                // test existence with "!= null".
                return value == DBNull.Value ? null : value;
            }
        }

        public static int Execute(string environment, string sql, params object[] parameters)
        {
            using (var connection = Open(environment))
                return Command(connection, null, sql, parameters).ExecuteNonQuery();
        }
    }
}
