// Stand-in for Outlook itself: a small in-memory Outlook holding mail items, their recipients,
// attachments and user properties, an item store by EntryID and an address book for Exchange
// senders. What the library releases (the item found by EntryID, each enumerated attachment and
// each added property) is handed out as a COM object so that Marshal.ReleaseComObject works.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace();
        }
    }

    public class NameSpace
    {
        private static readonly Dictionary<string, MailItemClass> items = new Dictionary<string, MailItemClass>();

        /// <summary>
        /// Exchange addresses of the address book and the SMTP address of each.
        /// </summary>
        public static readonly Dictionary<string, string> AddressBook = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public object GetItemFromID(string EntryIDItem, [Optional] object EntryIDStore)
        {
            lock (items)
            {
                MailItemClass item;
                if (!items.TryGetValue(EntryIDItem, out item))
                {
                    throw new COMException("The item could not be found.");
                }
                return ComObject.Wrap(item);
            }
        }

        public Recipient CreateRecipient(string RecipientName)
        {
            return new RecipientClass(RecipientName, RecipientName);
        }

        internal static void Store(MailItemClass item)
        {
            lock (items)
            {
                items[item.EntryID] = item;
            }
        }
    }

    /// <summary>
    /// The empty COM class that the stand-in's objects are wrapped in.
    /// </summary>
    [ComImport, Guid("d7039e15-642f-4f98-ab98-591a9cb81493")]
    internal class ComObjectClass
    {
    }

    internal static class ComObject
    {
        internal static object Wrap(object item)
        {
            return Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(item), typeof(ComObjectClass));
        }
    }

    [ComVisible(true)]
    public class MailItemClass : MailItem
    {
        private string body = string.Empty;
        private string htmlBody = string.Empty;
        private DateTime sentOn = new DateTime(4501, 1, 1);
        private readonly RecipientsClass recipients = new RecipientsClass();
        private readonly AttachmentsClass attachments = new AttachmentsClass();
        private readonly ItemPropertiesClass itemProperties = new ItemPropertiesClass();

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailType { get; set; }
        public string SenderEmailAddress { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public bool Sent { get; private set; }

        public string Body
        {
            get { return body; }
            set { body = value ?? string.Empty; }
        }

        /// <summary>
        /// As in Outlook, setting the HTML body also sets the plain body to its text.
        /// </summary>
        public string HTMLBody
        {
            get { return htmlBody; }
            set
            {
                htmlBody = value ?? string.Empty;
                body = Regex.Replace(htmlBody, "<[^>]*>", string.Empty);
            }
        }

        /// <summary>
        /// Setting it marks the item as sent; an unsent item has Outlook's "none" date.
        /// </summary>
        public DateTime SentOn
        {
            get { return sentOn; }
            set { sentOn = value; Sent = true; }
        }

        public Recipients Recipients { get { return recipients; } }
        public Attachments Attachments { get { return attachments; } }
        public ItemProperties ItemProperties { get { return itemProperties; } }

        public void Save()
        {
            if (string.IsNullOrEmpty(EntryID))
            {
                EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            }
            NameSpace.Store(this);
        }

        /// <summary>
        /// Writes the item as plain text: its headers, then the body in use.
        /// </summary>
        public void SaveAs(string Path, [Optional] object Type)
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat("From: {0} <{1}>\r\n", SenderName, SenderEmailAddress);
            text.AppendFormat("To: {0}\r\n", string.Join("; ", recipients.Names));
            text.AppendFormat("CC: {0}\r\n", CC);
            text.AppendFormat("Subject: {0}\r\n", Subject);
            if (Sent)
            {
                text.AppendFormat("Sent: {0:R}\r\n", SentOn);
            }
            text.AppendFormat("Attachments: {0}\r\n\r\n", string.Join("; ", attachments.Names));
            text.Append((BodyFormat == OlBodyFormat.olFormatHTML || BodyFormat == OlBodyFormat.olFormatRichText) ? HTMLBody : Body);
            File.WriteAllText(Path, text.ToString());
        }
    }

    [ComVisible(true)]
    public class RecipientsClass : Recipients
    {
        private readonly List<Recipient> recipients = new List<Recipient>();

        public int Count { get { return recipients.Count; } }

        internal IEnumerable<string> Names
        {
            get { foreach (Recipient r in recipients) yield return r.Name; }
        }

        public Recipient Add(string Name, string SmtpAddress)
        {
            Recipient recipient = new RecipientClass(Name, SmtpAddress);
            recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator()
        {
            return recipients.GetEnumerator();
        }
    }

    [ComVisible(true)]
    public class RecipientClass : Recipient, PropertyAccessor, AddressEntry
    {
        private readonly string address;

        public RecipientClass(string name, string address)
        {
            Name = name;
            this.address = address;
        }

        public string Name { get; private set; }
        public PropertyAccessor PropertyAccessor { get { return this; } }
        public AddressEntry AddressEntry { get { return this; } }

        /// <summary>
        /// Only the SMTP address property is known.
        /// </summary>
        public object GetProperty(string SchemaName)
        {
            if (SchemaName != "http://schemas.microsoft.com/mapi/proptag/0x39FE001E")
            {
                throw new COMException(string.Format("The property \"{0}\" is unknown.", SchemaName));
            }
            return address;
        }

        /// <summary>
        /// Null when the address book does not hold the address, as Outlook gives for a non-Exchange
        /// entry.
        /// </summary>
        public ExchangeUser GetExchangeUser()
        {
            string smtp;
            return NameSpace.AddressBook.TryGetValue(address, out smtp) ? new ExchangeUserClass(smtp) : null;
        }
    }

    [ComVisible(true)]
    public class ExchangeUserClass : ExchangeUser
    {
        public ExchangeUserClass(string primarySmtpAddress)
        {
            PrimarySmtpAddress = primarySmtpAddress;
        }

        public string PrimarySmtpAddress { get; private set; }
    }

    [ComVisible(true)]
    public class AttachmentsClass : Attachments
    {
        private readonly List<AttachmentClass> attachments = new List<AttachmentClass>();

        internal IEnumerable<string> Names
        {
            get { foreach (AttachmentClass a in attachments) yield return a.DisplayName; }
        }

        /// <summary>
        /// Source is the path of a file; DisplayName defaults to its name.
        /// </summary>
        public Attachment Add(object Source, [Optional] object Type, [Optional] object Position, [Optional] object DisplayName)
        {
            string path = (string)Source;
            AttachmentClass attachment = new AttachmentClass(path, (DisplayName as string) ?? System.IO.Path.GetFileName(path));
            attachments.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Each attachment comes as a COM object, which the caller releases.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (AttachmentClass attachment in attachments.ToArray())
            {
                yield return ComObject.Wrap(attachment);
            }
        }
    }

    [ComVisible(true)]
    public class AttachmentClass : Attachment
    {
        private readonly string source;

        public AttachmentClass(string source, string displayName)
        {
            this.source = source;
            DisplayName = displayName;
        }

        public string FileName { get { return Path.GetFileName(source); } }
        public string DisplayName { get; private set; }

        public void SaveAsFile(string Path)
        {
            File.Copy(source, Path, true);
        }
    }

    [ComVisible(true)]
    public class ItemPropertiesClass : ItemProperties
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The property comes as a COM object, which the caller releases; its value is kept on the
        /// item.
        /// </summary>
        public ItemProperty Add(string Name, OlUserPropertyType Type, [Optional] object AddToFolderFields, [Optional] object DisplayFormat)
        {
            Values[Name] = null;
            return (ItemProperty)ComObject.Wrap(new ItemPropertyClass(this, Name));
        }
    }

    [ComVisible(true)]
    public class ItemPropertyClass : ItemProperty
    {
        private readonly ItemPropertiesClass owner;

        public ItemPropertyClass(ItemPropertiesClass owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return owner.Values[Name]; }
            set { owner.Values[Name] = value; }
        }
    }
}
