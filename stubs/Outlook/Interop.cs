// Stand-in for the Outlook interop types that the library and its caller use, with only the
// members they call. The implementations are the in-memory Outlook in StandIn.cs.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }

    public enum OlUserPropertyType
    {
        olText = 1
    }

    [ComImport, Guid("e489b9e3-62e5-4e64-92f8-755856db0597"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        string SenderName { get; set; }
        string SenderEmailType { get; set; }
        string SenderEmailAddress { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        bool Sent { get; }
        DateTime SentOn { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        ItemProperties ItemProperties { get; }
        void Save();
        void SaveAs(string Path, [Optional] object Type);
    }

    [ComImport, Guid("2500336c-d2fa-417c-b5d0-aa299c643a07"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Recipients : IEnumerable
    {
        int Count { get; }
        /// <summary>
        /// This stub's Add takes a name and an SMTP address, unlike Outlook's Recipients.Add, which
        /// takes a single string that Outlook then resolves.
        /// </summary>
        Recipient Add(string Name, string SmtpAddress);
    }

    [ComImport, Guid("4f20716e-b22b-41ab-9bd9-ec98811df9ac"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Recipient
    {
        string Name { get; }
        PropertyAccessor PropertyAccessor { get; }
        AddressEntry AddressEntry { get; }
    }

    [ComImport, Guid("75f1e5ba-5621-4f6e-9862-07a33b7392b4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
    }

    [ComImport, Guid("40596729-275f-40d0-8a00-32a93f4737e2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface AddressEntry
    {
        ExchangeUser GetExchangeUser();
    }

    [ComImport, Guid("c37aadd2-7ea9-4859-b396-3008c83052e6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    [ComImport, Guid("3cc66937-bfb7-4443-9253-860b53d8526c"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Attachments : IEnumerable
    {
        Attachment Add(object Source, [Optional] object Type, [Optional] object Position, [Optional] object DisplayName);
    }

    [ComImport, Guid("f480c012-d707-465f-919f-6b9719e93a8e"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Attachment
    {
        string FileName { get; }
        string DisplayName { get; }
        void SaveAsFile(string Path);
    }

    [ComImport, Guid("6eac9f39-a7ee-4d71-89ca-f9c2860a3114"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ItemProperties
    {
        ItemProperty Add(string Name, OlUserPropertyType Type, [Optional] object AddToFolderFields, [Optional] object DisplayFormat);
    }

    [ComImport, Guid("307404d2-55f8-4590-87b8-f18b7f8d6198"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ItemProperty
    {
        object Value { get; set; }
    }
}
