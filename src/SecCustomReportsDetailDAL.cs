/*
 * Provides static insert, select, update and delete operations for rows of the
 * SecCustomReportsDetail table, each row tied to a report by GReportsID. Every method gets a
 * command from DorsanexConnectionManager.ConfigureCommand with the optional connection,
 * transaction and database name. It runs one parameterised statement, then passes the connection
 * and transaction to CloseConnection before returning. Both reads share ConvertDataRowToObject, so
 * every column it reads must come back from SELECT *. Insert assigns the key itself, Update leaves
 * the creator columns alone, and only Update writes the last-updated pair.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SecretariatModel;
using System.Collections.Generic;

namespace SecretariatDAL
{
    /// <summary>
    /// کلاس مدیریت عملیات پایگاه داده برای جزئیات گزارشات سفارشی
    /// </summary>
    public sealed class SecCustomReportsDetailDAL
    {
        /// <summary>
        /// The private constructor stops the sealed class from being instantiated, so all use goes
        /// through the static members.
        /// </summary>
        private SecCustomReportsDetailDAL()
        { }

        /// <summary>
        /// Required columns are parsed without a check: a DBNull there becomes an empty string, and
        /// the Guid or DateTime parse throws FormatException. The two last-updated columns map an
        /// empty string, which is what DBNull gives from ToString, to null. A row that was never
        /// updated therefore comes back with both of those properties null.
        /// </summary>
        private static SecCustomReportsDetailModel ConvertDataRowToObject(IDataReader iDataReader)
        {
            return new SecCustomReportsDetailModel()
            {
                GReportsDetailId = new Guid(iDataReader ["GReportsDetailId"].ToString()),
                ReportsDetailTitle = iDataReader ["ReportsDetailTitle"].ToString(),
                GReportsID = new Guid(iDataReader ["GReportsID"].ToString()),
                TableName = iDataReader ["TableName"].ToString(),
                Query = iDataReader ["Query"].ToString(),
                CreatedByDate = DateTime.Parse(iDataReader ["CreatedByDate"].ToString()),
                GCreatedByID = new Guid(iDataReader ["GCreatedByID"].ToString()),
                LastUpdatedDate = string.IsNullOrEmpty(iDataReader ["LastUpdatedDate"].ToString()) ? null : DateTime.Parse(iDataReader ["LastUpdatedDate"].ToString()),
                GLastUpdatedBy = string.IsNullOrEmpty(iDataReader ["GLastUpdatedBy"].ToString()) ? null : new Guid(iDataReader ["GLastUpdatedBy"].ToString())
            };
        }

        /// <summary>
        /// درج جزئیات گزارش سفارشی
        /// </summary>
        public static Guid Insert(SecCustomReportsDetailModel reportDetail, SqlConnection sqlcon = null,
            SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            
            // Only the creation columns are inserted, so LastUpdatedDate and GLastUpdatedBy take
            // the table's value for new rows. The trailing SELECT echoes the generated key so that
            // ExecuteScalar returns it.
            sqlcomm.CommandText = @"
                INSERT INTO SecCustomReportsDetail
                (GReportsDetailId, GReportsID, ReportsDetailTitle, TableName, Query, CreatedByDate, GCreatedByID)
                VALUES
                (@GReportsDetailId, @GReportsID, @ReportsDetailTitle, @TableName, @Query, @CreatedByDate, @GCreatedByID);
                SELECT @GReportsDetailId;
            ";
            sqlcomm.CommandType = CommandType.Text;

            // The key is generated here, and any GReportsDetailId already on the model is ignored,
            // so callers must use the value this method returns.
            Guid newGuid = Guid.NewGuid();

            sqlcomm.Parameters.AddWithValue("@GReportsDetailId", newGuid);
            sqlcomm.Parameters.AddWithValue("@GReportsID", reportDetail.GReportsID);
            sqlcomm.Parameters.AddWithValue("@ReportsDetailTitle", reportDetail.ReportsDetailTitle);
            sqlcomm.Parameters.AddWithValue("@TableName", reportDetail.TableName);
            sqlcomm.Parameters.AddWithValue("@Query", reportDetail.Query);
            sqlcomm.Parameters.AddWithValue("@CreatedByDate", reportDetail.CreatedByDate);
            sqlcomm.Parameters.AddWithValue("@GCreatedByID", reportDetail.GCreatedByID);

            // ExecuteScalar returns the first column of the echo SELECT. Parsing its string form
            // gives back the same Guid that was placed in newGuid.
            var result = new Guid(sqlcomm.ExecuteScalar().ToString());

            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);

            return result;
        }

        /// <summary>
        /// انتخاب جزئیات گزارش سفارشی با شناسه مشخص
        /// </summary>
        public static SecCustomReportsDetailModel Select(Guid reportsDetailId, SqlConnection sqlcon = null, 
            SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SecCustomReportsDetailModel detail = null;
            
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            sqlcomm.CommandText = @"SELECT * FROM SecCustomReportsDetail WHERE GReportsDetailId = @GReportsDetailId";
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.Parameters.AddWithValue("@GReportsDetailId", reportsDetailId);
            
            IDataReader sqldr = sqlcomm.ExecuteReader();
            
            // At most one row is read, since the key identifies a single detail. When nothing
            // matches, the method returns null instead of throwing.
            if (sqldr.Read())
            {
                detail = ConvertDataRowToObject(sqldr);
            }
            
            sqldr.Close();
            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);
            return detail;
        }

        /// <summary>
        /// انتخاب تمامی جزئیات گزارش سفارشی برای یک گزارش
        /// </summary>
        public static List<SecCustomReportsDetailModel> SelectAll(Guid reportsID, SqlConnection sqlcon = null, 
            SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            List<SecCustomReportsDetailModel> detailList = new List<SecCustomReportsDetailModel>();
            
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            sqlcomm.CommandText = @"SELECT * FROM SecCustomReportsDetail WHERE GReportsID = @GReportsID";
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.Parameters.AddWithValue("@GReportsID", reportsID);
            
            IDataReader sqldr = sqlcomm.ExecuteReader();
            
            // A report with no detail rows gives an empty list, never null.
            while (sqldr.Read())
            {
                detailList.Add(ConvertDataRowToObject(sqldr));
            }
            
            sqldr.Close();
            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);
            return detailList;
        }

        /// <summary>
        /// بروزرسانی جزئیات گزارش سفارشی
        /// </summary>
        public static void Update(
            Guid reportsDetailId,
            Guid reportsID,
            string reportsDetailTitle,
            string tableName,
            string query,
            DateTime? lastUpdatedDate,
            Guid? gLastUpdatedBy,
            SqlConnection sqlcon = null,
            SqlTransaction sqlTran = null,
            string DatabaseName = "")
        {
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            
            // CreatedByDate and GCreatedByID are not in the SET list, so the creator data stays as
            // first inserted. An unknown GReportsDetailId updates zero rows without error, because
            // the count from ExecuteNonQuery is not checked.
            sqlcomm.CommandText = @"
                UPDATE SecCustomReportsDetail
                SET 
                    GReportsID = @GReportsID,
                    ReportsDetailTitle = @ReportsDetailTitle,
                    TableName = @TableName,
                    Query = @Query,
                    LastUpdatedDate = @LastUpdatedDate,
                    GLastUpdatedBy = @GLastUpdatedBy
                WHERE GReportsDetailId = @GReportsDetailId
            ";
            sqlcomm.CommandType = CommandType.Text;
            
            sqlcomm.Parameters.AddWithValue("@GReportsDetailId", reportsDetailId);
            sqlcomm.Parameters.AddWithValue("@GReportsID", reportsID);
            sqlcomm.Parameters.AddWithValue("@ReportsDetailTitle", reportsDetailTitle);
            sqlcomm.Parameters.AddWithValue("@TableName", tableName);
            sqlcomm.Parameters.AddWithValue("@Query", query);
            // Casting to object before ?? turns a null nullable into DBNull.Value, which clears
            // the column. Passing the null itself would leave the parameter without a value.
            sqlcomm.Parameters.AddWithValue("@LastUpdatedDate", (object)lastUpdatedDate ?? DBNull.Value);
            sqlcomm.Parameters.AddWithValue("@GLastUpdatedBy", (object)gLastUpdatedBy ?? DBNull.Value);

            sqlcomm.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);
        }

        /// <summary>
        /// حذف جزئیات گزارش سفارشی
        /// </summary>
        public static void Delete(Guid reportsDetailId, SqlConnection sqlcon = null, 
            SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            
            sqlcomm.CommandText = "DELETE FROM SecCustomReportsDetail WHERE GReportsDetailId = @GReportsDetailId";
            sqlcomm.CommandType = CommandType.Text;
            
            sqlcomm.Parameters.AddWithValue("@GReportsDetailId", reportsDetailId);
            
            // Deleting an id that does not exist affects no rows and raises no error.
            sqlcomm.ExecuteNonQuery();
            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);
        }
    }
}
