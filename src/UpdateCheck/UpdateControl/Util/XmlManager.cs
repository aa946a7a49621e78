/*
 * Keeps parsed XML documents in a static dictionary keyed by file path. GetDocument loads each
 * file on first use, and every query goes through it, turning a missing file, node or attribute
 * into null, an empty list or an empty string.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    /// <summary>
    /// Reads XML files once and keeps them by path; addXml reads a file again after it was
    /// downloaded anew.
    /// </summary>
    class XmlManager
    {
        private static Dictionary<string, XmlDocument> m_documents = new Dictionary<string, XmlDocument>();

        public static void addXml(string filePath, string key)
        {
            // Dropping the cached entry first makes GetDocument read the file from disk again.
            m_documents.Remove(filePath);
            GetDocument(filePath);
        }

        public static string getAttribute(string xpath, string attribute, string filePath)
        {
            return getAttribute(getNode(xpath, filePath), attribute);
        }

        public static string getAttribute(XmlNode node, string attribute)
        {
            XmlAttribute value = (node == null || node.Attributes == null) ? null : node.Attributes[attribute];
            return (value == null) ? string.Empty : value.Value;
        }

        public static XmlNode getNode(string xpath, string filePath)
        {
            XmlDocument doc = GetDocument(filePath);
            return (doc == null) ? null : doc.SelectSingleNode(xpath);
        }

        public static XmlNodeList getNodes(string xpath, string filePath)
        {
            // An empty document makes a missing file yield an empty node list instead of null.
            XmlDocument doc = GetDocument(filePath) ?? new XmlDocument();
            return doc.SelectNodes(xpath);
        }

        private static XmlDocument GetDocument(string filePath)
        {
            XmlDocument doc;
            if (!m_documents.TryGetValue(filePath, out doc))
            {
                if (!File.Exists(filePath))
                {
                    // A missing file is not cached, so a later call tries again once it exists.
                    return null;
                }
                doc = new XmlDocument();
                using (FileStream stream = File.OpenRead(filePath))
                {
                    // Malformed XML makes Load throw to the caller, and nothing is stored for that
                    // path.
                    doc.Load(stream);
                }
                m_documents[filePath] = doc;
            }
            return doc;
        }
    }
}
