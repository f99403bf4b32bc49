/*
 * Describes a list definition; the DAL selects it by either the int or the Guid id, Insert puts
 * empty strings into null Lov fields, and Update leaves ListKind unchanged.
 */
using System;

namespace SecretariatModel
{
    public class SecCustomFormsListMasterModel
    {
        public int SecCustomFormsListMasterID { get; set; }
        public Guid GSecCustomFormsListMasterID { get; set; }
        public string ListName { get; set; }
        public byte ListKind { get; set; }
        public string LovTableName { get; set; }
        public string LovFieldValue { get; set; }
        public string LovFieldDisplay { get; set; }
        public string LovSelectQuery { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
