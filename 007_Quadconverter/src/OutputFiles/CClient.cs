/*
 * Builds the client output for the quad client from the data that CReader and CConvert have
 * already loaded. It merges icon archives and template XML for each active design, merges language
 * entries, copies each design's client_design.xml, and writes the project and plugin XML files.
 * Every method reads the static CReader state and the CConfig paths. Each file it produces is
 * registered in CSystem.filelist as a path relative to the output root, so these methods should
 * run after reading and conversion are done. A design is skipped wherever its name matches one of
 * the four configured design names whose use flag is false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using Quadconverter.Datatypes;

using ICSharpCode;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Static-only container for the client output writers; it keeps no state of its own besides
    /// the file name constants below.
    /// </summary>
    class CClient
    {
        /// <summary>
        /// These names start with a backslash because most callers join them to a folder with plain
        /// string concatenation rather than Path.Combine, for example CConfig.OutputPath +
        /// client_language_filename.
        /// </summary>
        public static string icons_zip_filename = "\\icons.zip";
        /// <summary>
        /// Per-template, per-design template file name, appended to "data\&lt;template
        /// id&gt;\&lt;design&gt;" under CConfig.TemplatePath in mergeClientTemplates.
        /// </summary>
        public static string client_xmltemplate_filename = "\\template.xml";
        public static string client_icons_filename = "\\client_icons.zip";
        /// <summary>
        /// Appended to "\hsupload\quad\client\&lt;design&gt;" to form each design's merged template
        /// file.
        /// </summary>
        public static string client_templates_filename = "\\client_templates.xml";
        /// <summary>
        /// Relative to CConfig.OutputPath. The same relative string is what gets recorded in
        /// CSystem.filelist.
        /// </summary>
        public static string client_project_filename = "\\hsupload\\quad\\client\\client_project.xml";
        public static string client_language_filename = "\\hsupload\\quad\\client\\client_language.xml";
        public static string quad_plugin_filename = "\\hsupload\\quad\\client\\quad_plugin.xml";

        /// <summary>
        /// Merges, for each active design, the design's own icons.zip and the icons.zip of every
        /// used template that supports the design into one client_icons.zip. It then checks menu
        /// and myTouch button images against the list the merge returns.
        /// </summary>
        public static void mergeClientIcons(List<CTemplate> _usedTemplates)
        {
            List<string> infos = new List<string>();

            // Starts from a copy of CReader.designs, so the shared list is not changed. Designs
            // that the used templates declare are then added without duplicates.
            List<string> designs = new List<string>(CReader.designs);
            foreach (CTemplate template in _usedTemplates)
            {
                foreach (string design in template.designs)
                {
                    // Disabled designs are not collected here. Names that come from
                    // CReader.designs are filtered again in the loop below.
                    if ((design == CReader.nameDesign1 && CReader.useDesign1 == false)
                    || (design == CReader.nameDesign2 && CReader.useDesign2 == false)
                    || (design == CReader.nameDesign3 && CReader.useDesign3 == false)
                    || (design == CReader.nameDesign4 && CReader.useDesign4 == false))
                    {
                        continue;
                    }
                    if (!designs.Contains(design))
                    {
                        designs.Add(design);
                    }
                }
            }

            List<string> zips = new List<string>();
            string filename_output = "";

            // Every design that survives the filter gets its own merge and its own output archive.
            foreach (string design in designs)
            {
                if ((design == CReader.nameDesign1 && CReader.useDesign1 == false)
                || (design == CReader.nameDesign2 && CReader.useDesign2 == false)
                || (design == CReader.nameDesign3 && CReader.useDesign3 == false)
                || (design == CReader.nameDesign4 && CReader.useDesign4 == false))
                {
                    continue;
                }
                // The list is reused for each design, so it must be cleared before the archives of
                // this design are gathered.
                zips.Clear();

                string designPath = Path.Combine(CConfig.ClientPath, design);
                filename_output = Path.Combine(designPath, "icons.zip");

                // Missing archives are skipped without a log entry. A design with no archives
                // still reaches mergeZip, with an empty list.
                if (File.Exists(filename_output))
                    zips.Add(filename_output);

                // Template archives are added after the design's own archive, in _usedTemplates
                // order. For template id 42 and design "blue" the path is
                // TemplatePath\data\42\blue\icons.zip.
                foreach (CTemplate template in _usedTemplates)
                {
                    if (template.designs.Contains(design))
                    {
                        filename_output = Path.Combine(CConfig.TemplatePath, "data\\" + template.id + "\\" + design + icons_zip_filename);
                        if (File.Exists(filename_output))
                            zips.Add(filename_output);
                    }
                }

                // The target is relative, for example \hsupload\quad\client\blue\client_icons.zip.
                // This relative form is what gets recorded in the file list.
                filename_output = Path.Combine("\\hsupload\\quad\\client\\", design + client_icons_filename);
                // The list returned by mergeZip is kept in infos and used by the icon checks that
                // follow.
                List<string> notfound = CFileIO.mergeZip(zips, filename_output);
                infos.AddRange(notfound);
                CSystem.filelist.Add(filename_output);

                // Each menu whose image is not in the returned list gets a fatal log entry under
                // code kwmenimgnf. This check is repeated once per design.
                foreach (CMenu mnu in CReader.menues)
                {
                    if (!notfound.Contains(mnu.img))
                    {
                        CLog.logError("Konnte Icon '" + mnu.img + "' in Design '" + design + "' für Menu '" + mnu.line1 + "' nicht finden.", CLog.Errortype.fatal, "kwmenimgnf", CLog.Itemtype.menu, mnu.id);
                    }
                }
                // Buttons of every myTouch set are checked the same way, but a missing image is
                // logged only as a warning, under code kwbutimgnf.
                foreach (CMyTouchButtons mytouch in CReader.myTouchButtons)
                {
                    foreach (CMyTouchButton button in mytouch.buttons)
                    {
                        if (!notfound.Contains(button.img))
                        {
                            CLog.logError("Konnte Icon '" + button.img + "' ' in Design '" + design + "' für Button '" + button.caption + "' nicht finden.", CLog.Errortype.warning, "kwbutimgnf", CLog.Itemtype.menu, button.id);
                        }
                    }
                }
            }

            zips.Clear();
            filename_output = Path.Combine(CConfig.ClientPath, "icons.zip");
            if (File.Exists(filename_output))
            {
                zips.Add(filename_output);
            }

            foreach (CTemplate template in _usedTemplates)
            {
                filename_output = Path.Combine(CConfig.TemplatePath, "data\\" + template.id + icons_zip_filename);
                if (File.Exists(filename_output))
                {
                    zips.Add(filename_output);
                }
            }

            filename_output = Path.Combine("\\hsupload\\quad\\client\\", "client_icons.zip");
        }

        /// <summary>
        /// Writes a single client_language.xml that holds the entries of the client's own
        /// language.xml followed by those of every used template. The first entry seen for a key
        /// wins, and later duplicates are logged as warnings.
        /// </summary>
        public static void write_client_language_xml(List<CTemplate> _usedTemplates)
        {
            // Holds the keys already written. It is shared across the base file and all template
            // files, so deduplication spans every source.
            List<string> infos = new List<string>();
            // No CFileIO.checkDirs call comes before this writer, so the client output folder must
            // already exist when this method runs.
            XmlTextWriter xOut = new XmlTextWriter(CConfig.OutputPath + client_language_filename, Encoding.UTF8);
            xOut.Formatting = Formatting.Indented;
            xOut.WriteStartDocument();
            xOut.WriteStartElement("language");

            string filename_input = Path.Combine(CConfig.ClientPath, "language.xml");
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external resources such as DTDs are not fetched while loading.
            xDoc.XmlResolver = null;
            // If the base language.xml is absent, only template entries are written.
            if (File.Exists(filename_input))
            {
                try
                {
                    xDoc.Load(filename_input);

                    XmlElement xRoot = xDoc.DocumentElement;
                    // Indexed loop: a child that is not an element (a comment, for example) fails
                    // the cast and is skipped by the empty catch below.
                    for (int i = 0; i < xRoot.ChildNodes.Count; i++)
                    {
                        try
                        {
                            XmlElement node = (XmlElement)xRoot.ChildNodes[i];
                            // GetAttribute returns an empty string for a missing attribute, so
                            // nodes without a key all share the key "" and only the first of them
                            // is written.
                            string key = node.GetAttribute("key");
                            if (key != null)
                            {
                                if (!infos.Contains(key))
                                {
                                    // The whole element is copied unchanged into the output, under
                                    // the language root.
                                    node.WriteTo(xOut);
                                    infos.Add(key);
                                }
                                else
                                {
                                    CLog.logError("Zwei gleiche Schlüssel '" + key + "' in der Datei language.xml: '" + key.ToString() + "'", CLog.Errortype.warning, "kwlangdkey", CLog.Itemtype.none, 0);
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
                catch (Exception ex)
                {
                    // A load or parse failure of the base file is logged as fatal with code
                    // kfexcproj. Processing then continues with the templates.
                    CLog.logError("Fehler beim Einlesen der language.xml [" + filename_input + "]: " + ex.ToString(), CLog.Errortype.fatal, "kfexcproj", CLog.Itemtype.none, 0);
                }
            }
            // Templates are read in _usedTemplates order, which decides which template wins a key
            // that several of them define.
            foreach (CTemplate template in _usedTemplates)
            {
                // The template's language.xml lives directly in its data folder, for example
                // TemplatePath\data\42\language.xml, not in a design subfolder.
                filename_input = Path.Combine(CConfig.TemplatePath, "data\\" + template.id + "\\language.xml");
                try
                {
                    if (File.Exists(filename_input))
                    {
                        xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.Load(filename_input);

                        XmlElement xRoot = xDoc.DocumentElement;
                        // Here the element cast happens in the foreach itself, outside the inner
                        // try, so a non-element child ends this file's loop and reaches the outer
                        // catch.
                        foreach (XmlElement node in xRoot.ChildNodes)
                        {
                            try
                            {
                                string key = node.GetAttribute("key");
                                if (key != null)
                                {
                                    if (!infos.Contains(key))
                                    {
                                        node.WriteTo(xOut);
                                        infos.Add(key);
                                    }
                                    else
                                    {
                                        CLog.logError("Zwei gleiche Schlüssel '" + key + "' in der Datei language.xml: '" + key.ToString() + "'", CLog.Errortype.warning, "kwlangdkey", CLog.Itemtype.none, 0);
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one template file is logged as fatal and the loop moves on to
                    // the next template. Entries already written from that file stay in the
                    // output.
                    CLog.logError("Fehler beim Einlesen der language.xml [" + filename_input + "]: " + ex.ToString(), CLog.Errortype.fatal, "kfexcproj", CLog.Itemtype.none, 0);
                }
            }

            // The root is closed and the writer flushed only after all sources are read. The file
            // is registered after it is complete.
            xOut.WriteEndElement();
            xOut.Close();

            CSystem.filelist.Add(client_language_filename);
        }

        /// <summary>
        /// Copies client_design.xml from each active design folder under CConfig.ClientPath to
        /// \hsupload\quad\client\&lt;design&gt;\ in the output, overwriting any existing copy.
        /// </summary>
        public static void write_client_design_xml(List<string> _designs)
        {
            string filename_output;
            foreach (string design in _designs)
            {
                if ((design == CReader.nameDesign1 && CReader.useDesign1 == false)
                || (design == CReader.nameDesign2 && CReader.useDesign2 == false)
                || (design == CReader.nameDesign3 && CReader.useDesign3 == false)
                || (design == CReader.nameDesign4 && CReader.useDesign4 == false))
                {
                    continue;
                }
                filename_output = CConfig.OutputPath + "\\hsupload\\quad\\client\\" + design + "\\client_design.xml";

                // The file is registered before the copy. If the design folder has no
                // client_design.xml, File.Copy throws and nothing here catches it.
                CSystem.filelist.Add("\\hsupload\\quad\\client\\" + design + "\\client_design.xml");
                // Called with the full output path so that the design subfolder exists before the
                // copy.
                CFileIO.checkDirs(filename_output);

                File.Copy(Path.Combine(Path.Combine(CConfig.ClientPath, design), "client_design.xml"), filename_output, true);
            }
        }

        /// <summary>
        /// Builds one client_templates.xml per active design. It wraps the content of every used
        /// template that supports the design in a template element carrying the template's id.
        /// </summary>
        public static void mergeClientTemplates(List<CTemplate> _usedTemplates)
        {
            // Unlike mergeClientIcons, the design list is built only from the used templates. A
            // design that no used template lists gets no client_templates.xml.
            List<string> designs = new List<string>();

            foreach (CTemplate template in _usedTemplates)
            {
                foreach (string design in template.designs)
                {
                    if ((design == CReader.nameDesign1 && CReader.useDesign1 == false)
                    || (design == CReader.nameDesign2 && CReader.useDesign2 == false)
                    || (design == CReader.nameDesign3 && CReader.useDesign3 == false)
                    || (design == CReader.nameDesign4 && CReader.useDesign4 == false))
                    {
                        continue;
                    }
                    if (!designs.Contains(design))
                    {
                        designs.Add(design);
                    }
                }
            }

            foreach (string design in designs)
            {
                // Collects the template file paths that passed validation for this design.
                List<string> infos = new List<string>();

                // The design subfolder is not created here. It is expected to exist already, as
                // write_client_design_xml creates it through checkDirs.
                XmlTextWriter xOut = new XmlTextWriter(CConfig.OutputPath + "\\hsupload\\quad\\client\\" + design + client_templates_filename, Encoding.UTF8);
                xOut.Formatting = Formatting.Indented;

                CSystem.filelist.Add("\\hsupload\\quad\\client\\" + design + client_templates_filename);

                xOut.WriteStartDocument();
                xOut.WriteStartElement("templates");

                foreach (CTemplate template in _usedTemplates)
                {
                    if (template.designs.Contains(design))
                    {
                        string filename_input;
                        // A template without sub-templates contributes one file, template.xml.
                        // Otherwise it contributes one file per sub-template.
                        if (template.subTemplates == 0)
                        {
                            // Built by plain concatenation, so CConfig.TemplatePath must end in a
                            // separator: with "C:\tpl\", id 42 and design "blue" this gives
                            // C:\tpl\data\42\blue\template.xml.
                            filename_input = CConfig.TemplatePath + "data\\" + template.id + "\\" + design + client_xmltemplate_filename;

                            // Files that fail validation are left out of the output silently.
                            if (CValidator.validateXML(filename_input))
                            {
                                infos.Add(filename_input);

                                XmlDocument xDoc = new XmlDocument();
                                xDoc.XmlResolver = null;
                                xDoc.Load(filename_input);
                                XmlElement xRoot = xDoc.DocumentElement;

                                xOut.WriteStartElement("template");
                                xOut.WriteAttributeString("id", template.internalID);

                                // Only single templates carry over an encoding attribute from
                                // their root. An empty or absent one is not written.
                                string encoding = xRoot.GetAttribute("encoding");
                                if (encoding != null && encoding != "")
                                {
                                    xOut.WriteAttributeString("encoding", encoding);
                                }

                                // Copies the root's children, not the root element itself, into
                                // the new template element.
                                xRoot.WriteContentTo(xOut);
                                xOut.WriteEndElement();
                                xDoc.Clone();
                            }
                        }
                        else
                        {
                            // Runs i from 1 to subTemplates inclusive. With subTemplates = 3 it
                            // reads template_1.xml to template_3.xml and writes ids internalID_1
                            // to internalID_3.
                            for (int i = 1; i - 1 < template.subTemplates; i++)
                            {
                                filename_input = CConfig.TemplatePath + "data\\" + template.id + "\\" + design + "\\template_" + i.ToString() + ".xml";

                                if (CValidator.validateXML(filename_input))
                                {
                                    infos.Add(filename_input);

                                    XmlDocument xDoc = new XmlDocument();
                                    xDoc.XmlResolver = null;
                                    xDoc.Load(filename_input);
                                    XmlElement xRoot = xDoc.DocumentElement;

                                    xOut.WriteStartElement("template");
                                    xOut.WriteAttributeString("id", template.internalID + "_" + i.ToString());
                                    xRoot.WriteContentTo(xOut);
                                    xOut.WriteEndElement();
                                    xDoc.Clone();
                                }
                            }
                        }
                    }
                }
                xOut.WriteEndElement();
                xOut.Close();
            }
        }

        /// <summary>
        /// Writes client_project.xml in a fixed section order under the project root: menu, rooms,
        /// uhren, tags, device_groups, devices, header, mytouches and browsers. Each section's
        /// element is closed before the next one is opened.
        /// </summary>
        public static void write_project_xml(List<CFloor> _rootFloors)
        {
            // This is the only writer here that ensures the \hsupload\quad\client folder exists
            // before opening its file.
            CFileIO.checkDirs(CConfig.OutputPath + client_project_filename);
            XmlTextWriter xOut = new XmlTextWriter(CConfig.OutputPath + client_project_filename, Encoding.UTF8);
            xOut.Formatting = Formatting.Indented;

            CSystem.filelist.Add(client_project_filename);

            xOut.WriteStartDocument();
            xOut.WriteStartElement("project");
            xOut.WriteStartElement("menu");

            // The background attribute is written only when one is set.
            if (CReader.menuBGimg != null)
            {
                xOut.WriteAttributeString("bg_img", CReader.menuBGimg);
            }

            foreach (CMenu mnu in CReader.menues)
            {
                xOut.WriteStartElement("mnu_item");
                xOut.WriteAttributeString("txt1", mnu.line1);
                xOut.WriteAttributeString("txt2", mnu.line2);
                xOut.WriteAttributeString("ico", mnu.img);
                xOut.WriteAttributeString("group", mnu.usergrps.ToString());
                xOut.WriteAttributeString("visibleiniphone", mnu.visibleInIPhone ? "1" : "0");
                // Maps the list value to a command type: 1 gives type 1, 2 gives type 3 with a
                // room, and 3 gives type 4 with a device_group. Any other positive value yields a
                // cmd element without attributes.
                if (mnu.list > 0)
                {
                    xOut.WriteStartElement("cmd");
                    if (mnu.list == 1)
                    {
                        xOut.WriteAttributeString("type", mnu.list.ToString());
                    }
                    if (mnu.list == 2)
                    {
                        xOut.WriteAttributeString("type", (mnu.list + 1).ToString());
                        xOut.WriteAttributeString("room", mnu.roomID.ToString());
                    }
                    if (mnu.list == 3)
                    {
                        xOut.WriteAttributeString("type", (mnu.list + 1).ToString());
                        xOut.WriteAttributeString("device_group", mnu.functionID.ToString());
                    }
                    xOut.WriteEndElement();
                }

                // Each of the three plugin slots with an id above zero adds its own type 2
                // command, in slot order.
                if (mnu.plugin1ID > 0)
                {
                    xOut.WriteStartElement("cmd");
                    xOut.WriteAttributeString("type", "2");
                    xOut.WriteAttributeString("plugin_id", mnu.plugin1ID.ToString());
                    xOut.WriteAttributeString("pos", mnu.plugin1Pos.ToString());
                    xOut.WriteEndElement();
                }
                if (mnu.plugin2ID > 0)
                {
                    xOut.WriteStartElement("cmd");
                    xOut.WriteAttributeString("type", "2");
                    xOut.WriteAttributeString("plugin_id", mnu.plugin2ID.ToString());
                    xOut.WriteAttributeString("pos", mnu.plugin2Pos.ToString());
                    xOut.WriteEndElement();
                }
                if (mnu.plugin3ID > 0)
                {
                    xOut.WriteStartElement("cmd");
                    xOut.WriteAttributeString("type", "2");
                    xOut.WriteAttributeString("plugin_id", mnu.plugin3ID.ToString());
                    xOut.WriteAttributeString("pos", mnu.plugin3Pos.ToString());
                    xOut.WriteEndElement();
                }

                // op 1 writes a "set" command. Any other positive op writes "toggle", both for the
                // tag ko with value val.
                if (mnu.op > 0)
                {
                    xOut.WriteStartElement("cmd");
                    xOut.WriteAttributeString("type", "5");
                    xOut.WriteAttributeString("tag", mnu.ko.ToString());
                    xOut.WriteAttributeString("op", mnu.op == 1 ? "set" : "toggle");
                    xOut.WriteAttributeString("value", mnu.val);
                    xOut.WriteEndElement();
                }
                // URL mode 1 writes only url0. Any other positive mode writes url1 to url5.
                if (mnu.urlmode > 0)
                {
                    xOut.WriteStartElement("cmd");
                    xOut.WriteAttributeString("type", "6");
                    xOut.WriteAttributeString("urlmode", mnu.urlmode.ToString());
                    xOut.WriteAttributeString("sb", mnu.sb ? "1" : "0");
                    xOut.WriteAttributeString("key", mnu.id);
                    if (mnu.urlmode == 1)
                    {
                        xOut.WriteAttributeString("url0", mnu.url0);
                    }
                    else
                    {
                        xOut.WriteAttributeString("url1", mnu.url1);
                        xOut.WriteAttributeString("url2", mnu.url2);
                        xOut.WriteAttributeString("url3", mnu.url3);
                        xOut.WriteAttributeString("url4", mnu.url4);
                        xOut.WriteAttributeString("url5", mnu.url5);
                    }
                        xOut.WriteEndElement();
                }
                // Closes mnu_item. A menu item can carry several cmd children, one per feature
                // that is set.
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("rooms");

            if (CReader.roomlistBGimg != null)
            {
                xOut.WriteAttributeString("bg_img", CReader.roomlistBGimg);
            }

            // The floor tree is flattened by write_project_xml_floors into a sequence of floor and
            // room elements.
            foreach (CFloor floor in _rootFloors)
            {
                write_project_xml_floors(floor, xOut);
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("uhren");

            long counter = 1;
            // One uhr element is written per device with a timer, using timer_id for both id and
            // key. The device elements further down refer to it by the same value.
            foreach (CDevice device in CReader.devices)
            {
                if (device.has_timer)
                {
                    xOut.WriteStartElement("uhr");
                    xOut.WriteAttributeString("id", device.timer_id.ToString());
                    xOut.WriteAttributeString("key", device.timer_id.ToString());
                    xOut.WriteEndElement();
                    counter++;
                }
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("tags");

            // A tag is written for an internal KO only if its external KO has a user group entry.
            // For example, if internal 7 maps to external 1001 and 1001 is a key of
            // KOsToUsergroups, the output is a tag with id 7 and ko 7.
            List<long> externalKeys = new List<long>(CConvert.KOsToUsergroups.Keys);
            foreach (long key in CConvert.internalToExternalKOs.Keys)
            {
                bool found = externalKeys.Contains(CConvert.internalToExternalKOs[key]);
                if (found)
                {
                    xOut.WriteStartElement("tag");
                    xOut.WriteAttributeString("id", key.ToString());
                    xOut.WriteAttributeString("ko", key.ToString());
                    xOut.WriteEndElement();
                }
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("device_groups");

            long d_id = 1;
            // Rooms come first as device groups, keyed by room.id, which the room elements of the
            // floor tree reference. Functions follow, keyed by their own id.
            foreach (CRoom room in CReader.rooms)
            {
                xOut.WriteStartElement("device_group");
                xOut.WriteAttributeString("id", room.id.ToString());
                xOut.WriteAttributeString("title", room.text);
                xOut.WriteAttributeString("bg_img", room.bgimg);

                // Each device of the room must also have entries in devicesToCaption and
                // devicesToIphoneVisibility, or the lookup throws.
                foreach (CDevice device in room.devicesToUsergroup.Keys)
                {
                    xOut.WriteStartElement("device");
                    xOut.WriteAttributeString("id", device.id.ToString());
                    xOut.WriteAttributeString("text", room.devicesToCaption[device]);
                    xOut.WriteAttributeString("group", room.devicesToUsergroup[device].ToString());
                    xOut.WriteAttributeString("visibleiniphone", room.devicesToIphoneVisibility[device] ? "1" : "0");
                    xOut.WriteEndElement();
                }
                d_id++;
                xOut.WriteEndElement();
            }
            foreach (CFunction function in CReader.functiones)
            {
                xOut.WriteStartElement("device_group");
                xOut.WriteAttributeString("id", function.id);
                xOut.WriteAttributeString("title", function.caption);
                xOut.WriteAttributeString("bg_img", function.bgimg);

                // With room text enabled, the function's devices are grouped by room. Devices that
                // are in no room come first, and each room's devices follow a header entry.
                if (function.useroomtext)
                {
                    // fdtd maps function device to device, and dtfd the reverse. If two function
                    // devices share one device, dtfd keeps only the later of them.
                    Dictionary<CFunctionDevice, CDevice> fdtd = new Dictionary<CFunctionDevice, CDevice>();
                    Dictionary<CDevice, CFunctionDevice> dtfd = new Dictionary<CDevice, CFunctionDevice>();

                    foreach (CFunctionDevice fd in function.functiondevices)
                    {
                        // Function devices without a device are skipped here. The non-room branch
                        // below skips them as well.
                        if (fd.device != null)
                        {
                            fdtd[fd] = fd.device;
                            dtfd[fd.device] = fd;
                        }
                    }
                    // Removes every device that belongs to any room, so dtfd is left with the
                    // function devices that have no room.
                    foreach (CRoom room in CReader.rooms)
                    {
                        foreach (CDevice d in room.devicesToUsergroup.Keys)
                        {
                            if (new List<CDevice>(dtfd.Keys).Contains(d))
                            {
                                dtfd.Remove(d);
                            }
                        }
                    }

                    // The reverse step: fdtd keeps only the function devices whose device sits in
                    // some room.
                    foreach (CFunctionDevice fd in dtfd.Values)
                    {
                        fdtd.Remove(fd);
                    }

                    // Room-less devices are written first, without a header. They use fd.deviceid,
                    // whereas the room-grouped entries below use fd2.device.id.
                    foreach (CFunctionDevice fd in dtfd.Values)
                    {
                        xOut.WriteStartElement("device");
                        xOut.WriteAttributeString("id", fd.deviceid.ToString());
                        xOut.WriteAttributeString("text", fd.caption);
                        xOut.WriteAttributeString("group", fd.usergrps.ToString());
                        xOut.WriteAttributeString("visibleiniphone", fd.visibleInIPhone ? "1" : "0");
                        xOut.WriteEndElement();
                    }
                    // Tracks devices already written, so a device in several rooms appears only
                    // under the first such room in CReader.rooms order.
                    List<CDevice> processed = new List<CDevice>();
                    foreach (CRoom room in CReader.rooms)
                    {
                        bool headerWritten = false;
                        foreach (CDevice d in room.devicesToUsergroup.Keys)
                        {
                            if (new List<CDevice>(fdtd.Values).Contains(d) && !processed.Contains(d))
                            {
                                // Before the first matching device of a room, a header entry is
                                // written with id 0 and the room's ftext. Its group is the
                                // usergroup of that first device in the room.
                                if (!headerWritten)
                                {
                                    xOut.WriteStartElement("device");
                                    xOut.WriteAttributeString("id", "0");
                                    xOut.WriteAttributeString("text", room.ftext);
                                    xOut.WriteAttributeString("group", room.devicesToUsergroup[d].ToString());
                                    xOut.WriteEndElement();
                                    headerWritten = true;
                                }
                                CFunctionDevice fd2 = null;
                                // Linear search for the function device of d. If several match,
                                // the last one wins.
                                foreach (CFunctionDevice fd in fdtd.Keys)
                                {
                                    if (fdtd[fd].id == d.id)
                                    {
                                        fd2 = fd;
                                    }
                                }

                                // Example: A in the kitchen, B in no room, C in the kitchen and
                                // the bath gives B, the kitchen header, then A and C, and no bath
                                // header.
                                xOut.WriteStartElement("device");
                                xOut.WriteAttributeString("id", fd2.device.id.ToString());
                                xOut.WriteAttributeString("text", fd2.caption);
                                xOut.WriteAttributeString("group", fd2.usergrps.ToString());
                                xOut.WriteAttributeString("visibleiniphone", fd2.visibleInIPhone ? "1" : "0");
                                xOut.WriteEndElement();
                                processed.Add(fd2.device);
                            }
                        }
                    }
                }
                else
                {
                    // Without room text, devices are written in functiondevices order, and entries
                    // without a device are skipped.
                    foreach (CFunctionDevice fd in function.functiondevices)
                    {
                        if (fd.device == null)
                            continue;
                        xOut.WriteStartElement("device");
                        xOut.WriteAttributeString("id", fd.device.id.ToString());
                        xOut.WriteAttributeString("text", fd.caption);
                        xOut.WriteAttributeString("group", fd.usergrps.ToString());
                        xOut.WriteAttributeString("visibleiniphone", fd.visibleInIPhone ? "1" : "0");
                        xOut.WriteEndElement();
                    }
                }
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("devices");
            foreach (CDevice device in CReader.devices)
            {
                xOut.WriteStartElement("device");
                xOut.WriteAttributeString("id", device.id.ToString());
                xOut.WriteAttributeString("txt", device.caption);
                // The template reference gets "_<n>" appended when the device uses sub-template n,
                // for example "12_2". A value of 0 means the plain template id.
                xOut.WriteAttributeString("template", device.tpl.id + (device.subtplID > 0 ? "_" + device.subtplID.ToString() : ""));
                // Only devices with a timer get the uhr link to their entry in the uhren section.
                if (device.has_timer) xOut.WriteAttributeString("uhr", device.timer_id.ToString());
                foreach (CSlot slot in device.tplToslotIDs.Keys)
                {
                    xOut.WriteStartElement("connect");
                    xOut.WriteAttributeString("slot", slot.id);
                    // Slots of type st_ko_num or st_ko_text connect to a tag. All other slot types
                    // connect by id.
                    if (slot.type == CSlot.Slottype.st_ko_num || slot.type == CSlot.Slottype.st_ko_text)
                    {
                        xOut.WriteAttributeString("tag", device.tplToslotIDs[slot].ToString());
                    }
                    else
                    {
                        xOut.WriteAttributeString("id", device.tplToslotIDs[slot].ToString());
                    }
                    xOut.WriteEndElement();
                }
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("header");
            xOut.WriteStartElement("temp_in");
            xOut.WriteAttributeString("tag", CReader.qcheader_co1.ToString());
            xOut.WriteEndElement();
            xOut.WriteStartElement("temp_out");
            xOut.WriteAttributeString("tag", CReader.qcheader_co2.ToString());
            xOut.WriteEndElement();
            xOut.WriteEndElement();

            xOut.WriteStartElement("mytouches");
            foreach (CMyTouchButtons buttons in CReader.myTouchButtons)
            {
                xOut.WriteStartElement("mytouch");
                xOut.WriteAttributeString("multi", buttons.mode.ToString());
                xOut.WriteAttributeString("bg_img", buttons.bg);
                xOut.WriteAttributeString("group", buttons.usergrps.ToString());

                int pos = 1;

                foreach (CMyTouchButton button in buttons.buttons)
                {
                    xOut.WriteStartElement("btn");
                    // Mode 0 gives every button the position 0. Otherwise positions count from 1
                    // in button order.
                    xOut.WriteAttributeString("pos", buttons.mode == 0 ? "0" : pos.ToString());
                    xOut.WriteAttributeString("ico_up", button.img);
                    // The pressed icon is derived from the normal one: "lamp.xaml" becomes
                    // "lamp_down.xaml". An image without ".xaml" keeps its full name, so
                    // "lamp.png" becomes "lamp.png_down.xaml".
                    xOut.WriteAttributeString("ico_down", button.img.Replace(".xaml", "") + "_down.xaml");
                    xOut.WriteAttributeString("text", button.caption);
                    xOut.WriteAttributeString("close", button.close ? "1" : "0");

                    pos++;

                    // Button commands follow the same type mapping as the menu items above.
                    if (button.list > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        if (button.list == 1)
                        {
                            xOut.WriteAttributeString("type", button.list.ToString());
                        }
                        if (button.list == 2)
                        {
                            xOut.WriteAttributeString("type", (button.list + 1).ToString());
                            xOut.WriteAttributeString("room", button.roomID.ToString());
                        }
                        if (button.list == 3)
                        {
                            xOut.WriteAttributeString("type", (button.list + 1).ToString());
                            xOut.WriteAttributeString("device_group", button.functionID.ToString());
                        }
                        xOut.WriteEndElement();
                    }

                    if (button.plugin1ID > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        xOut.WriteAttributeString("type", "2");
                        xOut.WriteAttributeString("plugin_id", button.plugin1ID.ToString());
                        xOut.WriteAttributeString("pos", button.plugin1Pos.ToString());
                        xOut.WriteEndElement();
                    }
                    if (button.plugin2ID > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        xOut.WriteAttributeString("type", "2");
                        xOut.WriteAttributeString("plugin_id", button.plugin2ID.ToString());
                        xOut.WriteAttributeString("pos", button.plugin2Pos.ToString());
                        xOut.WriteEndElement();
                    }
                    if (button.plugin3ID > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        xOut.WriteAttributeString("type", "2");
                        xOut.WriteAttributeString("plugin_id", button.plugin3ID.ToString());
                        xOut.WriteAttributeString("pos", button.plugin3Pos.ToString());
                        xOut.WriteEndElement();
                    }
                    if (button.op > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        xOut.WriteAttributeString("type", "5");
                        xOut.WriteAttributeString("tag", button.ko.ToString());
                        xOut.WriteAttributeString("op", button.op == 1 ? "set" : "toggle");
                        xOut.WriteAttributeString("value", button.val);
                        xOut.WriteEndElement();
                    }
                    if (button.urlmode > 0)
                    {
                        xOut.WriteStartElement("cmd");
                        xOut.WriteAttributeString("type", "6");
                        xOut.WriteAttributeString("urlmode", button.urlmode.ToString());
                        // Unlike menu items, key is written before sb here. Attribute order does
                        // not change the XML meaning.
                        xOut.WriteAttributeString("key", button.id);
                        xOut.WriteAttributeString("sb", button.sb ? "1" : "0");
                        if (button.urlmode == 1)
                        {
                            xOut.WriteAttributeString("url0", button.url0);
                        }
                        else
                        {
                            xOut.WriteAttributeString("url1", button.url1);
                            xOut.WriteAttributeString("url2", button.url2);
                            xOut.WriteAttributeString("url3", button.url3);
                            xOut.WriteAttributeString("url4", button.url4);
                            xOut.WriteAttributeString("url5", button.url5);
                        }
                        xOut.WriteEndElement();
                    }
                    xOut.WriteEndElement();
                }
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            xOut.WriteStartElement("browsers");
            // The configured timeout is multiplied by 60, so a value of 5 is written as 300.
            xOut.WriteAttributeString("timeout", (CReader.browserTimeout*60).ToString());
            foreach (CBrowser browser in CReader.browsers)
            {
                xOut.WriteStartElement("browser");
                xOut.WriteAttributeString("text", browser.caption);
                xOut.WriteAttributeString("key", browser.id.ToString());
                xOut.WriteAttributeString("urlmode", browser.urlmode.ToString());
                xOut.WriteAttributeString("group", browser.usergrps.ToString());
                xOut.WriteAttributeString("sb", browser.sb ? "1" : "0");
                // Browsers use the same URL rule as menus and buttons: mode 1 writes url0, any
                // other mode writes url1 to url5.
                if (browser.urlmode == 1)
                {
                    xOut.WriteAttributeString("url0", browser.url0);
                }
                else
                {
                    xOut.WriteAttributeString("url1", browser.url1);
                    xOut.WriteAttributeString("url2", browser.url2);
                    xOut.WriteAttributeString("url3", browser.url3);
                    xOut.WriteAttributeString("url4", browser.url4);
                    xOut.WriteAttributeString("url5", browser.url5);
                }
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            // Closes the project root opened at the start.
            xOut.WriteEndElement();
            xOut.Close();
        }

        /// <summary>
        /// Writes quad_plugin.xml, which lists each plugin class with its assembly, design, icon
        /// and language file names, and each plugin instance with its placement and files.
        /// </summary>
        public static void write_quad_plugin_xml()
        {
            // There is no checkDirs call here, so this method relies on the client folder already
            // existing, as write_project_xml creates it.
            XmlTextWriter xOut = new XmlTextWriter(CConfig.OutputPath + quad_plugin_filename, Encoding.UTF8);
            xOut.Formatting = Formatting.Indented;

            CSystem.filelist.Add(quad_plugin_filename);

            xOut.WriteStartDocument();
            xOut.WriteStartElement("plugins");
            xOut.WriteStartElement("classes");

            foreach (CPlugin plugin in CReader.plugins)
            {
                xOut.WriteStartElement("plugin_class");
                xOut.WriteAttributeString("id", plugin.id);
                xOut.WriteAttributeString("class", plugin.namespc);
                // A plugin with a non-empty masterID loads the master's assembly. For example, id
                // "p7" with master "p1" gives p1_client.dll, and with no master it gives
                // p7_client.dll.
                if (plugin.masterID != null && plugin.masterID != "")
                {
                    xOut.WriteAttributeString("assembly", plugin.masterID + "_client.dll");
                }
                else
                {
                    xOut.WriteAttributeString("assembly", plugin.id + "_client.dll");
                }
                xOut.WriteAttributeString("design", plugin.id + "_design.xml");
                // The icons attribute is written only for plugins flagged as having an icon
                // archive.
                if (plugin.hasIcons_zip) xOut.WriteAttributeString("icons", plugin.id + "_icons.zip");
                xOut.WriteAttributeString("language", plugin.id + "_lang.xml");
                xOut.WriteEndElement();
            }

            xOut.WriteEndElement();
            xOut.WriteStartElement("instances");

            foreach (CPluginInstance pi in CReader.pluginInstances)
            {
                xOut.WriteStartElement("plugin_instance");
                xOut.WriteAttributeString("id", pi.id.ToString());
                xOut.WriteAttributeString("class", pi.parent);
                xOut.WriteAttributeString("title", pi.caption);
                xOut.WriteAttributeString("group", pi.usergrps.ToString());
                // The per-instance project file combines the parent plugin's id and the instance
                // id, for example p7_3.xml. The userdef file for that instance is userdef3.dat.
                xOut.WriteAttributeString("project", pi.parentPlugin.id + "_" + pi.id.ToString() + ".xml");
                xOut.WriteAttributeString("userdef", "userdef" + pi.id.ToString() + ".dat");
                xOut.WriteAttributeString("quad_3", pi.quad_3_pos.ToString());
                xOut.WriteAttributeString("quad_2", pi.quad_2_pos.ToString());
                xOut.WriteAttributeString("visibleiniphone", pi.visibleInIPhone ? "1" : "0");
                xOut.WriteAttributeString("coCallPlugIn", pi.coCallPlugIn.ToString());
                xOut.WriteEndElement();
            }
            xOut.WriteEndElement();
            xOut.WriteEndElement();
            xOut.Close();
        }

        /// <summary>
        /// Writes a floor and everything below it as flat sibling elements. Each floor element is
        /// closed at once, so nesting is expressed only by order.
        /// </summary>
        public static void write_project_xml_floors(CFloor _floor, XmlWriter _xmlwr)
        {
            _xmlwr.WriteStartElement("floor");
            _xmlwr.WriteAttributeString("txt", _floor.text);
            _xmlwr.WriteAttributeString("group", _floor.usergroup.ToString());
            // The floor element is closed before any children are written, so child floors and
            // rooms become its following siblings, not nested elements.
            _xmlwr.WriteEndElement();

            // Sub-floors are written recursively before this floor's own rooms. A floor's rooms
            // therefore come after all of its sub-floors and their rooms.
            foreach (CFloor floor in _floor.childFloors)
            {
                write_project_xml_floors(floor, _xmlwr);
            }

            foreach (CRoom room in _floor.childRooms)
            {
                _xmlwr.WriteStartElement("room");
                _xmlwr.WriteAttributeString("txt", room.text);
                _xmlwr.WriteAttributeString("group", room.usergroup.ToString());
                _xmlwr.WriteAttributeString("id", room.id.ToString());
                // The room id is written both as id and as device_group, which links the room to
                // the device_group element written for that room in write_project_xml.
                _xmlwr.WriteAttributeString("device_group", room.id.ToString());
                _xmlwr.WriteEndElement();
            }
        }
    }
}
