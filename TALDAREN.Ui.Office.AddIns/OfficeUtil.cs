using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using TALDAREN.Ui.Office.AddIns.Forms;

namespace TALDAREN.Ui.Office.AddIns
{
  /// <summary>
  /// Provides utility methods for Office Add-Ins that interact with the practice management system.
  /// </summary>
  public class OfficeUtil
  {
    /// <summary>
    /// Determines whether to read preferences
    /// </summary>
    private static bool readPreferences = false;

    /// <summary>
    /// Gets the system user preferences.
    /// </summary>
    public static Dictionary<string, string> Preferences
    {
      // The first access loads from the bridge. A failed load leaves readPreferences false, so the
      // next access tries again.
      get
      {
        if(!OfficeUtil.readPreferences)
        {
          OfficeUtil.LoadPreferences();
        }

        return OfficeUtil.preferences;
      }
    }

    /// <summary>
    /// Loads the preferences that has been cached
    /// </summary>
    private static void LoadPreferences()
    {
      if(OfficeUtil.readPreferences)
      {
        return;
      }

      try
      {
        // An empty cache takes the bridge's preferences. Entries already written by this class
        // while the bridge could not be read, such as "archived", are kept over the bridge's.
        if(OfficeUtil.preferences == null || OfficeUtil.preferences.Count == 0)
        {
          OfficeUtil.preferences = new OutlookBridgeProxy().ReadPreferences();
        }
        else
        {
          foreach(KeyValuePair<string, string> entry in new OutlookBridgeProxy().ReadPreferences())
          {
            if(!OfficeUtil.preferences.ContainsKey(entry.Key))
            {
              OfficeUtil.preferences[entry.Key] = entry.Value;
            }
          }
        }

        // A missing "Namespace" key gives an empty string. A failed load sets null instead, and
        // PropertyNamespace reports both as empty.
        OfficeUtil.propertyNamespace = OfficeUtil.preferences.ContainsKey("Namespace") ? OfficeUtil.preferences["Namespace"] : string.Empty;

        // Set only after a full success, so an exception above leaves loading to be retried.
        OfficeUtil.readPreferences = true;
      }
      catch(Exception)
      {
        OfficeUtil.propertyNamespace = null;
      }
    }

    /// <summary>
    /// The cached system preferences
    /// </summary>
    private static Dictionary<string, string> preferences = new Dictionary<string, string>();
    
    /// <summary>
    /// The property namespace
    /// </summary>
    private static string propertyNamespace = null;

    /// <summary>
    /// Gets or sets the property namespace
    /// </summary>
    public static string PropertyNamespace
    {
      // Never returns null, even after a failed load.
      get { return OfficeUtil.propertyNamespace ?? string.Empty; }
      set { OfficeUtil.propertyNamespace = value; }
    }

