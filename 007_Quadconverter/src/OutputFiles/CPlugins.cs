/*
 * Prepares the plugin part of the upload. copyPluginsContent copies each plugin's assembly,
 * language file and per-design files from CConfig.PluginPath\data\<plugin id>, plus each plugin
 * instance's project file, into the hsupload tree under CConfig.OutputPath. It adds each copied
 * target to CSystem.filelist as a path relative to OutputPath. readPluginsKO reads
 * quadconfig\plugins\links.xml and, for each link to a known plugin instance, ORs that instance's
 * user-group mask into a per-item map, either here or in CConvert. Both methods read
 * CReader.plugins and CReader.pluginInstances, so those lists must be loaded first, and
 * readPluginsKO also needs CConvert's translation maps filled beforehand.
 */
using System;
using System.Collections.Generic;
using Quadconverter.Datatypes;
using System.Xml;
using System.IO;

namespace Quadconverter.OutputFiles
{
    class CPlugins
    {
        /// <summary>
        /// Filled by readPluginsKO and null before it runs; keys are full archive link ids (archive
        /// * 100 + column), and values are the ORed group masks of all plugin instances linked to
        /// them.
        /// </summary>
        public static Dictionary<long, ulong> archievesToUsergrps = null;
        /// <summary>
        /// Maps message and camera archive ids from links.xml to the ORed group masks of the
        /// instances that link them; both stay null until readPluginsKO runs.
        /// </summary>
        public static Dictionary<long, ulong> msgsToUsergrps = null;
        public static Dictionary<long, ulong> camArchsToUsergrps = null;

        /// <summary>
        /// Relative to OutputPath; plugin assemblies go here and language files go to languageDir.
        /// </summary>
        public static String assemblyDir = "hsupload\\quad\\plugins\\assembly";
        public static String languageDir = "hsupload\\quad\\plugins\\language";

