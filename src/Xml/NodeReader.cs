using System.Collections.Generic;
using System.Xml;
using System;

namespace Pelleren.Xml
{
    /// <summary>
    /// XmlNode reader functional class
    /// </summary>
    public class NodeReader
	{
        // Attribute reader methods --------------------------------------------------

        /// <summary>
        /// Returns string attribute value from node
        /// </summary>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static string GetStringAttribute(XmlNode node,
            string attributeName)
        {
            // Declare flag set when required attribute found
            bool attributeValueFound = false;

            // Place holder for required attribute value
            string attributeValue = "";

            // Obtain attributes list...
            if (node.Attributes.Count != 0)
            {
                // ...then confirm required attribute name is in that list
                XmlAttribute attribute = node.Attributes[attributeName];

                // The indexer returns null for an absent name, so the flag stays false and the
                // throw below reports the missing attribute.
                if (attribute != null)
                {
                    // Get the required attribute value
                    attributeValue = attribute.Value;

                    // Note that we've found an attribute
                    attributeValueFound = true;
                }
            }

            if (!attributeValueFound)
            {
                // Attribute name not found
                throw new NodeReader.Exception("Attribute <"
                    + attributeName + "> not found in <" + node.Name + ">");
            }

            return attributeValue;
        }

        /// <summary>
        /// True if the named attribute exists in node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attributeName"></param>
        /// <returns>true if attribute exists</returns>
        public static bool AttributeExists(XmlNode node, string attributeName)
        {
            // Declare flag set when required attribute found
            bool attributeValueFound = false;

            // Obtain attributes list...
            if ((node.Attributes.Count != 0)
                && (node.Attributes[attributeName] != null))
            {
                attributeValueFound = true;
            }

            return attributeValueFound;
        }

        /// <summary>
        /// Returns integer attribute value from node
        /// </summary>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static int GetIntAttribute(XmlNode node, string attributeName)
        {
            // Placeholder for integer value
            int intValue = 0;

            // TryParse uses the current culture, so the same file may parse differently on
            // machines with different regional settings.
            if (!int.TryParse(GetStringAttribute(node, attributeName), out intValue))
            {
                throw new NodeReader.Exception("Attribute <"
                    + attributeName + "> in <" + node.Name + "> is not an integer");
            }

            return intValue;
        }

        /// <summary>
        /// Returns unsigned integer attribute value from node
        /// </summary>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static uint GetUIntAttribute(XmlNode node, string attributeName)
        {
            // Placeholder for unsigned integer value
            uint uintValue = 0;

            if (!uint.TryParse(GetStringAttribute(node, attributeName), out uintValue))
            {
                throw new NodeReader.Exception("Attribute <"
                    + attributeName + "> in <" + node.Name
                    + "> is not an unsigned integer");
            }

            return uintValue;
        }