    /// <summary>
    /// Files the specified document using the unified auto selection process
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <param name="documentName">The name of the document.</param>
    /// <param name="matterid">The matter identifier .</param>
    /// <param name="folderid">The folder identifier.</param>
    /// <param name="rename">Indicates whether to rename the file or not.</param>
    /// <returns>The filing result.</returns>
    public static RecommendationFilingResult File(ref string filename, string documentName, int matterid, int folderid, bool rename)
    {
      // A missing file returns Cancelled without showing any dialog.
      if(!System.IO.File.Exists(filename))
      {
        return RecommendationFilingResult.Cancelled;
      }

      try
      {
        using FileDetailsForm form = new FileDetailsForm();

        // The archive flag is on only when "archived" matches "True" ignoring case. A missing key
        // or any other value turns it off.
        form.Archive = OfficeUtil.Preferences.ContainsKey("archived") && string.Compare(OfficeUtil.Preferences["archived"], bool.TrueString, true) == 0;
        form.Bridge = new WordBridgeProxy();
        form.Filenames = new Dictionary<string, string> { { filename, documentName } };
        form.StartPosition = FormStartPosition.CenterParent;
        form.SetMatterAndFolder(matterid, folderid);
        form.ShowDialog();

        // Abort and Cancel both count as Cancelled. Any other non-OK result is reported as
        // ManuallyFiled below.
        if(form.DialogResult == DialogResult.Abort || form.DialogResult == DialogResult.Cancel)
        {
          return RecommendationFilingResult.Cancelled;
        }

        matterid = form.Recommendation.Id;
        // bool's string form ("True"/"False") is what the check above compares against, so the
        // choice survives to the next dialog.
        OfficeUtil.preferences["archived"] = System.Convert.ToString(form.Archive);

        // filename ends up as the last uploaded entry. With nothing uploaded it stays unchanged.
        foreach(string forig in form.Uploaded)
        {
          filename = forig;
        }

        return form.DialogResult == DialogResult.OK ? RecommendationFilingResult.Filed : RecommendationFilingResult.ManuallyFiled;
      }
      catch(Exception ex)
      {
        // Exceptions are shown to the user and reported as ManuallyFiled, not Cancelled.
        MessageBox.Show(ex.Message);
      }

      return RecommendationFilingResult.ManuallyFiled;
    }

    /// <summary>
    /// Files the specified document using the unified auto selection process
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <param name="documentName">The name of the document.</param>
    /// <param name="matterNumber">The matter number.</param>
    /// <param name="rename">Indicates whether to rename the file or not.</param>
    /// <param name="matterid">The matter identifier out value.</param>
    /// <returns>The filing result.</returns>
    public static RecommendationFilingResult File(ref string filename, string documentName, string matterNumber, bool rename, out int matterid)
    {
      // Stays -1 when the file is missing, the dialog is cancelled, or an exception is thrown
      // before the recommendation is read.
      matterid = -1;

      if(!System.IO.File.Exists(filename))
      {
        return RecommendationFilingResult.Cancelled;
      }

      try
      {
        using FileDetailsForm form = new FileDetailsForm();

        form.Archive = OfficeUtil.Preferences.ContainsKey("archived") && string.Compare(OfficeUtil.Preferences["archived"], bool.TrueString, true) == 0;
        form.Bridge = new WordBridgeProxy();
        form.Filenames = new Dictionary<string, string> { { filename, documentName } };

        // The form's search text is only set when a matter number is given.
        if(!string.IsNullOrEmpty(matterNumber))
        {
          form.SearchText = matterNumber;
        }

        form.StartPosition = FormStartPosition.CenterParent;
        form.ShowDialog();

        if(form.DialogResult == DialogResult.Abort || form.DialogResult == DialogResult.Cancel)
        {
          return RecommendationFilingResult.Cancelled;
        }

        matterid = form.Recommendation.Id;
        OfficeUtil.preferences["archived"] = System.Convert.ToString(form.Archive);

        foreach(string forig in form.Uploaded)
        {
          filename = forig;
        }

        return form.DialogResult == DialogResult.OK ? RecommendationFilingResult.Filed : RecommendationFilingResult.ManuallyFiled;
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex.Message);
      }

      return RecommendationFilingResult.ManuallyFiled;
    }

