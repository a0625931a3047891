/*
 * Round-trips objects through XML strings with DataContractSerializer, so data-contract types such
 * as MailData and Recommendation can be passed around as text. ToString writes the object's
 * runtime type and FromString reads as the requested T, so both sides must name compatible
 * contracts for a string to read back.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;

namespace TALDAREN.Ui.Office.AddIns
{
    public class BridgeUtil
    {
        /// <summary>
        /// Uses obj.GetType() rather than typeof(T), so a derived instance is written with its own
        /// contract; a null obj throws at GetType.
        /// </summary>
        public static string ToString<T>(T obj)
        {
            DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter xml = new XmlTextWriter(sw))
                {
                    serializer.WriteObject(xml, obj);
                    return sw.ToString();
                }
            }
        }

        public static T FromString<T>(string xml)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (StringReader sr = new StringReader(xml))
            {
                using (XmlTextReader xr = new XmlTextReader(sr))
                {
                    // With DTDs prohibited, input that contains one makes the reader throw instead
                    // of being processed.
                    xr.DtdProcessing = DtdProcessing.Prohibit;
                    return (T)serializer.ReadObject(xr);
                }
            }
        }


    } // class BridgeUtil
} // namespace TALDAREN.Ui.Office.AddIns
