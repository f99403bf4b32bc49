/*
 * Reads and writes rows of the SecCustomFormsList table, the value and display entries that belong
 * to a list master through GSecCustomFormsListMasterID. Each public method gets a command from
 * DorsanexConnectionManager.ConfigureCommand using the optional connection, transaction and
 * database name. It sets either a stored procedure or inline SQL, executes it, and then passes the
 * command's connection and the transaction to DorsanexConnectionManager.CloseConnection. Reader
 * rows become SecCustomFormsListModel objects through the shared ConvertDataRowToObject helper.
 * Every Guid parameter of the stored-procedure calls sends Guid.Empty as database NULL, while the
 * two inline-SQL methods send their Guid as given.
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

    // Class to perform operations on Table SecCustomFormsList
    public sealed class SecCustomFormsListDAL
    {
        #region Constructors

        /// <summary>
        /// Constructors method
        /// </summary>
        private SecCustomFormsListDAL()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// ConvertDataRowToObject method
        /// </summary>
        /// <param name="iDataReader">id data reader param</param>
        /// <returns>return convert data to row object</returns>
        private static SecCustomFormsListModel ConvertDataRowToObject(IDataReader iDataReader)
        {
            // Maps the reader's current row into a new model, so the caller must already have
            // called Read and got true. Columns are read by name, so every result set passed in,
            // including the SELECT * query below, must contain all six of them. Nullable key
            // columns are copied only when they are not DBNull, so a NULL ListID or Guid leaves
            // the model's default.
            SecCustomFormsListModel secCustomFormsListModel = new SecCustomFormsListModel();
            
            if (iDataReader["ListID"] != DBNull.Value)
            {
                // ListID goes through ToString and int.Parse, so any column type whose text is an
                // integer works: a stored 42 becomes "42" and then 42, while a value outside the
                // int range throws OverflowException.
                secCustomFormsListModel.ListID = int.Parse(iDataReader["ListID"].ToString());
            }

            if (iDataReader["GListID"] != DBNull.Value)
            {
                // Guid columns are rebuilt from their text form; the string form of a
                // uniqueidentifier parses back to the same Guid.
                secCustomFormsListModel.GListID = new Guid(iDataReader["GListID"].ToString());               
            }

            if (iDataReader["GSecCustomFormsListMasterID"] != DBNull.Value)
            {
                secCustomFormsListModel.GSecCustomFormsListMasterID = new Guid(iDataReader["GSecCustomFormsListMasterID"].ToString());               
            }

            // No DBNull check here because DBNull.ToString returns an empty string, so a NULL
            // ListValue or ListDisplay arrives as "" rather than null.
            secCustomFormsListModel.ListValue = iDataReader["ListValue"].ToString();              
            secCustomFormsListModel.ListDisplay = iDataReader["ListDisplay"].ToString();              
            if (iDataReader["GCompanyID"] != DBNull.Value)
            {
                secCustomFormsListModel.GCompanyID = new Guid(iDataReader["GCompanyID"].ToString());               
            }

            return secCustomFormsListModel;
        }

   
        /// <summary>
        /// InsertDetails method
        /// </summary>
        /// <param name="seccustomformslistModel">details does not exist</param>
        /// <param name="sqlcon">sql cone param</param> 
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>InsertDetails method</returns>
        public static Guid Insert(SecCustomFormsListModel seccustomformslistModel, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            // The command returned here is the only handle on the connection; its Connection
            // property is read back at the end for CloseConnection, so the same command must be
            // used throughout.
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListInsert";
            // Parameters are added by name, so their order in this method does not matter to the
            // stored procedure.
            cmd.CommandType = CommandType.StoredProcedure;                                          
                   // Guid type param
            if (seccustomformslistModel.GSecCustomFormsListMasterID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", seccustomformslistModel.GSecCustomFormsListMasterID);
            }

            // ListValue and ListDisplay are passed without a null check, and GListID is not sent
            // to the insert procedure at all.
            cmd.Parameters.AddWithValue("@ListValue", seccustomformslistModel.ListValue);
            cmd.Parameters.AddWithValue("@ListDisplay", seccustomformslistModel.ListDisplay);

                // Guid type param
            if (seccustomformslistModel.GCompanyID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GCompanyID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GCompanyID", seccustomformslistModel.GCompanyID);
            }


            // The first column of the first row returned by the procedure is turned into text and
            // parsed as a Guid. That Guid is what the caller receives, so the procedure must
            // return a Guid in that position.
            var id = new Guid(cmd.ExecuteScalar().ToString());
            // The connection is handed back only after the scalar value has been read.
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return id;
        }

        /// <summary>
        /// SelectDetails method
        /// </summary>
        /// <param name="gListID">details id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectDetails method</returns>
        public static SecCustomFormsListModel Select(Guid gListID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListSelect";
            cmd.CommandType = CommandType.StoredProcedure;                                                                                    
            // Guid type param
            if (gListID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GListID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GListID", gListID);
            }   

            // Only the first row is mapped. Further rows are ignored, and when there are no rows
            // the method returns null.
            IDataReader iDataReader = cmd.ExecuteReader();
            SecCustomFormsListModel seccustomformslistModel= null;
            if (iDataReader.Read())
            {
                seccustomformslistModel = ConvertDataRowToObject(iDataReader);
            }

            // The reader is closed before CloseConnection because an open SqlDataReader keeps its
            // connection busy.
            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return seccustomformslistModel;
        }

        /// <summary>
        /// Looks up one entry by the integer ListID through its own procedure. An int has no empty
        /// marker, so the value is always sent as given, and the result is null when no row comes
        /// back.
        /// </summary>
        public static SecCustomFormsListModel Select(int listID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListSelectBySecCustomFormsListId";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ListID", listID);   

            IDataReader iDataReader = cmd.ExecuteReader();
            SecCustomFormsListModel seccustomformslistModel= null;
            if (iDataReader.Read())
            {
                seccustomformslistModel = ConvertDataRowToObject(iDataReader);
            }

            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return seccustomformslistModel;
        }

        /// <summary>
        /// SelectAllDetails method
        /// </summary>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectAllDetails method</returns>
        public static List<SecCustomFormsListModel> SelectAll(SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListSelectAll";
            cmd.CommandType = CommandType.StoredProcedure;
            // The list is created before reading, so a procedure that returns no rows gives an
            // empty list, never null.
            List<SecCustomFormsListModel> listSecCustomformslist = new List<SecCustomFormsListModel>();
            IDataReader iDataReader = cmd.ExecuteReader();
            while (iDataReader.Read())
            {
                listSecCustomformslist.Add(ConvertDataRowToObject(iDataReader));
            }

            // The reader is closed before the connection is handed back, as in the single-row
            // lookups.
            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return listSecCustomformslist;
        }           

        /// <summary>
        /// SelectAllDetails method
        /// </summary>
        /// <param name="gSecCustomFormsListMasterID">list master id param</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        /// <returns>SelectAllDetails method</returns>
        public static List<SecCustomFormsListModel> SelectAll(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // Inline SQL with the default Text command type; rows come back ordered by the
            // ListValue column.
            cmd.CommandText = "Select * from SecCustomFormsList Where GSecCustomFormsListMasterID = @GSecCustomFormsListMasterID Order By ListValue";
            // Unlike the procedure calls, the Guid is passed through as given; it is not replaced
            // with NULL.
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);
            
            List<SecCustomFormsListModel> listSecCustomformslist = new List<SecCustomFormsListModel>();
            IDataReader iDataReader = cmd.ExecuteReader();
            while (iDataReader.Read())
            {
                listSecCustomformslist.Add(ConvertDataRowToObject(iDataReader));
            }

            iDataReader.Close();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
            return listSecCustomformslist;
        }

        /// <summary>
        /// UpdateDetails method
        /// </summary>
        /// <param name="seccustomformslistModel">details does not exist</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void Update(SecCustomFormsListModel seccustomformslistModel, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListUpdate";
            cmd.CommandType = CommandType.StoredProcedure;                                          
                    // Guid type param
            if (seccustomformslistModel.GListID == Guid.Empty)
            {
                // A model whose GListID is Guid.Empty sends NULL as its key; a model read through
                // Select carries its stored GListID back here unchanged.
                cmd.Parameters.AddWithValue("@GListID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GListID", seccustomformslistModel.GListID);
            }           

                    // Guid type param
            if (seccustomformslistModel.GSecCustomFormsListMasterID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", seccustomformslistModel.GSecCustomFormsListMasterID);
            }           

            // The text fields go through without a null check, as in Insert.
            cmd.Parameters.AddWithValue("@ListValue", seccustomformslistModel.ListValue);
            cmd.Parameters.AddWithValue("@ListDisplay", seccustomformslistModel.ListDisplay);

                    // Guid type param
            if (seccustomformslistModel.GCompanyID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GCompanyID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GCompanyID", seccustomformslistModel.GCompanyID);
            }           

            // The affected-row count is discarded, so a key that matches no row raises no error
            // here.
            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }

        /// <summary>
        /// DeleteDetails method
        /// </summary>
        /// <param name="gListID">id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void Delete(Guid gListID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            cmd.CommandText = "usp_SecCustomFormsListDelete";
            cmd.CommandType = CommandType.StoredProcedure;                                                                     
                // Guid type param
            if (gListID == Guid.Empty)
            {
                cmd.Parameters.AddWithValue("@GListID", DBNull.Value);
            }
            else
            {                              
                cmd.Parameters.AddWithValue("@GListID", gListID);
            }

            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }

          /// <summary>
        /// DeleteDetails method
        /// </summary>
        /// <param name="gSecCustomFormsListMasterID">list master id params</param>
        /// <param name="sqlcon">sql con param</param>
        /// <param name="sqlTran">sql tran param</param>
        /// <param name="DatabaseName">DatabaseName Param</param>
        public static void DeleteByListMaster(Guid gSecCustomFormsListMasterID, SqlConnection sqlcon = null, SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand cmd = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // One statement removes every entry row whose master id matches, and the Guid is sent
            // as given. Zero matches is not an error.
            cmd.CommandText = "Delete From SecCustomFormsList Where GSecCustomFormsListMasterID=@GSecCustomFormsListMasterID";
            cmd.Parameters.AddWithValue("@GSecCustomFormsListMasterID", gSecCustomFormsListMasterID);                      
            cmd.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(cmd.Connection, sqlTran);
        }

        #endregion
    } 
}
