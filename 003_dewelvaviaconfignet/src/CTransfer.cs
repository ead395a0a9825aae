/*
 * Reads two XML log files from a project's quadconfig folder and hands each entry to the OnNewMsg
 * callback as a CTransferLogItem. WatchProject builds the paths for transfer/transfer.log,
 * plugins/error.log and experte/error.log. It reads the first two at once and then watches the
 * experte folder. When a file there is renamed to experte/error.log, both logs are read again in
 * full, so earlier entries are reported a second time. The shared instance is reached through
 * State, and reading transfer.log also stores the number inside its state element in
 * _TransferState.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using de.welvavia.config_net.data;
using de.welvavia.config_lib;

namespace de.welvavia.config_net 
{
    //**********************************************************
    // 
    // **********************************************************
    public class CTransferLogItem
    {
        /// <summary>
        /// Filled from the "type" attribute in transfer.log, or from the "msg" attribute in the
        /// plugin error.log.
        /// </summary>
        public int Type;
        public string ItemType = "";
        public string Key = "";
        public string Message = "";
        /// <summary>
        /// Project item ID from the "id" attribute; it stays 0 when the attribute is absent or not
        /// a number.
        /// </summary>
        public int ID;

        //**********************************************************
        // 
        // **********************************************************
        public int GetItemTypes()
        {
            // Maps the textual item type to a data type number: "user" and "usergrp" map to the
            // DataType values of those classes; any other value, including null, gives 0.
            switch (ItemType)
            {
                case "user":
                    return CQuadUser.DataType;
                case "usergrp":
                    return CQuadUserGroup.DataType;
            }
            return 0;
        }
        //**********************************************************
        // 
        // **********************************************************
        public bool IsHS3()
        {
            // True only for "cobject", "archive" and "msg"; null or any other text gives false.
            switch (ItemType)
            {
                case "cobject": return true;
                case "archive": return true;
                case "msg": return true;
            }
            return false;
        }

    }

    //**********************************************************
    // CTransfer manages transfer process from conifg framwork
    // to the embedding of macros and plugins. This control any
    // log reports of this process.
    //**********************************************************
    public class CTransfer
    {
        /// <summary>
        /// Invoked once per parsed log entry, synchronously while the file is being read; when
        /// nothing is attached, entries are parsed and dropped.
        /// </summary>
        public delegate void dOnNewMsg(CTransferLogItem _item);
        public dOnNewMsg OnNewMsg;
        //**********************************************************
        // Singleton State-Object
        // **********************************************************
        private static CTransfer _State;
        /// <summary>
        /// Created lazily on first access, but the constructor is public, so other instances can
        /// still be made.
        /// </summary>
        public static CTransfer State
        {
            get
            {
                if (_State == null)
                {
                    _State = new CTransfer();
                }
                return _State;
            }
        }

        private FileSystemWatcher _WatchLog;
        private string _ProjectPath = string.Empty;
        private string _ProjectLog = string.Empty;
        private string _PluginLog = string.Empty;
        private string _ExperteLog = string.Empty;
        /// <summary>
        /// Integer read from the text inside a state element of transfer.log; 0 when that text is
        /// not a number.
        /// </summary>
        private int _TransferState = 0;
        // **********************************************************
        // 
        // **********************************************************
        public CTransfer()
        {
            // The watcher starts with no path and raises no events until WatchProject assigns a
            // folder.
            _WatchLog = new FileSystemWatcher();
            _WatchLog.Renamed += new RenamedEventHandler(_WatchLog_Renamed);
            _WatchLog.Changed += new FileSystemEventHandler(_WatchLog_Changed);
            _WatchLog.Created += new FileSystemEventHandler(_WatchLog_Created);
            _WatchLog.EnableRaisingEvents = false;
        }
        // **********************************************************
        // 
        // **********************************************************
        void _WatchLog_Created(object sender, FileSystemEventArgs e)
        {
        }
        // **********************************************************
        // 
        // **********************************************************
        void _WatchLog_Changed(object sender, FileSystemEventArgs e)
        {
        }
        // **********************************************************
        // 
        // **********************************************************
        void _WatchLog_Renamed(object sender, RenamedEventArgs e)
        {
            // FullPath is the new name after the rename, so renaming experte\error.tmp to
            // experte\error.log triggers a re-read. The experte log itself is only a signal here;
            // the transfer and plugin logs are what get reloaded.
            if( e.FullPath.CompareTo(_ExperteLog) == 0)
            {
                // FileSystemWatcher raises its events on a thread-pool thread because no
                // SynchronizingObject is set, so OnNewMsg handlers run off the UI thread on this
                // path.
                OpenTransferLog(_ProjectLog);
                OpenPluginLog(_PluginLog);
            }
        }
        // **********************************************************
        // 
        // **********************************************************
        public void WatchProject(string _path)
        {
            try
            {
                // Stops events from the previous folder while the stored paths are being replaced.
                _WatchLog.EnableRaisingEvents = false;
                // Example: _path "C:\proj" gives C:\proj\quadconfig\transfer\transfer.log,
                // C:\proj\quadconfig\plugins\error.log and C:\proj\quadconfig\experte\error.log.
                string path = Path.Combine(_path, "quadconfig");
                string pathTransfer = Path.Combine(path, "transfer");
                string pathPlugins = Path.Combine(path, "plugins");
                string pathExperte = Path.Combine(path, "experte");
                _ProjectLog = Path.Combine(pathTransfer, "transfer.log");
                _PluginLog = Path.Combine(pathPlugins, "error.log");
                _ExperteLog = Path.Combine(pathExperte, "error.log");

                // Existing entries are reported right away; a missing file is skipped without any
                // message.
                OpenTransferLog( _ProjectLog );
                OpenPluginLog(_PluginLog);

                // FileSystemWatcher.Path rejects a directory that does not exist, so the folder is
                // created before it is assigned.
                if (Directory.Exists(pathExperte) == false)
                {
                    Directory.CreateDirectory(pathExperte);
                }

                _WatchLog.Path = pathExperte;
                _WatchLog.Filter = "error.log";
                _WatchLog.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                // Any failure is logged; if it happens before the last step, the watcher stays
                // disabled.
                CLog.Error.Log(ex);
            }
        }
        // **********************************************************
        // 
        // **********************************************************
        private void OpenPluginLog(string _path)
        {
            // A missing file yields no messages and no error entry.
            if (File.Exists(_path) == false)
            {
                return;
            }
            try
            {
                XmlReader xr = XmlReader.Create(_path);
                try
                {
                    while (xr.Read())
                    {
                        // Only "error" elements produce items, at any nesting depth; all other
                        // nodes are skipped.
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "error":
                                {
                                    CTransferLogItem item = new CTransferLogItem();
                                    // TryParse already leaves 0 on failure, so id="abc" ends as 0,
                                    // and a missing id keeps the default 0.
                                    if (xr.GetAttribute("id") != null &&
                                        int.TryParse(xr.GetAttribute("id"), out item.ID) == false)
                                    {
                                        item.ID = 0;
                                    }
                                    // A missing msg attribute leaves Type at 0, while a
                                    // non-numeric one such as msg="x" gives 1. Key and ItemType
                                    // stay empty for plugin entries.
                                    if (xr.GetAttribute("msg") != null &&
                                        int.TryParse(xr.GetAttribute("msg"), out item.Type) == false)
                                    {
                                        item.Type = 1;
                                    }
                                    if (xr.GetAttribute("text") != null)
                                    {
                                        item.Message = xr.GetAttribute("text");
                                    }
                                    if (OnNewMsg != null)
                                    {
                                        OnNewMsg(item);
                                    }
                                    break; 
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The reader is closed even when a callback throws; that exception then
                    // reaches the catch below, and reading stops at that entry.
                    xr.Close();
                }
            }
            catch (Exception e)
            {
                CLog.Error.Log("#error.transfer.log", e);
            }
        }
        // **********************************************************
        // 
        // **********************************************************
        private void OpenTransferLog(string _path)
        {
            if (File.Exists(_path) == false)
            {
                return;
            }
            try
            {
                // True between the start and end of a state element, so that only text inside it
                // is parsed as the transfer state.
                bool fstate = false;
                XmlReader xr = XmlReader.Create(_path);
                try
                {
                    while (xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "state":
                                    {
                                        fstate = true;
                                        break;
                                    }
                                case "msg":
                                    {
                                        CTransferLogItem item = new CTransferLogItem();

                                        if (xr.GetAttribute("id") != null &&
                                            int.TryParse(xr.GetAttribute("id"), out item.ID) == false)
                                        {
                                            item.ID = 0;
                                        }
                                        if (xr.GetAttribute("type") != null &&
                                            int.TryParse(xr.GetAttribute("type"), out item.Type) == false)
                                        {
                                            item.Type = 0;
                                        }
                                        // GetAttribute returns null for a missing attribute, so
                                        // Key and ItemType can become null here and replace the
                                        // empty-string defaults.
                                        item.Key = xr.GetAttribute("key");
                                        item.ItemType = xr.GetAttribute("itemtype");
                                        // The message text is built only when a key is present;
                                        // otherwise it is "?".
                                        if (item.Key != null && item.Key.Length > 0)
                                        {
                                            string name = "";
                                            // Only positive IDs are looked up; when no item is
                                            // found or the ID is 0, the name inserted into the
                                            // message is empty.
                                            if (item.ID > 0)
                                            {
                                                CMetaObject mo = CHsProject.Project.GetItemByID(item.ID, false);
                                                if (mo != null)
                                                {
                                                    name = mo.ToString();
                                                }
                                            }
                                            // The translated text is used as a format string with
                                            // the item name as {0}. Example: key "saved" and ID 12
                                            // look up "#transfer.saved"; a translation "{0} saved"
                                            // with an item showing as "Lamp" gives "Lamp saved". A
                                            // translation that uses {1} makes string.Format throw,
                                            // and reading ends in the catch below.
                                            string m = CTranslate.Lng.Translate("#transfer." + item.Key);
                                            item.Message = string.Format(m, name);
                                        }
                                        else
                                        {
                                            item.Message = "?";
                                        }
                                        if (OnNewMsg != null)
                                        {
                                            OnNewMsg(item);
                                        }
                                        break;
                                    }
                            }
                        }
                        else if (xr.NodeType == XmlNodeType.Text)
                        {
                            // Text outside a state element is ignored; with several state
                            // elements, the last number read wins.
                            if (fstate)
                            {
                                if (int.TryParse(xr.Value, out _TransferState) == false)
                                {
                                    _TransferState = 0;
                                }
                            }
                        }
                        else if (xr.NodeType == XmlNodeType.EndElement)
                        {
                            // The name is lowercased first, so both </state> and </State> clear
                            // the flag.
                            if (xr.Name.ToLower().CompareTo("state") == 0)
                            {
                                fstate = false;
                            }
                        }
                    }
                }
                 finally
                {
                    if (xr != null)
                    {
                        xr.Close();
                    }
                }
            }
            catch (Exception e)
            {
                CLog.Error.Log("#error.transfer.log", e);
            }
        }
    }
}
