/*
 * Data contract for one mail message as the add-in stores or passes it: addresses, names, subject,
 * two text bodies, the saved .msg path, attachment file paths, sent time and conversation
 * metadata. The DataMember attributes sit on the private fields, so the serialized element names
 * are the field names, not the property names. String setters drop null and keep the previous
 * value, so through the properties those strings stay non-null. Attachments, Sent and
 * ConversationId take any value given, including null for Attachments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// Mail parameters.
    /// </summary>
    [DataContract]
    public class MailData
    {
        /// <summary>
        /// Full path of the .msg copy that ToMailData writes into a per-message temporary folder.
        /// </summary>
        [DataMember]
        private string filename = string.Empty;

        [DataMember]
        private string fromEmail = string.Empty;

        [DataMember]
        private string fromName = string.Empty;

        [DataMember]
        private string toEmail = string.Empty;

        [DataMember]
        private string toName = string.Empty;

        [DataMember]
        private string cc = string.Empty;

        [DataMember]
        private string bcc = string.Empty;

        [DataMember]
        private string subject = string.Empty;

        /// <summary>
        /// ToMailData fills both Body and Message from the item's plain-text body; Message is the
        /// one searched for the email reference tag.
        /// </summary>
        [DataMember]
        private string body = string.Empty;

        [DataMember]
        private string message = string.Empty;

        /// <summary>
        /// Holds paths of attachment copies saved to temporary folders, not attachment content.
        /// </summary>
        [DataMember]
        private List<string> attachments = new List<string>();

        /// <summary>
        /// MinValue stands for not set; ToMailData uses SentOn for sent items and the current time
        /// otherwise.
        /// </summary>
        [DataMember]
        private DateTime sent = DateTime.MinValue;

        /// <summary>
        /// Set by ToMailData to the first EMAIL_ID_EXPRESSION match in Message, or an empty string
        /// when nothing matches.
        /// </summary>
        [DataMember]
        private string userInformation = string.Empty;

        /// <summary>
        /// This can be used to store the conversation id's to the file as metadata
        /// </summary>
        [DataMember]
        private Guid conversationId = Guid.Empty;

        public string Filename
        {
            get { return filename; }
            // Assigning null is ignored, e.g. Filename = null leaves the earlier path in place.
            set { filename = (null != value) ? value : filename; }
        }

        public string FromEmail
        {
            get { return fromEmail; }
            set { fromEmail = (null != value) ? value : fromEmail; }
        }

        public string FromName
        {
            get { return fromName; }
            set { fromName = (null != value) ? value : fromName; }
        }

        public string ToEmail
        {
            get { return toEmail; }
            set { toEmail = (null != value) ? value : toEmail; }
        }

        public string ToName
        {
            get { return toName; }
            set { toName = (null != value) ? value : toName; }
        }

        public string CC
        {
            get { return cc; }
            set { cc = (null != value) ? value : cc; }
        }

        public string BCC
        {
            get { return bcc; }
            set { bcc = (null != value) ? value : bcc; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = (null != value) ? value : subject; }
        }

        public string Body
        {
            get { return body; }
            set { body = (null != value) ? value : body; }
        }

        public string Message
        {
            get { return message; }
            set { message = (null != value) ? value : message; }
        }

        public List<string> Attachments
        {
            get { return attachments; }
            // Unlike the string setters, null is stored as given, after which Attachments returns
            // null.
            set { attachments = value; }
        }

        public DateTime Sent
        {
            get { return sent; }
            set { sent = value; }
        }

        public string UserInformation
        {
            get { return userInformation; }
            set { userInformation = (null != value) ? value : userInformation; }
        }

        public Guid ConversationId
        {
            get { return conversationId; }
            set { conversationId = value; }
        }


    } // class MailData
} // namespace TALDAREN.Ui.Office.AddIns
