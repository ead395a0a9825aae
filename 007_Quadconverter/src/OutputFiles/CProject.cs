/*
 * Writes the transfer status file: the overall status and every logged error record go to
 * quadconfig\transfer\transfer_.log, which is then copied to transfer.log and deleted.
 */
using System;
using System.Text;
using Quadconverter.Datatypes;
using System.IO;
using System.Xml;

namespace Quadconverter.OutputFiles
{
    class CProject
    {
        /// <summary>
        /// Stays 0 until CLog raises it to 1 on a warning or 2 on a fatal error.
        /// </summary>
        public static int globalStatus = 0;

        public static void writeStatus()
        {
            // Deleting first means transfer.log only reappears once it is copied from the finished
            // temporary file; errors during the delete are ignored.
            try
            {
                if (File.Exists(CConfig.OutputPath + @"\quadconfig\transfer\transfer.log"))
                    File.Delete(CConfig.OutputPath + @"\quadconfig\transfer\transfer.log");
            }
            catch
            {
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.GetEncoding(28591);
            // XmlWriter.Create does not create folders, so quadconfig\transfer must already exist
            // under OutputPath.
            XmlWriter w = XmlWriter.Create(CConfig.OutputPath + @"\quadconfig\transfer\transfer_.log", settings);
            w.WriteStartElement("transfer");
            w.WriteStartElement("state");
            w.WriteString(CProject.globalStatus.ToString());
            w.WriteEndElement();
            w.WriteStartElement("msgs");
            // Each record becomes a msg element with type, key, itemtype and id attributes, plus
            // opt when it is not empty; the message text in field 2 is not written.
            foreach (String[] str in CLog.experteList)
            {
                w.WriteStartElement("msg");
                w.WriteAttributeString("type", str[0]);
                w.WriteAttributeString("key", str[1]);
                w.WriteAttributeString("itemtype", str[3]);
                w.WriteAttributeString("id", str[4]);
                if (str[5] != "") w.WriteAttributeString("opt", str[5]);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.Flush();
            w.Close();
            CFileIO.copyFile(@"\quadconfig\transfer\transfer_.log", @"\quadconfig\transfer\transfer.log");
                try
                {
                    File.Delete(CConfig.OutputPath + @"\quadconfig\transfer\transfer_.log");
                }
                catch
                {
                }
        }
    }
}
