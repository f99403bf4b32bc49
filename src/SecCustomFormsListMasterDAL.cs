/*
 * Reads and writes SecCustomFormsListMaster rows, which hold a list's name, a ListKind byte, and
 * the LovTableName, LovFieldValue, LovFieldDisplay and LovSelectQuery settings. Reader rows become
 * SecCustomFormsListMasterModel objects through ConvertDataRowToObject. Insert, Select, SelectAll
 * and Delete go through stored procedures, while Update, the field and query helpers and the
 * by-form lookup use inline SQL. SelectFields reads the master's LovTableName and then lists that
 * table's columns from INFORMATION_SCHEMA. SelectQuery and UpdateQuery read and write only
 * LovSelectQuery. SelectByGFormId returns the masters referenced by one form's
 * SecCustomFormsDetail rows.
 */
namespace SecretariatDAL
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SecretariatModel;

    #endregion

    #region Class SecCustomFormsListMasterDAL

    /// <summary>
    /// Static data access for list definitions held in SecCustomFormsListMaster. Every method takes
    /// an optional connection, transaction and database name, which are handed to
    /// DorsanexConnectionManager to build the command and later to close it.
    /// </summary>
    public sealed class SecCustomFormsListMasterDAL
    {
        #region Constructors

        /// <summary>
        /// The constructor is private and every member is static, so no instance can be created
        /// outside the class.
        /// </summary>
        private SecCustomFormsListMasterDAL()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// ConvertDataRowToObject method
        /// </summary>
        /// <param name="iDataReader">id data reader param</param>
        /// <returns>return convert data to row object</returns>
        private static SecCustomFormsListMasterModel ConvertDataRowToObject(IDataReader iDataReader)
        {
            // Columns are read by name, so every result set passed in, including the SELECT *
            // query in SelectByGFormId, must expose all nine of them. The caller must already have
            // positioned the reader on a row.
            SecCustomFormsListMasterModel secCustomFormsListMasterModel = new SecCustomFormsListMasterModel();

            if (iDataReader["SecCustomFormsListMasterID"] != DBNull.Value)
            {
                // The integer key is parsed from its text form and is copied only when not NULL,
                // so a NULL leaves the model's default.
                secCustomFormsListMasterModel.SecCustomFormsListMasterID = int.Parse(iDataReader["SecCustomFormsListMasterID"].ToString());
            }

            if (iDataReader["GSecCustomFormsListMasterID"] != DBNull.Value)
            {
                secCustomFormsListMasterModel.GSecCustomFormsListMasterID = new Guid(iDataReader["GSecCustomFormsListMasterID"].ToString());
            }

            secCustomFormsListMasterModel.ListName = iDataReader["ListName"].ToString();
            if (iDataReader["ListKind"] != DBNull.Value)
            {
                // ListKind goes through byte.Parse, so the stored value must be a whole number
                // from 0 to 255. For example, 3 parses to 3, while 300 throws OverflowException.
                secCustomFormsListMasterModel.ListKind = byte.Parse(iDataReader["ListKind"].ToString());
            }

            // The three Lov name columns become "" when NULL because DBNull.ToString returns an
            // empty string. LovSelectQuery below is assigned only when not DBNull, so a NULL there
            // keeps the model's default.
            secCustomFormsListMasterModel.LovTableName = iDataReader["LovTableName"].ToString();
            secCustomFormsListMasterModel.LovFieldValue = iDataReader["LovFieldValue"].ToString();
            secCustomFormsListMasterModel.LovFieldDisplay = iDataReader["LovFieldDisplay"].ToString();
            if (iDataReader["LovSelectQuery"] != DBNull.Value)
            {
                secCustomFormsListMasterModel.LovSelectQuery = iDataReader["LovSelectQuery"].ToString();
            }

            if (iDataReader["GCompanyID"] != DBNull.Value)
            {
                secCustomFormsListMasterModel.GCompanyID = new Guid(iDataReader["GCompanyID"].ToString());
            }

            return secCustomFormsListMasterModel;
        }

        /// <summary>
        /// InsertDetails method
        /// </summary>
        /// <param name="secCustomformslistmasterModel">details does not exist</param>
        /// <param name="sqlcon">sql cone param</param> 
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>InsertDetails method</returns>
        public static Guid Insert(SecCustomFormsListMasterModel secCustomformslistmasterModel, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            // The command carries the optional connection, transaction and database name, and its
            // Connection is read back for CloseConnection at the end.
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListMasterInsert";
            cmd.CommandType = CommandType.StoredProcedure;
            // When LovTableName is null, all four Lov fields are set to empty strings before the
            // parameters are built. This replaces any LovFieldValue, LovFieldDisplay or
            // LovSelectQuery the model held. A non-null table name leaves the four fields
            // untouched.
            if (secCustomformslistmasterModel.LovTableName == null)
            {
                secCustomformslistmasterModel.LovTableName = string.Empty;
                secCustomformslistmasterModel.LovFieldValue = string.Empty;
                secCustomformslistmasterModel.LovFieldDisplay = string.Empty;
                secCustomformslistmasterModel.LovSelectQuery = string.Empty;
            }

            // ListName is passed as it stands; only GCompanyID gets the Guid.Empty-to-NULL
            // treatment in this method.
            cmd.Parameters.AddWithValue("@ListName", secCustomformslistmasterModel.ListName);
            // ListKind is sent as its byte value, so a model that never set it sends the byte
            // default.
            cmd.Parameters.AddWithValue("@ListKind", secCustomformslistmasterModel.ListKind);
            cmd.Parameters.AddWithValue("@LovTableName", secCustomformslistmasterModel.LovTableName);
            cmd.Parameters.AddWithValue("@LovFieldValue", secCustomformslistmasterModel.LovFieldValue);
            cmd.Parameters.AddWithValue("@LovFieldDisplay", secCustomformslistmasterModel.LovFieldDisplay);
            cmd.Parameters.AddWithValue("@LovSelectQuery", secCustomformslistmasterModel.LovSelectQuery);

                // Guid type param
            if (secCustomformslistmasterModel.GCompanyID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GCompanyID", DBNull.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@GCompanyID", secCustomformslistmasterModel.GCompanyID);
            }

            // The first value returned by the procedure is parsed as a Guid and returned to the
            // caller, so the procedure must yield a Guid there.
            var id = new Guid(cmd.ExecuteScalar().ToString());
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return id;
        }

        /// <summary>
        /// SelectDetails method
        /// </summary>
        /// <param name="gSecCustomFormsListMasterID">details id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectDetails method</returns>
        public static SecCustomFormsListMasterModel Select(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListMasterSelect";
            cmd.CommandType = CommandType.StoredProcedure;
            // Guid.Empty is sent as NULL, so the procedure's handling of a NULL key decides the
            // result.
            if (gSecCustomFormsListMasterID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", DBNull.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);
            }

            var iDataReader = cmd.ExecuteReader();
            SecCustomFormsListMasterModel secCustomformslistmasterModel = null;
            // Only the first row is mapped, and no row leaves the result null.
            if (iDataReader.Read())
            {
                secCustomformslistmasterModel = ConvertDataRowToObject(iDataReader);
            }

            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return secCustomformslistmasterModel;
        }
        
        /// <summary>
        /// Select LovTable field names as per Master ID
        /// </summary>
        /// <returns>Returns List of Fields</returns>
        public static List<LovModel> SelectFields(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            // Two statements share one command. The first reads the master's LovTableName, and the
            // second lists the columns of the table it names.
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "Select LovTableName From SecCustomFormsListMaster Where GSecCustomFormsListMasterID=@GSecCustomFormsListMasterID";
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);
            // A missing master row (null) and a NULL LovTableName (DBNull) both turn into "".
            var tableName  = Convert.ToString(cmd.ExecuteScalar());

            // An empty table name ends the method early and returns null rather than an empty
            // list, releasing the connection on this path too. Callers must therefore tell null
            // apart from a table whose columns were all filtered out.
            if (tableName == string.Empty)
            {
                DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
                return null;
            }
            
            // Columns are matched on TABLE_NAME alone, and any column whose name contains
            // "deleted" is dropped. For example, a table with Id, Name and is_deleted yields Id
            // and Name.
            cmd.CommandText = "SELECT Column_Name As FieldName FROM  INFORMATION_SCHEMA.columns WHERE TABLE_NAME = @TableName AND Column_Name NOT LIKE '%deleted%';";
            // Clearing drops the master-id parameter, so the second statement carries only
            // @TableName.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@TableName", tableName);
            var iDataReader = cmd.ExecuteReader();
            var lstFields = new List<LovModel>();
            while (iDataReader.Read())
            {
                // Each column name is wrapped in a LovModel with only LovTitle set. The query has
                // no ORDER BY, so the list keeps whatever order the catalog view returns.
                lstFields.Add(new LovModel()
                {
                    LovTitle = iDataReader["FieldName"].ToString()
                });
            }
            iDataReader.Close();
            // The reader is closed before the connection is handed back, since it holds the
            // connection while open.
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return lstFields;
        }

        /// <summary>
        /// SelectDetails method
        /// </summary>
        /// <param name="secCustomFormsListMasterID">details id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectDetails method</returns>
        public static SecCustomFormsListMasterModel Select(int secCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // Looks up by the integer key through its own procedure; the int is always sent as
            // given.
            cmd.CommandText = "usp_SecCustomFormsListMasterSelectBySecCustomFormsListMasterId";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@SecCustomFormsListMasterID", secCustomFormsListMasterID);

            var iDataReader = cmd.ExecuteReader();
            SecCustomFormsListMasterModel secCustomformslistmasterModel = null;
            if (iDataReader.Read())
            {
                secCustomformslistmasterModel = ConvertDataRowToObject(iDataReader);
            }
            
            // Dispose closes the reader just as Close does, and this must happen before the
            // connection is handed back.
            iDataReader.Dispose();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return secCustomformslistmasterModel;
        }

        /// <summary>
        /// SelectAllDetails method
        /// </summary>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectAllDetails method</returns>
        public static List<SecCustomFormsListMasterModel> SelectAll(SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListMasterSelectAll";
            cmd.CommandType = CommandType.StoredProcedure;
            // The list is created up front, so no rows gives an empty list, never null.
            var listSecCustomformslistmaster = new List<SecCustomFormsListMasterModel>();
            var iDataReader = cmd.ExecuteReader();
            while (iDataReader.Read())
            {
                listSecCustomformslistmaster.Add(ConvertDataRowToObject(iDataReader));
            }

            iDataReader.Dispose();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return listSecCustomformslistmaster;
        }

        /// <summary>
        /// UpdateDetails method
        /// </summary>
        /// <param name="secCustomformslistmasterModel">details does not exist</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void Update(SecCustomFormsListMasterModel secCustomformslistmasterModel, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // Inline SQL rewrites ListName and all four Lov columns of the row with the matching
            // Guid. ListKind and GCompanyID are not in the SET list, so they keep their stored
            // values.
            cmd.CommandText = "Update SecCustomFormsListMaster Set ListName = @ListName, " +
                              "LovTableName = @LovTableName, LovFieldValue = @LovFieldValue , " +
                              "LovFieldDisplay = @LovFieldDisplay, LovSelectQuery = @LovSelectQuery " +
                              "Where GSecCustomFormsListMasterID = @GSecCustomFormsListMasterID ";
            // The key is sent as given, without the Guid.Empty-to-NULL rule that the procedure
            // calls use.
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", secCustomformslistmasterModel.GSecCustomFormsListMasterID);
            // Each string field maps null to DBNull.Value, so that column is set to NULL. An empty
            // string is stored as an empty string.
            if (secCustomformslistmasterModel.ListName != null)
                cmd.Parameters.AddWithValue("@ListName", secCustomformslistmasterModel.ListName);
            else
                cmd.Parameters.AddWithValue("@ListName", DBNull.Value);
            if (secCustomformslistmasterModel.LovTableName != null)
                cmd.Parameters.AddWithValue("@LovTableName", secCustomformslistmasterModel.LovTableName);
            else
                cmd.Parameters.AddWithValue("@LovTableName", DBNull.Value);
            if (secCustomformslistmasterModel.LovFieldValue != null)
                cmd.Parameters.AddWithValue("@LovFieldValue", secCustomformslistmasterModel.LovFieldValue);
            else
                cmd.Parameters.AddWithValue("@LovFieldValue", DBNull.Value);
            if (secCustomformslistmasterModel.LovFieldDisplay != null)
                cmd.Parameters.AddWithValue("@LovFieldDisplay", secCustomformslistmasterModel.LovFieldDisplay);
            else
                cmd.Parameters.AddWithValue("@LovFieldDisplay", DBNull.Value);
            if (secCustomformslistmasterModel.LovSelectQuery != null)
                cmd.Parameters.AddWithValue("@LovSelectQuery", secCustomformslistmasterModel.LovSelectQuery);
            else
                cmd.Parameters.AddWithValue("@LovSelectQuery", DBNull.Value);

            // The affected-row count is discarded, so an unknown key updates nothing and raises no
            // error.
            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }
        /// <summary>
        /// UpdateDetails method
        /// </summary>
        /// <param name="lstName">list name param</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void Update(string lstName, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "Update SecCustomFormsListMaster Set ListName = @ListName";
            cmd.Parameters.AddWithValue("@ListName", lstName);

            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }

        /// <summary>
        /// DeleteDetails method
        /// </summary>
        /// <param name="gSecCustomFormsListMasterID">id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void Delete(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListMasterDelete";
            cmd.CommandType = CommandType.StoredProcedure;
            // Guid.Empty is sent as NULL.
            if (gSecCustomFormsListMasterID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", DBNull.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);
            }

            // The affected-row count from the delete procedure is discarded.
            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }

        /// <summary>
        /// SelectLov Select Query for DD
        /// </summary>
        public static string SelectQuery(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            // The result starts as string.Empty, so a missing master row and a NULL or empty
            // LovSelectQuery all return "" and cannot be told apart.
            string result = string.Empty;
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // ISNULL turns a NULL column into '' on the server, so the reader never sees DBNull
            // here.
            cmd.CommandText = "Select ISNULL(LovSelectQuery, '') as LovSelectQuery From SecCustomFormsListMaster Where GSecCustomFormsListMasterID=@GSecCustomFormsListMasterID";
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);

            var iDataReader = cmd.ExecuteReader();
            // Only the first matching row is read.
            if (iDataReader.Read())
            {
                result = iDataReader["LovSelectQuery"].ToString();
            }
            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);

            return result;
        }

        /// <summary>
        /// Update the Query in the Master
        /// </summary>
        public static void UpdateQuery(Guid gSecCustomFormsListMasterID, string LovSelectQuery, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // Changes only LovSelectQuery of the matching row and leaves the name and the other
            // Lov fields as they are. The Guid is sent as given, and the row count is not checked.
            cmd.CommandText = "Update SecCustomFormsListMaster Set LovSelectQuery = @LovSelectQuery Where GSecCustomFormsListMasterID=@GSecCustomFormsListMasterID";
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);
            cmd.Parameters.AddWithValue("@LovSelectQuery", LovSelectQuery);
            cmd.ExecuteNonQuery();               
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }
        /// <summary>
        /// Returns the masters referenced by any SecCustomFormsDetail row of the given form. The IN
        /// subquery yields each master at most once: if three detail rows of one form point at the
        /// same master, that master appears once. A form with no detail rows gives an empty list.
        /// </summary>
        public static List<SecCustomFormsListMasterModel> SelectByGFormId(Guid gFormID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "SELECT * FROM SecCustomFormsListMaster " +
                "WHERE GSecCustomFormsListMasterID IN " +
                "(SELECT GSecCustomFormsListMasterID FROM SecCustomFormsDetail WHERE GFormID= @Id)";
            cmd.Parameters.AddWithValue("@Id", gFormID);

            var listSecCustomformslistmaster = new List<SecCustomFormsListMasterModel>();
            var iDataReader = cmd.ExecuteReader();
            while (iDataReader.Read())
            {
                listSecCustomformslistmaster.Add(ConvertDataRowToObject(iDataReader));
            }

            // The reader is disposed before CloseConnection, the same order used by every reader
            // method in this class.
            iDataReader.Dispose();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return listSecCustomformslistmaster;
        }
        #endregion
    }

    #endregion
}
