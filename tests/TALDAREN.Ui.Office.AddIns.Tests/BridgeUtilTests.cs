/*
 * Checks that BridgeUtil's string form carries a Recommendation through ToString and FromString
 * intact, nested folders and Information entries included. It also checks that FromString refuses
 * XML that declares a document type, reporting a SerializationException that wraps an
 * XmlException.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    public class BridgeUtilTests
    {
        [Fact]
        public void RecommendationRoundTripsThroughXml()
        {
            Recommendation recommendation = new Recommendation { Id = 7, Folder = new Folder { Id = 3, Name = "Court" } };
            recommendation.Information["Reference"] = "HH-0002";
            recommendation.Folder.Children.Add(new Folder { Id = 4, Name = "Orders" });

            // The copy is rebuilt only from the serialized text, so each assertion below tests
            // what the round trip kept.
            Recommendation copy = BridgeUtil.FromString<Recommendation>(BridgeUtil.ToString(recommendation));

            Assert.Equal(7, copy.Id);
            Assert.Equal("HH-0002", copy.Information["Reference"]);
            Assert.Equal("Orders", copy.Folder.Children[0].Name);
        }

        [Fact]
        public void XmlWithADocumentTypeIsRefused()
        {
            // An inline DTD with an entity is put in front of otherwise valid output, so the
            // document type is the only thing the refusal can be about.
            string xml = "<!DOCTYPE x [<!ENTITY e \"boom\">]>" + BridgeUtil.ToString(new MailData { Subject = "s" });

            SerializationException refused = Assert.Throws<SerializationException>(() => BridgeUtil.FromString<MailData>(xml));
            Assert.IsType<XmlException>(refused.InnerException);
        }
    }
}
