// Plays the Outlook add-in's part: captures stand-in mails, files them through the dialog, then
// auto-files each pending conversation item and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using TALDAREN.Ui.Office.AddIns;

namespace FileEmail
{
    public static class Program
    {
        /// <summary>
        /// The add-in's finder: Outlook's item by EntryID.
        /// </summary>
        private class NameSpaceFinder : IItemFinder
        {
            public object GetItem(string entryId)
            {
                // Opens a new Outlook Application and its MAPI namespace on every lookup, then
                // resolves the EntryID there.
                return new Application().GetNamespace("MAPI").GetItemFromID(entryId);
            }
        }

        /// <summary>
        /// Arguments: the files to attach to the first mail.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            MailItemClass offer = new MailItemClass { Subject = "Lease offer", SenderName = "Harbour Holdings", SenderEmailType = "SMTP", SenderEmailAddress = "accounts@harbour.example", Body = "Please find our offer attached.", SentOn = DateTime.Now.AddHours(-2) };
            offer.Recipients.Add("Alex Morgan", "alex@firm.example");
            // Each argument is made absolute against the current directory before it is attached,
            // so relative command-line paths still resolve.
            foreach (string attachment in args)
            {
                offer.Attachments.Add(Path.GetFullPath(attachment));
            }
            // The reply swaps the offer's sender and recipient and is sent one hour later.
            MailItemClass reply = new MailItemClass { Subject = "Re: Lease offer", SenderName = "Alex Morgan", SenderEmailType = "SMTP", SenderEmailAddress = "alex@firm.example", Body = "Thank you, we will review it.", SentOn = DateTime.Now.AddHours(-1) };
            reply.Recipients.Add("Harbour Holdings", "accounts@harbour.example");

            List<FileMailItem> items = new List<FileMailItem> { new FileMailItem(offer), new FileMailItem(reply) };
            // This is passed by ref and may come back still null, hence the null check before
            // printing.
            Dictionary<FileMailItem, Recommendation> recommendations = null;
            bool archive = false;
            // The offer's sender address goes in as the last argument, next to the finder that
            // maps EntryIDs to Outlook items.
            RecommendationFilingResult result = OfficeUtil.File(items, ref recommendations, ref archive, new NameSpaceFinder(), offer.SenderEmailAddress);
            Console.WriteLine("Filing: {0}", result);
            if (recommendations != null)
            {
                foreach (KeyValuePair<FileMailItem, Recommendation> filed in recommendations)
                {
                    Console.WriteLine("  {0} -> matter {1} ({2}), folder {3}", filed.Key.MailData.Subject, filed.Value.Id, filed.Value.Information["Reference"], filed.Value.Folder.Name);
                }
            }

            foreach (string pending in MailItemUtil.PendingConversations)
            {
                string sequenceDirectory = Path.GetDirectoryName(pending);
                // A pending path is read as conversation GUID folder, then sequence folder, then
                // file. For .../{guid}/42/mail.msg, the grandparent folder gives the Guid and the
                // parent gives 42. Any other layout makes new Guid or long.Parse throw, which ends
                // the loop.
                Guid conversationId = new Guid(Path.GetFileName(Path.GetDirectoryName(sequenceDirectory)));
                long sequenceId = long.Parse(Path.GetFileName(sequenceDirectory));
                Console.WriteLine("Auto-filing {0}: {1}", Path.GetFileName(pending), OfficeUtil.AutoFile(conversationId, pending, sequenceId) ? "filed" : "not filed");
            }
        }
    }
}
