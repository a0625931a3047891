/*
 * Builds sample Outlook mails and checks what capturing them yields: the saved message file with
 * its name, time stamp and attachments, and the sender and recipient fields of MailData. NewMail
 * is also where the filing tests get their mails. Every file it attaches is made by
 * TestEnvironment.NewFile in a folder of its own, so names repeated across tests don't collide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// Capturing an email from the Outlook stand-in.
    /// </summary>
    public class MailCaptureTests
    {
        /// <summary>
        /// Every mail gets the same SMTP sender, so only the subject, the attachments and later
        /// changes tell mails apart. Each attachment is a fresh file whose text is "content of "
        /// plus its name.
        /// </summary>
        public static MailItemClass NewMail(string subject, params string[] attachments)
        {
            MailItemClass mail = new MailItemClass { Subject = subject, SenderName = "Alex Client", SenderEmailType = "SMTP", SenderEmailAddress = "accounts@harbour.example", Body = "Please see attached." };
            foreach (string attachment in attachments)
            {
                mail.Attachments.Add(TestEnvironment.NewFile(attachment, "content of " + attachment));
            }
            return mail;
        }

        [Fact]
        public void CapturedMailIsSavedWithItsAttachmentsAndRecipients()
        {
            MailItemClass mail = NewMail("Offer: final?", "offer.pdf");
            // The last argument is the display name. It holds characters a file name can't take,
            // and the saved copy is expected under that name cleaned, not under the source file's
            // name.
            mail.Attachments.Add(TestEnvironment.NewFile("plan.txt", "plan"), Type.Missing, Type.Missing, "Plan: v2?.txt");
            mail.Recipients.Add("Sam Patel", "sam@firm.example");
            mail.Recipients.Add("Alex Morgan", "alex@firm.example");
            mail.Recipients.Add("Jo Bloggs", "jo@firm.example");
            mail.SentOn = new DateTime(2026, 5, 6, 7, 8, 9);

            FileMailItem item = new FileMailItem(mail);

            MailData data = item.MailData;
            Assert.Equal(mail.EntryID, item.MailItemEntryId);
            // The ':' and '?' are dropped from the subject, so "Offer: final?" becomes "Offer
            // final" plus ".msg". The text inside the file still carries the subject unchanged.
            Assert.Equal("Offer final.msg", Path.GetFileName(data.Filename));
            Assert.Contains("Subject: Offer: final?", File.ReadAllText(data.Filename));
            // The saved file's last-write time is set to the mail's send time.
            Assert.Equal(mail.SentOn, File.GetLastWriteTime(data.Filename));
            Assert.Equal(mail.SentOn, data.Sent);
            Assert.Equal(new[] { "offer.pdf", "Plan v2.txt" }, data.Attachments.ConvertAll(path => Path.GetFileName(path)));
            Assert.Equal("plan", File.ReadAllText(data.Attachments[1]));
            // Each address is followed by a semicolon, the last one included. Names are joined by
            // "; " with nothing after the last.
            Assert.Equal("sam@firm.example;alex@firm.example;jo@firm.example;", data.ToEmail);
            Assert.Equal("Sam Patel; Alex Morgan; Jo Bloggs", data.ToName);
            Assert.Equal("accounts@harbour.example", data.FromEmail);
        }

        [Fact]
        public void MoreThanEightRecipientsAreCountedAsOthers()
        {
            MailItemClass mail = NewMail("Circular");
            // Eleven recipients: eight are listed and the other 11 - 8 = 3 are summed up.
            for (int n = 1; n <= 11; ++n)
            {
                mail.Recipients.Add("R" + n, string.Format("r{0}@firm.example", n));
            }

            MailData data = MailItemUtil.ToMailData(mail);

            Assert.Equal("r1@firm.example;r2@firm.example;r3@firm.example;r4@firm.example;r5@firm.example;r6@firm.example;r7@firm.example;r8@firm.example; + 3 others", data.ToEmail);
            // The name list keeps its trailing "; " before the summary, which is why two spaces
            // come before "+".
            Assert.Equal("R1; R2; R3; R4; R5; R6; R7; R8;  + 3 others", data.ToName);
        }

        [Fact]
        public void ExchangeSenderIsResolvedThroughTheAddressBook()
        {
            // Maps the Exchange address to an SMTP address in the static address book. The "EX"
            // sender type below makes capture look it up instead of using the address as it is.
            NameSpace.AddressBook["/o=Firm/cn=Recipients/cn=sam"] = "sam@firm.example";
            MailItemClass mail = NewMail(string.Empty);
            mail.SenderName = "Sam Patel";
            mail.SenderEmailType = "EX";
            mail.SenderEmailAddress = "/o=Firm/cn=Recipients/cn=sam";

            MailData data = MailItemUtil.ToMailData(mail);

            Assert.Equal("sam@firm.example", data.FromEmail);
            // With an empty subject, the file is named after the sender's display name.
            Assert.Equal("Sam Patel.msg", Path.GetFileName(data.Filename));
            mail.SenderEmailAddress = "/o=Firm/cn=Recipients/cn=nobody";
            // An Exchange address that isn't in the book gives an empty FromEmail, not the raw
            // address.
            Assert.Equal(string.Empty, MailItemUtil.ToMailData(mail).FromEmail);
        }

        [Fact]
        public void AttachmentsAreSavedUnderTheirNewNames()
        {
            MailItemClass mail = NewMail("Contract", "draft.docx", "notes.txt");

            // Each entry is "new name|attachment name". "DRAFT.docx" still finds draft.docx, so
            // the match ignores case, and the new name is cleaned the same way as a subject.
            List<string> files = MailItemUtil.ToMailDataAttachments(mail, new List<string> { "Signed: contract.docx|DRAFT.docx", "notes.txt|notes.txt" });

            Assert.Equal(new[] { "Signed contract.docx", "notes.txt" }, files.ConvertAll(path => Path.GetFileName(path)));
            Assert.Equal("content of draft.docx", File.ReadAllText(files[0]));
        }
    }
}
