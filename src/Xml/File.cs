using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Pelleren.Xml
{
	/// <summary>
	/// System.Xml support functional class
	/// </summary>
	public class File
	{
		/// <summary>
		/// The fixed attribute name used when setting the
		/// name space value on the ConfigData element.
		/// </summary>
		private const string NamespaceAttributeName = "xmlns";

        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        /// <exception cref="File.NullFileException"></exception>
        public static XmlSchema GetSchema(string fileName)
		{
			// Check whether file name has been specified
			CheckFileName(fileName);

			// The set is compiled so that included or imported schemas are resolved and any schema
			// error surfaces here, before the set is read.
			XmlSchemaSet schemaSet = new XmlSchemaSet();

			schemaSet.Add(null, fileName);
			schemaSet.Compile();

			XmlSchema x = null;

			// Only the last schema the set enumerates is kept; with includes or imports the set
			// holds several and the others are dropped.
			foreach (object o in schemaSet.Schemas())
			{
				x = (XmlSchema) o;
			}

			return x;
		}

		/// <summary>
		/// Load xml document
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static XmlDocument LoadDocument(string fileName)
		{
			// Check whether file name has been specified
			CheckFileName(fileName);

			XmlDocument doc = new XmlDocument();

			// Whitespace is kept so that a document saved back out keeps the layout it was loaded
			// with.
			doc.PreserveWhitespace = true;
			doc.Load(fileName);

			// Remove all comments so they don't cause
			// deserialization problems
			RemoveComments(doc);

			// Return loaded XmlDocument
			return doc;
		}

		/// <summary>
		/// Save xml document
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="doc"></param>
		public static void SaveDocument(string fileName, XmlDocument doc)
		{
			// Check whether file name has been specified
			CheckFileName(fileName);

			// Save overwrites an existing file of the same name.
			doc.Save(fileName);
		}

        /// <summary>
        /// Load xml document with schema
        /// </summary>
        /// <param name="schemaFilename"></param>
        /// <param name="docFilename"></param>
        /// <returns></returns>
        public static XmlDocument LoadDocumentWithSchema(string schemaFilename, string docFilename)
		{
			// Validate XML input file against schema file
			ValidateXmlAgainstSchema(schemaFilename, docFilename);

			// Validation reads the file once and the load reads it again, so the file must not
			// change between the two reads.
			return LoadDocument(docFilename);
		}

        /// <summary>
        /// Save xml document with schema
        /// </summary>
        /// <param name="schemaFilename"></param>
        /// <param name="docFilename"></param>
        /// <param name="doc"></param>
        /// <exception cref="System.Xml.Schema.XmlSchemaException">Schema does not contain mandatory target namespace</exception>
        public static void SaveDocumentWithSchema(string schemaFilename, string docFilename, XmlDocument doc)
		{
			// Check whether file name has been specified
			CheckFileName(schemaFilename);

			// Read the schema directly from the schema file
			XmlSchema s;
			using (XmlReader schemaReader = XmlReader.Create(schemaFilename))
			{
				s = XmlSchema.Read(schemaReader, null);
			}

			// We will need the target namespace for the Xml document
			string namespaceName = null;

			// The namespace is required because it is written back onto the root element as its
			// xmlns attribute.
			if (s.TargetNamespace != null)
			{
				namespaceName = s.TargetNamespace;
			}
			else
			{
				throw new XmlSchemaException("Schema does not contain mandatory target namespace");
			}

			// Now obtain the name of the single element which is
			// the root of the Xml document
			XmlSchemaObjectEnumerator enumerator = s.Items.GetEnumerator();

			// The first top-level schema item is taken to be the root element; if it is a type or
			// any other non-element item, the cast below throws InvalidCastException.
			enumerator.MoveNext();

			XmlSchemaElement rootElement = (XmlSchemaElement)
				enumerator.Current;

			string docRootName = rootElement.Name;

			// Get root node of loaded document
			XmlNode docRootNode = NodeReader.GetMandatorySingleChildNode(doc, docRootName);

			// Now set the target namespace on the root of the Xml document
			XmlAttribute attribute = doc.CreateAttribute(NamespaceAttributeName);

			// The attribute is appended without checking for an existing xmlns, so the document
			// passed in should not already carry one on its root.
			attribute.InnerText = namespaceName;
			docRootNode.Attributes.Append(attribute);

			// Save document
			SaveDocument(docFilename, doc);
		}

		/// <summary>
		/// Validate xml file
		/// </summary>
		/// <param name="schemaFileName"></param>
		/// <param name="dataFileName"></param>
		public static void ValidateXmlAgainstSchema(string schemaFileName, string dataFileName)
		{
			// Check whether schema file name has been specified
			CheckFileName(schemaFileName);

			// Check whether file name has been specified
			CheckFileName(dataFileName);

			// Configure XmlReader settings for validation
			XmlReaderSettings settings = new XmlReaderSettings();

			// Setting the flags to this one value also clears the defaults, so inline schemas and
			// schema locations in the data file are not processed; only the schema added here is
			// used.
			settings.ValidationFlags =
				System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;

			// Only add top level schema as lower level
			// schemas are included from top level
			settings.Schemas.Add(null, schemaFileName);

			// Set up schema validation
			settings.ValidationType = ValidationType.Schema;
			// Comments are skipped only during validation; LoadDocument strips them separately
			// from the loaded document.
			settings.IgnoreComments = true;
			// The handler throws on the first warning or error, so validation stops at the first
			// problem found instead of collecting all of them.
			settings.ValidationEventHandler +=
				new ValidationEventHandler(SchemaValidationHandler);

			// Load and validate the file
			XmlReader reader = XmlReader.Create(dataFileName, settings);

			// Reading the whole stream is what triggers validation; the reader is closed even when
			// the handler throws.
			try
			{
				// Validate the element by reading the xml
				while (reader.Read()) ;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Schema validation error handler
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="args">validation arguments</param>
		/// <exception cref="File.SchemaValidationException"></exception>
		private static void SchemaValidationHandler(object sender,
			ValidationEventArgs args)
		{
			// Catch and re-throw schema validation message as application exception

			throw new SchemaValidationException(args.Message);
		}

		/// <summary>
		/// Remove all comment elements concerned with schema versioning
		/// </summary>
		/// <param name="node"></param>
		private static void RemoveComments(XmlNode node)
		{
			// Create a list for those nodes that are comment nodes
			List<XmlNode> commentNodes = new List<XmlNode>();

			// Iterate round child nodes
			foreach (XmlNode childNode in node.ChildNodes)
			{
				// Check for a comment node
				if (childNode.NodeType == XmlNodeType.Comment)
				{
					// Add to list
					commentNodes.Add(childNode);
				}
				else
				{
					// Recurse into child node so that all sub-elements of
					// a non-comment node are searched
					RemoveComments(childNode);
				}
			}

			// Now remove the comment nodes from the collection
			foreach (XmlNode commentNode in commentNodes)
			{
				// Removal is deferred to this loop because removing children while enumerating
				// ChildNodes would break the enumeration.
				node.RemoveChild(commentNode);
			}
		}

		/// <summary>
		/// Check file name is legal
		/// </summary>
		/// <param name="fileName">File name parameter to be checked</param>
		/// <exception cref="File.NullFileException">"<null> file name parameter supplied"</exception>
		/// <exception cref="File.NullFileException">"Zero length file name parameter supplied"</exception>
		private static void CheckFileName(string fileName)
		{
			// Check the file name is not null...
			if (fileName == null)
			{
				// Only null and empty names are rejected here; a missing or unreadable file is
				// left to fail in the XML call that opens it.
				throw new File.NullFileException("<null> file name parameter supplied");
			}
			// ...or empty
			if (0 == fileName.Length)
			{
				throw new File.NullFileException("Zero length file name parameter supplied");
			}
		}

		/// <summary>
		/// File null exception
		/// </summary>
		/// <remarks>
		/// Support functional class
		/// </remarks>
		public class NullFileException : ApplicationException
		{
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="message"></param>
			public NullFileException(string message) : base(message)
			{
			}
		}

        /// <summary>
        /// Schema validation exceptions
        /// </summary>
        public class SchemaValidationException : ApplicationException
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="message"></param>
            public SchemaValidationException(string message) : base(message)
            {
            }
        }
    }
}
