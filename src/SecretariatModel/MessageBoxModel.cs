/*
 * Carries one row of MessageBoxDAL.SelectAll, which the tests show gives one row per recipient of
 * a message, with sender and recipient names, a sender-type label and that recipient's read flag
 * in isRead.
 */
using System;

namespace SecretariatModel
{
    public class MessageBoxModel
    {
        public DateTime MessageDate { get; set; }
        public DateTime? ReadDateTime { get; set; }
        public Guid GMessageID { get; set; }
        public Guid GSenderID { get; set; }
        public int Sender { get; set; }
        public string SenderName { get; set; }
        public string ReciverName { get; set; }
        public string SubjectDesc { get; set; }
        public string MessageDesc { get; set; }
        public string MessageStatusCode { get; set; }
        public string SenderTypeName { get; set; }
        public bool isRead { get; set; }
    }
}
