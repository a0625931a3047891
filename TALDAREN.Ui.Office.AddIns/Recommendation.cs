/*
 * Data contract for a suggested filing target: an id, a strength, the chosen Folder and other
 * candidate Folders, integer ids to notify, free-form information and an existence-check flag.
 * Unlike MailData, the attributes sit on the public properties, so the property names make up the
 * contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALDAREN.Ui.Office.AddIns
{
    [DataContract]
    public class Recommendation
    {
        /// <summary>
        /// -1 stands for no id; ToConversationRecommendation sets it to the parsed folder id.
        /// </summary>
        private int id = -1;

        private RecommendationStrength strength = RecommendationStrength.Uncertain;

        /// <summary>
        /// Null until assigned; ToConversationProperties reads Folder.Id and needs it set.
        /// </summary>
        private Folder folder = null;

        private List<Folder> folders = new List<Folder>();

        /// <summary>
        /// ToConversationProperties joins these ids with ";" into the AttentionOf property.
        /// </summary>
        private List<int> attentionOf = new List<int>();

        /// <summary>
        /// Built with the default case-sensitive comparer; ToConversationRecommendation creates a
        /// case-insensitive one only when this is null.
        /// </summary>
        private Dictionary<string, string> information = new Dictionary<string, string>();

        private bool checkIfExists = true;

        [DataMember]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public RecommendationStrength Strength
        {
            get { return strength; }
            set { strength = value; }
        }

        [DataMember]
        public Folder Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        [DataMember]
        public List<Folder> Folders
        {
            get { return folders; }
            set { folders = value; }
        }

        [DataMember]
        public List<int> AttentionOf
        {
            get { return attentionOf; }
            set { attentionOf = value; }
        }

        [DataMember]
        public Dictionary<string, string> Information
        {
            get { return information; }
            set { information = value; }

        }

        [DataMember]
        public bool CheckIfExists
        {
            get { return checkIfExists; }
            set { checkIfExists = value; }

        }

    } // class Recommendation
} // namespace TALDAREN.Ui.Office.AddIns
