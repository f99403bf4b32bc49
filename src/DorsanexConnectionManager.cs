namespace SecretariatDAL
{
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Builds the commands of the DAL classes on the caller's connection or on a new one, and
    /// closes that connection afterwards unless it belongs to the caller's transaction.
    /// </summary>
    public static class DorsanexConnectionManager
    {
        /// <summary>
        /// The connection string of the connections that the DAL opens itself; set it once.
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// Returns a new command on the caller's connection, or on a new one, opened and switched
        /// to DatabaseName when that is given, and joined to the caller's transaction.
        /// </summary>
        public static SqlCommand ConfigureCommand(SqlConnection sqlcon, SqlTransaction sqlTran, string DatabaseName)
        {
            SqlConnection connection = sqlcon ?? new SqlConnection(ConnectionString);
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            if (!string.IsNullOrEmpty(DatabaseName))
            {
                connection.ChangeDatabase(DatabaseName);
            }

            return new SqlCommand { Connection = connection, Transaction = sqlTran };
        }

        /// <summary>
        /// Closes the connection, unless it carries the caller's transaction, which the caller
        /// commits or rolls back itself.
        /// </summary>
        public static void CloseConnection(SqlConnection connection, SqlTransaction sqlTran)
        {
            if (sqlTran == null)
            {
                connection.Close();
            }
        }
    }
}
