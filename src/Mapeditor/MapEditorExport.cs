/*
 * Writes the map currently held by the editor to an XML file. SaveAs opens the storage container,
 * creates the file and stores a writer in the shared static mXmlWriter. The three private helpers
 * then write through that writer in order: a Map root with a name attribute, a GameObjectives
 * element, a Theme element, and one element per prop and per hazard, each emitted by the entity
 * itself. The helpers only work while SaveAs has the writer set up. Nothing is written if the
 * container cannot be opened.
 */
using System.Text;
using BRABEDOR.Framework;
using BRABEDOR.Gameplay;
using BRABEDOR.Screens;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace BRABEDOR.Mapeditor
{
    /// <summary>
    /// Helper Class that helps the map editor to export a map.
    /// </summary>
    public static class MapEditorExport
    {
        /// <summary>
        /// Set by SaveAs for the length of one export. The helpers read it instead of taking a
        /// parameter, so they depend on SaveAs having created it first.
        /// </summary>
        private static XmlWriter mXmlWriter;

        public static void SaveAs(string filename, string mapName)
        {
            if (DashBoard.Instance.OpenContainer())
            {
                FileStream file = null;
                try
                {
                    // 512 is the file stream's buffer size in bytes.
                    file = File.Create(filename, 512);
                    XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = System.Text.Encoding.UTF8 };

                    mXmlWriter = XmlWriter.Create(file, settings);
                    mXmlWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    mXmlWriter.WriteStartElement("Map");
                    mXmlWriter.WriteStartAttribute("name");
                    mXmlWriter.WriteValue(mapName);
                    mXmlWriter.WriteEndAttribute();
                    WriteOutWinningCondition();
                    WriteOutTheme();
                    WriteOutProps();
                    mXmlWriter.WriteEndElement();

                    // The writer buffers its output, and flushing before the finally block closes
                    // the file is what gets the buffered XML into it.
                    mXmlWriter.Flush();
                }
                finally
                {
                    // The file and the container are closed even when a write step throws.
                    if (file != null)
                        file.Close();
                    DashBoard.Instance.CloseContainer();
                }
            }
        }

        private static void WriteOutWinningCondition()
        {
            mXmlWriter.WriteStartElement("GameObjectives");

            // Write Target Time
            mXmlWriter.WriteStartAttribute("TargetTime");
            // Casts the current game mode to ShowTimeMode, so exporting while another mode is
            // active throws here; the finally block in SaveAs still closes the file and the
            // container.
            mXmlWriter.WriteValue(((ShowTimeMode)GamePlayManager.Instance.GameMode).TargetTime);
            mXmlWriter.WriteEndAttribute();

            mXmlWriter.WriteEndElement();
        }

        private static void WriteOutTheme()
        {
            mXmlWriter.WriteStartElement("Theme");

            mXmlWriter.WriteStartAttribute("Name");
            mXmlWriter.WriteValue(ThemeManager.Instance.Theme);
            mXmlWriter.WriteEndAttribute();

            mXmlWriter.WriteStartAttribute("MapWidth");
            mXmlWriter.WriteValue(ThemeManager.Instance.MapWidth);
            mXmlWriter.WriteEndAttribute();

            mXmlWriter.WriteStartAttribute("MapHeight");
            mXmlWriter.WriteValue(ThemeManager.Instance.MapHeight);
            mXmlWriter.WriteEndAttribute();

            mXmlWriter.WriteEndElement();
        }

        private static void WriteOutProps()
        {
            // Props are written before hazards, each group in index order, so the file lists them
            // in that order.
            for (int i = 0; i < EntitiesManager.PropCount; ++i)
            {
                EntitiesManager.GetProp(i).WriteXML(mXmlWriter);
            }

            for (int i = 0; i < EntitiesManager.HazardCount; ++i)
            {
                EntitiesManager.GetHazard(i).WriteXML(mXmlWriter);
            }
        }

    }


}
