/*
 * Helpers that turn Outlook mail items into MailData and files, and keep per-conversation state in
 * folders on disk instead of a database. Each conversation is a folder named by its Guid under
 * ConversationDirectory, holding a Guid.xml property file written by RegisterConversation and read
 * by ReadConversationProperties, plus numbered sequence subfolders filled by
 * CreateConversationSequence and CreateConversationSequenceAttachment. Sequence numbers come from
 * hashing the sender address with the sent time, so the sender's copy and received copies of one
 * message map to the same number. SetConversation writes a "[domain:guid]" tag into outgoing
 * bodies and ReadConversationIds recovers the ids from any text. Names pass through
 * FixValidCharacters and GetValidFileName before files are written.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using AddInLogger = TALDARENOfficeBridgeLibrary.AddInLogger;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml;

namespace TALDAREN.Ui.Office.AddIns
{
    public class MailItemUtil
    {
        /// <summary>
        /// http://schemas.microsoft.com/mapi/proptag/0x39FE001E
        /// </summary>
        public const string PR_SMTP_ADDRESS = @"http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        public static readonly string EVOLVE_PLATFORM = "Evolve";

        public enum OutlookBodyFormat
        {
            HTML = 0,
            Plain = 1
        }

        public static string ConversationDirectory
        {
            get
            {
                // Rooted in the roaming application data folder; the folder is created on first
                // access, so callers never get a path that does not exist.
                string path = string.Format(@"{0}\Documatics\Conversations", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// This is a bit of a hack for now since there is no facility
        /// for dir-->file.
        /// </summary>
        public static List<string> PendingConversations
        {
            // For each conversation folder, lists one file per numeric subfolder in ascending
            // number order, conversations following the order GetDirectories returns. Example:
            // subfolders "30" and "7" give the file from "7" first, then the one from "30".
            get
            {
                List<string> filenames = new List<string>();
                foreach (string conversationDir in Directory.GetDirectories(ConversationDirectory))
                {
                    Dictionary<long, string> sequenceFile = new Dictionary<long, string>();
                    foreach (string seqDir in Directory.GetDirectories(conversationDir))
                    {
                        long seq = 0;
                        // A subfolder name that is not a number leaves seq at 0.
                        long.TryParse(Path.GetFileName(seqDir), out seq);
                        foreach (string file in Directory.GetFiles(seqDir))
                        {
                            // GetFiles does not recurse, so files under a sequence folder's
                            // Attachments subfolder are not listed; when a folder holds several
                            // files, or two folders map to one number, the last one written to the
                            // key wins.
                            sequenceFile[seq] = file;
                        }
                    }
                    List<long> seqIds = new List<long>(sequenceFile.Keys);
                    seqIds.Sort();
                    foreach (long seqId in seqIds)
                    {
                        filenames.Add(sequenceFile[seqId]);
                    }
                }
                return filenames;
            }
        }

        /// <summary>
        /// Return new conversation directories which have no stored
        /// sequences.
        /// </summary>
        public static List<string> EmptyConversations
        {
            get
            {
                List<string> filenames = new List<string>();
                foreach (string conversationDir in Directory.GetDirectories(ConversationDirectory))
                {
                    // Conversation not done early
                    string[] files = Directory.GetFiles(conversationDir);
                    // Exactly one file and no subfolders means only the property file exists and
                    // no sequence was stored yet; that file's path is returned.
                    if (1 == files.Length && 0 == Directory.GetDirectories(conversationDir).Length)
                    {
                        filenames.Add(files[0]);
                    }
                }
                return filenames;
            }
        }

        /// <summary>
        /// This is kind of hacky, but we need to put the reference
        /// in the body so that Outlook will keep it with IMAP.  Might
        /// as well use it for other stuff too.
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string SetConversation(string body, OutlookBodyFormat format, string message, string domain, Guid conversationId)
        {
            // HTML bodies get the message right after the opening body tag and the tag just before
            // the closing one; plain bodies get the message prepended and the tag appended after a
            // blank line. Example: plain body "Hi", message "Note: ", domain "d", id g gives
            // "Note: Hi\n\n[d:g]". An empty conversationId adds no tag in either format.
            if (OutlookBodyFormat.HTML == format)
            {
                // "\r\n" is replaced first so a Windows line break becomes a single <br> with no
                // stray carriage return.
                message = message.Replace("\r\n", "<br>");
                message = message.Replace("\n", "<br>");
                int idx = body.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase);
                // With no opening body tag the message is not inserted in HTML mode.
                if (-1 != idx)
                {
                    int end = body.IndexOf(">", idx);
                    if (false == string.IsNullOrEmpty(message))
                    {
                        body = body.Insert(end + 1, message);
                    }
                }
                if (Guid.Empty != conversationId)
                {
                    // This may be hidden by Outlook, so insert near
                    // the ending body tag if possible.
                    idx = body.IndexOf("</body", StringComparison.CurrentCultureIgnoreCase);
                    if (-1 == idx)
                    {
                        // Without a closing body tag the tag is placed before the last character
                        // of the body.
                        idx = body.Length - 1;
                    }
                    // Outlook has problems preserving this invisible tag across certain
                    // protocols, so make it explicit.
                    string ref_div = string.Format(@"<p class=MsoNormal><span style='font-size:7.0pt;font-family:""Arial"",""sans-serif""color:#e1e1e1;mso-themecolor:text1;mso-themetint:128;mso-style-textfill-fill-color:#7F7F7F;mso-style-textfill-fill-themecolor:text1;mso-style-textfill-fill-alpha:100.0%;mso-style-textfill-fill-colortransforms:""lumm=50000 lumo=50000"";mso-fareast-language:EN-GB'>[{0}:{1}]<o:p></o:p></span></p>", domain, conversationId);
                    body = body.Insert(idx, ref_div);
                }
                return body;
            }
            else
            {
                // Kind of hacky, but works.
                body = string.Format("{0}{1}", message, body);
                if (Guid.Empty != conversationId)
                {
                    body = string.Format("{0}\n\n[{1}:{2}]", body, domain, conversationId);
                }
                return body;
            }
        }

        /// <summary>
        /// Retries the save once after 250 ms when the first attempt throws
        /// UnauthorizedAccessException; a second failure, or any other exception, reaches the
        /// caller.
        /// </summary>
        private static void TrySaveConversationFile(XmlDocument xmlDoc, string propertyFilename)
        {
            try
            {
                xmlDoc.Save(propertyFilename);
            }
            catch (UnauthorizedAccessException uae)
            {
                AddInLogger.Logger.Error("First attempt to save conversation file failed", uae);
                System.Threading.Thread.Sleep(250);
                xmlDoc.Save(propertyFilename);
            }
        }
        public static void RegisterConversation(Guid conversationId, Dictionary<string, string> properties)
        {
            // Any existing property file is deleted and rewritten from scratch as a <properties>
            // root with one <property key="…" value="…"/> element per entry. Example:
            // {"AutoSaveMail": "True"} gives <property key="AutoSaveMail" value="True" />.
            string conversationDir = string.Format(@"{0}\{1}", ConversationDirectory, conversationId);
            if (!Directory.Exists(conversationDir))
            {
                Directory.CreateDirectory(conversationDir);
            }
            string propertyFilename = string.Format(@"{0}\{1}.xml", conversationDir, conversationId);
            if (File.Exists(propertyFilename))
            {
                File.Delete(propertyFilename);
            }
            XmlDocument xmlDoc = new XmlDocument();

            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement xmlRoot = xmlDoc.CreateElement("properties");
            xmlDoc.AppendChild(xmlRoot);
            // The declaration is inserted before the root so it ends up first in the saved file.
            xmlDoc.InsertBefore(xmldecl, xmlRoot);
            foreach (string key in properties.Keys)
            {
                XmlElement xmlEl = xmlDoc.CreateElement("property");

                XmlAttribute xmlKey = xmlDoc.CreateAttribute("key");
                xmlKey.Value = key;
                xmlEl.Attributes.Append(xmlKey);

                XmlAttribute xmlValue = xmlDoc.CreateAttribute("value");
                xmlValue.Value = properties[key];
                xmlEl.Attributes.Append(xmlValue);

                xmlRoot.AppendChild(xmlEl);
            }
            TrySaveConversationFile(xmlDoc, propertyFilename);
            AddInLogger.Logger.InfoFormat("RegisterConversation saved conversation {0}", propertyFilename);
        }

        /// <summary>
        /// Read stored conversation data; we don't want to build a db right now.
        /// </summary>
        /// <param name="conversationId"></param>
        public static Dictionary<string, string> ReadConversationProperties(Guid conversationId)
        {
            // Creates the conversation folder even when only reading; returns null when no
            // property file exists, otherwise a dictionary with case-insensitive keys.
            string conversationDir = string.Format(@"{0}\{1}", ConversationDirectory, conversationId);
            if (!Directory.Exists(conversationDir))
            {
                Directory.CreateDirectory(conversationDir);
            }
            string propertyFilename = string.Format(@"{0}\{1}.xml", conversationDir, conversationId);
            if (!File.Exists(propertyFilename))
            {
                return null;
            }

            Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(propertyFilename);
            foreach (XmlNode xmlNode in xmlDoc.DocumentElement)
            {
                // Only property elements are read; other child nodes are skipped, and a repeated
                // key keeps its last value.
                if ("property" == xmlNode.Name)
                {
                    properties[xmlNode.Attributes["key"].Value] = xmlNode.Attributes["value"].Value;
                }
            }
            return properties;
        }

        /// <summary>
        /// True as soon as the folder exists, even if it holds only sequence folders;
        /// IsConversationFilename checks for the property file itself.
        /// </summary>
        public static bool IsConversation(Guid conversationId)
        {
            // Store info file separately to stop clash w/ sequence data
            return Directory.Exists(string.Format(@"{0}\{1}", ConversationDirectory, conversationId));
        }

        public static bool IsConversationFilename(Guid conversationId)
        {
            // Store info file separately to stop clash w/ sequence data
            return File.Exists(string.Format(@"{0}\{1}\{1}.xml", ConversationDirectory, conversationId));
        }

        /// <summary>
        /// Copies the file to &lt;conversation&gt;\&lt;sequence&gt;\&lt;name&gt;, creating folders
        /// as needed. An existing destination is left as it is, and true is returned whenever
        /// nothing throws.
        /// </summary>
        public static bool CreateConversationSequence(Guid conversationId, string filename, long sequence)
        {
            string conversationDir = string.Format(@"{0}\{1}", ConversationDirectory, conversationId);
            if (!Directory.Exists(conversationDir))
            {
                Directory.CreateDirectory(conversationDir);
            }
            string seqDir = string.Format(@"{0}\{1}", conversationDir, sequence);
            if (!Directory.Exists(seqDir))
            {
                Directory.CreateDirectory(seqDir);
            }

            // Shortens the name so the sequence folder path plus name stays within 255 characters.
            String validFilename = GetValidFileName(seqDir.Length, Path.GetFileName(filename));

            string destFilename = string.Format(@"{0}\{1}", seqDir, validFilename);
            if (!File.Exists(destFilename))
            {
                File.Copy(filename, destFilename);
            }
            AddInLogger.Logger.InfoFormat("CreateConversationSequence created {0}", destFilename);
            return true;
        }

        public static bool CreateConversationSequenceAttachment(Guid conversationId, string attachment, long sequence)
        {
            string conversationDir = string.Format(@"{0}\{1}", ConversationDirectory, conversationId);
            if (!Directory.Exists(conversationDir))
            {
                Directory.CreateDirectory(conversationDir);
            }
            // Attachments go under the sequence folder's Attachments subfolder, each in its own
            // new Guid folder so same-named attachments do not overwrite each other.
            string seqDir = string.Format(@"{0}\{1}\Attachments", conversationDir, sequence);
            if (!Directory.Exists(seqDir))
            {
                Directory.CreateDirectory(seqDir);
            }
            // The Guid folder is appended before the length check, so the check covers the full
            // destination folder path.
            seqDir = string.Format(@"{0}\{1}", seqDir, Guid.NewGuid());
            String validFilename = GetValidFileName(seqDir.Length, Path.GetFileName(attachment));

            string destFilename = Path.Combine(seqDir, validFilename);
            if (!Directory.Exists(seqDir))
            {
                Directory.CreateDirectory(seqDir);
            }
            if (!File.Exists(destFilename))
            {
                File.Copy(attachment, destFilename);
            }

            return true;
        }


        public static List<Guid> ReadConversationIds(string value)
        {
            // Null reads as empty text and yields an empty list.
            if (null == value)
            {
                value = string.Empty;
            }

            // Grab all ":<guid>" id's and collect the distinct conversation ids.
            List<Guid> conversationIds = new List<Guid>();
            // Matches a colon followed by an 8-4-4-4-12 hex GUID, ignoring case, with a 30-second
            // match timeout. Example: "[d:g1] … [d:g1] [d:g2]" yields g1 then g2, duplicates
            // dropped in first-seen order.
            Regex rx = new Regex(":[a-f0-9]{8}(?:-[a-f0-9]{4}){3}-[a-f0-9]{12}", RegexOptions.IgnoreCase, new TimeSpan(0, 0, 30));
            MatchCollection mc = rx.Matches(value);
            foreach (Match m in mc)
            {
                Guid gid = Guid.Empty;
                // Substring(1) drops the leading colon before parsing.
                if (Guid.TryParse(m.Value.Substring(1), out gid))
                {
                    if (!conversationIds.Contains(gid))
                    {
                        conversationIds.Add(gid);
                    }
                }
            }
            return conversationIds;
        }

        /// <summary>
        /// Get a mostly unuque sequence id that is consistent across
        /// recipients so that received messages can be matched to originals.
        /// </summary>
        /// <param name="mailItem"></param>
        /// <returns></returns>
        public static long ToConversationSequenceId(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            // Seeds the hash with "senderSMTP:SentOnTicks", values every copy of a message shares;
            // a null item gives 0.
            if (null == mailItem)
            {
                return 0;
            }
            AddInLogger.Logger.InfoFormat("SentDate is {0} for {1}", mailItem.SentOn, mailItem.Subject);
            string data = string.Format("{0}:{1}", GetSenderEmailAddress(mailItem), mailItem.SentOn.Ticks);
            AddInLogger.Logger.DebugFormat("Sequence data {0}", data);
            return ToConversationSequenceId(data);
        }

        /// <summary>
        /// Builds the same "address:ticks" string from FromEmail and Sent, so it matches the
        /// MailItem overload only when those two values equal the item's sender address and SentOn.
        /// </summary>
        public static long ToConversationSequenceId(MailData mailData)
        {
            if (null == mailData)
            {
                return 0;
            }
            AddInLogger.Logger.InfoFormat("SentDate is {0} for {1}", mailData.Sent, mailData.Subject);
            string data = string.Format("{0}:{1}", mailData.FromEmail, mailData.Sent.Ticks);
            AddInLogger.Logger.DebugFormat("Sequence data {0}", data);
            return ToConversationSequenceId(data);
        }


        /// <summary>
        /// Hashes the UTF-16 bytes with SHA-256 and XORs the 8-byte slices at offsets 0, 8 and 24
        /// into one long, which may be negative. Null or empty data returns 0, the same value the
        /// other overloads return for null input.
        /// </summary>
        public static long ToConversationSequenceId(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return 0;
            }

            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(data);
            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(bytes);

            long conversationSequenceId1 = BitConverter.ToInt64(hash, 0);
            long conversationSequenceId2 = BitConverter.ToInt64(hash, 8);
            long conversationSequenceId3 = BitConverter.ToInt64(hash, 24);
            return conversationSequenceId1 ^ conversationSequenceId2 ^ conversationSequenceId3;
        }

        /// <summary>
        /// Maps a recommendation to the property set that RegisterConversation stores: folder id,
        /// type "Folder", optional reference, AutoSaveMail always "True", the archive flag and
        /// AttentionOf joined by ";". Example: AttentionOf [3, 7] gives "3;7". Folder must be
        /// non-null.
        /// </summary>
        public static Dictionary<string, string> ToConversationProperties(Recommendation recommendation, bool archive)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            properties["MailInfoId"] = Convert.ToString(recommendation.Folder.Id);
            properties["MailInfoType"] = "Folder";
            if (recommendation.Information.ContainsKey("Reference"))
            {
                properties["MailInfoRef"] = recommendation.Information["Reference"];
            }
            properties["AutoSaveMail"] = bool.TrueString;
            properties["MailInfoArchive"] = Convert.ToString(archive);
            properties["AttentionOf"] = String.Join(";", recommendation.AttentionOf.ToArray());
            return properties;
        }

        /// <summary>
        /// Reads back only MailInfoId and MailInfoRef; other keys are ignored. Null properties give
        /// a default Recommendation with Id -1 and no Folder.
        /// </summary>
        public static Recommendation ToConversationRecommendation(Dictionary<string, string> properties)
        {
            Recommendation recommendation = new Recommendation();
            if (null == properties)
            {
                return recommendation;
            }
            if (properties.ContainsKey("MailInfoId"))
            {
                int i = -1;
                // A MailInfoId that is not an integer leaves Folder null and Id at -1.
                if (int.TryParse(properties["MailInfoId"], out i))
                {
                    recommendation.Folder = new Folder();
                    // Id and Folder.Id both receive the parsed value.
                    recommendation.Id = recommendation.Folder.Id = i;
                }
            }
            if (properties.ContainsKey("MailInfoRef"))
            {
                if (null == recommendation.Information)
                {
                    recommendation.Information = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                }
                recommendation.Information["Reference"] = properties["MailInfoRef"];
            }
            return recommendation;
        }

        /// <summary>
        /// Saves the item first if it has no EntryID, builds a temporary .msg path, fills the
        /// fields, saves attachments, then writes the message with SaveAs and stamps the file times
        /// with Sent. Any exception is logged and rethrown.
        /// </summary>
        public static MailData ToMailData(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            MailData mailData = new MailData();
            try
            {
                // Make fresh copy to always save HTML content
                if (null == mailItem.EntryID)
                {
                    mailItem.Save();
                }

                // The subject, or the sender name when the subject is empty, is stripped of
                // invalid characters; "Email" is used when nothing is left, then ".msg" is added.
                string subjectName = FixValidCharacters((String.IsNullOrEmpty(mailItem.Subject)) ? mailItem.SenderName : mailItem.Subject);
                if (String.IsNullOrEmpty(subjectName)) // in case that fixing characters has rendered all meaningful characters
                    subjectName = "Email";
                subjectName = string.Format("{0}.msg", subjectName);
                // A new Guid folder per message keeps identical subjects apart; the trailing
                // backslash lets Filename be built by plain concatenation.
                string temporaryDirectory = string.Format(@"{0}\{1}\", Path.GetTempPath(), Guid.NewGuid());

                subjectName = GetValidFileName(temporaryDirectory.Length, subjectName);

                mailData.Filename = string.Format(@"{0}{1}", temporaryDirectory, subjectName);

                Directory.CreateDirectory(Path.GetDirectoryName(mailData.Filename));

                mailData.FromEmail = GetSenderEmailAddress(mailItem);
                mailData.FromName = GetFromDisplayName(mailItem);
                mailData.ToEmail = GetRecipientEmails(mailItem);
                mailData.ToName = GetRecipientNames(mailItem.Recipients);
                mailData.CC = GetCC(mailItem);
                mailData.BCC = GetBCC(mailItem);
                mailData.Subject = GetSubject(mailItem);
                mailData.Message = GetBody(mailItem);
                mailData.Body = GetBody(mailItem);

                mailData.Attachments = ToMailDataAttachments(mailItem);
                // Unsent items take the current time, which also becomes the file's creation and
                // write time.
                mailData.Sent = (mailItem.Sent) ? mailItem.SentOn : DateTime.Now;
                // Keeps the first whole reference-tag match from Message, or an empty string.
                mailData.UserInformation = new Regex(OutlookBridgeConstants.EMAIL_ID_EXPRESSION, RegexOptions.Singleline | RegexOptions.IgnoreCase, new TimeSpan(0, 0, 30)).Match(mailData.Message).Value;
                mailItem.SaveAs(mailData.Filename, Type.Missing);
                File.SetCreationTime(mailData.Filename, mailData.Sent);
                File.SetLastWriteTime(mailData.Filename, mailData.Sent);
                return mailData;
            }
            catch (Exception exception)
            {
                AddInLogger.Logger.Error(exception);
                throw;
            }
        }

        public static string GetSubject(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return mailItem.Subject;
        }

        public static string GetBody(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return mailItem.Body;
        }

        public static string GetSenderEmailAddress(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            string emailAddress = "";

            // Exchange senders have no SMTP address on the item, so it is looked up through the
            // Exchange user. Any other address type, or an Exchange entry that is no user (such as a
            // distribution list), gives an empty string.
            if (mailItem.SenderEmailType == "SMTP")
            {
                return mailItem.SenderEmailAddress;
            }
            else if (mailItem.SenderEmailType == "EX")
            {
                Microsoft.Office.Interop.Outlook.Application ol = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.AddressEntry sender = ol.GetNamespace("MAPI").CreateRecipient(mailItem.SenderEmailAddress).AddressEntry;
                Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser = sender.GetExchangeUser();
                if (exchangeUser != null)
                {
                    emailAddress = exchangeUser.PrimarySmtpAddress;
                }
            }

            return emailAddress;
        }

        public static string GetCC(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return mailItem.CC;
        }

        public static string GetBCC(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return mailItem.BCC;
        }

        public static string GetFromDisplayName(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return mailItem.SenderName;
        }

        /// <summary>
        /// Reads SMTP addresses of at most 8 recipients, joins them with ";" and always appends ";"
        /// plus the overflow text. Example: 10 recipients give eight addresses, ";" and " + 2
        /// others"; no recipients give ";".
        /// </summary>
        public static string GetRecipientEmails(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            List<string> recipients = new List<string>();
            Microsoft.Office.Interop.Outlook.Recipients recips = mailItem.Recipients;
            string others = string.Empty;
            int limit = 8;
            int trace = 0;
            foreach (Microsoft.Office.Interop.Outlook.Recipient r in recips)
            {
                // The check runs when the ninth recipient is reached, so exactly 8 recipients
                // produce no overflow text.
                if (trace >= limit)
                {
                    //Identify 'others'.
                    others = String.Format(" + {0} others", (recips.Count - trace));
                    break;
                }
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = r.PropertyAccessor;
                // A property value that is not a string becomes null, which joins as an empty
                // entry.
                string smtp = pa.GetProperty(PR_SMTP_ADDRESS) as string;
                recipients.Add(smtp);
                trace++;
            }
            return string.Join(";", recipients) + ";" + others;
        }


        /// <summary>
        /// Joins up to 8 display names with "; " and adds " + N others" after that separator when
        /// more exist. Example: 10 names give the first eight, "; " and " + 2 others".
        /// </summary>
        public static string GetRecipientNames(Microsoft.Office.Interop.Outlook.Recipients recipients)
        {
            bool first = true;
            StringBuilder builder = new StringBuilder();
            System.Collections.IEnumerator enumerator = recipients.GetEnumerator();
            int limit = 8;
            // While quoted is false the quote trimming never runs.
            bool quoted = false; // change to true if you want to add quotes around each name
            int trace = 0;
            while (enumerator.MoveNext())
            {
                if (!first)
                {
                    builder.Append("; ");
                }
                string name = ((Microsoft.Office.Interop.Outlook.Recipient)enumerator.Current).Name;
                if (quoted)
                {
                    // Remove any existing quotes (e.g. may be in first name)
                    name = name.Trim('\'');
                }

                if (trace >= limit)
                {
                    //Identify 'others'.
                    string others = String.Format(" + {0} others", (recipients.Count - trace));
                    builder.Append(others);
                    break;
                }
                builder.Append(name);
                trace++;
                first = false;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Saves each attachment into its own new Guid temporary folder and returns the saved
        /// paths. Attachments whose cleaned display name is empty are skipped, a failing attachment
        /// is logged and skipped, and every attachment COM object is released in finally, skipped
        /// ones included.
        /// </summary>
        public static List<string> ToMailDataAttachments(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            List<string> filenames = new List<string>();
            if ((null == mailItem) || (null == mailItem.Attachments))
            {
                return filenames;
            }
            foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in mailItem.Attachments)
            {
                try
                {
                    string fileExtension = Path.GetExtension(attachment.FileName);
                    string fileDisplayName = attachment.DisplayName;
                    fileDisplayName = FixValidCharacters(fileDisplayName);
                    string displayExtension = Path.GetExtension(fileDisplayName);
                    if (string.IsNullOrEmpty(fileDisplayName))
                    {
                        continue;
                    }
                    // Embedded messages keep their .msg extension
                    if (0 == string.Compare(fileExtension, ".msg", true) && 0 != string.Compare(displayExtension, ".msg", true))
                    {
                        fileDisplayName += ".msg";
                    }
                    string temporaryDirectory = string.Format(@"{0}{1}", Path.GetTempPath(), Guid.NewGuid());

                    fileDisplayName = GetValidFileName(temporaryDirectory.Length, fileDisplayName);

                    string filename = string.Format(@"{0}\{1}", temporaryDirectory, fileDisplayName);

                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                    attachment.SaveAsFile(filename);
                    filenames.Add(filename);
                }
                catch (Exception exception)
                {
                    AddInLogger.Logger.Error(exception);
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(attachment);
                }
            }
            return filenames;
        }
        /// <summary>
        /// Like the one-argument overload, but renames attachments using "newName|oldName" entries:
        /// when the part after the bar equals the display name, ignoring case, the part before it
        /// is used. Example: "Report.pdf|scan001.pdf" saves scan001.pdf as Report.pdf.
        /// </summary>
        public static List<string> ToMailDataAttachments(Microsoft.Office.Interop.Outlook.MailItem mailItem, List<string> newAttachmentNames)
        {
            List<string> filenames = new List<string>();
            if ((null == mailItem) || (null == mailItem.Attachments))
            {
                return filenames;
            }
            int newAttachmentsCount = 0;
            foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in mailItem.Attachments)
            {
                try
                {
                    string fileDisplayName = attachment.DisplayName;
                    // Renaming is looked up only while fewer attachments have been processed than
                    // there are entries in the list.
                    if (newAttachmentsCount < newAttachmentNames.Count)
                    {
                        foreach (string nameData in newAttachmentNames)
                        {
                            String[] nameDataArray = nameData.Split('|');

                            if (0 == string.Compare(nameDataArray[1], fileDisplayName, true))
                            {
                                fileDisplayName = nameDataArray[0];
                            }
                        }
                    }

                    // The finally block below counts this attachment too.
                    if (string.IsNullOrEmpty(fileDisplayName))
                    {
                        continue;
                    }

                    // Removes only these characters, a narrower set than FixValidCharacters uses.
                    string[] invalidCharacters = new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" };

                    foreach (string invalid in invalidCharacters)
                    {
                        fileDisplayName = fileDisplayName.Replace(invalid, string.Empty);
                    }
                    string temporaryDirectory = string.Format(@"{0}{1}", Path.GetTempPath(), Guid.NewGuid());

                    fileDisplayName = GetValidFileName(temporaryDirectory.Length, fileDisplayName);

                    string filename = string.Format(@"{0}\{1}", temporaryDirectory, fileDisplayName);

                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                    attachment.SaveAsFile(filename);
                    filenames.Add(filename);
                }
                catch (Exception exception)
                {
                    AddInLogger.Logger.Error(exception);
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(attachment);
                    // Counted in finally, so skipped and failed attachments also advance the
                    // count.
                    newAttachmentsCount++;
                }

            }
            return filenames;
        }

        // If the directoryName.Length + fileName.Length is > than 255 the File.Exists method will return false
        // Therefore the documentname needs to be truncated
        public static string GetValidFileName(int pathLength, string documentName)
        {
            // Returns the name unchanged when pathLength plus its length is at most 255; otherwise
            // it cuts the base name by the excess plus 2 and puts ".." before the extension.
            // Example: path 200, name of 70 characters with a 66-character base and ".txt": excess
            // 15, keep 49 characters, result 49 + 2 + 4 = 55, total 255.
            int docNameLength = pathLength + documentName.Length;

            if (docNameLength <= 255)
            {
                return documentName;
            }

            int difference = docNameLength - 255;

            int ellipsisLength = 2;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(documentName.Substring(0, (Path.GetFileNameWithoutExtension(documentName).Length - difference) - ellipsisLength));
            stringBuilder.Append("..");
            stringBuilder.Append(Path.GetExtension(documentName));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Removes every occurrence of each invalid file-name or path character and of the listed
        /// ones; null or empty input gives an empty string. Example: "Re: Q1?" becomes "Re Q1".
        /// </summary>
        public static string FixValidCharacters(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }

            List<char> invalid = new List<char>();

            invalid.AddRange(Path.GetInvalidFileNameChars());
            invalid.AddRange(Path.GetInvalidPathChars());
            invalid.AddRange(new char[] { '\\', '/', ':', '*', '?', '<', '>', '|' });

            foreach (char c in invalid)
            {
                int i = filename.IndexOf(c);
                while (-1 != i)
                {
                    filename = filename.Remove(i, 1);
                    i = filename.IndexOf(c);
                }
            }
            return filename;
        }
    }// class MailItemUtil
}
