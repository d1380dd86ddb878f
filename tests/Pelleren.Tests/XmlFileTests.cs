/*
 * Tests Pelleren.Xml.File, aliased as XmlFile, using the ParamStruct.xsd schema that the
 * constructor copies to a temporary file from the resources of the assembly that defines XmlUtils.
 * Body is a format string for a SaveParameterList that holds a comment and a placeholder for
 * InverterFileVersion. Filling it with 0 gives a valid document, while the text none makes it fail
 * validation. Dispose deletes both temporary files.
 */
using System;
using System.IO;
using System.Xml;
using Pelleren.Support;
using Xunit;
using XmlFile = Pelleren.Xml.File;

namespace Pelleren.Tests
{
    /// <summary>
    /// Schema-checked saving and loading of documents, with the parameter-file schema that the
    /// program embeds.
    /// </summary>
    public class XmlFileTests : IDisposable
    {
        private const string Body = "<SaveParameterList><!-- versioning note --><InverterFamily>900</InverterFamily>"
            + "<InverterCode>9</InverterCode><InverterVersion>288</InverterVersion>"
            + "<InverterFileVersion>{0}</InverterFileVersion></SaveParameterList>";

        private readonly string schemaPath = Path.GetTempFileName();
        private readonly string docPath = Path.GetTempFileName();

        public XmlFileTests()
        {
            // The schema is read by its manifest resource name and written out, because the File
            // methods take a schema path.
            using (Stream schema = typeof(XmlUtils).Assembly.GetManifestResourceStream("Pelleren.Support.ParamStruct.xsd"))
            using (FileStream file = File.Create(this.schemaPath))
            {
                schema.CopyTo(file);
            }
        }

        public void Dispose()
        {
            File.Delete(this.schemaPath);
            File.Delete(this.docPath);
        }

        [Fact]
        public void SavedWithSchemaTakesItsNamespaceAndLoadsWithoutComments()
        {
            XmlDocument doc = new XmlDocument();
            // The document is built with no namespace. After saving and loading, its root is
            // expected in the ParamStruct.xsd namespace with the comment gone.
            doc.LoadXml("<ParamStruct>" + string.Format(Body, 0) + "</ParamStruct>");

            XmlFile.SaveDocumentWithSchema(this.schemaPath, this.docPath, doc);
            XmlDocument loaded = XmlFile.LoadDocumentWithSchema(this.schemaPath, this.docPath);

            Assert.Equal("ParamStruct.xsd", loaded.DocumentElement.NamespaceURI);
            Assert.Null(loaded.SelectSingleNode("//comment()"));
            // The lookup has to name the namespace, because the elements now belong to it.
            Assert.Equal("900", loaded.GetElementsByTagName("InverterFamily", "ParamStruct.xsd")[0].InnerText);
        }

        [Fact]
        public void DocumentThatBreaksTheSchemaRaisesSchemaValidationException()
        {
            // This file differs from a valid one only by the text none in InverterFileVersion, so
            // that value is what fails validation.
            File.WriteAllText(this.docPath, "<ParamStruct xmlns=\"ParamStruct.xsd\">" + string.Format(Body, "none") + "</ParamStruct>");

            Assert.Throws<XmlFile.SchemaValidationException>(() => XmlFile.LoadDocumentWithSchema(this.schemaPath, this.docPath));
        }

        [Fact]
        public void NullOrEmptyNameRaisesNullFileException()
        {
            // A null name and an empty name both raise NullFileException.
            Assert.Throws<XmlFile.NullFileException>(() => XmlFile.LoadDocument(null));
            Assert.Throws<XmlFile.NullFileException>(() => XmlFile.LoadDocument(""));
        }
    }
}
