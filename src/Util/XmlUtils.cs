/*
 * Walks an XML node's attributes and then recurses into each child node, passing indent as true
 * for every level below the node first given.
 */
using System.Xml;

namespace Cytera.Mesa.Util
{
    public class XmlUtils
    {
        public static void DebugOutputXmlNode(XmlNode node)
        {
            DebugOutputXmlNode(node, false);
        }

        public static void DebugOutputXmlNode(XmlNode node, bool indent)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                }
            }
            if (node.HasChildNodes)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    DebugOutputXmlNode(childNode, true);
                }
            }
        }

        public static void DebugOutputXmlDocument(XmlDocument xml)
        {
        }
    }
}
