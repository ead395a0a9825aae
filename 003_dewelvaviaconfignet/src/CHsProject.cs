/*
 * Loads one project from two sources and keeps it in memory: a line-based export file (the .hs3
 * file) and an XML project file under a folder named like the export. Open must run first. It
 * clears the object store, reads the export, makes sure the quadconfig folders exist, copies a
 * language default when project.xml is missing, reads the XML and then links children to parents.
 * Every object sits in a flat list and also in a per-data-type index; AddNewItem and Delete keep
 * the two in step under one lock. Save writes the XML through a temporary file, then writes the
 * plugin link and error files and the export link list. A file watcher on the export's folder
 * reacts to a rename onto the export's path by merging the new export into the existing objects.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.Xml;
using System.IO;
using de.welvavia.config_net.data;
using de.welvavia.config_lib;
using de.welvavia.config_framework;



namespace de.welvavia.config_net
{
	/// <summary>
	/// Holds one open project; the same instance can be reopened with Open, and the static Project
	/// slot is filled by the caller.
	/// </summary>
	public class CHsProject
	{
        /// <summary>
        /// Shared instance behind the Project property; nothing in this class assigns it.
        /// </summary>
        private static CHsProject _Project = null;
		/// <summary>
		/// Full path given to Open; the rename handler compares renamed paths against it, and
		/// ReloadHS3 rereads it.
		/// </summary>
		private String _fullHS3 = String.Empty;
		/// <summary>
		/// Path of project.xml; LoadFromProject empties it on failure, and Save checks for that
		/// empty value before writing.
		/// </summary>
		private String _fullXML = String.Empty;
		/// <summary>
		/// Export file name without the ".hs3" ending, which also names the folder beside the
		/// export. Example: "C:\p\house.hs3" gives "house", so the XML is
		/// "C:\p\house\quadconfig\project.xml".
		/// </summary>
		private String _projName = String.Empty;
		private String _projPath = String.Empty;
        /// <summary>
        /// Highest object ID handed out or seen; GetNewID increments it first, so each new ID is
        /// one above the largest known.
        /// </summary>
        private int _maxID = 0;
        /// <summary>
        /// Timer ID counter; it is read from the info element's "mtid" attribute, saved back, and
        /// raised only by GetNewTimerID.
        /// </summary>
        private int _maxTimerID = 0;

        /// <summary>
        /// Every object from both sources, in insertion order; the ID lookups scan it linearly and
        /// return the first match.
        /// </summary>
        private List<CMetaObject> _data = new List<CMetaObject>();
        private System.Collections.Hashtable _pluginLinks = new System.Collections.Hashtable();

        /// <summary>
        /// The same objects grouped by GetDataType(). The system items are created with
        /// CQuadSystem.DataType as their data type, so they share one list here.
        /// </summary>
        private Dictionary<Int32, List<CMetaObject>> _items = new Dictionary<int, List<CMetaObject>>();

        /// <summary>
        /// Each created item gets the tree node for its item type from this structure.
        /// </summary>
        private CStructur _treeStructure = new CStructur();

        /// <summary>
        /// File paths queued by DeleteFileAfterSave; ClearTrash deletes them at the end of a
        /// successful Save.
        /// </summary>
        private List<String> _Trash = new List<string>();
        /// <summary>
        /// Taken by AddNewItem, Delete and the merge phase of ReloadHS3 around changes to _data and
        /// _items.
        /// </summary>
        private object _lockObject = new object();

        public static CHsProject Project
        {
            get { return _Project; }
            set { _Project = value; }
        }

        public String ProjName { get { return _projName; } }
        public String ProjPathX { get { return _projPath; } }
        /// <summary>
        /// The folder beside the export that is named like it; quadconfig and its subfolders live
        /// below it.
        /// </summary>
        public String ProjectPath { get { return Path.Combine(_projPath, _projName); } }

        public CStructur TreeStructure { get { return _treeStructure; } }

        /// <summary>
        /// Handlers take no arguments. OnHS3Changed is raised once at the end of ReloadHS3, and
        /// OnProjectChanged is raised by Modify on every add, delete and reorder.
        /// </summary>
        public delegate void dOnDataChanged();
        public dOnDataChanged OnHS3Changed=null;
        public dOnDataChanged OnProjectChanged = null;

        /// <summary>
        /// Created in the constructor but given a path and started only at the end of Open.
        /// </summary>
        System.IO.FileSystemWatcher _WatchProject = null;

        /// <summary>
        /// The watcher raises its events on the thread of _ui, the window that shows the project.
        /// </summary>
        public CHsProject(System.ComponentModel.ISynchronizeInvoke _ui) 
        { 
            // No path is set here, so the watcher stays inactive until Open fills in Path and
            // enables events.
            _WatchProject = new FileSystemWatcher();
            _WatchProject.SynchronizingObject = _ui;
            // Only renames are handled; Open limits notifications to file-name changes to match.
            _WatchProject.Renamed += new RenamedEventHandler(_WatchProject_Renamed);
        }


        /// <summary>
        /// The order is fixed: export objects must exist before ResolveLinks can attach project
        /// items to them. The folders must exist before the default XML can be copied in. The
        /// watcher is restarted only after the data is complete.
        /// </summary>
        public void Open(String _hs3)
        {
            // Stops rename events while the project is being replaced, so the handler never sees
            // half-loaded data.
            _WatchProject.EnableRaisingEvents = false;

			_fullHS3 = _hs3;
			_projPath = Path.GetDirectoryName(_fullHS3);
			_projName = Path.GetFileName(_fullHS3);

            // The comparison is case-sensitive, so a name ending in ".HS3" keeps its ending, and
            // the folder name then includes it.
            if (_projName.EndsWith(".hs3"))
                _projName = _projName.Substring(0, _projName.Length - 4);

			_fullXML = "";
            // The first Combine gives the project folder; the relative part below carries its own
            // backslash separator.
            _fullXML = Path.Combine(_projPath, _projName);
            _fullXML = Path.Combine(_fullXML, "quadconfig\\project.xml");

            // Projekt clearen
            ClearData();            

            // HS3-Datei laden
            LoadFromHS3(_hs3);

            // Ordnerstruktur erzeugen (falls nicht vorhanden)
            String folder = Path.GetDirectoryName(_fullXML);
            // Creates quadconfig and then its transfer, experte and plugins subfolders; each one
            // is created only when it is absent.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            folder = Path.Combine(folder, "transfer");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            folder = Path.Combine(Path.GetDirectoryName(_fullXML),"experte");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            
            folder = Path.Combine(Path.GetDirectoryName(_fullXML), "plugins");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            

            // projektdatei nicht vorhanden
            if (!File.Exists(_fullXML))
            {
                // Prüfen ob es eine gibt, für die Sprache
                String fileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath),"default_"+CConfig.LanguageCode+".xml");
                // The default comes from the program's folder and is chosen by
                // CConfig.LanguageCode. If it is missing, File.Copy throws out of Open after the
                // export objects have already been loaded.
                File.Copy(fileName, _fullXML);
            }

            // Projektdatei laden
            LoadFromProject(_fullXML);

            // Aufösung der Links aus HS3 und Project
            ResolveLinks();

            // Watches the whole folder holding the export. Any rename in it raises the handler,
            // which filters by path.
            _WatchProject.Path = _projPath;
            _WatchProject.NotifyFilter = NotifyFilters.FileName;
            _WatchProject.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Runs on the window's thread, as the reads of the project do. The export is taken as
        /// rewritten when a rename produces the export's own path, for example when a temporary
        /// file is renamed onto it.
        /// </summary>
        private void _WatchProject_Renamed(Object sender, RenamedEventArgs e)
        {
            // Every rename in the folder is logged, including renames of files other than the
            // export.
            String txt = CTranslate.Lng.Translate("#msg.proj.changed");
            CLog.Msg.Log(String.Format(txt, e.Name));

            // The path must match the stored export path exactly, including case, for a reload to
            // happen.
            if (e.FullPath.CompareTo(_fullHS3)==0)
            {
                try
                {

                    // When CConfig.ExpVersion is at least 240, the current project is saved and
                    // the saved.dat marker is written before the reload replaces the export
                    // objects.
                    if (CConfig.ExpVersion >= 240)
                    {
                        try
                        {
                            // Saves the objects as they were before the reload, so links to export
                            // objects are written from the old state.
                            this.Save();

                            String path = Path.Combine(this.ProjectPath, "quadconfig");
                            path = Path.Combine(path, "experte");
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);

                            // The marker is quadconfig\experte\saved.dat and holds the single line
                            // SAVED; it is overwritten on every such save.
                            path = Path.Combine(path, "saved.dat");
                            StreamWriter fs = File.CreateText(path);

                            try
                            {
                                fs.WriteLine("SAVED");
                            }
                            finally
                            {
                                fs.Close();
                            }

                            CLog.Msg.LogUI(CTranslate.Lng.Translate("#msg.saveafterreload"));
                        }
                        catch (Exception x)
                        {
                            // A failure while saving or writing the marker is only logged, and the
                            // reload below still runs.
                            CLog.Error.Log(x);
                        }
                    }

                    // Any exception from the reload, such as a non-numeric type field, ends up in
                    // the outer catch and is logged.
                    this.ReloadHS3(); ;
                }
                catch (Exception x)
                {
                    CLog.Error.Log(x);
                }
            }

          
        }

       


        #region Funktionen

        /// <summary>
        /// Empties only the object stores. The ID counters and the trash list carry over, and
        /// LoadFromProject overwrites the counters only when it reads an info element.
        /// </summary>
        private void ClearData()
        {
            _data.Clear();
            _items.Clear();
        }

        /// <summary>
        /// Runs after both sources are loaded. It refreshes each object's links, then attaches the
        /// object to the parent whose ID equals its PID. The parent must come from the same source:
        /// a project item with PID 12 goes under project item 12, never under export object 12.
        /// Objects without a matching parent stay unattached.
        /// </summary>
        private void ResolveLinks()
        {
            for (int i = 0; i < _data.Count; i++)
            {
                CMetaObject item = (CMetaObject)_data[i];
                item.RefreshLinks();

                if (item.PID > 0)
                {
                    CMetaObject hsCobject = GetItemByID(item.PID, item.IsHS3);
                    if (hsCobject != null)
                        hsCobject.AddChild(item);
                }
            }
        }


        #region Laden / Speichern
        /// <summary>
        /// Streams the project XML. Items found in it are added in document order, and any of the
        /// five system items that is missing is created afterwards with a new ID. A failure
        /// anywhere is logged and keeps the items read up to that point; Save then refuses to write
        /// that part of the project over the file.
        /// </summary>
        private void LoadFromProject(String _xmlFile)
        {
            // Each flag records whether one of the five system items was read, so the missing ones
            // can be created after the file.
            bool bgFile = false;
            bool qcHeader = false;
            bool qcBrowser = false;
            bool qcDesigns = false;
            bool qGIPC = false;

            // Plugin and device templates are added before any XML item, so they always come first
            // in _data.
            preLoadFromProject();

            try
            {
                XmlReader xml = XmlReader.Create(_xmlFile);
                // Moves to the root element. An empty root such as <project/> skips the loop, and
                // only the system items are created.
                xml.MoveToContent();

                if (!xml.IsEmptyElement)
                {
                    // ID of the most recent open room, function or mytouchbtns element. The
                    // element's own closing tag resets it to 0. Example: <room> with ID 7 followed
                    // by <roomdevice> gives the room device PID 7.
                    int parentID = 0;
                    CMetaObject item;

                    while (xml.Read())
                    {
                        if (xml.NodeType == XmlNodeType.Element)
                        {
                            item = null;

                            switch (xml.Name)
                            {
                                case "info":
                                    // Int32.Parse throws when either attribute is missing or not a
                                    // number; the outer catch then ends the load.
                                    _maxID = Int32.Parse(xml.GetAttribute("mid"));
                                    _maxTimerID = Int32.Parse(xml.GetAttribute("mtid"));
                                    break;

                                case "usergrp":
                                    item = CreateItem(CQuadUserGroup.DataType, false);
                                    break;
                                case "user":
                                    item = CreateItem(CQuadUser.DataType, false);
                                    break;

                                case "device":
                                    item = CreateItem(CQuadDevice.DataType, false);
                                    break;

                                // A floor and a room both become CQuadRoom objects, but only a
                                // room element sets parentID for the children that follow.
                                case "floor":
                                    item = CreateItem(CQuadRoom.DataType, false);
                                    break;

                                case "room":
                                    item = CreateItem(CQuadRoom.DataType, false);
                                    break;

                                // Only these three child kinds take their PID from the enclosing
                                // element; ResolveLinks attaches them later.
                                case "roomdevice":
                                    item = CreateItem(CQuadRoomDevice.DataType, false);
                                    if (item != null)
                                        ((CMetaObject)item).SetPID(parentID);
                                    break;

                                case "menu":
                                    item = CreateItem(CQuadMenu.DataType, false);
                                    break;

                                case "function":
                                    item = CreateItem(CQuadFunction.DataType, false);
                                    break;

                                case "functiondevice":
                                    item=CreateItem(CQuadFunctionDevice.DataType, false);
                                    if (item != null)
                                        ((CMetaObject)item).SetPID(parentID);

                                    break;

                                case "plugin":
                                    item = CreateItem(CQuadPlugin.DataType, false);
                                    break;

                                case "mytouchbtns":
                                    item = CreateItem(CQuadMyTouch.DataType, false);
                                    break;

                                case "mytouchbtn":
                                    item = CreateItem(CQuadMyTouchItem.DataType, false);
                                    if (item != null)
                                        ((CMetaObject)item).SetPID(parentID);
                                    break;

                                case "qcheader":
                                    // The header and the other four system items get their own
                                    // class and item type but are grouped under CQuadSystem, and
                                    // Save writes them together in the "system" wrapper.
                                    item = CreateItem(CQuadHeader.DataType, CQuadSystem.DataType, false);
                                    qcHeader = true;
                                    break;

                                case "bgimages":
                                    item = CreateItem(CQuadBgImages.DataType, CQuadSystem.DataType, false);
                                    bgFile = true;
                                    break;

                                case "qcbrowser":
                                    item = CreateItem(CQuadBrowserSetting.DataType, CQuadSystem.DataType, false);
                                    qcBrowser = true;
                                    break;

                                // Wrapper names written by Save, such as "rooms" or "system",
                                // match no case here, so they create no item.
                                case "browser":
                                    item = CreateItem(CQuadBrowser.DataType, false);
                                    break;

                                case "qcdesigns":
                                    item = CreateItem(CQuadDesigns.DataType, CQuadSystem.DataType, false);
                                    qcDesigns = true;
                                    break;

                                case "qgipc":
                                    item = CreateItem(CQuadGIPC.DataType, CQuadSystem.DataType, false);
                                    qGIPC = true;
                                    break;


                            }

                            if (item != null)
                            {
                                item.LoadFromXml(xml);
                                // Keeps new IDs from colliding with loaded ones. Example: mid="40"
                                // and an item with ID 55 leave _maxID at 55, so the next GetNewID
                                // returns 56.
                                if (item.ID > _maxID)
                                    _maxID = item.ID;

                                AddNewItem(item);
                            }

                            // Runs after the item has been loaded; the loaded item's ID becomes
                            // the parent for the child elements that follow.
                            switch (xml.Name)
                            {
                                case "room":
                                    parentID = ((CMetaObject)item).ID;
                                    break;

                                case "function":
                                    parentID = ((CMetaObject)item).ID;
                                    break;

                                case "mytouchbtns":
                                    parentID = ((CMetaObject)item).ID;
                                    break;
                            }


                        }
                        else if (xml.NodeType == XmlNodeType.EndElement)
                        {
                            // Leaving a parent element stops later children from being assigned to
                            // it.
                            switch (xml.Name)
                            {
                                case "room":
                                    parentID = 0;
                                    break;
                                case "function":
                                    parentID = 0;
                                    break;
                                case "mytouchbtns":
                                    parentID = 0;
                                    break;
                            }
                        }


                    }
                }

                xml.Close();

                // Each missing system item is created with a fresh ID. Because this runs after the
                // loop, the ID lies above every ID already read. Its display name comes from a
                // translation key.
                if (!qcHeader)
                {
                    CMetaObject item = CreateItem(CQuadHeader.DataType, CQuadSystem.DataType, true);
                    if (item != null)
                    {
                        item.SetFullPath("", CTranslate.Lng.Translate("#settings.header"));
                        this.AddNewItem(item);
                    }
                }

                if (!bgFile)
                {
                    CMetaObject item = CreateItem(CQuadBgImages.DataType, CQuadSystem.DataType, true);
                    if (item != null)
                    {
                        item.SetFullPath("", CTranslate.Lng.Translate("#settings.bgimages"));
                        this.AddNewItem(item);
                    }
                }

                if (!qcBrowser)
                {
                    CMetaObject item = CreateItem(CQuadBrowserSetting.DataType, CQuadSystem.DataType, true);
                    // For the browser setting, the item is added only when the created object
                    // really is a CQuadBrowserSetting.
                    if (item != null)
                        if (item is CQuadBrowserSetting)
                        {
                            item.SetFullPath("", CTranslate.Lng.Translate("#settings.browser"));
                            this.AddNewItem(item);
                        }
                }

                if (!qcDesigns)
                {
                    CMetaObject item = CreateItem(CQuadDesigns.DataType, CQuadSystem.DataType, true);
                    if (item != null)
                    {
                        item.SetFullPath("", CTranslate.Lng.Translate("#settings.qcdesigns"));
                        this.AddNewItem(item);
                    }
                }

                if (!qGIPC)
                {
                    CMetaObject item = CreateItem(CQuadGIPC.DataType, CQuadSystem.DataType, true);
                    if (item != null)
                    {
                        item.SetFullPath("", CTranslate.Lng.Translate("#settings.gipc"));
                        this.AddNewItem(item);
                    }
                }

            }
            catch (Exception x)
            {
                // Items read before the failure stay in the project.
                CLog.Error.Log("#error.project.openxml", x);
                _fullXML = String.Empty;
            }

        }

        /// <summary>
        /// The lines between the START and END markers, or null when the file can't be read.
        /// </summary>
        private List<String> ReadFromHS3(String _path)
        {
            List<String> lines = new List<string>();

            try
            {
                // Opened read-only; the whole file is read once, line by line.
                using (FileStream inStream = new FileStream(_path, System.IO.FileMode.Open, FileAccess.Read))
                {
                    // Encoding.Default is the system's ANSI code page, so the export is expected
                    // in that encoding.
                    using (StreamReader reader = new StreamReader(inStream,System.Text.Encoding.Default))
                    {
                        String line;
                        bool start = false;

                        while ((line = reader.ReadLine()) != null)
                        {
                            // A line starting with "<@START" opens a block and a line starting
                            // with "<@END>" closes it. The marker lines themselves are dropped,
                            // lines outside blocks are ignored, and several blocks are joined in
                            // file order.
                            if (line.StartsWith("<@START"))
                                start = true;
                            else if (line.StartsWith("<@END>"))
                                start = false;
                            else if (start)
                            {
                                lines.Add(line);
                            }

                        }
                    }
                }

            }
            catch (Exception x)
            {
                // The translated message goes to both the UI log and the file log; the full
                // exception text goes to the file only.
                CLog.Error.LogUI(String.Format(CTranslate.Lng.Translate("#msg.proj.reload"), x.Message));
                CLog.Error.LogFile(String.Format(CTranslate.Lng.Translate("#msg.proj.reload"), x.Message));
                CLog.Error.LogFile(x.ToString());
                return null;
            }

            return lines;
        }

        /// <summary>
        /// Each kept line is split at '|', and its first field is the numeric type. Unknown types
        /// make CreateItem return null, and those lines are skipped.
        /// </summary>
        private void LoadFromHS3(String _path)
        {
            try
            {

                List<String> lines=ReadFromHS3(_path);
                if (lines == null)
                    return;

                for (int i = 0; i < lines.Count; i++)
                {
                    String[] daten = lines[i].Split('|');

                    // Split always returns at least one field. An empty or non-numeric first field
                    // makes Int32.Parse throw, and the outer catch ends the load, keeping the
                    // objects added so far.
                    if (daten.Length > 0)
                    {
                        int type = Int32.Parse(daten[0]);
                        CMetaObject item = CreateItem(type, false);

                        if (item != null)
                        {
                            // Marks the object as coming from the export; GetItemByID and
                            // ResolveLinks use this flag to tell export and project objects with
                            // the same ID apart.
                            item.IsHS3 = true;
                            try
                            {
                                // A line that fails to load is logged, but the object is still
                                // added with whatever fields it had set.
                                item.LoadFromLine(daten);
                            }
                            catch (Exception x)
                            {
                                CLog.Error.Log("#error.hs3.open", x);
                            }

                            AddNewItem(item);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                CLog.Error.Log("#error.hs3.open", x);
            }
        }



        /// <summary>
        /// Merges a changed export into the running project without replacing object instances.
        /// Existing objects whose ID appears again are reloaded in place. New IDs are added as
        /// objects. Existing objects of the refreshed types that no longer appear are deleted.
        /// References held elsewhere to kept objects therefore stay valid.
        /// </summary>
        public void ReloadHS3()
        {
            // Eine Liste holen, aller im Projekt befindlichen HS3-Objekte
            List<CMetaObject> hs3Items = new List<CMetaObject>();
            Dictionary<int,CMetaObject> hs3Dictionary = new Dictionary<int, CMetaObject>();

            for (int i = 0; i < this._data.Count; i++)
            {
                if (_data[i].IsHS3)
                {
                    hs3Items.Add(_data[i]);

                    if (_data[i].ID>0)
                        hs3Dictionary.Add(_data[i].ID, _data[i]);
                }
            }


            // Alle Items die es Derzeit im Tree gibt, Liste damit führen.
            List<CHsProjectRefreshItem> refreshList = new List<CHsProjectRefreshItem>();

            // Cobjekte werden ggfs mit neuen Werten beschrieben
            // nicht gefundene, werden aus der Liste entfernt
            GetRefreshList(CHsCobjectEIB.DataType, refreshList);
            // Covers seven data types: both communication object kinds, both archive kinds,
            // scenes, sequences and camera archives. Every entry starts with Found false.
            GetRefreshList(CHsCobjectInternal.DataType, refreshList);

            // Archive
            GetRefreshList(CHsArchive.DataType, refreshList);

            // Msg-Archive
            GetRefreshList(CHsMsgArchive.DataType, refreshList);

            // Sequences
            GetRefreshList(CHsScene.DataType, refreshList);
            GetRefreshList(CHsSequence.DataType, refreshList);

            // Cam-Archiv
            GetRefreshList(CHsCamArchive.DataType, refreshList);


            // all new Items to Insert
            List<CMetaObject> newUser = new List<CMetaObject>();

            // Hilfsliste, enthaelt alle Childelemente, die noch in die Collection eingefuegt werden muessen
            List<CMetaObject> tmpChilds = new List<CMetaObject>();


            // neue HS3-Datei einlesen
            List<String> lines = ReadFromHS3(_fullHS3);
            // An export that can't be read leaves the project's export objects as they are.
            if (lines == null)
                return;

            // Only the seven refreshed types and the two archive item types are read back. Other
            // export types, such as watch or central communication objects, are neither reread nor
            // deleted.
            for (int i = 0; i < lines.Count; i++)
            {
                String[] daten = lines[i].Split('|');

                if (daten.Length > 0)
                {
                    // A non-numeric type field throws out of ReloadHS3 before any object has been
                    // changed.
                    int type = Int32.Parse(daten[0]);
                    CMetaObject item = null;


                    switch (type)
                    {
                        // Comunication Objects
                        case CHsCobjectInternal.DataType:
                        case CHsCobjectEIB.DataType:

                        // Cam-Archive
                        case CHsCamArchive.DataType:

                        // Branches
                        case CHsArchive.DataType:
                        case CHsMsgArchive.DataType:                        

                        // Sequences
                        case CHsScene.DataType:
                        case CHsSequence.DataType:

                            // An unknown type goes on to the next line.
                            item = CreateItem(type, false);
                            if (item == null)
                                continue;
                            item.IsHS3 = true;

                            // zusaetzliche Daten sind der aktuellen Quelle
                            item.Tag = daten;

                            // item bearbeiten
                            try
                            {
                                item.LoadFromLine(daten);
                            }
                            catch (Exception x)
                            {
                                CLog.Error.Log("#error.hs3.reload", x);
                            }
                            newUser.Add(item);

                            break;

                        // Archive entries are collected separately and are attached to their
                        // archive by PID once all lines are read.
                        case CHsArchiveItem.DataType:
                        case CHsMsgArchiveItem.DataType:

                            item = CreateItem(type, false);
                            
                            if (item != null)
                            {
                                item.IsHS3 = true;
                                item.Tag = daten;

                                try
                                {
                                    item.LoadFromLine(daten);
                                }
                                catch (Exception x)
                                {
                                    CLog.Error.Log("#error.hs3.reload", x);
                                }
                                tmpChilds.Add(item);
                            }                            
                            break;


                    }
                }
            }

            // weitere Elemente hängen
            for (int i = 0; i < tmpChilds.Count; i++)
            {
                // The parent is the first new top-level object whose ID equals the entry's PID. An
                // entry whose archive is absent from the export is not attached.
                CMetaObject parent = FindHs3Child(newUser, tmpChilds[i]);
                if (parent != null)
                    parent.AddChild(tmpChilds[i]);
            }

            tmpChilds.Clear();

            // vorhandene Daten aktualisieren
            lock (_lockObject)
            {
                try
                {

                    // alle neu gefundenen, checken (ob existiert oder neu)
                    for (int h = 0; h < newUser.Count; h++)
                    {
                        CMetaObject newItem = newUser[h];

                        // alle HS3-Dateien aus dem Projekt, einer muss der sein
                        for (int x = 0; x < refreshList.Count; x++)
                        {
                            // Matching uses the ID alone. Example: an existing archive with ID 5
                            // and a new line for ID 5 leave the existing object, reloaded from the
                            // line's fields and with the new entries as its children. The new
                            // object is then dropped.
                            if (refreshList[x].Object.ID == newItem.ID)
                            {
                                refreshList[x].Found = true;

                                refreshList[x].Object.LoadFromLine((String[])newItem.Tag);
                                // Clearing Tag marks the new object as matched, so it is not added
                                // again below.
                                newItem.Tag = null;

                                // Codes reloaden
                                refreshList[x].Object.ClearChilds();

                                // Codes zuordnen
                                List<CMetaObject> codeList = newItem.GetChilds();
                                for (int z = 0; z < codeList.Count; z++)
                                {
                                    // der Code ist nun bekannt
                                    codeList[z].Tag = null;

                                    // Code zuordnen
                                    refreshList[x].Object.AddChild(codeList[z]);

                                    // Update the child item
                                    refreshList[x].Object.ChangeChild(codeList[z]);
                                }
                            }
                        }

                        // Neu zum Project hinzufügen
                        if (newItem.Tag != null)
                        {
                            newItem.Tag = null;
                            AddNewItem(newItem);
                        }
                    }

                }
                catch (Exception x)
                {
                    CLog.Error.Log("#error.hs3.reload", x);
                }


                // alle die nicht gefunden wurden, löschen
                for (int i = 0; i < refreshList.Count; i++)
                {
                    if (refreshList[i].Found == false)
                    {
                        Delete(refreshList[i].Object,false);
                        refreshList[i].Object = null;
                    }
                }

            }


            // die restlichen Listen leeren
            for (int i = 0; i < tmpChilds.Count; i++)
                tmpChilds[i].Free(false);

            tmpChilds.Clear();

            hs3Items.Clear();
            refreshList.Clear();

            // die plugins hinweisen, dass sich was getan hat
            if (OnHS3Changed != null)
                OnHS3Changed();
        }


        /// <summary>
        /// Adds one entry per current object of the given data type; a type that has never been
        /// added contributes nothing.
        /// </summary>
        private void GetRefreshList(int _type, List<CHsProjectRefreshItem> _list)
        {

            List<CMetaObject> dataList = GetData(_type);
            if (dataList != null)
            {
                foreach (CMetaObject dataItem in dataList)
                {
                    CHsProjectRefreshItem refreshItem = new CHsProjectRefreshItem();
                    refreshItem.Object = dataItem;

                    _list.Add(refreshItem);
                }
            }
        }


        /// <summary>
        /// The parameter hides the _data field. The search is linear and returns the first object
        /// whose ID equals the child's PID, or null when nothing matches.
        /// </summary>
        private CMetaObject FindHs3Child(List<CMetaObject> _data, CMetaObject _child)
        {
            if (_data == null || _data.Count == 0)
                return null;

            for (int i = 0; i < _data.Count; i++)
            {
                if (_data[i].ID == _child.PID)
                    return _data[i];
            }

            return null;
        }

        /// <summary>
        /// Not locked. Example: with _maxID at 55, it returns 56 and leaves 56 stored.
        /// </summary>
        public int GetNewID()
        {
            _maxID++;

            return _maxID;
        }

        /// <summary>
        /// Works like GetNewID on the separate timer counter.
        /// </summary>
        public int GetNewTimerID()
        {
            _maxTimerID++;

            return _maxTimerID;
        }

        /// <summary>
        /// Runs at the start of every XML load, right after ClearData, so templates are listed once
        /// per open.
        /// </summary>
        private void preLoadFromProject()
        {
            // Alle Plugins laden
            List<CBasePlugIn> items = CPlugInManager.PlugIns.GetData();

            foreach (CBasePlugIn plugin in items)
            {
                CreatePlugin(plugin as CPluginTemplate, false);
            }

            // Alle Devices laden
            {
                List<CBasePlugIn> items2 = CPlugInManager.Templates.GetData();

                foreach (CBasePlugIn tpl in items2)
                {
                    CreateTemplate(tpl as CDeviceTemplate);
                }
            }
        }

        /// <summary>
        /// Wraps a plugin template as a tree item without an ID and keeps the template in External.
        /// A missing plugin_config.dll is only logged. With _checkExistingPlugins true, every
        /// loaded plugin instance gets RefreshPlugin with the new template. The call during loading
        /// passes false because no instances have been read yet.
        /// </summary>
        public void CreatePlugin(CPluginTemplate _plug, bool _checkExistingPlugins)
        {
            CQuadPluginTemplate item = new CQuadPluginTemplate();

            item.SetProject(this);
            item.SetItemType(CQuadPluginTemplate.DataType);
            item.SetDataType(CQuadPluginTemplate.DataType);
            item.SetStructure(this._treeStructure.GetObject(CQuadPluginTemplate.DataType));
            item.SetFullPath(null, _plug.Name);

            item.External = _plug;
            AddNewItem(item);

            String filePath = Path.Combine(_plug.FilePath, "plugin_config.dll");
            if (!File.Exists(filePath))
            {
                CLog.Msg.Log(String.Format(CTranslate.Lng.Translate("#msg.plugin.dllnotfound"), "plugin_config.dll", _plug.Name));
            }


            // Prüfen, ob es bereits plugins referenzen gibt
            if (_checkExistingPlugins)
            {
                List<CMetaObject> plugins = GetData(CQuadPlugin.DataType);
                if (plugins != null)
                {
                    foreach (CQuadPlugin plugin in plugins)
                    {
                        plugin.RefreshPlugin(item);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a device template as a tree item without an ID, placed under the template's folder
        /// path.
        /// </summary>
        public void CreateTemplate(CDeviceTemplate _tpl)
        {
            CQuadDeviceTemplate item = new CQuadDeviceTemplate();

            item.SetProject(this);
            item.SetItemType(CQuadDeviceTemplate.DataType);
            item.SetDataType(CQuadDeviceTemplate.DataType);
            item.SetStructure(this._treeStructure.GetObject(CQuadDeviceTemplate.DataType));
            item.External = _tpl;
            item.SetFullPath(_tpl.FolderPath, _tpl.TplName);

            AddNewItem(item);
        }


        /// <summary>
        /// After project.xml is replaced, it writes the plugin files and links.lst and then clears
        /// the trash. An exception anywhere after the XML step is logged, and the remaining steps
        /// are skipped.
        /// </summary>
        public void Save()
        {
            // An empty path means no project is open or the XML failed to load. A message box is
            // shown and nothing is written.
            if (_fullXML.Length == 0)
            {
                MessageBox.Show(CTranslate.Lng.Translate("#errormsg.no_proj_open"));
                return;
            }


            try
            {
                // Writing to a temporary file keeps a half-written XML from reaching the project
                // folder. An error inside the writer is logged and ends the save, so project.xml and
                // the files after it stay as they were.
                String tmpFile = Path.GetTempFileName();

                // Filled by SavePart with the links of every saved item, across all parts.
                List<CObjectLink> links = new List<CObjectLink>();

                // Config-Datei schreiben
                using (XmlWriter xml = XmlWriter.Create(tmpFile))
                {
                    try
                    {
                        // Writes the info counters and then ten wrapper elements in fixed order.
                        // LoadFromProject reacts only to item element names, so the wrapper names
                        // and their order don't affect loading.
                        xml.WriteStartElement("project");

                        // Datensätze schreiben
                        xml.WriteStartElement("info");
                        xml.WriteAttributeString("mid", _maxID.ToString());
                        xml.WriteAttributeString("mtid", _maxTimerID.ToString());
                        xml.WriteEndElement();

                        SavePart(CQuadUserGroup.DataType, xml, "usergrps", links);
                        SavePart(CQuadUser.DataType, xml, "users", links);
                        SavePart(CQuadDevice.DataType, xml, "devices", links);
                        SavePart(CQuadRoom.DataType, xml, "rooms", links);
                        SavePart(CQuadMenu.DataType, xml, "menues", links);
                        SavePart(CQuadFunction.DataType, xml, "functions", links);
                        SavePart(CQuadPlugin.DataType, xml, "plugins", links);
                        SavePart(CQuadMyTouch.DataType, xml, "mytouch", links);
                        SavePart(CQuadSystem.DataType, xml, "system", links);
                        SavePart(CQuadBrowser.DataType, xml, "browsers", links);
						xml.WriteEndElement();

                        xml.Flush();
                    }
                    catch (Exception x)
                    {
                        CLog.Error.Log("#error.project.savexml", x);
                        // Leaving through return still disposes the writer, and project.xml is
                        // left untouched.
                        return;
                    }

                    xml.Close();
                }

                // Temporäre Datei in das Projektverzeichnis verschieben
                File.Copy(tmpFile, _fullXML, true);
                if (File.Exists(_fullXML))
                    File.Delete(tmpFile);


                // Für Plugins, die übertragen werden müssen, einen Index in den links mitliefern
                List<CExperteLink> exportLinks = new List<CExperteLink>();
                foreach (CObjectLink link in links)
                {
                    // Only links whose destination is an export object are kept, each reduced to
                    // its item type and ID.
                    if ((link.Destination != null) && (link.Destination.IsHS3))
                    {
                        exportLinks.Add(new CExperteLink(link.Destination.ItemType, link.Destination.ID));
                    }
                }

                // Objekte zum speichern leeren
                links.Clear();
                links = null;


                // Die Links werden übereben, Dateien in temporäres Verzeichnis gelegt
                //           Experten-Plugin         hat eigenes Verzeichnis /plugins
                SavePluginParts(ref exportLinks);


                // Links zwischenspeichern
                {

                    String linkPath = Path.Combine(ProjectPath, "quadconfig");
                    linkPath = Path.Combine(linkPath, "experte");
                    if (!Directory.Exists(linkPath))
                        Directory.CreateDirectory(linkPath);

                    linkPath = Path.Combine(linkPath, "links.lst");

                    using (StreamWriter writer = new StreamWriter(linkPath, false))
                    {
                        for (int i = 0; i < exportLinks.Count; i++)
                        {
                            writer.WriteLine(String.Format("{0}|{1}", exportLinks[i].ItemType, exportLinks[i].ID));
                        }

                        writer.Flush();
                        writer.Close();
                    }

                    // Queued files are deleted only when all earlier steps succeeded; an exception
                    // before this point keeps them queued.
                    ClearTrash();

                }
            }
            catch (Exception x)
            {
                CLog.Error.Log("#error.project.save", x);
            }
        }

        /// <summary>
        /// Writes one wrapper element per data type even when the type has no items, and collects
        /// each item's links. An error is logged and passed on to Save, which then keeps
        /// project.xml.
        /// </summary>
        private void SavePart(int _itemType, XmlWriter _xml, String _tag, List<CObjectLink> _linkList)
        {
            _xml.WriteStartElement(_tag);

            try
            {
                // A data type with no items leaves its wrapper element empty.
                if (_items.ContainsKey(_itemType))
                    foreach (CMetaObject item in _items[_itemType])
                    {
                        item.SaveToXml(_xml);
                        // Appends this item's links to the list shared across the whole save.
                        item.GetLinks(ref _linkList);
                    }
            }
            catch (Exception x)
            {
                CLog.Error.Log("#error.project.savexml", x);
                throw;
            }

            _xml.WriteEndElement();
        }

        /// <summary>
        /// Writes to quadconfig\plugins: each plugin's assembly data, a links.xml collected from
        /// all plugins, and an error.log.
        /// </summary>
        private void SavePluginParts(ref List<CExperteLink> _lstLinks)
        {
            String path = Path.GetTempFileName();

            System.Text.StringBuilder sb = new StringBuilder();
            String tplPath = "";
            String fileName = "";
            String fileName2 = "";
            try
            {
                // Pfad: Projekt/quadconfig/plugins
                tplPath = Path.Combine(ProjectPath, "quadconfig");
                tplPath = Path.Combine(tplPath, "plugins");
                if (!Directory.Exists(tplPath))
                    Directory.CreateDirectory(tplPath);

                
                // Bestehende Links- Datei löschen
                fileName = Path.Combine(tplPath, "links.xml");
                // The old links.xml and error.log are deleted first, so files from an earlier save
                // don't remain when there are no plugins.
                if (File.Exists(fileName))
                    File.Delete(fileName);

                fileName2 = Path.Combine(tplPath, "error.log");
                if (File.Exists(fileName2))
                    File.Delete(fileName2);

                // Alle plugins abklappern
                List<CMetaObject> plugins = GetData(CQuadPlugin.DataType);
                // Without a plugin list, only the two deletions above take effect.
                if (plugins != null)
                {
                    foreach (CQuadPlugin item in plugins)
                    {
                        item.SaveAssemblyData(null);
                    }

                    // Links der plugins abfragen
                    XmlWriterSettings config = new XmlWriterSettings();
                    config.Indent = false;
                    // The links are first built as a fragment without a declaration, in memory.
                    config.OmitXmlDeclaration = true;
                    config.Encoding = Encoding.UTF8;

                    // Links erfassen
                    using (XmlWriter xml = XmlWriter.Create(sb, config))
                    {

                        try
                        {
                            xml.WriteStartElement("links");

                            // Each plugin writes its links into the shared writer and is given the
                            // export link list.
                            foreach (CQuadPlugin item in plugins)
                            {
                                item.SaveAssemblyLinks(xml, _lstLinks);
                            }

                            xml.WriteEndElement();
                        }
                        catch (Exception x)
                        {
                            CLog.Error.Log("#error.project.saveplugins", x);
                        }
                        finally
                        {
                            xml.Flush();
                            xml.Close();
                        }
                        
                    }



                    // Wenn bereits Names erfasst wurden, speichern
                    if (sb.Length > 0)
                    {
                        // The final file gets an XML declaration, and WriteRaw copies the fragment
                        // after it unchanged.
                        config.OmitXmlDeclaration = false;

                        using (XmlWriter xml = XmlWriter.Create(fileName, config))
                        {
                            xml.WriteRaw(sb.ToString());
                            xml.Flush();
                            xml.Close();
                        }
                    }
                    

                    // Fehler-log erstellen (für den Experten)
                    {
                        XmlWriterSettings config2 = new XmlWriterSettings();
                        config2.Indent = false;
                        config2.OmitXmlDeclaration = true;
                        // error.log is written in ASCII whenever a plugin list exists, even when
                        // no plugin reports an error.
                        config2.Encoding = Encoding.ASCII;

                        
                        bool        hasErrors = false;
                        
                        using (XmlWriter xml = XmlWriter.Create(fileName2, config2))
                        {

                            try
                            {
                                xml.WriteStartElement("plugin_errors");

                                xml.WriteStartElement("errors");
                                foreach (CQuadPlugin item in plugins)
                                {
                                    // A plugin that reports errors makes hasErrors true, and a
                                    // "state" element with the value 2 is then added after the
                                    // errors.
                                    if (item.SaveAssemblyErrors(xml))
                                        hasErrors = true;
                                }
                                xml.WriteEndElement();


                                if (hasErrors)
                                {
                                    xml.WriteStartElement("state");
                                    xml.WriteString("2");

                                    xml.WriteEndElement();
                                }

                                xml.WriteEndElement();
                            }
                            catch (Exception x)
                            {
                                CLog.Error.Log("#error.project.saveplugins", x);
                            }
                            finally
                            {
                                xml.Flush();
                                xml.Close();
                            }

                        }

                    }
                    

                }

                
            }
            catch (Exception x)
            {
                CLog.Error.Log("#error.project.saveplugins", x);
            }
        }


        #endregion



        /// <summary>
        /// Returns the list stored in _items itself, so a caller's changes affect the project. It
        /// returns null only for data types never added; a list emptied by Delete stays.
        /// </summary>
        public List<CMetaObject> GetData(int _type)
		{
            if (_items.ContainsKey(_type))
                return _items[_type];

            return null;
		}

        /// <summary>
        /// ID 0 never counts as present. Both sources are searched.
        /// </summary>
        public bool ContainsID(int _id)
        {
            if (_id == 0)
                return false;

            for (int i = 0; i < this._data.Count; i++)
            {
                if (_data[i].ID == _id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks only at export objects.
        /// </summary>
        public CHsBase GetObject(int _id)
        {
            return GetItemByID(_id, true);
        }

        public CMetaObject GetHs3Item(int _id)
        {
            return GetItemByID(_id,true);
        }

        /// <summary>
        /// Export and project IDs are numbered separately, so the same number can exist once in
        /// each; _isHS3 picks the source. Zero and negative IDs give null.
        /// </summary>
        public CMetaObject GetItemByID(int _id, bool _isHS3)
		{
            if (_id <= 0)
                return null;

            for (int i=0; i < this._data.Count; i++)
            {
                if (_data[i].ID == _id && _data[i].IsHS3==_isHS3)
                    return _data[i];
            }

            return null;
		}

        public CMetaObject GetItemByType(int _id, int _type)
        {
            return GetItemByType(_id, new int[] { _type });
        }

        /// <summary>
        /// Compares ItemType, not data type, against each given type and searches both sources. The
        /// first object with the ID and a listed type wins; a null type array matches nothing.
        /// </summary>
        public CMetaObject GetItemByType(int _id, int[] _types)
        {
            if (_id <= 0)
                return null;

            for (int i = 0; i < this._data.Count; i++)
            {
                if (_data[i].ID == _id && _types!=null)
                {
                    for (int j=0;j<_types.Length;j++)
                        if (_data[i].ItemType == _types[j])
                            return _data[i];
                }
            }

            return null;

        }

		/// <summary>
		/// The object is removed from both stores and freed before plugins are told; _followLinks
		/// is passed straight to Free.
		/// </summary>
		public void Delete(CMetaObject _obj, bool _followLinks)
		{
            lock (_lockObject)
            {
                this._data.Remove((CMetaObject)_obj);

                if (this._items.ContainsKey(_obj.GetDataType()))
                {
                    this._items[_obj.GetDataType()].Remove((CMetaObject)_obj);                    
                }

                _obj.Free(_followLinks);
                Modify();

                OnItemChanged(_obj, ItemChangedTypes.Deleted);
            }
		}


        /// <summary>
        /// Uses the same value for the item type and the data type.
        /// </summary>
        public CMetaObject CreateItem(int _type, bool _newID)
        {
            return CreateItem(_type, _type, _newID);
        }

        /// <summary>
        /// _type1 chooses the class, the item type and the tree node; _type2 becomes the data type
        /// that groups the object in _items. Example: CreateItem(CQuadHeader.DataType,
        /// CQuadSystem.DataType, true) makes a header with a fresh ID, filed under the system list.
        /// </summary>
        public CMetaObject CreateItem(int _type1, int _type2, bool _newID)
        {
            CMetaObject obj=null;

            switch (_type1)
            {
                // Cobjects
                case CHsCobjectInternal.DataType: obj = new CHsCobjectInternal(); break;
                case CHsCobjectEIB.DataType: obj = new CHsCobjectEIB(); break;
                case CHsCobjectWatch.DataType: obj = new CHsCobjectWatch(); break;
                case CHsCobjectCentral.DataType: obj = new CHsCobjectCentral(); break;

                // CamArchive
                case CHsCamArchive.DataType: obj = new CHsCamArchive(); break;

                // Archive
                case CHsArchive.DataType: obj = new CHsArchive(); break;
                case CHsArchiveItem.DataType: obj = new CHsArchiveItem(); break;

                // Nachrichten Archiv
                case CHsMsgArchive.DataType: obj = new CHsMsgArchive(); break;
                case CHsMsgArchiveItem.DataType: obj = new CHsMsgArchiveItem(); break;

                // Sequenzen
                case CHsSequence.DataType: obj = new CHsSequence(); break;
                case CHsScene.DataType: obj = new CHsScene(); break;

                // Quadconfig

                case CQuadUserGroup.DataType: obj = new CQuadUserGroup(); break;
                case CQuadUser.DataType: obj = new CQuadUser(); break;
                case CQuadDevice.DataType: obj = new CQuadDevice(); break;
                case CQuadRoom.DataType: obj = new CQuadRoom(); break;
                case CQuadRoomDevice.DataType: obj = new CQuadRoomDevice(); break;
                case CQuadMenu.DataType: obj = new CQuadMenu(); break;
                case CQuadFunction.DataType: obj = new CQuadFunction(); break;
                case CQuadFunctionDevice.DataType: obj = new CQuadFunctionDevice(); break;
                case CQuadPlugin.DataType: obj = new CQuadPlugin(); break;
                case CQuadMyTouch.DataType: obj = new CQuadMyTouch(); break;
                case CQuadMyTouchItem.DataType: obj = new CQuadMyTouchItem(); break;
                case CQuadHeader.DataType: obj = new CQuadHeader(); break;
                case CQuadBgImages.DataType: obj = new CQuadBgImages(); break;
                case CQuadBrowser.DataType: obj = new CQuadBrowser(); break;
                case CQuadBrowserSetting.DataType: obj = new CQuadBrowserSetting(); break;
                case CQuadGIPC.DataType: obj = new CQuadGIPC(); break;
                case CQuadDesigns.DataType: obj = new CQuadDesigns(); break;

            }

            // An unknown _type1 returns null and uses up no ID. With _newID false, the ID is left
            // for the loader to set.
            if (obj != null)
            {
                if (_newID)
                    obj.SetID(GetNewID());

                obj.SetItemType(_type1);
                obj.SetDataType(_type2);
                
                obj.SetProject(this);
                obj.SetStructure(this._treeStructure.GetObject(_type1));
            }

            return obj;
        }
        

        /// <summary>
        /// A null object is ignored. Nothing checks whether the object is already present, so
        /// adding it twice lists it twice in both stores.
        /// </summary>
        public void AddNewItem(CMetaObject obj)
        {
            if (obj == null)
                return;

            lock (_lockObject)
            {
                this._data.Add(obj);

                if (this._items.ContainsKey(obj.GetDataType()))
                {
                    this._items[obj.GetDataType()].Add(obj);
                }
                else
                {
                    this._items[obj.GetDataType()] = new List<CMetaObject>();
                    this._items[obj.GetDataType()].Add(obj);
                }
            }

            // Raised outside the lock after every addition, including each object added while
            // loading.
            this.Modify();
        }

        /// <summary>
        /// Only objects with a positive ID are forwarded; plugins without a loaded assembly are
        /// skipped.
        /// </summary>
        public void OnItemChanged(CMetaObject _item, ItemChangedTypes _type)
        {
            if (_item != null)
                if (_item.ID>0)
                {
                    // Sobald auf ein Experte etwas bezogenes geändert wurde -> E-15565
                    List<CMetaObject> plugins = GetData(CQuadPlugin.DataType);
                    if (plugins != null)
                        foreach (CQuadPlugin plugin in plugins)
                        {
                            if (plugin != null && plugin.MyAssembly!=null)
                                plugin.MyAssembly.OnItemChanged(_item, _type);
                        }
                }
        }

        /// <summary>
        /// Null and empty paths are ignored. The file is deleted only by ClearTrash, which Save
        /// calls at its end.
        /// </summary>
        public void DeleteFileAfterSave(String _file)
        {
            if (_file != null && _file.Length > 0)
                this._Trash.Add(_file);
        }

        /// <summary>
        /// Each file is deleted on its own, and a failure is logged without stopping the rest. The
        /// list is emptied afterwards in any case, so failed deletions are not retried.
        /// </summary>
        public void ClearTrash()
        {
            for (int i = 0; i < _Trash.Count; i++)
            {
                try
                {
                    if (File.Exists(_Trash[i]))
                        File.Delete(_Trash[i]);
                }
                catch (Exception x)
                {
                    CLog.Error.Log("#error.project.cleartrash", x);
                }
            }

            this._Trash.Clear();
        }

        /// <summary>
        /// Puts _dest at the position _src had before _dest was removed. Example: [A,B,C] with _src
        /// A and _dest C gives [C,A,B]; with _src C and _dest A it gives [B,C,A].
        /// </summary>
        public void ChangeItems(CMetaObject _src, CMetaObject _dest)
        {
            // types müssen stimmen und die Objekte dürfen nicht null sein
            if (_src != null && _dest != null && _src.ItemType == _dest.ItemType)
            {
                int pos = _items[_src.ItemType].IndexOf(_src);
                _items[_src.ItemType].Remove(_dest);
                _items[_src.ItemType].Insert(pos, _dest);

                Modify();
            }
        }

        public CMetaObject DuplicateItem(CMetaObject _item)
        {
            if (_item == null)
                return null;

            // The clone receives a fresh ID. That ID is used up even when MyClone returns null, in
            // which case nothing is added.
            CMetaObject obj = _item.MyClone(GetNewID(), null);
            if (obj != null)
            {
                AddNewItem(obj);

                return obj;
            }

            return null;
        }

        /// <summary>
        /// Raised after each change to the store and left to the caller to handle.
        /// </summary>
        public void Modify()
        {
            if (OnProjectChanged!=null)
                OnProjectChanged();
        }

        /// <summary>
        /// Returns the position among the parent's children when there is a parent, otherwise the
        /// position in the top-level list; -1 when the object is null or not found.
        /// </summary>
        public int GetListIndex(CMetaObject _obj)
        {
            if (_obj == null)
                return -1;

            if (_obj.Parent != null)
            {
                return _obj.Parent.Childs.IndexOf(_obj);
            }
            else
            {
                if (_items.ContainsKey(_obj.ItemType))
                    return _items[_obj.ItemType].IndexOf(_obj);
            }

            return -1;
        }


		#endregion
	}


}
