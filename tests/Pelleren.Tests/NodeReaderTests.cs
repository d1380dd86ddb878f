using System;
using System.Xml;
using Pelleren.Xml;
using Xunit;

namespace Pelleren.Tests
{
    public class NodeReaderTests
    {
        private static XmlNode Read(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void TypedReads()
        {
            XmlNode node = Read("<Drive address=\"7\" parity=\"Even\"><Hex>1Ah</Hex><Prefixed>0x1A</Prefixed>"
                + "<Decimal>-26</Decimal><Enabled>true</Enabled><Name>V900</Name></Drive>");

            Assert.Equal(7, NodeReader.GetIntAttribute(node, "address"));
            Assert.Equal(System.IO.Ports.Parity.Even, NodeReader.GetEnumAttribute(typeof(System.IO.Ports.Parity), node, "parity"));
            Assert.Equal(26, NodeReader.GetIntFromSingleChildNode(node, "Hex"));
            Assert.Equal(26u, NodeReader.GetUIntFromSingleChildNode(node, "Prefixed"));
            Assert.Equal(-26L, NodeReader.GetLongFromSingleChildNode(node, "Decimal"));
            Assert.True(NodeReader.GetBoolFromSingleChildNode(node, "Enabled"));
            Assert.Equal("V900", NodeReader.GetStringFromSingleChildNode(node, "Name"));
        }

        [Fact]
        public void EachErrorRaisesNodeReaderException()
        {
            XmlNode node = Read("<Drive address=\"seven\"><Code>x1</Code><Port>1</Port><Port>2</Port></Drive>");

            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetStringAttribute(node, "missing"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetIntAttribute(node, "address"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetIntFromSingleChildNode(node, "Code"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetSingleChildNode(node, "Port"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetMandatorySingleChildNode(node, "Missing"));
        }
    }
}
