/*
 * Contract for types that load their state from an XmlNode.
 */
using System.Xml;

namespace BRABEDOR.Framework
{
    public interface IReadXML
    {
        void ReadXML(XmlNode xmlNode);
    }
}
