/*
 * Serializes one node of a folder tree by data contract, with subfolders held in Children.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALDAREN.Ui.Office.AddIns
{
    /// <summary>
    /// A matter folder; Children is never null.
    /// </summary>
    [DataContract]
    public class Folder
    {
        private List<Folder> children = new List<Folder>();

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<Folder> Children
        {
            get { return children; }
            // Null is replaced with an empty list rather than stored.
            set { children = (null != value) ? value : new List<Folder>(); }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization skips field initializers, so this keeps children non-null when a
            // message omits Children.
            children = new List<Folder>();
        }
    } // class Folder
} // namespace TALDAREN.Ui.Office.AddIns
