/*
 * Tests the static readers of NodeReader against nodes built from literal XML. Read loads the text
 * into an XmlDocument and returns its root element. The tests cover typed reads from attributes
 * and from single named children, reads of decimal text while the thread culture uses a comma, and
 * the inputs expected to raise NodeReader.Exception.
 */
using System;
using System.Globalization;
using System.Threading;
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
            // 1Ah with an h suffix and 0x1A with a prefix are both expected to read as hex 1A,
            // which is 26, while -26 is read as signed decimal text.
            Assert.Equal(26, NodeReader.GetIntFromSingleChildNode(node, "Hex"));
            Assert.Equal(26u, NodeReader.GetUIntFromSingleChildNode(node, "Prefixed"));
            Assert.Equal(-26L, NodeReader.GetLongFromSingleChildNode(node, "Decimal"));
            Assert.True(NodeReader.GetBoolFromSingleChildNode(node, "Enabled"));
            Assert.Equal("V900", NodeReader.GetStringFromSingleChildNode(node, "Name"));
        }

        [Fact]
        public void DecimalsReadTheSameUnderACommaCulture()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so these reads only pass if the dot
            // text parses the same way under any culture. The finally block restores the saved
            // culture so that later tests on this thread are not affected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XmlNode node = Read("<Motor rated=\"1.5\" slip=\"2.5\"><Ratio>0.25</Ratio><Gain>4.75</Gain></Motor>");

                Assert.Equal(1.5, NodeReader.GetDoubleAttribute(node, "rated"));
                Assert.Equal(2.5f, NodeReader.GetFloatAttribute(node, "slip"));
                Assert.Equal(0.25, NodeReader.GetDoubleFromSingleChildNode(node, "Ratio"));
                Assert.Equal(4.75f, NodeReader.GetFloatFromSingleChildNode(node, "Gain"));
                // FirstChild is the Ratio element and LastChild is the Gain element, so the
                // readers that take a node see the same text as the named-child readers above.
                Assert.Equal(0.25, NodeReader.GetDoubleFromNode(node.FirstChild));
                Assert.Equal(4.75f, NodeReader.GetFloatFromNode(node.LastChild));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void EachErrorRaisesNodeReaderException()
        {
            // The document has one fault for each assertion below: a non-numeric attribute, a
            // non-numeric child, two Port children where one is wanted, and names that are absent.
            XmlNode node = Read("<Drive address=\"seven\"><Code>x1</Code><Port>1</Port><Port>2</Port></Drive>");

            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetStringAttribute(node, "missing"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetIntAttribute(node, "address"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetIntFromSingleChildNode(node, "Code"));
            // GetSingleChildNode fails here because there are two Port children. The next line
            // covers the case where no child has the name.
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetSingleChildNode(node, "Port"));
            Assert.Throws<NodeReader.Exception>(() => NodeReader.GetMandatorySingleChildNode(node, "Missing"));
        }
    }
}
