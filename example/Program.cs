// Uses the library against a running server whose connection string is the first argument: creates
// a list definition with two entries, prints the entries in ListValue order, then adds a report
// detail and prints it back.
using System;
using SecretariatDAL;
using SecretariatModel;

DorsanexConnectionManager.ConnectionString = args[0];

var listId = SecCustomFormsListMasterDAL.Insert(new SecCustomFormsListMasterModel { ListName = "Cities", ListKind = 1 });
SecCustomFormsListDAL.Insert(new SecCustomFormsListModel { GSecCustomFormsListMasterID = listId, ListValue = "2", ListDisplay = "Shiraz" });
SecCustomFormsListDAL.Insert(new SecCustomFormsListModel { GSecCustomFormsListMasterID = listId, ListValue = "1", ListDisplay = "Tehran" });
Console.WriteLine($"List {listId}:");
foreach (var entry in SecCustomFormsListDAL.SelectAll(listId))
{
    Console.WriteLine($"  {entry.ListValue} {entry.ListDisplay}");
}

var detailId = SecCustomReportsDetailDAL.Insert(new SecCustomReportsDetailModel
{
    GReportsID = Guid.NewGuid(),
    ReportsDetailTitle = "Cities report",
    TableName = "SecCustomFormsList",
    Query = "SELECT ListValue, ListDisplay FROM SecCustomFormsList",
    CreatedByDate = DateTime.Now,
    GCreatedByID = Guid.NewGuid()
});
var detail = SecCustomReportsDetailDAL.Select(detailId);
Console.WriteLine($"Report detail {detail.GReportsDetailId}: {detail.ReportsDetailTitle}, table {detail.TableName}, query {detail.Query}, created {detail.CreatedByDate}");
