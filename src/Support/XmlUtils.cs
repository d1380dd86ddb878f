/*
 * Loads XML into objects of a given type after validating it against an XSD embedded in the
 * executing assembly, and writes objects back as compressed XML. The path-based LoadXml first
 * tries the file as compressed data and, only if that returns null, reopens it and parses it as
 * plain XML. Both routes use the stream overload, which builds a schema-validating reader and
 * deserialises with XmlSerializer. Load failures become null, except that calling the stream
 * overload directly throws when the schema resource is missing. Writing serialises into memory,
 * compresses the bytes and overwrites the target file.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using Pelleren.Support.Downloads;

namespace Pelleren.Support
{
    public class XmlUtils
    {
        public object LoadXml(string filename, string xmlNamespace, string schemaFilename, Type xmlType)
        {
            // Any failure in the compressed attempt, including a missing file or invalid content,
            // yields null and leads to the plain read below.
            object data = LoadCompressedXml(filename, xmlNamespace, schemaFilename, xmlType);
            if (data != null)
            {
                return data;
            }

            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(filename, FileMode.Open);
                // The return still runs the finally block, so the file is closed after
                // deserialisation ends.
                return LoadXml(fileStream, xmlNamespace, schemaFilename, xmlType);
            }
            catch
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return null;
        }

        public object LoadCompressedXml(string filename, string xmlNamespace, string schemaFilename, Type xmlType)
        {
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(filename, FileMode.Open);
                // If Decompress returns neither a StringReader nor a Stream, the cast in the
                // stream overload gives null, XmlReader.Create throws, and this method returns
                // null.
                return LoadXml(CompressionUtils.Decompress(fileStream), xmlNamespace, schemaFilename, xmlType);
            }
            catch
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return null;
        }

        public object LoadXml(object dataStream, string xmlNamespace, string schemaFilename, Type xmlType)
        {
            XmlReader xmlReader = null;

            // schemaFilename is a manifest resource name in this assembly, not a disk path.
            Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaFilename);
            if (schemaStream == null)
            {
                // This throw is outside the try, so it reaches the caller. The path overloads
                // catch it and return null.
                throw new Exception("Unable to load the XSD file");
            }

            try
            {
                XmlReader shReader = XmlReader.Create(schemaStream);
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                schemaSet.Add(xmlNamespace, shReader);

                XmlReaderSettings settings = new XmlReaderSettings();
                // No validation event handler is set, so invalid content throws during
                // Deserialize. That exception is swallowed below, and the method returns null.
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemaSet;

                if (dataStream is StringReader)
                {
                    xmlReader = XmlReader.Create(dataStream as StringReader, settings);
                }
                else
                {
                   xmlReader = XmlReader.Create(dataStream as Stream, settings);
                }

                XmlSerializer ser = new XmlSerializer(xmlType);
                return ser.Deserialize(xmlReader);
            }
            catch
            {
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
                // Only the reader and schema stream are closed here. The data stream belongs to
                // the caller.
                schemaStream.Close();
            }

            return null;
        }


        // use this method to serialise an object to a file
        // 
        // the contents of the file will be compressed
        //
        public void WriteCompressedXmlToFile(object xmlData, Type xmlType, string filePath)
        {
            XmlWriter xmlWriter = null;
            // Buffering everything in memory means the target file is opened only after
            // serialisation succeeds, so a serialisation error leaves an existing file untouched.
            MemoryStream stream = new MemoryStream();

            try
            {
                // serialise the data into the memory stream
                XmlWriterSettings settings = CreateCommonXmlWriterSettings();

                xmlWriter = XmlWriter.Create(stream, settings);
                XmlSerializer xmlSerializer = new XmlSerializer(xmlType);
                xmlSerializer.Serialize(xmlWriter, xmlData);

                // read the data out of the xml memory stream
                stream.Seek(0, SeekOrigin.Begin);

                // The rewind above is needed because serialisation leaves the position at the end.
                // Without it, Read would copy no bytes.
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);

                byte[] outputData = CompressionUtils.Compress(data);
                // FileMode.Create truncates any existing file, so it ends up holding only the new
                // compressed bytes.
                using (FileStream file = new FileStream(filePath, FileMode.Create))
                {
                    file.Write(outputData, 0, outputData.Length);
                }
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and its message is
                // appended to the new one.
                throw new Exception("There was an error marshalling the XML to file: " + e.Message, e);
            }
            finally
            {
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }
            }
        }

        /// <summary>
        /// These settings produce indented UTF-8 output with an XML declaration, and they require a
        /// single well-formed document.
        /// </summary>
        protected XmlWriterSettings CreateCommonXmlWriterSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.OmitXmlDeclaration = false;
            return settings;
        }
    }
}
