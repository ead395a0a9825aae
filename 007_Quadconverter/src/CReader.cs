/*
 * Loads the converter's inputs into shared static fields and, in submit mode, drives the whole
 * output run. readClientsPath collects the client's design_ folder names. readTemplatesPath and
 * readPluginsPath build one CTemplate or CPlugin per subdirectory, filling each object first from
 * its version.xml and then from its interface.xml. readProject walks project.xml with a
 * forward-only XmlReader, looking devices up in templates and plugin instances up in plugins, so
 * the directory readers have to run before it. It then validates, runs the CConvert translations
 * and, when CConfig.Mode is "submit", rebuilds rooms in floor order and calls the writers, which
 * read these static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using Quadconverter.Datatypes;

namespace Quadconverter
{
    /// <summary>
    /// Einlese-Klasse
    /// <para>Klasse, welche fuer das Einlesen der Templates, Plugins und der Projektkonfiguration verantwortlich ist.</para>
    /// </summary>
    public static class CReader
    {
        /// <summary>
        /// Stay null until readTemplatesPath or readPluginsPath runs. templatesUsed is then filled
        /// by readProject with only those templates that at least one device references, each held
        /// once.
        /// </summary>
        public static List<CTemplate> templates = null;
        public static List<CPlugin> plugins = null;
        public static List<CTemplate> templatesUsed = null;

        /// <summary>
        /// Replaced with fresh empty lists at the start of every readProject call. rooms is
        /// replaced again in submit mode by the floor-ordered list from sortRooms.
        /// </summary>
        public static List<CRoom> rooms;
        public static List<CDevice> devices;
        public static List<CFloor> floors;
        public static List<CUser> users;
        public static List<CMenu> menues;
        public static List<CFunction> functiones;
        public static List<CPluginInstance> pluginInstances;
        public static List<CMyTouchButtons> myTouchButtons;
        public static List<CBrowser> browsers;

        /// <summary>
        /// Names of the client's subfolders that start with "design_", as collected by
        /// readClientsPath. Null until that method runs.
        /// </summary>
        public static List<string> designs;

        /// <summary>
        /// Scratch list that sortRooms appends to. It is created only in submit mode and then
        /// becomes the new rooms list.
        /// </summary>
        public static List<CRoom> newRoomList = null;

        /// <summary>
        /// Project-wide settings from the qcheader, bgimages, qcbrowser, qgipc and qcdesigns
        /// elements. Unlike the lists, readProject does not reset them, so a project without such
        /// an element keeps the defaults or the values of an earlier call.
        /// </summary>
        public static long qcheader_co1 = 0L;
        public static long qcheader_co2 = 0L;

        /// <summary>
        /// Default used only when project.xml has no qcbrowser element. If that element exists but
        /// its timeout attribute is missing or not a number, TryParse sets this to 0.
        /// </summary>
        public static long browserTimeout = 30;

        public static string roomlistBGimg = "";
        public static string menuBGimg = "";

        public static bool useIphoneClient = false;

        /// <summary>
        /// Only the first design is on by default. A qcdesigns element overwrites all four flags
        /// together.
        /// </summary>
        public static bool useDesign1 = true;
        public static bool useDesign2 = false;
        public static bool useDesign3 = false;
        public static bool useDesign4 = false;

        /// <summary>
        /// Folder names in the same "design_" form that the directory readers match.
        /// </summary>
        public static string nameDesign1 = "design_1";
        public static string nameDesign2 = "design_2";
        public static string nameDesign3 = "design_3";
        public static string nameDesign4 = "design_4";
        
        /// <summary>
        /// Liest den Client-Pfad aus und ermittelt alle darin enthaltenen Designs
        /// </summary>
        /// <param name="_dataPath">Pfad zum Client</param>
        public static void readClientsPath(string _dataPath)
        {
            // The list is rebuilt on every call. If the path does not exist it stays empty and no
            // warning is logged.
            designs = new List<string>();

            if (Directory.Exists(_dataPath))
            {
                string[] directories = Directory.GetDirectories(_dataPath);

                for (int i = 0; i < directories.Length; i++)
                {
                    if (directories[i].CompareTo(".") == 0 || directories[i].CompareTo("..") == 0)
                        continue;

                    String path = directories[i];
                    // Only the last path segment counts. For example, ".../client/design_2" gives
                    // "design_2", and that name is what gets stored.
                    String[] arrayPath = path.Split(Path.DirectorySeparatorChar);

                    // The prefix test is case-sensitive, so "Design_2" is skipped. Any suffix is
                    // accepted, so a folder such as "design_old" is also collected.
                    if (arrayPath[arrayPath.Length - 1].StartsWith("design_"))
                        designs.Add(arrayPath[arrayPath.Length - 1]);
                }
            }
        }


        /// <summary>
        /// Liest den Pfad mit den Templates aus und startet das einlesen aller Templates
        /// </summary>
        /// <param name="_dataPath">Pfad zu den Templates</param>
        public static void readTemplatesPath(string _dataPath)
        {
            // Both lists are reset here, not in readProject. So this must run before each
            // readProject, or template usage from a previous project would carry over into
            // templatesUsed.
            templates = new List<CTemplate>();
            templatesUsed = new List<CTemplate>();
            if (Directory.Exists(_dataPath))
            {
                string[] directories = Directory.GetDirectories(_dataPath);

                for (int i = 0; i < directories.Length; i++)
                {
                    if (directories[i].CompareTo(".") == 0 || directories[i].CompareTo("..") == 0)
                        continue;

                    string p = directories[i];

                    CTemplate newTemplate = new CTemplate();

                    String[] arrayPath = p.Split(Path.DirectorySeparatorChar);
                    // The template's id is its folder name. Lookups by the tpl attribute in
                    // project.xml use this id. internalID, read from version.xml, is a separate
                    // field.
                    newTemplate.id = arrayPath[arrayPath.Length - 1];

                    // Collects the design_ subfolders of this one template in the same way
                    // readClientsPath does for the client.
                    string[] directoriesDesigns = Directory.GetDirectories(p);

                    for (int j = 0; j < directoriesDesigns.Length; j++)
                    {
                        if (directoriesDesigns[j].CompareTo(".") == 0 || directoriesDesigns[j].CompareTo("..") == 0)
                            continue;

                        String path2 = directoriesDesigns[j];
                        String[] arrayPath2 = path2.Split(Path.DirectorySeparatorChar);

                        if (arrayPath2[arrayPath2.Length - 1].StartsWith("design_"))
                            newTemplate.designs.Add(arrayPath2[arrayPath2.Length - 1]);
                    }

                    string interfacexml = Path.Combine(p, "interface.xml");
                    string versionxml = Path.Combine(p, "version.xml");

                    // The header is read first and the slot data second, and both fill the same
                    // object. A missing or failing file leaves its fields at their defaults, and
                    // the template is still added to the list.
                    newTemplate = readTemplateData(interfacexml, readTemplateHeader(versionxml, newTemplate));

                    templates.Add(newTemplate);
                }

                // Warns only when the folder exists but has no subdirectories. A missing templates
                // folder leaves both lists empty without any warning.
                if (directories.Length == 0)
                {
                    CLog.logError("Keine Templates gefunden in Pfad: " + _dataPath, CLog.Errortype.warning, "kwtemnopat",
                        CLog.Itemtype.none, 0);
                }
            }
        }


        /// <summary>
        /// Liest den Pfad mit den Plugins aus und startet das einlesen aller Plugins
        /// </summary>
        /// <param name="_dataPath">Pfad zu den Plugins</param>
        public static void readPluginsPath(string _dataPath)
        {
            plugins = new List<CPlugin>();
            if (Directory.Exists(_dataPath))
            {
                string[] directories = Directory.GetDirectories(_dataPath);

                for (int i = 0; i < directories.Length; i++)
                {
                    if (directories[i].CompareTo(".") == 0 || directories[i].CompareTo("..") == 0)
                        continue;

                    string p = directories[i];

                    CPlugin newPlugin = new CPlugin();

                    String[] arrayPath = p.Split(Path.DirectorySeparatorChar);
                    // Starts with the folder name as id. readPluginHeader overwrites it if
                    // version.xml contains an id element, so project.xml's parent attribute must
                    // match that value when it is present.
                    newPlugin.id = arrayPath[arrayPath.Length - 1];

                    string[] directoriesDesigns = Directory.GetDirectories(p);
                    for (int j = 0; j < directoriesDesigns.Length; j++)
                    {
                        if (directoriesDesigns[j].CompareTo(".") == 0 || directoriesDesigns[j].CompareTo("..") == 0)
                            continue;

                        String path2 = directoriesDesigns[j];
                        String[] arrayPath2 = path2.Split(Path.DirectorySeparatorChar);

                        if (arrayPath2[arrayPath2.Length - 1].StartsWith("design_"))
                            newPlugin.designs.Add(arrayPath2[arrayPath2.Length - 1]);
                    }

                    string interfacexml = Path.Combine(p, "interface.xml");
                    string versionxml = Path.Combine(p, "version.xml");

                    // Same two-step fill as for templates: version.xml first, then interface.xml.
                    // The plugin is added even if both files are missing.
                    newPlugin = readPluginData(interfacexml, readPluginHeader(versionxml, newPlugin));

                    plugins.Add(newPlugin);
                }

                if (directories.Length == 0)
                {
                    CLog.logError("Keine plugins gefunden in Pfad: " + _dataPath, CLog.Errortype.warning, "kwplunopat", 
                        CLog.Itemtype.none, 0);
                }
            }
            else
            {
                // Unlike readTemplatesPath, a missing plugins folder is logged here as a warning.
                // The plugins list is then empty.
                CLog.logError("Pluginspfad wurde nicht gefunden (" + _dataPath + ")", CLog.Errortype.warning, 
                    "kwplupatnf", CLog.Itemtype.none, 0);
            }
        }


        /// <summary>
        /// Liest die Kopfdaten eines Template ein
        /// </summary>
        /// <param name="_filename">Pfad zur version.xml des einzulesenden Templates</param>
        /// <param name="_newTemplate">Das zu fuellende Datenobjekt vom Typ CTemplate</param>
        public static CTemplate readTemplateHeader(string _filename, CTemplate _newTemplate)
        {
            CLog.logInfo("START readTemplateHeader (" + _filename + ")");

            // A missing file is passed over silently, and the object comes back unchanged.
            if (File.Exists(_filename))
            {
                try
                {
                    XmlReader reader = XmlReader.Create(_filename);
                    // MoveToContent positions the reader on the root element. A self-closing root
                    // has no children, so nothing is read from it.
                    reader.MoveToContent();

                    if (!reader.IsEmptyElement)
                    {
                        // The loop is flat: any element named id or name is taken, at any depth. A
                        // later occurrence overwrites an earlier one.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "id":
                                        _newTemplate.internalID = reader.ReadElementContentAsString();
                                        break;
                                    case "name":
                                        _newTemplate.name = reader.ReadElementContentAsString();
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse errors are only logged as a warning. The template comes back with
                    // whatever was filled before the failure.
                    CLog.logError("Fehler beim Auslesen der Templates [" + _filename + "]: " + ex.ToString(),
                        CLog.Errortype.warning, "kwtemread", CLog.Itemtype.none, 0);
                }
            }
            return _newTemplate;
        }


        /// <summary>
        /// Liest die Slot-Daten des uebergebenen Templates ein
        /// </summary>
        /// <param name="_filename">Pfad zum Slot-Template</param>
        /// <param name="_newTemplate">Das zu fuellende Datenobjekt vom Typ CTemplate</param>
        public static CTemplate readTemplateData(string _filename, CTemplate _newTemplate)
        {
            CLog.logInfo("START readTemplateData (" + _filename + ")");

            if (File.Exists(_filename))
            {
                try
                {
                    XmlReader reader = XmlReader.Create(_filename);
                    reader.MoveToContent();

                    if (!reader.IsEmptyElement)
                    {
                        // Holds the most recently opened action, so that the cmd elements that
                        // follow are attached to it. It stays set until the next action element.
                        CAction currentAction = null;

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                CSlot newSlot;
                                CAction newAction;
                                CActionCmd newACmd;
                                string sourceAttribute;

                                switch (reader.Name)
                                {
                                    case "template":
                                        // If has_timer is absent, GetAttribute returns null and
                                        // ToLower throws. The catch below then ends reading of
                                        // this file, and later slots and actions stay unread.
                                        _newTemplate.has_timer = reader.GetAttribute("has_timer").ToLower() == "true";
                                        break;
                                    case "description":
                                        _newTemplate.caption = reader.GetAttribute("name");
                                        break;
                                    case "slot":
                                        newSlot = new CSlot();
                                        newSlot.id = reader.GetAttribute("id");
                                        newSlot.text = reader.GetAttribute("text");
                                        // The raw type string goes to CSlot.SetSlottype, which
                                        // turns it into the slot type.
                                        newSlot.SetSlottype(reader.GetAttribute("type"));

                                        _newTemplate.slots.Add(newSlot);
                                        break;
                                    case "subtemplate":
                                        // Subtemplate elements are only counted; none of their
                                        // content is stored.
                                        _newTemplate.subTemplates++;
                                        break;
                                    case "action":
                                        newAction = new CAction();
                                        newAction.text = reader.GetAttribute("text");
                                        currentAction = newAction;

                                        _newTemplate.actions.Add(newAction);
                                        break;
                                    case "cmd":
                                        newACmd = new CActionCmd();
                                        newACmd.SetCommand(reader.GetAttribute("op"));
                                        newACmd.slot_id = reader.GetAttribute("slot_id");
                                        sourceAttribute = reader.GetAttribute("src");

                                        // The search covers only the slots already read, so a slot
                                        // must appear before any cmd that names it. If slot ids
                                        // repeat, the last match wins for both slot and source.
                                        foreach (CSlot tmpSlot in _newTemplate.slots)
                                        {
                                            if(newACmd.slot_id.Equals(tmpSlot.id))
                                            {
                                                newACmd.slot = tmpSlot;
                                            }
                                            // An absent or empty src attribute leaves source
                                            // unset. Only slot_id is required to resolve.
                                            if (sourceAttribute != null && sourceAttribute != "" && sourceAttribute.Equals(tmpSlot.id))
                                            {
                                                newACmd.source = tmpSlot;
                                            }
                                        }
                                        // An unresolved slot_id is logged as fatal, but the
                                        // command is still added below with a null slot.
                                        if (newACmd.slot == null)
                                        {
                                            CLog.logError("Fehler in Template '" + _newTemplate.caption + "': konnte den Slot '" +
                                                newACmd.slot_id + "' nicht finden", CLog.Errortype.fatal, "kftemact", 
                                                CLog.Itemtype.slot, newACmd.slot_id);
                                        }

                                        // The value is parsed with the project's number format. If
                                        // it is missing or unparseable, TryParse leaves it at 0.
                                        double.TryParse(reader.GetAttribute("value"), NumberStyles.Float, 
                                            CConfig.GlobalNFI, out newACmd.value);

                                        // A cmd that appears before any action element is dropped
                                        // without a log entry.
                                        if (currentAction != null)
                                        {
                                            currentAction.actions.Add(newACmd);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    CLog.logError("Fehler beim Auslesen der Templates [" + _filename + "]: " + ex.ToString(),
                        CLog.Errortype.warning, "kwtempread", CLog.Itemtype.none, 0);
                }
            }
            return _newTemplate;
        }

        /// <summary>
        /// Liest die Kopfdaten eines Plugin ein
        /// </summary>
        /// <param name="_filename">Pfad zur version.xml des einzulesenden Plugins</param>
        /// <param name="_newPlugin">Das zu fuellende Datenobjekt vom Typ CPlugin</param>
        public static CPlugin readPluginHeader(string _filename, CPlugin _newPlugin)
        {
            CLog.logInfo("START readPluginHeader (" + _filename + ")");

            if (File.Exists(_filename))
            {
                try
                {
                    // Same flat scan as readTemplateHeader. Here, though, id overwrites the
                    // plugin's id itself rather than a separate field.
                    XmlReader reader = XmlReader.Create(_filename);
                    reader.MoveToContent();

                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "id":
                                        _newPlugin.id = reader.ReadElementContentAsString();
                                        break;
                                    case "name":
                                        _newPlugin.name = reader.ReadElementContentAsString();
                                        break;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    CLog.logError("Fehler beim Auslesen der Plugins [" + _filename + "]: " + ex.ToString(),
                        CLog.Errortype.warning, "kwtemread", CLog.Itemtype.none, 0);
                }
            }
            return _newPlugin;
        }


        /// <summary>
        /// Liest die Plugin Daten des uebergebenen Plugins ein
        /// </summary>
        /// <param name="_filename">Pfad zum Plugin-Template</param>
        /// <param name="_newPlugin">Das zu fuellende Datenobjekt vom Typ CPlugin</param>
        public static CPlugin readPluginData(string _filename, CPlugin _newPlugin)
        {
            CLog.logInfo("START readPluginData (" + _filename + ")");

            if (File.Exists(_filename))
            {
                try
                {
                    XmlReader reader = XmlReader.Create(_filename);
                    reader.MoveToContent();

                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "class":
                                        // remanent is true only for the exact string "1"; "true"
                                        // gives false. If max_instance_count is missing or not an
                                        // integer, instanceCount becomes 0.
                                        _newPlugin.namespc = reader.GetAttribute("nsclient");
                                        _newPlugin.remanent = reader.GetAttribute("remanent") == "1";
                                        int.TryParse(reader.GetAttribute("max_instance_count"), out _newPlugin.instanceCount);
                                        break;
                                    case "master":
                                        // The master element stores only its id attribute.
                                        _newPlugin.masterID = reader.GetAttribute("id");
                                        break;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    CLog.logError("Fehler beim Einlesen der Plugins [" + _filename + "]: " + ex.ToString(),
                        CLog.Errortype.warning, "kwpluread", CLog.Itemtype.none, 0);
                }
            }
            return _newPlugin;
        }


        /// <summary>
        /// Liest die xml-Datei des Projektes ein.
        /// </summary>
        /// <param name="_filename">Der Pfad zur project.xml</param>
        public static void readProject(string _filename)
        {
            CLog.logInfo("START readProject (" + _filename + ")");

            // Every project list is recreated, so a second call starts from empty lists. The
            // scalar settings are not reset here.
            devices = new List<CDevice>();
            floors = new List<CFloor>();
            rooms = new List<CRoom>();
            users = new List<CUser>();
            menues = new List<CMenu>();
            functiones = new List<CFunction>();
            pluginInstances = new List<CPluginInstance>();
            myTouchButtons = new List<CMyTouchButtons>();
            browsers = new List<CBrowser>();

            if (File.Exists(_filename))
            {
                // Parent pointers for nested elements. A roomdevice goes to the open room, a
                // functiondevice to the last function and a mytouchbtn to the last mytouchbtns
                // group.
                CRoom currentRoom = null;
                CFunction currentFunction = null;
                CMyTouchButtons currentMyTouchButtons = null;

                try
                {
                    XmlReader reader = XmlReader.Create(_filename);
                    reader.MoveToContent();

                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "user":
                                        CUser newUser = new CUser();

                                        // As with every TryParse call here, a missing or
                                        // non-numeric attribute gives 0.
                                        long.TryParse(reader.GetAttribute("id"), out newUser.id);
                                        newUser.caption = reader.GetAttribute("caption");
                                        newUser.name = reader.GetAttribute("name");
                                        newUser.pw = reader.GetAttribute("pw");
                                        // rno, rsu, rsy and su are required. If any is missing,
                                        // ToLower on null throws into the outer catch, which ends
                                        // the whole project read including validation and output.
                                        newUser.rno = reader.GetAttribute("rno").ToLower() == "true";
                                        newUser.rsu = reader.GetAttribute("rsu").ToLower() == "true";
                                        newUser.rsy = reader.GetAttribute("rsy").ToLower() == "true";
                                        newUser.su = reader.GetAttribute("su").ToLower() == "true";
                                        ulong.TryParse(reader.GetAttribute("usergrp"), out newUser.usergrp);

                                        users.Add(newUser);

                                        CLog.logInfo("READ user: " + newUser.ToString());
                                        break;
                                    case "device":
                                        CDevice newDevice = new CDevice();

                                        newDevice.caption = reader.GetAttribute("caption");
                                        newDevice.has_timer = reader.GetAttribute("usetimer").ToLower() == "true";
                                        long.TryParse(reader.GetAttribute("timerid"), out newDevice.timer_id);
                                        long.TryParse(reader.GetAttribute("id"), out newDevice.id);

                                        ulong.TryParse(reader.GetAttribute("subtpl"), out newDevice.subtplID);
                                        // The tpl attribute is matched against the templates read
                                        // by readTemplatesPath, using the ids taken from folder
                                        // names.
                                        newDevice.tpl = CTemplate.getTemplateByID(reader.GetAttribute("tpl"), templates);
                                        

                                        // A device whose template is not found is logged as fatal
                                        // and skipped. It goes neither into devices nor into
                                        // templatesUsed.
                                        if (newDevice.tpl == null)
                                        {
                                            CLog.logError("Template '" + reader.GetAttribute("tpl") + 
                                                "' wurde nicht gefunden für das Gerät: " + newDevice, 
                                                CLog.Errortype.fatal, "kftempdevnf", CLog.Itemtype.device, newDevice.id);
                                            CLog.logInfo("READ device: " + newDevice.ToString());
                                            break;
                                        }

                                        // Keeps templatesUsed free of repeats. Only these
                                        // templates are later merged into the client output.
                                        if(!templatesUsed.Contains(newDevice.tpl))
                                            templatesUsed.Add(newDevice.tpl);

                                        long tmpID;
                                        // Each template slot is linked to a number from a device
                                        // attribute named "tpl_" plus the slot id. For example,
                                        // slot "sw" reads tpl_sw, and if that attribute is absent
                                        // the slot maps to 0.
                                        foreach(CSlot tmpSlot in newDevice.tpl.slots)
                                        {
                                            tmpID = 0;
                                            long.TryParse(reader.GetAttribute("tpl_" + tmpSlot.id), out tmpID);
                                            newDevice.tplToslotIDs[tmpSlot] = tmpID;
                                        }

                                        devices.Add(newDevice);

                                        CLog.logInfo("READ device: " + newDevice.ToString());
                                        break;
                                    case "roomdevice":
                                        // A roomdevice outside a room is ignored. A self-closing
                                        // room element produces no EndElement, so currentRoom
                                        // stays on it until the next room starts.
                                        if (currentRoom == null)
                                            break;

                                        long deviceID = 0;
                                        ulong usergrps = 0;

                                        long.TryParse(reader.GetAttribute("deviceid"), out deviceID);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out usergrps);

                                        // The three maps are keyed by deviceID, so the same device
                                        // listed twice in one room keeps only its last entry.
                                        currentRoom.deviceIDsToUsergroup[deviceID] = usergrps;
                                        currentRoom.deviceIDsToCaption[deviceID] = reader.GetAttribute("caption");

                                        string tmpgipc = reader.GetAttribute("gipc");
                                        // A missing gipc attribute means visible. Only a value
                                        // other than "true" hides the device on the iPhone client.
                                        currentRoom.deviceIDsToIphoneVisibility[deviceID] = (tmpgipc == null || tmpgipc.ToLower() == "true");

                                        CLog.logInfo("READ roomdevice: [" + deviceID + "]");
                                        break;
                                    case "floor":
                                        CFloor newFloor = new CFloor();
                                        newFloor.text = reader.GetAttribute("caption");
                                        long.TryParse(reader.GetAttribute("id"), out newFloor.id);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newFloor.usergroup);

                                        // A floor's own id comes from id, while floorid is stored
                                        // in pidNo. This differs from rooms, where floorid goes to
                                        // floorID.
                                        long.TryParse(reader.GetAttribute("floorid"), out newFloor.pidNo);

                                        floors.Add(newFloor);

                                        CLog.logInfo("READ floor: " + newFloor.ToString());
                                        break;
                                    case "room":
                                        CRoom newRoom = new CRoom();

                                        // Set before the room's attributes are read, so the
                                        // roomdevice children that follow attach to this room.
                                        currentRoom = newRoom;

                                        newRoom.text = reader.GetAttribute("caption");
                                        newRoom.ftext = reader.GetAttribute("ftext");
                                        long.TryParse(reader.GetAttribute("id"), out newRoom.id);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newRoom.usergroup);
                                        long.TryParse(reader.GetAttribute("floorid"), out newRoom.floorID);
                                        newRoom.bgimg = reader.GetAttribute("bg");

                                        rooms.Add(newRoom);
                                        CLog.logInfo("READ room: " + newRoom.ToString());
                                        break;
                                    case "menu":
                                        CMenu newMenuDevice = new CMenu();
                                        newMenuDevice.caption = reader.GetAttribute("caption");
                                        newMenuDevice.id = reader.GetAttribute("id");
                                        newMenuDevice.img = reader.GetAttribute("img");
                                        newMenuDevice.line1 = reader.GetAttribute("line1");
                                        newMenuDevice.line2 = reader.GetAttribute("line2");
                                        // All numeric menu fields fall back to 0 when their
                                        // attribute is missing. The co attribute is stored in the
                                        // field named ko.
                                        int.TryParse(reader.GetAttribute("list"), out newMenuDevice.list);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newMenuDevice.usergrps);
                                        long.TryParse(reader.GetAttribute("function"), out newMenuDevice.functionID);
                                        long.TryParse(reader.GetAttribute("room"), out newMenuDevice.roomID);
                                        long.TryParse(reader.GetAttribute("plugin1"), out newMenuDevice.plugin1ID);
                                        long.TryParse(reader.GetAttribute("pos1"), out newMenuDevice.plugin1Pos);
                                        long.TryParse(reader.GetAttribute("plugin2"), out newMenuDevice.plugin2ID);
                                        long.TryParse(reader.GetAttribute("pos2"), out newMenuDevice.plugin2Pos);
                                        long.TryParse(reader.GetAttribute("plugin3"), out newMenuDevice.plugin3ID);
                                        long.TryParse(reader.GetAttribute("pos3"), out newMenuDevice.plugin3Pos);
                                        long.TryParse(reader.GetAttribute("op"), out newMenuDevice.op);
                                        long.TryParse(reader.GetAttribute("co"), out newMenuDevice.ko);

                                        // Same visibility rule as roomdevice: an absent gipc means
                                        // visible.
                                        string tmp = reader.GetAttribute("gipc");
                                        newMenuDevice.visibleInIPhone = (tmp == null || tmp.ToLower() == "true");

                                        newMenuDevice.val = reader.GetAttribute("val");

                                        // This block tolerates menus without the url and sb
                                        // attributes. A missing sb makes ToLower throw, the empty
                                        // catch absorbs it, and the url fields already read are
                                        // kept.
                                        try
                                        {
                                            int.TryParse(reader.GetAttribute("urlmode"), out newMenuDevice.urlmode);
                                            newMenuDevice.url0 = reader.GetAttribute("url0");
                                            newMenuDevice.url1 = reader.GetAttribute("url1");
                                            newMenuDevice.url2 = reader.GetAttribute("url2");
                                            newMenuDevice.url3 = reader.GetAttribute("url3");
                                            newMenuDevice.url4 = reader.GetAttribute("url4");
                                            newMenuDevice.url5 = reader.GetAttribute("url5");
                                            newMenuDevice.sb = (reader.GetAttribute("sb").ToLower() == "true");
                                        }
                                        catch { }

                                        menues.Add(newMenuDevice);
                                        break;
                                    case "function":
                                        CFunction newFunction = new CFunction();
                                        newFunction.caption = reader.GetAttribute("caption");
                                        newFunction.id = reader.GetAttribute("id");
                                        newFunction.path = reader.GetAttribute("path");
                                        // useroomtext is required. Without it the outer catch ends
                                        // the whole project read.
                                        newFunction.useroomtext = (reader.GetAttribute("useroomtext").ToLower() == "true");
                                        newFunction.bgimg = reader.GetAttribute("bg");

                                        functiones.Add(newFunction);

                                        // Never cleared on an end tag, so a functiondevice
                                        // anywhere after this function joins it until another
                                        // function starts.
                                        currentFunction = newFunction;

                                        break;
                                    case "functiondevice":
                                        CFunctionDevice newFunctionDevice = new CFunctionDevice();

                                        newFunctionDevice.caption = reader.GetAttribute("caption");
                                        long.TryParse(reader.GetAttribute("id"), out newFunctionDevice.id);
                                        long.TryParse(reader.GetAttribute("deviceid"), out newFunctionDevice.deviceid);

                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newFunctionDevice.usergrps);

                                        string tmp2 = reader.GetAttribute("gipc");
                                        newFunctionDevice.visibleInIPhone = (tmp2 == null || tmp2.ToLower() == "true");
                                        // A functiondevice that appears before any function is
                                        // dropped. Function devices are not kept in any top-level
                                        // list.
                                        if (currentFunction != null) currentFunction.functiondevices.Add(newFunctionDevice);

                                        break;
                                    case "plugin":
                                        CPluginInstance newPlugin = new CPluginInstance();
                                        newPlugin.caption = reader.GetAttribute("caption");
                                        newPlugin.parent = reader.GetAttribute("parent");
                                        long.TryParse(reader.GetAttribute("id"), out newPlugin.id);

                                        long.TryParse(reader.GetAttribute("quad_2_pos"), out newPlugin.quad_2_pos);
                                        long.TryParse(reader.GetAttribute("quad_3_pos"), out newPlugin.quad_3_pos);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newPlugin.usergrps);

                                        string tmp4 = reader.GetAttribute("gipc");
                                        newPlugin.visibleInIPhone = (tmp4 == null || tmp4.ToLower() == "true");

                                        long.TryParse(reader.GetAttribute("coCallPlugIn"), out newPlugin.coCallPlugIn);

                                        // The parent attribute is resolved against the plugins
                                        // list. So readPluginsPath must have run, and the value
                                        // has to match the plugin's id after readPluginHeader.
                                        CPlugin tmpPlugin = CPlugin.getpluginByID(newPlugin.parent, plugins);

                                        // Only resolved instances are kept. An unknown parent is
                                        // logged as fatal, and that instance is left out of
                                        // pluginInstances.
                                        if (tmpPlugin != null)
                                        {
                                            newPlugin.parentPlugin = tmpPlugin;
                                            pluginInstances.Add(newPlugin);
                                        }
                                        else
                                        {
                                            CLog.logError("Plugin '" + newPlugin.parent + "' wurde nicht gefunden.", 
                                                CLog.Errortype.fatal, "kfplupanf", CLog.Itemtype.pluginInstance, newPlugin.id);
                                        }

                                        break;
                                    case "qcheader":
                                        // Parse failures set these shared values to 0, not back to
                                        // their defaults.
                                        long.TryParse(reader.GetAttribute("co1"), out qcheader_co1);
                                        long.TryParse(reader.GetAttribute("co2"), out qcheader_co2);
                                        break;
                                    case "bgimages":
                                        roomlistBGimg = reader.GetAttribute("roomlist");
                                        menuBGimg = reader.GetAttribute("menu");
                                        break;
                                    case "qcbrowser":
                                        // For example, timeout="45" sets 45. A missing attribute
                                        // sets 0, not the default 30.
                                        long.TryParse(reader.GetAttribute("timeout"), out browserTimeout);
                                        break;
                                    case "qgipc":
                                        // The use attribute is required. Without it ToLower throws
                                        // into the outer catch.
                                        useIphoneClient = reader.GetAttribute("use").ToLower() == "true";
                                        break;
                                    case "qcdesigns":
                                        
                                        // All four attributes are required. If one is missing,
                                        // ToLower throws and the flags before it are already
                                        // overwritten.
                                        useDesign1 = reader.GetAttribute("design_1").ToLower() == "true";
                                        useDesign2 = reader.GetAttribute("design_2").ToLower() == "true";
                                        useDesign3 = reader.GetAttribute("design_3").ToLower() == "true";
                                        useDesign4 = reader.GetAttribute("design_4").ToLower() == "true";
                                        break;
                                    case "mytouchbtns":
                                        CMyTouchButtons newMyTouchButtons = new CMyTouchButtons();
                                        newMyTouchButtons.bg = reader.GetAttribute("bg");
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newMyTouchButtons.usergrps);
                                        int.TryParse(reader.GetAttribute("mode"), out newMyTouchButtons.mode);
                                        long.TryParse(reader.GetAttribute("id"), out newMyTouchButtons.id);

                                        // Later mytouchbtn elements are added to this group until
                                        // another mytouchbtns starts. Like currentFunction, it is
                                        // never cleared on an end tag.
                                        currentMyTouchButtons = newMyTouchButtons;

                                        myTouchButtons.Add(newMyTouchButtons);
                                        break;
                                    case "mytouchbtn":
                                        CMyTouchButton newMyTouchBtn = new CMyTouchButton();

                                        newMyTouchBtn.caption = reader.GetAttribute("caption");
                                        newMyTouchBtn.id = reader.GetAttribute("id");
                                        newMyTouchBtn.img = reader.GetAttribute("img");
                                        int.TryParse(reader.GetAttribute("list"), out newMyTouchBtn.list);
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newMyTouchBtn.usergrps);
                                        long.TryParse(reader.GetAttribute("function"), out newMyTouchBtn.functionID);
                                        long.TryParse(reader.GetAttribute("room"), out newMyTouchBtn.roomID);
                                        long.TryParse(reader.GetAttribute("plugin1"), out newMyTouchBtn.plugin1ID);
                                        long.TryParse(reader.GetAttribute("pos1"), out newMyTouchBtn.plugin1Pos);
                                        long.TryParse(reader.GetAttribute("plugin2"), out newMyTouchBtn.plugin2ID);
                                        long.TryParse(reader.GetAttribute("pos2"), out newMyTouchBtn.plugin2Pos);
                                        long.TryParse(reader.GetAttribute("plugin3"), out newMyTouchBtn.plugin3ID);
                                        long.TryParse(reader.GetAttribute("pos3"), out newMyTouchBtn.plugin3Pos);
                                        long.TryParse(reader.GetAttribute("op"), out newMyTouchBtn.op);
                                        long.TryParse(reader.GetAttribute("co"), out newMyTouchBtn.ko);

                                        newMyTouchBtn.val = reader.GetAttribute("val");
                                        // close is required and is read outside the inner try, so
                                        // a missing close ends the whole project read.
                                        newMyTouchBtn.close = (reader.GetAttribute("close").ToLower() == "true");

                                        // As for menus, this block absorbs a missing sb after the
                                        // urls have been read.
                                        try
                                        {
                                            int.TryParse(reader.GetAttribute("urlmode"), out newMyTouchBtn.urlmode);
                                            newMyTouchBtn.url0 = reader.GetAttribute("url0");
                                            newMyTouchBtn.url1 = reader.GetAttribute("url1");
                                            newMyTouchBtn.url2 = reader.GetAttribute("url2");
                                            newMyTouchBtn.url3 = reader.GetAttribute("url3");
                                            newMyTouchBtn.url4 = reader.GetAttribute("url4");
                                            newMyTouchBtn.url5 = reader.GetAttribute("url5");
                                            newMyTouchBtn.sb = (reader.GetAttribute("sb").ToLower() == "true");
                                        }
                                        catch { };


                                        // A button that appears before any mytouchbtns group is
                                        // dropped.
                                        if (currentMyTouchButtons != null)
                                        {
                                            currentMyTouchButtons.buttons.Add(newMyTouchBtn);
                                        }

                                        break;
                                    case "browser":
                                        CBrowser newBrowser = new CBrowser();
                                        
                                        ulong.TryParse(reader.GetAttribute("usergrps"), out newBrowser.usergrps);
                                        int.TryParse(reader.GetAttribute("urlmode"), out newBrowser.urlmode);
                                        long.TryParse(reader.GetAttribute("id"), out newBrowser.id);

                                        newBrowser.caption = reader.GetAttribute("caption");
                                        newBrowser.url0 = reader.GetAttribute("url0");
                                        newBrowser.url1 = reader.GetAttribute("url1");
                                        newBrowser.url2 = reader.GetAttribute("url2");
                                        newBrowser.url3 = reader.GetAttribute("url3");
                                        newBrowser.url4 = reader.GetAttribute("url4");
                                        newBrowser.url5 = reader.GetAttribute("url5");
                                        // Here sb is outside any inner try, so a browser without
                                        // sb ends the project read in the outer catch.
                                        newBrowser.sb = (reader.GetAttribute("sb").ToLower() == "true");

                                        browsers.Add(newBrowser);
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Only the room end tag resets context. Ending other parents does
                                // not clear them.
                                switch (reader.Name)
                                {
                                    case "room":
                                        currentRoom = null;
                                        break;
                                }
                            }
                        }
                    }

                    CLog.logInfo("START validation");

                    // The result is only logged. Conversion and output continue even when
                    // validation fails, using CValidator.rootFloors as validate left them.
                    if (CValidator.validate(devices, floors, rooms, templates, users))
                        CLog.logInfo("validation OK");
                    else
                        CLog.logInfo("validation FAILED");

                    // The translation steps fill the CConvert maps that the submit writers below
                    // read. They run in every mode, not only in submit.
                    CConvert.getKOs(CValidator.rootFloors);
                    CConvert.translateInternalToExternalArchives();
                    CConvert.translateInternalToExternalMsgs();
                    CConvert.translateInternalToExternalCamArchs();
                    CConvert.translateInternalToExternalScenes();
                    CConvert.translateInternalToExternalSequences();

                    // The mode is compared case-insensitively. In any other mode the project is
                    // parsed and converted, but no files are written.
                    if (CConfig.Mode.ToLower().Equals("submit"))
                    {
                        // Rebuilds rooms floor by floor, starting from every floor whose isChild
                        // is false. A room not listed under any floor's childRooms drops out of
                        // rooms.
                        newRoomList = new List<CRoom>();
                        foreach (CFloor tmp in floors)
                        {
                            if (!tmp.isChild)
                                sortRooms(tmp);
                        }
                        rooms = newRoomList;

                        // filelist is reset before any writer runs, so it holds only entries from
                        // this run.
                        OutputFiles.CSystem.filelist = new List<string>();
                        // Runs first in this block, before the writes that take CPlugins' archive,
                        // message and camera-archive collections.
                        OutputFiles.CPlugins.readPluginsKO();

                        // The KO, archive, message, camera-archive, scene and sequence maps are
                        // each written twice: once by the write_trans_ method and once by the
                        // write_user_ method.
                        OutputFiles.CSystem.write_user_ko(CConvert.KOsToUsergroups);
                        OutputFiles.CSystem.write_trans_ko(CConvert.KOsToUsergroups);

                        /*  -------  Archievierung  ---------  */
                        OutputFiles.CSystem.write_trans_arch(OutputFiles.CPlugins.archievesToUsergrps);
                        OutputFiles.CSystem.write_user_arch(OutputFiles.CPlugins.archievesToUsergrps);

                        OutputFiles.CSystem.write_trans_msg(OutputFiles.CPlugins.msgsToUsergrps);
                        OutputFiles.CSystem.write_user_msg(OutputFiles.CPlugins.msgsToUsergrps);

                        OutputFiles.CSystem.write_trans_camarch(OutputFiles.CPlugins.camArchsToUsergrps);
                        OutputFiles.CSystem.write_user_camarch(OutputFiles.CPlugins.camArchsToUsergrps);
                        /*  -------  ----------------  ---------  */

                        /*  -------  Sequenzen  ---------  */
                        OutputFiles.CSystem.write_trans_scene(CConvert.ScenesToUsergroups);
                        OutputFiles.CSystem.write_user_scenes(CConvert.ScenesToUsergroups);

                        OutputFiles.CSystem.write_trans_sequence(CConvert.SequencesToUsergroups);
                        OutputFiles.CSystem.write_user_sequences(CConvert.SequencesToUsergroups);
                        /*  -------  ----------  ---------  */

                        OutputFiles.CSystem.write_user_stamm(users);
                        OutputFiles.CSystem.write_index_var(users);
                        OutputFiles.CSystem.write_user_uhr();

                        // The client output uses only templatesUsed, so templates that no device
                        // references are left out.
                        OutputFiles.CClient.mergeClientIcons(templatesUsed);
                        OutputFiles.CClient.mergeClientTemplates(templatesUsed);
                        OutputFiles.CClient.write_project_xml(CValidator.rootFloors);
                        OutputFiles.CClient.write_client_language_xml(templatesUsed);
                        // designs comes from readClientsPath, which has to run before readProject
                        // for this call to get a list.
                        OutputFiles.CClient.write_client_design_xml(designs);

                        OutputFiles.CPlugins.copyPluginsContent();
                        OutputFiles.CClient.write_quad_plugin_xml();

                        // scanFolder runs after the plugin content has been copied, and
                        // write_index_fix and write_timer_txt run at the very end of the output
                        // run.
                        OutputFiles.CPublic.scanFolder();
                        OutputFiles.CSystem.write_index_fix(users);
                        OutputFiles.CTemp.write_timer_txt();
                    }
                }
                catch(Exception ex)
                {
                    // Any exception while parsing, validating or writing lands here and is logged
                    // as fatal without being rethrown. The static lists keep whatever was filled
                    // up to that point.
                    CLog.logError("Fehler beim Einlesen der project.xml [" + _filename + "]: " + ex.ToString(),
                        CLog.Errortype.fatal, "kfexcproj", CLog.Itemtype.none, 0);
                }
            }
        }


        /// <summary>
        /// Depth-first walk that writes child floors before the floor's own rooms. For example,
        /// floor A with child floor B and rooms a1, and B with room b1, gives the order b1, a1.
        /// newRoomList must exist before this is called.
        /// </summary>
        public static void sortRooms(CFloor _floor)
        {
            foreach (CFloor tmpFloor in _floor.childFloors)
            {
                sortRooms(tmpFloor);
            }

            foreach (CRoom tmpRoom in _floor.childRooms)
            {
                newRoomList.Add(tmpRoom);
            }
        }
    }
}
