/*
 * Gives the tests short-lived Firebird connections. Execute runs one parameterized statement.
 * OpenConnections counts the attachments this process still holds, so a test can compare the count
 * before and after the code it checks.
 */
using FirebirdSql.Data.FirebirdClient;

namespace BelvaTra.Tests
{
    /// <summary>The test's own rows in Bralerio.fdb, which the project's script created.</summary>
    public static class Database
    {
        /// <summary>
        /// Pooling is off, so disposing a connection closes its attachment at once. OpenConnections
        /// then sees only connections that are really still open.
        /// </summary>
        public const string Con = "pooling=false;character set=UTF8;data source=localhost;user id=Bralerio_Admin;password=<db-password>;initial catalog=Bralerio.fdb;servertype=0";

        public static void Execute(string sql, params object[] values)
        {
            using (FbConnection connection = new FbConnection(Con))
            {
                connection.Open();
                FbCommand command = new FbCommand(sql, connection);
                // Parameters are positional: each value fills the next ? in order, so the number
                // and order of values must match the placeholders.
                foreach (object value in values) command.Parameters.Add(new FbParameter { Value = value });
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The connections that this process holds open to the database, this query's own left out.</summary>
        public static int OpenConnections()
        {
            using (FbConnection connection = new FbConnection(Con))
            {
                connection.Open();
                FbCommand command = new FbCommand("select count(*) from MON$ATTACHMENTS where MON$REMOTE_PID=? and MON$ATTACHMENT_ID<>CURRENT_CONNECTION", connection);
                command.Parameters.Add(new FbParameter { Value = System.Diagnostics.Process.GetCurrentProcess().Id });
                return System.Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }
}
