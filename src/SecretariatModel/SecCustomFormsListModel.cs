/*
 * One entry of a list, tied to its definition by GSecCustomFormsListMasterID; the DAL finds it by
 * ListID or by GListID.
 */
using System;

namespace SecretariatModel
{
    public class SecCustomFormsListModel
    {
        public int ListID { get; set; }
        public Guid GListID { get; set; }
        public Guid GSecCustomFormsListMasterID { get; set; }
        public string ListValue { get; set; }
        public string ListDisplay { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
