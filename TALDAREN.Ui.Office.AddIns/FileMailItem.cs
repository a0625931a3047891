/*
 * Pairs an Outlook mail item's EntryID with the MailData taken from it; the one-argument
 * constructor builds that data through MailItemUtil.ToMailData, which also writes the message to a
 * temporary .msg file.
 */
using Microsoft.Office.Interop.Outlook;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// This stores all the local email data
    /// </summary>
    public class FileMailItem
    {
        private MailData mailData;

        public string MailItemEntryId
        {
            get;
            private set;
        }

        public MailData MailData
        {
            get { return mailData; }
        }

        public FileMailItem() { }

        public FileMailItem(MailItem mailItem)
            : this(mailItem, MailItemUtil.ToMailData(mailItem))
        {
        }

        public FileMailItem(MailItem mailItem, MailData mailData)
        {
            this.mailData = mailData;
            // Only the id is kept, not the item. In the one-argument path ToMailData has already
            // run and has saved any item that lacked an EntryID.
            MailItemEntryId = mailItem.EntryID;
        }


    } // class FileMailItem
} // namespace TALDAREN.Ui.Office.AddIns