        /// <summary>
        /// Returns double attribute value from node
        /// </summary>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static double GetDoubleAttribute(XmlNode node, string attributeName)
        {
            // Placeholder for double value
            double doubleValue = 0;

            if (!double.TryParse(GetStringAttribute(node, attributeName),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
            {
                throw new NodeReader.Exception("Attribute <"
                    + attributeName + "> in <" + node.Name + "> is not an double");
            }

            return doubleValue;
        }

        /// <summary>
        /// Returns float attribute value from node
        /// </summary>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static float GetFloatAttribute(XmlNode node, string attributeName)
        {
            // Placeholder for float value
            float floatValue = 0;

            if (!float.TryParse(GetStringAttribute(node, attributeName),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue))
            {
                throw new NodeReader.Exception("Attribute <"
                    + attributeName + "> in <" + node.Name + "> is not an float");
            }

            return floatValue;
        }

        /// <summary>
        /// Returns enum attribute value from node
        /// </summary>
        /// <param name="type">type of target attribute</param>
        /// <param name="node">XmlNode whose attributes are to be searched</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns>Requested attribute value</returns>
        /// <exception cref="NodeReader.Exception"></exception>
        public static object GetEnumAttribute(Type type, XmlNode node, string attributeName)
        {
            // Placeholder for enum value
            object enumValue = null;

            // Let failure be indicated so that exception can be thrown in thread context
            bool enumParseFailed = false;

            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings, so "7"
                // parses even when no member has that value.
                enumValue = Enum.Parse(type, GetStringAttribute(node, attributeName));
            }
            catch (ArgumentException)
            {
                enumParseFailed = true;
            }

            if (enumParseFailed)
            {
                throw new NodeReader.Exception("Attribute <" + attributeName
                    + "> in <" + node.Name + "> is not a legal enumeration value");
            }

            return enumValue;
        }

        // -----------------------------------------------------------------------------

        // Single node reader methods --------------------------------------------------

        /// <summary>
        /// Looks for empty node i.e. node with no child nodes or attributes
        /// </summary>
        /// <param name="node">Node to be tested</param>
        /// <returns>True if node is empty</returns>
        public static bool IsEmptyNode(XmlNode node)
        {
            // A node whose only child is whitespace counts as non-empty, since LoadDocument
            // preserves whitespace nodes.
            return !(node.HasChildNodes || node.Attributes.Count != 0);
        }

        /// <summary>
        /// Finds an optional single child node in given node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of node to be found</param>
        /// <returns>Requested node or null if not found</returns>
        /// <exception cref="NodeReader.Exception">
        /// Thrown if more than one child nodes with given name found
        /// </exception>
        public static XmlNode GetSingleChildNode(XmlNode node, string childNodeName)
        {
            XmlNode requestedNode = null;

            // Only direct children are scanned; matching is on the qualified name, including any
            // prefix.
            foreach (XmlNode childNode in node)
            {
                if (childNode.Name == childNodeName)
                {
                    // A second match is an error rather than returning the first one, which
                    // catches duplicated elements in hand-edited files.
                    if (requestedNode != null)
                    {
                        throw new NodeReader.Exception("Node <"
                            + node.Name + "> contains multiple <" + childNodeName + "> nodes");
                    }

                    requestedNode = childNode;
                }
            }

            return requestedNode;
        }

        /// <summary>
        /// Determines whether a node with given name exists in node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of node to be found</param>
        /// <returns>
        /// True if node with given name is found
        /// </returns>
        public static bool ChildNodeExists(XmlNode node, string childNodeName)
        {
            bool exists = false;

            // The loop stops at the first match, so unlike GetSingleChildNode duplicates are not
            // reported.
            for (int i = 0; i < node.ChildNodes.Count && !exists; ++i)
            {
                if (node.ChildNodes[i].Name == childNodeName)
                {
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        /// Finds a single child node in given node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of node to be found</param>
        /// <returns>Requested node</returns>
        /// <exception cref="NodeReader.Exception">
        /// Thrown if more than one child node with given name found
        /// </exception>
        /// <exception cref="NodeReader.Exception">Thrown if node not found</exception>
        public static XmlNode GetMandatorySingleChildNode(
            XmlNode node, string childNodeName)
        {
            XmlNode requestedNode = GetSingleChildNode(node, childNodeName);

            if (requestedNode == null)
            {
                throw new NodeReader.Exception("Node <" + childNodeName
                    + "> does not exist in node <" + node.Name + ">");
            }

            return requestedNode;
        }

        // -----------------------------------------------------------------------------

        // Multiple child node methods -------------------------------------------------

        /// <summary>
        /// Finds all child nodes in given node of given name
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child nodes to be found</param>
        /// <returns>Collection of child nodes of required name</returns>
        public static List<XmlNode> GetMultipleChildNodes(
            XmlNode node, string childNodeName)
        {
            List<XmlNode> requestedNodes = new List<XmlNode>();

            // Returns an empty list rather than null when no child matches.
            foreach (XmlNode childNode in node)
            {
                if (childNode.Name == childNodeName)
                {
                    requestedNodes.Add(childNode);
                }
            }

            return requestedNodes;
        }

        // -----------------------------------------------------------------------------

        // Single node content readers -------------------------------------------------

        /// <summary>
        /// Returns content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as a string</returns>
        public static string GetStringFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            return GetStringFromNode(GetMandatorySingleChildNode(
                node, childNodeName));
        }

        /// <summary>
        /// Returns long content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as a long</returns>
        public static long GetLongFromSingleChildNode(XmlNode node, string childNodeName)
        {
            // Placeholder for int return value
            long longResult = 0;

            // Get string result and store locally
            string longString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the integer from the suffix of the string
            if (IsHexString(ref longString))
            {
                // Hex strings go through HexNumber, which rejects a sign, so a negative value
                // cannot be written in hex; the decimal path accepts one.
                if (!long.TryParse(longString,
                    System.Globalization.NumberStyles.HexNumber, null, out longResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not a 64 bit integer node");
                }
            }
            else
            {
                if (!long.TryParse(longString, out longResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not a 64 bit integer node");
                }
            }

            return longResult;
        }

        /// <summary>
        /// Returns unsigned long content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an unsigned long</returns>
        public static ulong GetULongFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            // Placeholder for uint return value
            ulong ulongResult = 0;

            // Get string result and store locally
            string ulongString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the unsigned integer from the suffix of the string
            if (IsHexString(ref ulongString))
            {
                if (!ulong.TryParse(ulongString,
                    System.Globalization.NumberStyles.HexNumber, null, out ulongResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an unsigned 64 bit integer node");
                }
            }
            else
            {
                if (!ulong.TryParse(ulongString, out ulongResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an unsigned 64 bit integer node");
                }
            }

            return ulongResult;
        }

        /// <summary>
        /// Returns integer content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an integer</returns>
        public static int GetIntFromSingleChildNode(XmlNode node, string childNodeName)
        {
            // Placeholder for int return value
            int intResult = 0;

            // Get string result and store locally
            string intString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the integer from the suffix of the string
            if (IsHexString(ref intString))
            {
                // In hex, "FFFFFFFFh" parses as -1 because HexNumber reads the bits as two's
                // complement; the same value in decimal overflows and throws.
                if (!int.TryParse(intString,
                    System.Globalization.NumberStyles.HexNumber, null, out intResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an integer node");
                }
            }
            else
            {
                if (!int.TryParse(intString, out intResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an integer node");
                }
            }

            return intResult;
        }

        /// <summary>
        /// Returns unsigned integer content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an unsigned integer</returns>
        public static uint GetUIntFromSingleChildNode(XmlNode node, string childNodeName)
        {
            // Placeholder for uint return value
            uint uintResult = 0;

            // Get string result and store locally
            string uintString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the unsigned integer from the suffix of the string
            if (IsHexString(ref uintString))
            {
                if (!uint.TryParse(uintString,
                    System.Globalization.NumberStyles.HexNumber, null, out uintResult))
                {
                    throw new NodeReader.Exception("Node <"
                        + node.Name + "> is not an unsigned integer node");
                }
            }
            else
            {
                if (!uint.TryParse(uintString, out uintResult))
                {
                    throw new NodeReader.Exception("Node <"
                        + node.Name + "> is not an unsigned integer node");
                }
            }

            return uintResult;
        }

        /// <summary>
        /// Returns short content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as a short</returns>
        public static short GetShortFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            // Placeholder for short return value
            short shortResult = 0;

            // Get string result and store locally
            string shortString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the unsigned integer from the suffix of the string
            if (IsHexString(ref shortString))
            {
                // In hex, "FFFFh" reads as -1 for a short, while decimal input above 32767 fails.
                if (!short.TryParse(shortString,
                    System.Globalization.NumberStyles.HexNumber, null, out shortResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an 16 bit integer node");
                }
            }
            else
            {
                if (!short.TryParse(shortString, out shortResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an 16 bit integer node");
                }
            }

            return shortResult;
        }

        /// <summary>
        /// Returns unsigned short content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an unsigned short</returns>
        public static ushort GetUShortFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            // Placeholder for short return value
            ushort ushortResult = 0;

            // Get string result and store locally
            string ushortString = GetStringFromSingleChildNode(node, childNodeName);

            // Determine the base radix of the unsigned integer from the suffix of the string
            if (IsHexString(ref ushortString))
            {
                if (!ushort.TryParse(ushortString,
                    System.Globalization.NumberStyles.HexNumber, null, out ushortResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an unsigned 16 bit integer node");
                }
            }
            else
            {
                if (!ushort.TryParse(ushortString, out ushortResult))
                {
                    throw new NodeReader.Exception("Node <" + node.Name
                        + "> is not an unsigned 16 bit integer node");
                }
            }

            return ushortResult;
        }

        /// <summary>
        /// Returns bool content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as a bool</returns>
        public static bool GetBoolFromSingleChildNode(XmlNode node, string childNodeName)
        {
            // Placeholder for bool return value
            bool boolValue = false;

            // bool.TryParse accepts only "True" or "False" in any letter case, with surrounding
            // whitespace; "1" and "0" throw.
            if (!bool.TryParse(
                GetStringFromSingleChildNode(node, childNodeName), out boolValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not a boolean node");
            }

            return boolValue;
        }

        /// <summary>
        /// Returns enum content of a single child node
        /// </summary>
        /// <param name="type">Type of target node</param>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an enum</returns>
        public static object GetEnumFromSingleChildNode(Type type,
            XmlNode node, string childNodeName)
        {
            // Placeholder for enum return value
            object enumValue = false;

            // Let failure be indicated so that exception can be thrown in thread context
            bool enumParseFailed = false;

            try
            {
                enumValue = Enum.Parse(type,
                    GetStringFromSingleChildNode(node, childNodeName));
            }
            catch (ArgumentException)
            {
                enumParseFailed = true;
            }

            if (enumParseFailed)
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an enum node");
            }

            return enumValue;
        }

        /// <summary>
        /// Returns double content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an double</returns>
        public static double GetDoubleFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            // Placeholder for double return value
            double doubleValue = 0;

            if (!double.TryParse(
                GetStringFromSingleChildNode(node, childNodeName),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not a double node");
            }

            return doubleValue;
        }

        /// <summary>
        /// Returns float content of a single child node
        /// </summary>
        /// <param name="node">Node whose child nodes are to be searched</param>
        /// <param name="childNodeName">Name of child node to be found</param>
        /// <returns>Requested node content as an float</returns>
        public static float GetFloatFromSingleChildNode(
            XmlNode node, string childNodeName)
        {
            // Placeholder for float return value
            float floatValue = 0;

            if (!float.TryParse(
                GetStringFromSingleChildNode(node, childNodeName),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not a float node");
            }

            return floatValue;
        }

        // Single node content readers --------------------------------------------------

        // Node content readers --------------------------------------------------------

        /// <summary>
        /// Returns content of a node as a string
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as a string</returns>
        public static string GetStringFromNode(XmlNode node)
        {
            string nodeValue = "";

            XmlNode firstChild = node.FirstChild;

            // Only the first child is read; text split by a CDATA section or an entity yields just
            // the first part, and an element with no text throws.
            if (firstChild != null
                && (firstChild.NodeType == XmlNodeType.Text
                || firstChild.NodeType == XmlNodeType.Whitespace))
            {
                // A whitespace-only child is returned as is, so numeric readers then fail on it
                // with a parse error.
                nodeValue = firstChild.Value;
            }
            else
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not a text node");
            }

            return nodeValue;
        }

        /// <summary>
        /// Returns content of a node as an integer
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as an integer</returns>
        public static int GetIntFromNode(XmlNode node)
        {
            // Placeholder for int return value
            int intValue = 0;

            if (!int.TryParse(GetStringFromNode(node), out intValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an integer node");
            }

            return intValue;
        }

        /// <summary>
        /// Returns content of a node as an double
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as an double</returns>
        public static double GetDoubleFromNode(XmlNode node)
        {
            // Placeholder for double value
            double doubleValue = 0;

            if (!double.TryParse(GetStringFromNode(node),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an double node");
            }

            return doubleValue;
        }

        /// <summary>
        /// Returns content of a node as an float
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as an float</returns>
        public static float GetFloatFromNode(XmlNode node)
        {
            // Placeholder for double value
            float floatValue = 0;

            if (!float.TryParse(GetStringFromNode(node),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an float node");
            }

            return floatValue;
        }

        /// <summary>
        /// Returns content of a node as an unsigned integer
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as an unsigned integer</returns>
        public static uint GetUIntFromNode(XmlNode node)
        {
            // Placeholder for unsigned int return value
            uint uintValue = 0;

            if (!uint.TryParse(GetStringFromNode(node), out uintValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an unsigned integer node");
            }

            return uintValue;
        }

        /// <summary>
        /// Returns content of a node as a bool
        /// </summary>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as a bool</returns>
        public static bool GetBoolFromNode(XmlNode node)
        {
            // Placeholder for bool return value
            bool boolValue = false;

            if (!bool.TryParse(GetStringFromNode(node), out boolValue))
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not a boolean node");
            }

            return boolValue;
        }

        /// <summary>
        /// Returns content of a node as an enum
        /// </summary>
        /// <param name="type">Type of target node</param>
        /// <param name="node">Node to be read</param>
        /// <returns>Requested node content as an enum</returns>
        public static object GetEnumFromNode(Type type, XmlNode node)
        {
            // Placeholder for enum return value
            object enumValue = false;

            // Let failure be indicated so that exception can be thrown in thread context
            bool enumParseFailed = false;

            try
            {
                enumValue = Enum.Parse(type, GetStringFromNode(node));
            }
            catch (ArgumentException)
            {
                enumParseFailed = true;
            }

            if (enumParseFailed)
            {
                throw new NodeReader.Exception("Node <" + node.Name
                    + "> is not an enum node");
            }

            return enumValue;
        }

        // -----------------------------------------------------------------------------

        private static bool IsHexString(ref string valueString)
        {
            bool isHex = false;

            // The suffix check runs first and is case-sensitive: "1Ah" is hex, "1AH" and "0X1A"
            // are not and fail in the decimal parse. Example: "0x1Fh" loses only the "h", leaving
            // "0x1F", which HexNumber rejects.
            if (valueString.EndsWith("h"))
            {
                isHex = true;
                valueString = valueString.Remove((valueString.Length) - 1);
            }
            // Allow for the C/C++ standard '0x' prefix denoting hex
            else if(valueString.StartsWith("0x"))
            {
                isHex = true;
                valueString = valueString.Remove(0, 2);
            }

            return isHex;
        }

        // -----------------------------------------------------------------------------

        /// <summary>
        /// Node reader exception
        /// </summary>
        /// <remarks>
        /// Support functional class
        /// </remarks>
        public class Exception : ApplicationException
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="message"></param>
            /// <returns></returns>
            public Exception(string message) : base(message)
            {
            }
        }
    }
}