    /// <summary>
    /// Files the specified file mail item.
    /// </summary>
    /// <param name="fileItem">The file mail item.</param>
    /// <param name="allowChanges">Indicates whether to allow changes.</param>
    /// <param name="properties">The requested properties.</param>
    /// <param name="conversationId">The conversation identifier.</param>
    /// <param name="isNewConversation">if set to <c>true</c> [is new conversation].</param>
    /// <param name="finder">The item finder.</param>
    /// <param name="toEmails">The email list of the new mail</param>
    /// <param name="senderAddress">The senders email address</param>
    /// <returns>Whether the file was successful.</returns>
    public static bool File(FileMailItem fileItem, bool allowChanges, ref Dictionary<string, string> properties, Guid conversationId, bool isNewConversation, IItemFinder finder, string toEmails, string senderAddress = "")
    {
      List<string> excludeAttachments = new List<string>();

      try 
      {
        // The ignore list is a ';'-separated config value. Any failure reading it is taken to mean
        // the desktop is not running, and filing stops before a dialog opens.
        excludeAttachments = new List<string>(new OutlookBridgeProxy().GetConfigValue("taldaren.outlook.ignore.attachments").Split(new char[] { ';' }));
      }
      catch (Exception)
      {
        MessageBox.Show("The desktop does not appear to be running. Please launch the desktop before attempting to file emails.");
        return false;
      }

      try
      {
        int mailInfoID = -1;

        if (properties != null && properties.ContainsKey("MailInfoSourceID"))
        {
          // An unparsable value leaves mailInfoID at 0, not -1, because TryParse zeroes its out
          // value on failure.
          Int32.TryParse(properties["MailInfoSourceID"], out mailInfoID);
        }

        using FileDetailsForm form = new FileDetailsForm();

        form.Bridge = new OutlookBridgeProxy();
        form.Finder = finder;
        form.ExcludeAttachments = excludeAttachments;
        form.FileMailItems = new List<FileMailItem> { fileItem };
        form.StartPosition = FormStartPosition.CenterParent;
        form.AllowChanges = allowChanges;
        form.Archive = OfficeUtil.Preferences.ContainsKey("archived") && string.Compare(OfficeUtil.Preferences["archived"], bool.TrueString, true) == 0;
        form.PerformFile = false;
        form.IsNewConversation = isNewConversation;
        form.MailSourceInfoId = mailInfoID;
        form.PromptOnError = false;
        form.ConversationId = conversationId;

        bool defaultSearchEnabled = false;

        // A missing or unparsable setting leaves the default search off.
        Boolean.TryParse(form.Bridge.GetConfigValue("taldaren.outlook.default.search.enabled"), out defaultSearchEnabled);

        if (defaultSearchEnabled)
        {
          //Create valid list of email addresses
          var validEmails = toEmails.Split(';').Where(e => e.Contains("@"));
          toEmails = String.Join(";", validEmails);

          // Perform a search through client matters with the 'to' recipients for a new conversation and search with the sender of the email for a reply or forward
          if (isNewConversation && toEmails != "")
          {
            form.SearchClientMatters(toEmails);
          }
          else if (!isNewConversation && senderAddress != "" && senderAddress.Contains("@"))
          {
            form.SearchClientMatters(senderAddress);
          }
        }

        form.ShowDialog();

        if(form.DialogResult == DialogResult.Abort || form.DialogResult == DialogResult.Cancel)
        {
          return false;
        }

        // The archive choice is stored even if the form then returns no properties.
        OfficeUtil.preferences["archived"] = System.Convert.ToString(form.Archive);
      
        Dictionary<string, string> props = form.Properties;
      
        // Registration below uses the conversation id as left by the form, not the one passed in.
        conversationId = form.ConversationId;

        // No properties from the form clears the caller's dictionary and reports failure.
        if(props == null)
        {
          properties = null;
          return false;
        }

        if(properties == null)
        {
          properties = new Dictionary<string,string>();
        }

        // Merges into the caller's dictionary. Form values overwrite matching keys, and other keys
        // are kept.
        foreach(string key in props.Keys)
        {
          properties[key] = props[key];
        }

        if (form.Recommendation != null)
        {
          // Written after the merge, so it wins over any RecommendationID the form returned.
          properties["RecommendationID"] = form.Recommendation.Id.ToString();
        }

        // An empty id means there is no conversation to register.
        if(conversationId != Guid.Empty)
        {
          MailItemUtil.RegisterConversation(conversationId, properties);
        }

        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Files the email messages using the unified auto selection process.
    /// </summary>
    /// <param name="fileMailItems">The file mail items.</param>
    /// <param name="recommendations">The selected recommendations.</param>
    /// <param name="archive">Whether to archive.</param>
    /// <param name="finder">The finder.</param>
    /// <param name="senderAddress">The email address of the email's sender</param>
    /// <returns>The filing result.</returns>
    public static RecommendationFilingResult File(List<FileMailItem> fileMailItems, ref Dictionary<FileMailItem, Recommendation> recommendations, ref bool archive, IItemFinder finder, string senderAddress = "")
    {
      // No items returns ManuallyFiled rather than Cancelled.
      if(fileMailItems == null || fileMailItems.Count == 0)
      {
        return RecommendationFilingResult.ManuallyFiled;
      }

      try
      {
        using FileDetailsForm form = new FileDetailsForm();

        form.Finder = finder;
        form.Bridge = new OutlookBridgeProxy();
        form.FileMailItems = fileMailItems;
        // Here the archive flag comes from the caller, not from the stored preference.
        form.Archive = archive;
        bool defaultSearchEnabled = false;

        Boolean.TryParse(form.Bridge.GetConfigValue("taldaren.outlook.default.search.enabled"), out defaultSearchEnabled);

        if (defaultSearchEnabled && senderAddress != "" && senderAddress.Contains("@"))
        {
          form.SearchClientMatters(senderAddress);
        }

        form.StartPosition = FormStartPosition.CenterParent;
        form.ShowDialog();

        if(form.DialogResult == DialogResult.Abort || form.DialogResult == DialogResult.Cancel)
        {
          return RecommendationFilingResult.Cancelled;
        }

        // The ref outputs change only when the dialog is not cancelled.
        recommendations = form.FiledRecommendations;
        archive = form.Archive;

        OfficeUtil.preferences["archived"] = System.Convert.ToString(archive);

        return form.DialogResult == DialogResult.OK ? RecommendationFilingResult.Filed : RecommendationFilingResult.ManuallyFiled;
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex.Message);
      }

      return RecommendationFilingResult.ManuallyFiled;
    }

    /// <summary>
    /// Performs auto filing on the specified conversation identifier.
    /// </summary>
    /// <param name="conversationId">The conversation identifier.</param>
    /// <param name="filename">The filename.</param>
    /// <param name="sequenceId">The sequence identifier.</param>
    /// <param name="displayConnectionError">Whether to show a connection failed error on failure.</param>
    /// <returns>True if the email is filed successfully, otherwise false.</returns>
    public static bool AutoFile(Guid conversationId, string filename, long sequenceId, bool displayConnectionError = true)
    {
      try
      {
        // Any result other than Filed, including ManuallyFiled, is reported as false.
        return new OutlookBridgeProxy().AutoFileConversation(conversationId, filename, sequenceId) == RecommendationFilingResult.Filed;
      }
      catch(Exception ex)
      {
        // With displayConnectionError off, a bridge failure just returns false.
        if (displayConnectionError)
        {
          MessageBox.Show(ex.Message);
        }
      }

      return false;
    }

    /// <summary>
    /// Performs auto filing on the mail data.
    /// </summary>
    /// <param name="mail">The mail data.</param>
    /// <param name="infoId">The Info Id.</param>
    /// <param name="infoType">The Info Type.</param>
    /// <returns>The <see cref="RecommendationFilingResult"/></returns>
    public static RecommendationFilingResult AutoFile(MailData mail, string infoId, string infoType)
    {
      if (mail == null)
      {
        // A null mail is reported as ManuallyFiled without calling the bridge.
        return RecommendationFilingResult.ManuallyFiled;
      }

      try
      {
        return new OutlookBridgeProxy().AutoFile(mail, infoId, infoType);
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex.Message);
      }

      return RecommendationFilingResult.ManuallyFiled;
    }
  }//End of class OfficeUtil.
}//End of namespace TALDAREN.Ui.Office.AddIns.
