/*
 * Parses XML text and wraps its nodes so callers can walk them and read or change their text and
 * attributes. Parse wraps the document itself, so a path given to GetNode starts with the root
 * element's tag. GetXml gives the node back as markup, and Clear empties it.
 */
using System.Xml;

namespace GameLoader.FileSystem.Utils
{
    public class XMLLoader
    {
        public static XMLNode Parse(string content)
        {
            var document = new XmlDocument();
            document.LoadXml(content);
            return new XMLNode(document);
        }
    }

    /// <summary>
    /// A node of a parsed document. GetNode takes a path of tag names and indexes such as
    /// "config>0>pkgVer>0"; the indexer reads and sets "_text" and "@attribute".
    /// </summary>
    public class XMLNode
    {
        private XmlNode _node;

        public XMLNode(XmlNode node)
        {
            _node = node;
        }

        public XMLNode GetNode(string path)
        {
            var parts = path.Split('>');
            XmlNode node = _node;
            // Parts are taken in pairs of name and index: "config>0>pkgVer>0" picks the first
            // config child, then its first pkgVer child. A last part with no index is ignored, and
            // a non-numeric index makes int.Parse throw.
            for (int i = 0; i + 1 < parts.Length && node != null; i += 2)
            {
                int index = int.Parse(parts[i + 1]);
                XmlNode found = null;
                foreach (XmlNode child in node.ChildNodes)
                {
                    // The index counts down only on children with a matching name, so index 1
                    // picks the second child of that name.
                    if (child.Name == parts[i] && index-- == 0)
                    {
                        found = child;
                        break;
                    }
                }
                node = found;
            }
            // A missing step anywhere along the path gives null rather than a node.
            return node == null ? null : new XMLNode(node);
        }

        public object this[string key]
        {
            get
            {
                if (key == "_text")
                {
                    return _node.InnerText;
                }
                // Any key other than "_text" loses its first character, so "@pkgVer" reads
                // attribute pkgVer; a missing attribute gives null.
                var attribute = _node.Attributes == null ? null : _node.Attributes[key.Substring(1)];
                return attribute == null ? null : attribute.Value;
            }
            set
            {
                // Values must be strings; any key but "_text" sets an attribute, and that needs
                // the node to be an element.
                if (key == "_text")
                {
                    _node.InnerText = (string)value;
                    return;
                }
                ((XmlElement)_node).SetAttribute(key.Substring(1), (string)value);
            }
        }

        public string GetXml()
        {
            return _node.OuterXml;
        }

        public void Clear()
        {
            // RemoveAll drops the node's children and attributes alike.
            _node.RemoveAll();
        }
    }
}
