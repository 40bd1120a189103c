/*
 * Contract for types that write their state through an XmlWriter.
 */
using System.Xml;

namespace BRABEDOR.Framework
{
    public interface IWriteXML
    {
        void WriteXML(XmlWriter writer);
    }
}