        /// <summary>
        /// Plugin-Content Dateien kopieren
        /// </summary>
        public static void copyPluginsContent()
        {
            String src;
            String dest;
            String srcPath;

            foreach (CPlugin plugin in CReader.plugins)
            {
                srcPath = Path.Combine(CConfig.PluginPath, "data\\" + plugin.id);
                // Assembly
                dest = "";
                src = "";
                // Only plugins without a masterID get their own client assembly; a missing one is
                // logged as fatal, which sets the global status to 2.
                if (plugin.masterID == null || plugin.masterID.Equals(""))
                {
                    dest = Path.Combine(CConfig.OutputPath, assemblyDir);
                    dest = Path.Combine(dest, plugin.id + "_client.dll");
                    CFileIO.checkDirs(dest);
                    src = Path.Combine(srcPath, plugin.id + "_client.dll");
                    if (File.Exists(src))
                    {
                        File.Copy(src, dest, true);
                        // Replace strips the output root, e.g.
                        // C:\p\proj\hsupload\quad\plugins\assembly\7_client.dll becomes
                        // \hsupload\quad\plugins\assembly\7_client.dll.
                        CSystem.filelist.Add(dest.Replace(CConfig.OutputPath, ""));
                    }
                    else
                    {
                        CLog.logError("Das Assembly '" + src + "' wurde nicht gefunden.", CLog.Errortype.fatal, "kfasnf", CLog.Itemtype.plugin, plugin.id);
                    }
                }

                // Language-File
                dest = Path.Combine(CConfig.OutputPath, languageDir);
                dest = Path.Combine(dest, plugin.id + "_lang.xml");
                CFileIO.checkDirs(dest);
                src = Path.Combine(srcPath, plugin.id + "_lang.xml");
                // The language file is optional: when it is absent nothing is copied or logged.
                if (File.Exists(src))
                {
                    File.Copy(src, dest, true);
                    CSystem.filelist.Add(dest.Replace(CConfig.OutputPath, ""));
                }

                // Build-Ins
                foreach (string design in plugin.designs)
                {
                    // A design is skipped only when its name equals one of the four configured
                    // design names whose use flag is off; a name that matches none of them is
                    // always copied.
                    if (!(
                        (design == CReader.nameDesign1 && !CReader.useDesign1) ||
                        (design == CReader.nameDesign2 && !CReader.useDesign2) ||
                        (design == CReader.nameDesign3 && !CReader.useDesign3) ||
                        (design == CReader.nameDesign4 && !CReader.useDesign4)
                        ))
                    {
                        int i = 0;
                        // The order matters: i counts the position in this array, and index 1, the
                        // icons zip, is the only file whose absence is recorded.
                        String[][] files = new String[3][] {
                            new String[2] { plugin.id + "_design.xml", "\\design" }, 
                            new String[2] { plugin.id + "_icons.zip", "\\icons" },
                            new String[2] { plugin.id + "_images.zip", "\\images" }
                        };
                        foreach (String[] file in files)
                        {
                            src = Path.Combine(CConfig.PluginPath, "data\\" + plugin.id + "\\" + design);
                            src = Path.Combine(src, file[0]);
                            dest = Path.Combine(CConfig.OutputPath, @"hsupload\quad\plugins\");
                            dest = Path.Combine(dest, design + file[1]);
                            dest = Path.Combine(dest, file[0]);
                            // The target folder is created even when the source file turns out to
                            // be missing.
                            CFileIO.checkDirs(dest);
                            if (File.Exists(src))
                            {
                                File.Copy(src, dest, true);
                                CSystem.filelist.Add(dest.Replace(CConfig.OutputPath, ""));
                            }
                            else
                            {
                                // hasIcons_zip is cleared when the icons zip is missing in any
                                // copied design and is never set back to true here; a missing
                                // design xml or images zip is skipped silently.
                                if (i == 1) plugin.hasIcons_zip = false;
                            }
                            ++i;
                        }
                    }
                }
            }

            foreach (CPluginInstance pluginInstance in CReader.pluginInstances)
            {
                // Instance files are named <parent plugin id>_<instance id>.xml, e.g. plugin 7,
                // instance 3 gives 7_3.xml; they are copied from quadconfig\plugins to
                // hsupload\quad\plugins\project, and missing sources are skipped.
                dest = Path.Combine(CConfig.OutputPath, @"hsupload\quad\plugins\project\" + pluginInstance.parentPlugin.id + "_" + pluginInstance.id.ToString() + ".xml");
                CFileIO.checkDirs(dest);
                src = Path.Combine(CConfig.OutputPath, @"quadconfig\plugins\" + pluginInstance.parentPlugin.id + "_" + pluginInstance.id.ToString() + ".xml");
                if (File.Exists(src))
                {
                    File.Copy(src, dest, true);
                    CSystem.filelist.Add(dest.Replace(CConfig.OutputPath, ""));
                }
            }
        }

        /// <summary>
        /// von Datei links.xml laden
        /// </summary>
        public static void readPluginsKO()
        {
            String path = Path.Combine(CConfig.OutputPath, @"quadconfig\plugins\links.xml");

            // init
            archievesToUsergrps = new Dictionary<long, ulong>();
            // The three local maps are recreated on every call, so earlier results are dropped,
            // while the CConvert maps updated below keep and extend their contents.
            msgsToUsergrps = new Dictionary<long, ulong>();
            camArchsToUsergrps = new Dictionary<long, ulong>();

            // Without links.xml the three maps stay empty and CConvert is not touched.
            if (File.Exists(path))
            {
                // SETTINGS
                XmlReader r = XmlReader.Create(path);
                r.MoveToContent(); // go to the root element
                // A self-closing root element has no children to read; otherwise every element at
                // any depth is visited in document order, and only those named link are handled.
                if (!r.IsEmptyElement)
                {
                    while (r.Read())
                    {
                        if (r.NodeType == XmlNodeType.Element)
                        {
                            switch (r.Name)
                            {
                                // <link plugin_id="7" id = "2001" type = "16201" />
                                case "link":
                                    {
                                        long plugin_id = 0;
                                        long id = 0;
                                        // TryParse leaves 0 when an attribute is missing or not a
                                        // number, so such a link is looked up as plugin instance 0
                                        // or item 0.
                                        Int64.TryParse(r.GetAttribute("plugin_id"), out plugin_id);
                                        Int64.TryParse(r.GetAttribute("id"), out id);
                                        String type = r.GetAttribute("type");
                                        // The type values of the branches below all differ, so at
                                        // most one branch runs per link. In each branch, a
                                        // plugin_id with no matching instance makes the link be
                                        // ignored without a message, and a missing or unlisted
                                        // type does nothing.
                                        if (type == "911001" || type == "11001" || type == "11002")
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                // For these types id is an internal KO number, which
                                                // is translated to the external one before the
                                                // instance mask is ORed in; e.g. masks 0b01 and 0b10
                                                // from two instances linking the same KO give 0b11.
                                                // A KO that cannot be translated is logged as fatal.
                                                if (CConvert.internalToExternalKOs.ContainsKey(id) && (pluginInst != null))
                                                {
                                                    long extID = CConvert.internalToExternalKOs[id];
                                                    if (CConvert.KOsToUsergroups.ContainsKey(extID))
                                                    {
                                                        CConvert.KOsToUsergroups[extID] = CConvert.KOsToUsergroups[extID] | pluginInst.usergrps;
                                                    }
                                                    else
                                                    {
                                                        CConvert.KOsToUsergroups[extID] = pluginInst.usergrps;
                                                    }
                                                }
                                                else
                                                {
                                                    if (pluginInst != null)
                                                    {
                                                        CLog.logError("Konnte internes KO '" + id.ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.pluginInstance, pluginInst.id);
                                                    }
                                                }
                                            }
                                        }
                                        if (type == "16201")
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                // convert id
                                                long internalArc = id / 100;
                                                // The id packs archive and column: 2001 gives
                                                // archive 20, column 1. The link is accepted when
                                                // the archive is known and the column is at most the
                                                // number stored for it, so with 3 stored, 2001
                                                // passes and 2004 is logged as fatal.
                                                long internalCol = id % 100;
                                                if (CConvert.internalArchivesToSpalten.ContainsKey(internalArc) && internalCol <= CConvert.internalArchivesToSpalten[internalArc])
                                                {
                                                    // The mask is stored under the full id, so the
                                                    // columns of one archive are kept separately.
                                                    if (archievesToUsergrps.ContainsKey(id))
                                                        archievesToUsergrps[id] = archievesToUsergrps[id] | pluginInst.usergrps;
                                                    else
                                                        archievesToUsergrps[id] = pluginInst.usergrps;
                                                }
                                                else
                                                {
                                                    CLog.logError("Konnte Archivspalte " + internalCol + " von Archiv " + internalArc + " nicht finden.", CLog.Errortype.fatal, "kfarcnf", CLog.Itemtype.archiv, pluginInst.id);
                                                }
                                            }
                                        }
                                        if (type == "16300") // Meldung
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                // Message links are not checked against any list;
                                                // every id linked by a known instance is recorded.
                                                if (msgsToUsergrps.ContainsKey(id))
                                                    msgsToUsergrps[id] = msgsToUsergrps[id] | pluginInst.usergrps;
                                                else
                                                    msgsToUsergrps[id] = pluginInst.usergrps;
                                            }
                                        }
                                        if (type == "16100") // Kamera-Archiv
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                // The mask is recorded before the check below, so it
                                                // stays in the map even when the camera archive is
                                                // unknown and a fatal error is logged.
                                                if (camArchsToUsergrps.ContainsKey(id))
                                                    camArchsToUsergrps[id] = camArchsToUsergrps[id] | pluginInst.usergrps;
                                                else
                                                    camArchsToUsergrps[id] = pluginInst.usergrps;
                                                if (!CConvert.internalToExternalCamArchs.ContainsKey(id))
                                                {
                                                    CLog.logError("Konnte Kameraarchiv " + id + " nicht finden.", CLog.Errortype.fatal, "kfcanf2", CLog.Itemtype.msgarchiv, pluginInst.id);
                                                }
                                            }
                                        }
                                        // Szene
                                        if (type == "19001")
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                // Scene and sequence ids are used as they are,
                                                // without translation, and stored directly in
                                                // CConvert's maps.
                                                if (CConvert.ScenesToUsergroups.ContainsKey(id))
                                                    CConvert.ScenesToUsergroups[id] = CConvert.ScenesToUsergroups[id] | pluginInst.usergrps;
                                                else
                                                    CConvert.ScenesToUsergroups[id] = pluginInst.usergrps;
                                            }
                                        }
                                        // Sequenz
                                        if (type == "19101")
                                        {
                                            CPluginInstance pluginInst = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pluginInst != null)
                                            {
                                                if (CConvert.SequencesToUsergroups.ContainsKey(id))
                                                    CConvert.SequencesToUsergroups[id] = CConvert.SequencesToUsergroups[id] | pluginInst.usergrps;
                                                else
                                                    CConvert.SequencesToUsergroups[id] = pluginInst.usergrps;
                                            }
                                        }
                                        break;

                                    }
                            }
                        }
                    }

                }
            }
        }

    }
}
