/*
 * Loads message rows for a date range, one row per message recipient, and maps each one to a
 * MessageBoxModel. SelectAll builds and runs the joined query on a command from
 * DorsanexConnectionManager and streams the reader through ConvertDataRowToObject. It then closes
 * the reader before passing the connection and transaction to CloseConnection.
 */
using SecretariatModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SecretariatDAL
{
    public class MessageBoxDAL
    {
        public static List<MessageBoxModel> SelectAll(int FinancialYear, DateTime? FromDate , DateTime? ToDate, SqlConnection sqlcon = null,
           SqlTransaction sqlTran = null, string DatabaseName = "")
        {
            SqlCommand sqlcomm = DorsanexConnectionManager.ConfigureCommand(sqlcon, sqlTran, DatabaseName);
            // Messages joins the user table twice. The alias TUA_User_1 resolves the sender
            // through GSenderID, and the unaliased copy resolves the recipient through
            // MessageRecs.GUserID. A message with three recipients therefore yields three rows,
            // and one with no MessageRecs rows yields none. SenderTypeName takes the first label
            // when sender and recipient are the same user and the second otherwise. A null
            // @FromDate makes the OR true for every row, which turns the date filter off.
            sqlcomm.CommandText = @"SELECT        dbo.Messages.MessageDate, dbo.Messages.Sender, dbo.Messages.SubjectDesc, dbo.Messages.MessageDesc, dbo.Messages.MessageStatusCode, dbo.Messages.GMessageID, dbo.Messages.GMainPageID, 
                         dbo.Messages.GSenderID, dbo.MessageRecs.IsRead, dbo.MessageRecs.ReadDateTime, dbo.MessageRecs.GUserID, TUA_User_1.uName AS SenderName, dbo.TUA_User.uName AS ReciverName,
 CASE WHEN Messages.GSenderID = MessageRecs.GUserID THEN N'پیام سیستمی' ELSE N'پیام شخصی' END AS SenderTypeName
FROM            dbo.Messages INNER JOIN
                         dbo.TUA_User AS TUA_User_1 ON dbo.Messages.GSenderID = TUA_User_1.GuCode INNER JOIN
                         dbo.TUA_User INNER JOIN
                         dbo.MessageRecs ON dbo.TUA_User.GuCode = dbo.MessageRecs.GUserID ON dbo.Messages.GMessageID = dbo.MessageRecs.GMessageID WHERE (dbo.Messages.MessageDate BETWEEN @FromDate AND @ToDate) OR @FromDate IS NULL";
            
                    
            sqlcomm.Parameters.AddWithValue("@FinancialYear", FinancialYear);

            // A missing date is sent as DBNull instead of being left out, because the query text
            // refers to both parameters and each one must be supplied.
            if (FromDate.HasValue)
                sqlcomm.Parameters.AddWithValue("@FromDate", FromDate);
            else
                sqlcomm.Parameters.AddWithValue("@FromDate", DBNull.Value);

            if (ToDate.HasValue)
                sqlcomm.Parameters.AddWithValue("@ToDate", ToDate);
            else
                sqlcomm.Parameters.AddWithValue("@ToDate", DBNull.Value);

            IDataReader sqldr = sqlcomm.ExecuteReader();
            var messageBoxList = new List<MessageBoxModel>();
            while (sqldr.Read())
                messageBoxList.Add(ConvertDataRowToObject(sqldr));
            // The reader is closed before CloseConnection, because a connection with an open
            // reader cannot be used by another command.
            sqldr.Close();
            DorsanexConnectionManager.CloseConnection(sqlcomm.Connection, sqlTran);
            return messageBoxList;
        }

        static MessageBoxModel ConvertDataRowToObject(IDataReader dr)
        {
            var ins = new MessageBoxModel();

            // Each value is converted to a string and parsed, so a DBNull check guards every typed
            // field. The text fields below do not need it, because DBNull.ToString() gives an
            // empty string.
            if (dr["MessageDate"] != DBNull.Value)
                ins.MessageDate = DateTime.Parse(dr["MessageDate"].ToString());
            if (dr["ReadDateTime"] != DBNull.Value)
                ins.ReadDateTime = DateTime.Parse(dr["ReadDateTime"].ToString());
            if (dr["GMessageID"] != DBNull.Value)
                ins.GMessageID = Guid.Parse(dr["GMessageID"].ToString());
            if (dr["GSenderID"] != DBNull.Value)
                ins.GSenderID = Guid.Parse(dr["GSenderID"].ToString());
            if (dr["Sender"] != DBNull.Value)
                ins.Sender = int.Parse(dr["Sender"].ToString());

            ins.SenderName = dr["SenderName"].ToString();
            ins.ReciverName = dr["ReciverName"].ToString();
            ins.SubjectDesc = dr["SubjectDesc"].ToString();
            ins.MessageDesc = dr["MessageDesc"].ToString();
            ins.MessageStatusCode = dr["MessageStatusCode"].ToString();
            ins.SenderTypeName = dr["SenderTypeName"].ToString();
            if (dr["isRead"] != DBNull.Value)
                ins.isRead = bool.Parse(dr["isRead"].ToString());
            



            return ins;
        }
    }
}
