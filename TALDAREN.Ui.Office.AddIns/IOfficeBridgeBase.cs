/*
 * Declares the WCF service contracts the Office add-ins call on the Desktop. A base contract
 * carries user, case, preference and configuration calls, and the Outlook and Word contracts each
 * add their own recommendation and filing operations. Every method is marked as an operation, so
 * its parameters and results travel serialized, which is why they are dictionaries, lists, Guids,
 * enums and data-contract types.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// What both add-ins ask of the Desktop.
    /// </summary>
    [ServiceContract]
    public interface IOfficeBridgeBase
    {
        [OperationContract]
        Dictionary<int, string> GetUsers();

        [OperationContract]
        Dictionary<int, string> GetRecentlyUsedCases();

        [OperationContract]
        void SavePreferences(Dictionary<string, string> preferences);

        [OperationContract]
        string GetConfigValue(string key);

        [OperationContract]
        Dictionary<string, string> ReadPreferences();
    } // interface IOfficeBridgeBase

    /// <summary>
    /// What the Outlook add-in asks of the Desktop.
    /// </summary>
    [ServiceContract]
    public interface IOfficeOutlookBridge : IOfficeBridgeBase
    {
        [OperationContract]
        List<Recommendation> GetRecommendations(List<MailData> mailData);

        [OperationContract]
        List<Recommendation> GetDefaultRecommendations(List<MailData> mailData);

        [OperationContract]
        System.Guid IsSequenceFiled(long sequenceId);

        [OperationContract]
        System.Guid IsAlreadyFiled(List<System.Guid> conversationIds, long sequenceId);

        [OperationContract]
        RecommendationFilingResult AutoFileConversation(System.Guid conversationId, string filename, long sequenceId);

        [OperationContract]
        RecommendationFilingResult AutoFile(MailData mail, string infoId, string infoType);
    } // interface IOfficeOutlookBridge

    /// <summary>
    /// What the Word add-in asks of the Desktop.
    /// </summary>
    [ServiceContract]
    public interface IOfficeWordBridge : IOfficeBridgeBase
    {
        /// <summary>
        /// Unlike the Outlook contract, which sends the mails' data, Word sends only search text.
        /// </summary>
        [OperationContract]
        List<Recommendation> GetRecommendations(string searchText);

        [OperationContract]
        List<Recommendation> GetBestRecommendation(int matterId, int folderId);

        /// <summary>
        /// Because path is ref, the reply carries a value back and overwrites the caller's variable
        /// with whatever the Desktop returns.
        /// </summary>
        [OperationContract]
        RecommendationFilingResult AcceptRecommendation(ref string path, Recommendation recommendation);
    } // interface IOfficeWordBridge
} // namespace TALDAREN.Ui.Office.AddIns
