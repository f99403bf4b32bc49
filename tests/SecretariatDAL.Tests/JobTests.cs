/*
 * Runs the DAL end to end against StandInSqlServer: ServerFixture starts one server for the test
 * class on a free port with the Secretariat.sql schema and points the static
 * DorsanexConnectionManager.ConnectionString at it. Every test in JobTests shares that server and
 * its Secretariat database, so each makes its own rows under fresh Guids and asserts on those. The
 * Sql helper writes rows straight into tables such as Messages and TUA_User, while everything
 * under test goes through the DAL's public methods, some with the caller's connection, transaction
 * or database name. xUnit runs the tests of one class one at a time, so the connection string
 * swapped in one test does not reach the others while it lasts.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SecretariatDAL;
using SecretariatModel;
using SqlServerStandIn;
using Xunit;

namespace SecretariatDAL.Tests
{
    /// <summary>Starts the stand-in SQL Server with the schema and points the DAL at it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Port 0 lets the listener pick a free port; the schema file is read from the test output
        /// folder each time a database name is first used.
        /// </summary>
        readonly StandInSqlServer server = new StandInSqlServer(0, Path.Combine(AppContext.BaseDirectory, "Secretariat.sql"));

        public ServerFixture()
        {
            // Initial Catalog names the database that DAL calls without a DatabaseName use; the
            // property is static, so this setting holds for every DAL call in the process until
            // changed.
            DorsanexConnectionManager.ConnectionString = $"Data Source=127.0.0.1,{server.Port};Initial Catalog=Secretariat;User ID=sa;Password=any";
        }

        public void Dispose() => server.Dispose();
    }

    /// <summary>One test a job, through the DAL as a calling program uses it.</summary>
    public class JobTests : IClassFixture<ServerFixture>
    {
        static void Sql(string sql, params object[] values)
        {
            using var connection = new SqlConnection(DorsanexConnectionManager.ConnectionString);
            connection.Open();
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Makes a list definition and returns its Guid; with lovTableName left null the definition
        /// has no lookup table, and SelectFields then gives null.
        /// </summary>
        static Guid NewList(string lovTableName = null) =>
            SecCustomFormsListMasterDAL.Insert(new SecCustomFormsListMasterModel { ListName = "List", LovTableName = lovTableName });

        static SecCustomReportsDetailModel NewReportDetail(Guid reportsID) => new SecCustomReportsDetailModel
        {
            GReportsDetailId = Guid.NewGuid(),
            GReportsID = reportsID,
            ReportsDetailTitle = "Sales",
            TableName = "Orders",
            Query = "SELECT 1",
            CreatedByDate = new DateTime(2030, 1, 2, 3, 4, 5),
            GCreatedByID = Guid.NewGuid()
        };

        /// <summary>
        /// Ali sends one March message to Sara, who has read it, and to Reza, and one June message
        /// to himself; the DAL gives a row per recipient, so three rows in all.
        /// </summary>
        [Fact]
        public void MessageBoxListsOneRowPerRecipientWithLabelsAndDateFilter()
        {
            Guid ali = Guid.NewGuid(), sara = Guid.NewGuid(), reza = Guid.NewGuid(), toTwo = Guid.NewGuid(), toSelf = Guid.NewGuid();
            Sql("INSERT INTO TUA_User (GuCode, uName) VALUES (@p0, 'Ali'), (@p1, 'Sara'), (@p2, 'Reza')", ali, sara, reza);
            Sql("INSERT INTO Messages (GMessageID, MessageDate, Sender, GSenderID, SubjectDesc) VALUES (@p0, @p1, 1, @p2, 'Hi'), (@p3, @p4, 1, @p2, 'Note')",
                toTwo, new DateTime(2030, 3, 10), ali, toSelf, new DateTime(2030, 6, 1));
            Sql("INSERT INTO MessageRecs (GMessageRecID, GMessageID, GUserID, IsRead) VALUES (@p0, @p1, @p2, 1), (@p3, @p1, @p4, 0), (@p5, @p6, @p7, 0)",
                Guid.NewGuid(), toTwo, sara, Guid.NewGuid(), reza, Guid.NewGuid(), toSelf, ali);

            // With no start date the end date does not cut out the June message, so all three rows
            // come back; only with both dates given does the filter keep just the two March rows.
            var all = MessageBoxDAL.SelectAll(1403, null, new DateTime(2030, 3, 31));
            Assert.Equal(3, all.Count);
            var sent = all.Where(m => m.GMessageID == toTwo).OrderBy(m => m.ReciverName).ToList();
            Assert.Equal(new[] { "Reza", "Sara" }, sent.Select(m => m.ReciverName));
            Assert.All(sent, m => Assert.Equal("Ali", m.SenderName));
            // Both messages have Sender 1, yet the one addressed to its own sender carries the
            // other label, checked two lines below.
            Assert.All(sent, m => Assert.Equal("پیام شخصی", m.SenderTypeName));
            // sent is ordered by recipient name, so sent[1] is Sara, whose MessageRecs row has
            // IsRead 1.
            Assert.True(sent[1].isRead);
            Assert.Equal("پیام سیستمی", all.Single(m => m.GMessageID == toSelf).SenderTypeName);

            var march = MessageBoxDAL.SelectAll(1403, new DateTime(2030, 3, 1), new DateTime(2030, 3, 31));
            Assert.Equal(new[] { toTwo, toTwo }, march.Select(m => m.GMessageID));
        }

        [Fact]
        public void ReportDetailsAreInsertedReadUpdatedAndDeleted()
        {
            Guid report = Guid.NewGuid(), editor = Guid.NewGuid();
            var model = NewReportDetail(report);
            var id = SecCustomReportsDetailDAL.Insert(model);
            SecCustomReportsDetailDAL.Insert(NewReportDetail(Guid.NewGuid()));
            // The second detail belongs to another report, so SelectAll(report) below must return
            // exactly the one id.
            Assert.NotEqual(model.GReportsDetailId, id);

            var read = SecCustomReportsDetailDAL.Select(id);
            Assert.Equal(("Sales", "Orders", "SELECT 1"), (read.ReportsDetailTitle, read.TableName, read.Query));
            Assert.Equal((model.CreatedByDate, model.GCreatedByID), (read.CreatedByDate, read.GCreatedByID));
            Assert.Null(read.LastUpdatedDate);
            Assert.Equal(new[] { id }, SecCustomReportsDetailDAL.SelectAll(report).Select(d => d.GReportsDetailId));

            SecCustomReportsDetailDAL.Update(id, report, "Sales 2", "Orders 2", "SELECT 2", new DateTime(2030, 2, 3), editor);
            read = SecCustomReportsDetailDAL.Select(id);
            Assert.Equal(("Sales 2", "Orders 2", "SELECT 2"), (read.ReportsDetailTitle, read.TableName, read.Query));
            Assert.Equal((new DateTime(2030, 2, 3), editor), (read.LastUpdatedDate, read.GLastUpdatedBy));

            // Passing null for both update fields writes NULL rather than keeping the earlier
            // values.
            SecCustomReportsDetailDAL.Update(id, report, "Sales 2", "Orders 2", "SELECT 2", null, null);
            read = SecCustomReportsDetailDAL.Select(id);
            Assert.Null(read.LastUpdatedDate);
            Assert.Null(read.GLastUpdatedBy);

            SecCustomReportsDetailDAL.Delete(id);
            // Select gives null, not an exception, for an id with no row.
            Assert.Null(SecCustomReportsDetailDAL.Select(id));
        }

        [Fact]
        public void ListDefinitionsAreInsertedReadUpdatedAndDeleted()
        {
            Guid company = Guid.NewGuid();
            var model = new SecCustomFormsListMasterModel { ListName = "Cities", ListKind = 2, GCompanyID = company };
            var id = SecCustomFormsListMasterDAL.Insert(model);
            // Insert writes empty strings back into the model's null Lov fields, so the caller's
            // object changes too.
            Assert.Equal(("", "", "", ""), (model.LovTableName, model.LovFieldValue, model.LovFieldDisplay, model.LovSelectQuery));

            var read = SecCustomFormsListMasterDAL.Select(id);
            Assert.Equal(("Cities", (byte)2, "", company), (read.ListName, read.ListKind, read.LovTableName, read.GCompanyID));
            // The int id reaches the same row as the Guid, and Guid.Empty matches no row, giving
            // null.
            Assert.Equal(id, SecCustomFormsListMasterDAL.Select(read.SecCustomFormsListMasterID).GSecCustomFormsListMasterID);
            Assert.Null(SecCustomFormsListMasterDAL.Select(Guid.Empty));
            Assert.Contains(SecCustomFormsListMasterDAL.SelectAll(), m => m.GSecCustomFormsListMasterID == id);

            read.ListName = "Towns";
            read.LovTableName = "Town";
            read.ListKind = 9;
            SecCustomFormsListMasterDAL.Update(read);
            read = SecCustomFormsListMasterDAL.Select(id);
            // Update leaves ListKind as it was: the 9 set above reads back as 2.
            Assert.Equal(("Towns", "Town", (byte)2), (read.ListName, read.LovTableName, read.ListKind));

            // Update with only a name renames every list definition in the shared database, not
            // just this test's; the extra NewList makes sure there are at least two.
            NewList();
            SecCustomFormsListMasterDAL.Update("Renamed");
            Assert.All(SecCustomFormsListMasterDAL.SelectAll(), m => Assert.Equal("Renamed", m.ListName));

            SecCustomFormsListMasterDAL.Delete(id);
            Assert.Null(SecCustomFormsListMasterDAL.Select(id));
        }

        [Fact]
        public void LookupSourceGivesFieldsAndQuery()
        {
            Sql("CREATE TABLE LovCities (Code NVARCHAR(10), Title NVARCHAR(50), IsDeleted BIT)");
            var id = NewList("LovCities");

            // IsDeleted is a third column of LovCities but is not among the fields SelectFields
            // returns.
            Assert.Equal(new[] { "Code", "Title" }, SecCustomFormsListMasterDAL.SelectFields(id).Select(f => f.LovTitle));
            Assert.Null(SecCustomFormsListMasterDAL.SelectFields(NewList()));
            var shared = DorsanexConnectionManager.ConnectionString;
            // A changed connection string gets a pool of its own; with one connection allowed and
            // a two-second connect timeout, a connection the first call did not give back makes
            // the second fail after about two seconds instead of waiting on.
            DorsanexConnectionManager.ConnectionString = shared + ";Max Pool Size=1;Connect Timeout=2";
            try
            {
                // With one pooled connection, the second call finds it free only if the first released it.
                Assert.Null(SecCustomFormsListMasterDAL.SelectFields(NewList()));
                Assert.Null(SecCustomFormsListMasterDAL.SelectFields(NewList()));
            }
            finally
            {
                // Restoring the shared string in finally keeps later calls and tests on the normal
                // pool even when an assertion fails.
                DorsanexConnectionManager.ConnectionString = shared;
            }

            Assert.Equal("", SecCustomFormsListMasterDAL.SelectQuery(id));
            SecCustomFormsListMasterDAL.UpdateQuery(id, "SELECT Code, Title FROM LovCities");
            Assert.Equal("SELECT Code, Title FROM LovCities", SecCustomFormsListMasterDAL.SelectQuery(id));
        }

        [Fact]
        public void ListsUsedByAFormComeOnceEach()
        {
            Guid form = Guid.NewGuid(), otherForm = Guid.NewGuid(), first = NewList(), second = NewList(), other = NewList();
            // first is linked to form twice and second once, while other is linked only to
            // otherForm; SelectByGFormId must return first and second once each.
            Sql("INSERT INTO SecCustomFormsDetail (GSecCustomFormsDetailID, GFormID, GSecCustomFormsListMasterID) VALUES (@p0, @p1, @p2), (@p3, @p1, @p2), (@p4, @p1, @p5), (@p6, @p7, @p8)",
                Guid.NewGuid(), form, first, Guid.NewGuid(), Guid.NewGuid(), second, Guid.NewGuid(), otherForm, other);

            var lists = SecCustomFormsListMasterDAL.SelectByGFormId(form).Select(m => m.GSecCustomFormsListMasterID);
            // Both sides are sorted because the order of the lists is not asserted.
            Assert.Equal(new[] { first, second }.OrderBy(g => g), lists.OrderBy(g => g));
        }

        [Fact]
        public void ListEntriesAreInsertedReadUpdatedAndDeleted()
        {
            Guid list = NewList(), otherList = NewList();
            // Values go in as 3, 1, 2, so SelectAll(list) must sort them by ListValue to give 1,
            // 2, 3.
            var ids = new[] { "3", "1", "2" }.Select(v => SecCustomFormsListDAL.Insert(
                new SecCustomFormsListModel { GSecCustomFormsListMasterID = list, ListValue = v, ListDisplay = "Item " + v })).ToList();
            // An entry in another list checks that the per-list calls stay within their list and
            // that SelectAll without an argument covers every list.
            var otherEntry = SecCustomFormsListDAL.Insert(new SecCustomFormsListModel { GSecCustomFormsListMasterID = otherList, ListValue = "1", ListDisplay = "Other" });

            Assert.Equal(new[] { "1", "2", "3" }, SecCustomFormsListDAL.SelectAll(list).Select(e => e.ListValue));
            Assert.Contains(SecCustomFormsListDAL.SelectAll(), e => e.GListID == otherEntry);
            var entry = SecCustomFormsListDAL.Select(ids[0]);
            Assert.Equal(("3", "Item 3", list), (entry.ListValue, entry.ListDisplay, entry.GSecCustomFormsListMasterID));
            // ListID, the int id, reaches the same entry as the Guid.
            Assert.Equal(ids[0], SecCustomFormsListDAL.Select(entry.ListID).GListID);

            entry.ListDisplay = "Three";
            SecCustomFormsListDAL.Update(entry);
            Assert.Equal("Three", SecCustomFormsListDAL.Select(ids[0]).ListDisplay);

            SecCustomFormsListDAL.Delete(ids[0]);
            Assert.Null(SecCustomFormsListDAL.Select(ids[0]));

            // DeleteByListMaster removes the two entries left in list and keeps otherList's one
            // entry.
            SecCustomFormsListDAL.DeleteByListMaster(list);
            Assert.Empty(SecCustomFormsListDAL.SelectAll(list));
            Assert.Single(SecCustomFormsListDAL.SelectAll(otherList));
        }

        [Fact]
        public void CallsJoinTheCallersTransactionAndDatabase()
        {
            // Runs once with rollback, then once with commit; the connection stays open across the
            // DAL calls because CloseConnection does not close a connection whose transaction is
            // passed in.
            foreach (bool commit in new[] { false, true })
            {
                Guid list, entry, detail;
                using (var connection = new SqlConnection(DorsanexConnectionManager.ConnectionString))
                {
                    connection.Open();
                    var transaction = connection.BeginTransaction();
                    list = SecCustomFormsListMasterDAL.Insert(new SecCustomFormsListMasterModel { ListName = "Tx" }, connection, transaction);
                    entry = SecCustomFormsListDAL.Insert(new SecCustomFormsListModel { GSecCustomFormsListMasterID = list, ListValue = "1", ListDisplay = "One" }, connection, transaction);
                    var report = Guid.NewGuid();
                    detail = SecCustomReportsDetailDAL.Insert(NewReportDetail(report), connection, transaction);
                    // Each read leaves the connection free for the next command of the transaction.
                    MessageBoxDAL.SelectAll(1403, null, null, connection, transaction);
                    Assert.Equal(detail, SecCustomReportsDetailDAL.Select(detail, connection, transaction).GReportsDetailId);
                    Assert.Single(SecCustomReportsDetailDAL.SelectAll(report, connection, transaction));
                    if (commit)
                        transaction.Commit();
                    else
                        transaction.Rollback();
                }

                // These reads open new connections outside the transaction, so the rows are found
                // only when it was committed.
                Assert.Equal(commit, SecCustomFormsListMasterDAL.Select(list) != null);
                Assert.Equal(commit, SecCustomFormsListDAL.Select(entry) != null);
                Assert.Equal(commit, SecCustomReportsDetailDAL.Select(detail) != null);
            }

            // DatabaseName switches the new connection to SecretariatOther, so the row is found
            // there and not in the default Secretariat database.
            var elsewhere = SecCustomFormsListMasterDAL.Insert(new SecCustomFormsListMasterModel { ListName = "Elsewhere" }, DatabaseName: "SecretariatOther");
            Assert.NotNull(SecCustomFormsListMasterDAL.Select(elsewhere, DatabaseName: "SecretariatOther"));
            Assert.Null(SecCustomFormsListMasterDAL.Select(elsewhere));
        }
    }
}
