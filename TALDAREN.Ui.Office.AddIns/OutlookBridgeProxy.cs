/*
 * Implements the Outlook contract on the client side by forwarding every call to the ClientBase
 * channel. Each construction gets a fresh unsecured net.tcp binding and endpoint address from the
 * two static getters, which WordBridgeProxy also uses, so both add-ins reach the same endpoint. A
 * call blocks until the reply arrives, and a failure surfaces as the channel's communication or
 * fault exception.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// The Outlook add-in's client of the Desktop, over net.tcp at OutlookBridgeConstants.URI, or
    /// at the process variable of that name when the user-level one is not to be had.
    /// </summary>
    public class OutlookBridgeProxy : ClientBase<IOfficeOutlookBridge>, IOfficeOutlookBridge
    {
        public OutlookBridgeProxy()
            : base(BridgeBinding, BridgeAddress)
        {
        }

        internal static NetTcpBinding BridgeBinding
        {
            // SecurityMode.None turns off both transport and message security, so the service's
            // binding must use the same mode for the channel to open.
            get { return new NetTcpBinding(SecurityMode.None); }
        }

        internal static EndpointAddress BridgeAddress
        {
            // The ?? falls back to the environment variable only when URI is null; an empty URI is
            // not replaced.
            get { return new EndpointAddress(OutlookBridgeConstants.URI ?? Environment.GetEnvironmentVariable(OutlookBridgeConstants.URIENV)); }
        }

        public Dictionary<int, string> GetUsers() { return Channel.GetUsers(); }

        public Dictionary<int, string> GetRecentlyUsedCases() { return Channel.GetRecentlyUsedCases(); }

        public void SavePreferences(Dictionary<string, string> preferences) { Channel.SavePreferences(preferences); }

        public string GetConfigValue(string key) { return Channel.GetConfigValue(key); }

        public Dictionary<string, string> ReadPreferences() { return Channel.ReadPreferences(); }

        public List<Recommendation> GetRecommendations(List<MailData> mailData) { return Channel.GetRecommendations(mailData); }

        public List<Recommendation> GetDefaultRecommendations(List<MailData> mailData) { return Channel.GetDefaultRecommendations(mailData); }

        public Guid IsSequenceFiled(long sequenceId) { return Channel.IsSequenceFiled(sequenceId); }

        public Guid IsAlreadyFiled(List<Guid> conversationIds, long sequenceId) { return Channel.IsAlreadyFiled(conversationIds, sequenceId); }

        public RecommendationFilingResult AutoFileConversation(Guid conversationId, string filename, long sequenceId) { return Channel.AutoFileConversation(conversationId, filename, sequenceId); }

        public RecommendationFilingResult AutoFile(MailData mail, string infoId, string infoType) { return Channel.AutoFile(mail, infoId, infoType); }
    } // class OutlookBridgeProxy
} // namespace TALDAREN.Ui.Office.AddIns
