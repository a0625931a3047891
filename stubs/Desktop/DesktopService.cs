// Stand-in for the Desktop's side of the bridge: one service object answering both add-ins from the
// matters, users and settings of a data file, filing copies into a store folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace TALDAREN.Ui.Office.AddIns.Desktop
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class DesktopService : IOfficeOutlookBridge, IOfficeWordBridge
    {
        private class Matter
        {
            public int Id;
            public string Client;
            public string ClientEmail;
            public string Name;
            public string Number;
            public List<Folder> Folders = new List<Folder>();
        }

        private readonly List<Matter> matters = new List<Matter>();
        private readonly Dictionary<int, string> users = new Dictionary<int, string>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string store;
        private Dictionary<string, string> preferences = new Dictionary<string, string>();
        private readonly Dictionary<long, Guid> sequences = new Dictionary<long, Guid>();
        private readonly List<int> recentlyUsed = new List<int>();

        public DesktopService(string dataFile, string store)
        {
            this.store = store;
            XmlDocument data = new XmlDocument();
            data.Load(dataFile);
            foreach (XmlElement setting in data.SelectNodes("/desktop/settings/setting"))
            {
                settings[setting.GetAttribute("key")] = setting.GetAttribute("value");
            }
            foreach (XmlElement user in data.SelectNodes("/desktop/users/user"))
            {
                users[int.Parse(user.GetAttribute("id"))] = user.GetAttribute("name");
            }
            foreach (XmlElement element in data.SelectNodes("/desktop/matters/matter"))
            {
                Matter matter = new Matter
                {
                    Id = int.Parse(element.GetAttribute("id")),
                    Client = element.GetAttribute("client"),
                    ClientEmail = element.GetAttribute("clientEmail"),
                    Name = element.GetAttribute("name"),
                    Number = element.GetAttribute("number"),
                    Folders = ReadFolders(element)
                };
                matters.Add(matter);
            }
        }

        /// <summary>
        /// Hosts the service at the address, both contracts on one binding.
        /// </summary>
        public static ServiceHost Host(DesktopService service, string address)
        {
            ServiceHost host = new ServiceHost(service);
            // The add-ins open a session for each call and leave it open, as the Desktop's clients
            // do. Mono's defaults (ten sessions, sixteen calls) would soon hold every further call,
            // and each open session keeps a pool thread waiting on its socket, so the pool must
            // start new threads at once.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000, MaxConcurrentInstances = 1000 });
            System.Threading.ThreadPool.SetMaxThreads(1000, 1000);
            System.Threading.ThreadPool.SetMinThreads(1000, 1000);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            host.AddServiceEndpoint(typeof(IOfficeOutlookBridge), binding, address);
            host.AddServiceEndpoint(typeof(IOfficeWordBridge), binding, address);
            host.Open();
            // Both contracts hold the base contract's actions, and Mono answers none of them
            // while two endpoints match equally; the priority lets one endpoint take them.
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in dispatcher.Endpoints)
                {
                    endpoint.FilterPriority = (endpoint.ContractName == "IOfficeWordBridge") ? 1 : 0;
                }
            }
            return host;
        }

        private static List<Folder> ReadFolders(XmlElement parent)
        {
            List<Folder> folders = new List<Folder>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == "folder")
                {
                    folders.Add(new Folder { Id = int.Parse(element.GetAttribute("id")), Name = element.GetAttribute("name"), Children = ReadFolders(element) });
                }
            }
            return folders;
        }

        /// <summary>
        /// The names from the top folder down to the folder with the id, or null when the tree
        /// lacks it.
        /// </summary>
        private static List<string> FolderPath(List<Folder> folders, int folderId)
        {
            foreach (Folder folder in folders)
            {
                List<string> path = (folder.Id == folderId) ? new List<string>() : FolderPath(folder.Children, folderId);
                if (path != null)
                {
                    path.Insert(0, folder.Name);
                    return path;
                }
            }
            return null;
        }

        private static Folder FindFolder(List<Folder> folders, int folderId)
        {
            foreach (Folder folder in folders)
            {
                Folder found = (folder.Id == folderId) ? folder : FindFolder(folder.Children, folderId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// "ID:n" finds matter n; any other text the matters whose client, name or number holds it.
        /// </summary>
        private IEnumerable<Matter> Search(string text)
        {
            int id;
            if (text.StartsWith("ID:", StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(text.Substring(3), out id) ? matters.Where(m => m.Id == id) : Enumerable.Empty<Matter>();
            }
            return matters.Where(m => new[] { m.Client, m.Name, m.Number }.Any(value => value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static Recommendation ToRecommendation(Matter matter, int folderId)
        {
            Recommendation recommendation = new Recommendation();
            recommendation.Id = matter.Id;
            recommendation.Information["Client"] = matter.Client;
            recommendation.Information["Name"] = matter.Name;
            recommendation.Information["Reference"] = matter.Number;
            recommendation.Folders = matter.Folders;
            recommendation.Folder = FindFolder(matter.Folders, folderId) ?? matter.Folders.FirstOrDefault();
            return recommendation;
        }

        /// <summary>
        /// The add-in's paths may hold backslashes, which are no separators on Mono.
        /// </summary>
        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Copies the file into the store under the matter number and the folder's path; null when
        /// no matter holds the folder.
        /// </summary>
        private string FileInto(int folderId, string filename)
        {
            foreach (Matter matter in matters)
            {
                List<string> path = FolderPath(matter.Folders, folderId);
                if (path != null)
                {
                    path.Insert(0, matter.Number);
                    path.Insert(0, store);
                    string directory = Path.Combine(path.ToArray());
                    Directory.CreateDirectory(directory);
                    string copy = Path.Combine(directory, Path.GetFileName(LocalPath(filename)));
                    File.Copy(filename, copy, true);
                    recentlyUsed.Remove(matter.Id);
                    recentlyUsed.Insert(0, matter.Id);
                    return copy;
                }
            }
            return null;
        }

        public Dictionary<int, string> GetUsers()
        {
            return users;
        }

        public Dictionary<int, string> GetRecentlyUsedCases()
        {
            lock (this)
            {
                Dictionary<int, string> cases = new Dictionary<int, string>();
                foreach (int id in recentlyUsed)
                {
                    Matter matter = matters.First(m => m.Id == id);
                    cases[id] = string.Format("{0} - {1}", matter.Number, matter.Name);
                }
                return cases;
            }
        }

        public void SavePreferences(Dictionary<string, string> preferences)
        {
            lock (this)
            {
                this.preferences = new Dictionary<string, string>(preferences);
            }
        }

        public string GetConfigValue(string key)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : string.Empty;
        }

        public Dictionary<string, string> ReadPreferences()
        {
            lock (this)
            {
                return new Dictionary<string, string>(preferences);
            }
        }

        public List<Recommendation> GetRecommendations(List<MailData> mailData)
        {
            return mailData.SelectMany(mail => Search(mail.UserInformation)).Distinct().Select(m => ToRecommendation(m, -1)).ToList();
        }

        /// <summary>
        /// Each mail's UserInformation holds ';'-separated addresses, matched to client emails.
        /// </summary>
        public List<Recommendation> GetDefaultRecommendations(List<MailData> mailData)
        {
            HashSet<string> addresses = new HashSet<string>(mailData.SelectMany(mail => mail.UserInformation.Split(';')).Select(a => a.Trim()), StringComparer.OrdinalIgnoreCase);
            return matters.Where(m => addresses.Contains(m.ClientEmail)).Select(m => ToRecommendation(m, -1)).ToList();
        }

        public Guid IsSequenceFiled(long sequenceId)
        {
            lock (this)
            {
                Guid conversationId;
                return sequences.TryGetValue(sequenceId, out conversationId) ? conversationId : Guid.Empty;
            }
        }

        /// <summary>
        /// The conversation filed with this sequence when it is one of the given ones, else the
        /// first given conversation with anything filed.
        /// </summary>
        public Guid IsAlreadyFiled(List<Guid> conversationIds, long sequenceId)
        {
            lock (this)
            {
                Guid conversationId;
                if (sequences.TryGetValue(sequenceId, out conversationId) && conversationIds.Contains(conversationId))
                {
                    return conversationId;
                }
                return conversationIds.FirstOrDefault(id => sequences.ContainsValue(id));
            }
        }

        /// <summary>
        /// Files into the folder of the conversation's MailInfoId, with the attachments stored for
        /// the sequence beside the file (in its folder's "Attachments"), and records the sequence.
        /// </summary>
        public RecommendationFilingResult AutoFileConversation(Guid conversationId, string filename, long sequenceId)
        {
            Recommendation recommendation = MailItemUtil.ToConversationRecommendation(MailItemUtil.ReadConversationProperties(conversationId));
            lock (this)
            {
                if (recommendation.Folder == null || FileInto(recommendation.Folder.Id, filename) == null)
                {
                    return RecommendationFilingResult.ManuallyFiled;
                }
                string attachments = Path.Combine(Path.GetDirectoryName(LocalPath(filename)), "Attachments");
                if (Directory.Exists(attachments))
                {
                    foreach (string attachment in Directory.GetFiles(attachments, "*", SearchOption.AllDirectories))
                    {
                        FileInto(recommendation.Folder.Id, attachment);
                    }
                }
                sequences[sequenceId] = conversationId;
                return RecommendationFilingResult.Filed;
            }
        }

        public RecommendationFilingResult AutoFile(MailData mail, string infoId, string infoType)
        {
            int folderId;
            lock (this)
            {
                if (infoType != "Folder" || !int.TryParse(infoId, out folderId) || FileInto(folderId, mail.Filename) == null)
                {
                    return RecommendationFilingResult.ManuallyFiled;
                }
                return RecommendationFilingResult.Filed;
            }
        }

        public List<Recommendation> GetRecommendations(string searchText)
        {
            return Search(searchText).Select(m => ToRecommendation(m, -1)).ToList();
        }

        public List<Recommendation> GetBestRecommendation(int matterId, int folderId)
        {
            return matters.Where(m => m.Id == matterId).Select(m => ToRecommendation(m, folderId)).ToList();
        }

        /// <summary>
        /// Files the document into the recommendation's matter and folder; path becomes the copy.
        /// </summary>
        public RecommendationFilingResult AcceptRecommendation(ref string path, Recommendation recommendation)
        {
            lock (this)
            {
                Matter matter = matters.FirstOrDefault(m => m.Id == recommendation.Id);
                if (matter == null || recommendation.Folder == null || FolderPath(matter.Folders, recommendation.Folder.Id) == null)
                {
                    return RecommendationFilingResult.ManuallyFiled;
                }
                path = FileInto(recommendation.Folder.Id, path);
                return RecommendationFilingResult.Filed;
            }
        }
    } // class DesktopService
} // namespace TALDAREN.Ui.Office.AddIns.Desktop
