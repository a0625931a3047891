/*
 * Implements the Word contract on the client side, forwarding each call unchanged to the WCF
 * channel. It takes its binding and address from OutlookBridgeProxy's getters, so changing those
 * moves both add-ins.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// The Word add-in's client of the Desktop, at the same address as OutlookBridgeProxy.
    /// </summary>
    public class WordBridgeProxy : ClientBase<IOfficeWordBridge>, IOfficeWordBridge
    {
        /// <summary>
        /// Both getters build new objects on each access, so this proxy shares no binding instance
        /// with any Outlook proxy.
        /// </summary>
        public WordBridgeProxy()
            : base(OutlookBridgeProxy.BridgeBinding, OutlookBridgeProxy.BridgeAddress)
        {
        }

        public Dictionary<int, string> GetUsers() { return Channel.GetUsers(); }

        public Dictionary<int, string> GetRecentlyUsedCases() { return Channel.GetRecentlyUsedCases(); }

        public void SavePreferences(Dictionary<string, string> preferences) { Channel.SavePreferences(preferences); }

        public string GetConfigValue(string key) { return Channel.GetConfigValue(key); }

        public Dictionary<string, string> ReadPreferences() { return Channel.ReadPreferences(); }

        public List<Recommendation> GetRecommendations(string searchText) { return Channel.GetRecommendations(searchText); }

        public List<Recommendation> GetBestRecommendation(int matterId, int folderId) { return Channel.GetBestRecommendation(matterId, folderId); }

        /// <summary>
        /// After the call, path holds the value the Desktop returned, which may name a different
        /// file from the one passed in.
        /// </summary>
        public RecommendationFilingResult AcceptRecommendation(ref string path, Recommendation recommendation) { return Channel.AcceptRecommendation(ref path, recommendation); }
    } // class WordBridgeProxy
} // namespace TALDAREN.Ui.Office.AddIns
