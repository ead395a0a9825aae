/*
 * Holds one main-menu entry of the client configuration and moves it between the property grid,
 * the XML file and the object tree. CreateGrid builds one grid row per property and hides the rows
 * that the current list, set and URL selectors make irrelevant. ChangeGrid repeats those
 * visibility rules by row id after an edit, so the ids in both must stay equal. LoadFromXml and
 * CreateGrid pick entries out of the selector arrays that InitInstance fills. Links to rooms,
 * functions, plug-ins and the bus object are stored as ids on load and turned into objects by
 * RefreshLinks, and GetAllLinks gives the same six links to resolving, freeing, listing and,
 * through GetGridLink, to drag-and-drop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using VisualHint.SmartPropertyGrid;

using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;

namespace de.welvavia.config_net.data
{
    /// <summary>
    /// An entry of the client's main menu, saved as a "menu" element in "menues": two text lines
    /// and an image, and what a touch does: open a list (all rooms, a room or a function), show up
    /// to three plug-ins, set or toggle a bus object, or open a browser. CQuadMyTouchItem reuses
    /// these fields for its buttons.
    /// </summary>
    public class CQuadMenu : CQuadUseGIPC
    {
        /// <summary>
        /// Type number of this class; other classes' DataType constants are what the links below
        /// are given to say which kind of object they may point at, as CQuadRoom.DataType for Room.
        /// </summary>
        public const int DataType = 999008;

        /// <summary>
        /// Choices of the grid lists, filled in InitInstance; a selection always points into the
        /// object's own list. List 0 none, 1 all rooms, 2 a room, 3 a function; set 0 none, 1 set,
        /// 2 toggle; URL mode 0 none, 1 one page, 2 five pages.
        /// </summary>
        protected CGridComboBoxItem[] _ListTypes = new CGridComboBoxItem[4];
        protected CGridComboBoxItem[] _SetTypes = new CGridComboBoxItem[3];
        protected CGridComboBoxItem[] _URLModes = new CGridComboBoxItem[3];

        /// <summary>
        /// The image and its category; InitInstance sets the category to "menu", and LoadFromXml
        /// replaces it only when the element carries an "imgc" attribute.
        /// </summary>
        protected CQuadMenuImage _Image = new CQuadMenuImage();
        /// <summary>
        /// User groups are kept as a numeric mask: LoadFromXml reads "usergrps" with parseInt64,
        /// and SaveToXml writes GetMask() back as text.
        /// </summary>
        protected CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();
        /// <summary>
        /// Start as empty strings, but LoadFromXml assigns GetAttribute results directly, and
        /// XmlReader returns null for a missing attribute, so a file without "line1" or "line2"
        /// leaves null here; the same holds for the six URLs.
        /// </summary>
        protected string _Line1 = string.Empty;
        protected string _Line2 = string.Empty;

        /// <summary>
        /// Null until InitInstance or LoadFromXml picks an entry; CreateGrid, ChangeGrid and
        /// SaveToXml all read a null selector as type 0.
        /// </summary>
        protected CGridComboBoxItem _ListType = null;
        /// <summary>
        /// Null until the matching property is first read; the methods below go through the
        /// properties, not these fields, so they always get a link object.
        /// </summary>
        protected CObjectLink _Room = null;
        protected CObjectLink _Function = null;

        protected CObjectLink _Plugin1 = null;
        protected CObjectLink _Plugin2 = null;
        protected CObjectLink _Plugin3 = null;
        /// <summary>
        /// Positions of the three plug-ins, written as pos1 to pos3; any int is accepted, and
        /// nothing here checks a range.
        /// </summary>
        protected int _Plugin1Pos = 0;
        protected int _Plugin2Pos = 0;
        protected int _Plugin3Pos = 0;

        protected CGridComboBoxItem _SetType = null;
        protected CObjectLink _Cobject = null;
        /// <summary>
        /// Written as "val" whatever SetType holds; the grid shows its row only for set types 1 and
        /// 2.
        /// </summary>
        protected double _SetValue = 0;

        protected CGridComboBoxItem _URLMode = null;
        /// <summary>
        /// Url0 is the single page of URL mode 1; Url1 to Url5 are the five pages of mode 2,
        /// matching the rows CreateGrid shows.
        /// </summary>
        protected string _Url0 = string.Empty;
        protected string _Url1 = string.Empty;
        protected string _Url2 = string.Empty;
        protected string _Url3 = string.Empty;
        protected string _Url4 = string.Empty;
        protected string _Url5 = string.Empty;
        /// <summary>
        /// Written as "sb"; its row is visible in both URL modes.
        /// </summary>
        protected bool _Scrollbars = false;

        public CQuadMenu()
            : base()
        {
        }

        /// <summary>
        /// Builds the menu grid; the ids 41, 42, 52, 53, 61 and 65 to 70 are shown or hidden again
        /// by ChangeGrid, and 33, 35, 37, 41, 42 and 52 take drops of their objects.
        /// </summary>
        public static void CreateGrid(CQuadMenu _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            // Without a grid nothing is built and the object is left as it is.
            if (_grid == null) return;

            // Rebuilding starts from an empty grid, so calling CreateGrid again for another object
            // leaves no rows of the previous one.
            _grid.ClearGrid();
            PropertyEnumerator properties;
            // Root categories are appended in the order main, list, plug-in, set value, browser;
            // their ids 1, 4, 3, 5, 6 do not follow that order, and rows are later found only by
            // their own ids.
            PropertyEnumerator category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            // Every row takes the same three steps: append it bound to _obj and a property name,
            // pick its editor, and register that name for multiselect with _col; the name strings
            // must match the public properties below, since the grid is given only the object and
            // the name.
            properties = _grid.AppendProperty(category, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Caption");

            properties = _grid.AppendProperty(category, 11, CTranslate.Lng.Translate("#qmenu.line1"), _obj, "Line1", CTranslate.Help.Translate("#qmenu.line1"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Line1");

            properties = _grid.AppendProperty(category, 12, CTranslate.Lng.Translate("#qmenu.line2"), _obj, "Line2", CTranslate.Help.Translate("#qmenu.line2"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Line2");

            properties = _grid.AppendProperty(category, 13, CTranslate.Lng.Translate("#qmenu.image"), _obj, "Image", CTranslate.Help.Translate("#qmenu.image"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Image");

            properties = _grid.AppendProperty(category, 15, CTranslate.Lng.Translate("#qmenu.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qmenu.usergrp"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Groups");

            // Both display strings are empty, so the checkbox shows no text beside either state.
            properties = _grid.AppendProperty(category, 18, CTranslate.Lng.Translate("#qdevice.gipc"), _obj, "GIPC", CTranslate.Help.Translate("#qdevice.gipc"),
                new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
            _grid.InitCheckbox(properties);
            _grid.InitMultiselect(properties, _col, "GIPC");

            PropertyEnumerator category2 = _grid.AppendRootCategory(4, CTranslate.Lng.Translate("#qmenu.list"));
            // The selector is read before its rows are added, so they start with the right
            // visibility; a null selector counts as 0 and hides both the room and the function
            // row.
            int listType = 0;
            if (_obj.ListType != null) listType = _obj.ListType.Type;

            // The list offers this object's own _ListTypes entries, which is why a selection
            // always points into that array.
            properties = _grid.AppendProperty(category2, 43, CTranslate.Lng.Translate("#qmenu.roomtype"), _obj, "ListType", CTranslate.Help.Translate("#qmenu.roomtype"),
                new PropertyValueDisplayedAsAttribute(false, _obj._ListTypes));
            _grid.InitList(properties);
            _grid.InitMultiselect(properties, _col, "ListType");

            properties = _grid.AppendProperty(category2, 41, CTranslate.Lng.Translate("#qmenu.room"), _obj, "Room", CTranslate.Help.Translate("#qmenu.room"));
            _grid.InitButton(properties, true);
            _grid.InitMultiselect(properties, _col, "Room");
            // Example: list type 2 (a room) shows row 41 and hides row 42; type 1 (all rooms)
            // hides both, as it needs no target.
            _grid.ShowProperty(properties, (listType == 2));

            properties = _grid.AppendProperty(category2, 42, CTranslate.Lng.Translate("#qmenu.function"), _obj, "Function", CTranslate.Help.Translate("#qmenu.function"));
            _grid.InitButton(properties, true);
            _grid.InitMultiselect(properties, _col, "Function");
            _grid.ShowProperty(properties, (listType == 3));

            PropertyEnumerator category3 = _grid.AppendRootCategory(3, CTranslate.Lng.Translate("#qmenu.plugin"));

            // Plug-in rows 33, 35 and 37 take drops through GetGridLink; their position rows 34,
            // 36 and 38 are never hidden.
            properties = _grid.AppendProperty(category3, 33, CTranslate.Lng.Translate("#qmenu.plugin1"), _obj, "Plugin1", CTranslate.Help.Translate("#qmenu.plugin1"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Plugin1");

            properties = _grid.AppendProperty(category3, 34, CTranslate.Lng.Translate("#qmenu.plugin1pos"), _obj, "Plugin1Pos", CTranslate.Help.Translate("#qmenu.plugin1pos"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Plugin1Pos");

            properties = _grid.AppendProperty(category3, 35, CTranslate.Lng.Translate("#qmenu.plugin2"), _obj, "Plugin2", CTranslate.Help.Translate("#qmenu.plugin2"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Plugin2");

            properties = _grid.AppendProperty(category3, 36, CTranslate.Lng.Translate("#qmenu.plugin2pos"), _obj, "Plugin2Pos", CTranslate.Help.Translate("#qmenu.plugin2pos"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Plugin2Pos");

            properties = _grid.AppendProperty(category3, 37, CTranslate.Lng.Translate("#qmenu.plugin3"), _obj, "Plugin3", CTranslate.Help.Translate("#qmenu.plugin3"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Plugin3");

            properties = _grid.AppendProperty(category3, 38, CTranslate.Lng.Translate("#qmenu.plugin3pos"), _obj, "Plugin3Pos", CTranslate.Help.Translate("#qmenu.plugin3pos"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Plugin3Pos");

            PropertyEnumerator category4 = _grid.AppendRootCategory(5, CTranslate.Lng.Translate("#qmenu.setvalue"));
            // Same null rule as the list type: with no set type, rows 52 and 53 stay hidden.
            int setType = 0;
            if (_obj.SetType != null) setType = _obj.SetType.Type;

            properties = _grid.AppendProperty(category4, 51, CTranslate.Lng.Translate("#qmenu.settype"), _obj, "SetType", CTranslate.Help.Translate("#qmenu.settype"),
                new PropertyValueDisplayedAsAttribute(false, _obj._SetTypes));
            _grid.InitList(properties);
            _grid.InitMultiselect(properties, _col, "SetType");

            properties = _grid.AppendProperty(category4, 52, CTranslate.Lng.Translate("#qmenu.co"), _obj, "Cobject", CTranslate.Help.Translate("#qmenu.co"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Cobject");
            // Set (1) and toggle (2) both show the object and value rows, so switching between
            // them changes no visibility.
            _grid.ShowProperty(properties, (setType > 0));

            properties = _grid.AppendProperty(category4, 53, CTranslate.Lng.Translate("#qmenu.value"), _obj, "SetValue", CTranslate.Help.Translate("#qmenu.value"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "SetValue");
            _grid.ShowProperty(properties, (setType > 0));

            PropertyEnumerator category5 = _grid.AppendRootCategory(6, CTranslate.Lng.Translate("#qmenu.browser"));
            int urlMode = 0;
            if (_obj.URLMode != null) urlMode = _obj.URLMode.Type;

            properties = _grid.AppendProperty(category5, 60, CTranslate.Lng.Translate("#qbrowser.urlmode"), _obj, "URLMode", CTranslate.Help.Translate("#qbrowser.urlmode"),
                new PropertyValueDisplayedAsAttribute(false, _obj._URLModes));
            _grid.InitList(properties);
            _grid.InitMultiselect(properties, _col, "URLMode");

            // Both arrays run in parallel, index i giving the property name and its row id; the
            // ids skip 62 to 64, and ChangeGrid uses the same ids.
            string[] urls = new string[] { "Url0", "Url1", "Url2", "Url3", "Url4", "Url5" };
            int[] ids = new int[] { 61, 65, 66, 67, 68, 69 };
            for (int i = 0; i < urls.Length; i++)
            {
                // Example: i = 3 gives "Url3", the key "#qbrowser.url3" for label and help, and
                // row id 67.
                string key = "#qbrowser." + urls[i].ToLower();
                properties = _grid.AppendProperty(category5, ids[i], CTranslate.Lng.Translate(key), _obj, urls[i], CTranslate.Help.Translate(key));
                _grid.InitField(properties);
                _grid.InitMultiselect(properties, _col, urls[i]);
                // Url0 belongs to URL mode 1, Url1 to Url5 to mode 2.
                _grid.ShowProperty(properties, (i == 0) ? (urlMode == 1) : (urlMode == 2));
            }

            properties = _grid.AppendProperty(category5, 70, CTranslate.Lng.Translate("#qbrowser.scrollbar"), _obj, "Scrollbars", CTranslate.Help.Translate("#qbrowser.scrollbar"),
                new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
            _grid.InitCheckbox(properties);
            _grid.InitMultiselect(properties, _col, "Scrollbars");
            // The scrollbar option applies to both URL modes, so only mode 0 hides it.
            _grid.ShowProperty(properties, (urlMode > 0));
        }

        /// <summary>
        /// Applies the visibility rules of CreateGrid again after a value changed.
        /// </summary>
        public static void ChangeGrid(CQuadMenu _obj, CMyGrid _grid)
        {
            // EndUpdate sits in finally so the batch is closed even if a lookup or ShowProperty
            // throws, and the grid is not left in update mode.
            try
            {
                // All visibility changes below are batched between BeginUpdate and EndUpdate.
                _grid.BeginUpdate();

                // Rows are found again by the ids CreateGrid gave them; changing an id there but
                // not here would show or hide the wrong row.
                int listType = 0;
                if (_obj.ListType != null) listType = _obj.ListType.Type;
                _grid.ShowProperty(_grid.FindProperty(41), (listType == 2));
                _grid.ShowProperty(_grid.FindProperty(42), (listType == 3));

                int setType = 0;
                if (_obj.SetType != null) setType = _obj.SetType.Type;
                _grid.ShowProperty(_grid.FindProperty(52), (setType > 0));
                _grid.ShowProperty(_grid.FindProperty(53), (setType > 0));

                int urlMode = 0;
                if (_obj.URLMode != null) urlMode = _obj.URLMode.Type;
                // Example: switching URL mode from 1 to 2 hides row 61, shows rows 65 to 69 and
                // keeps row 70 visible.
                _grid.ShowProperty(_grid.FindProperty(61), (urlMode == 1));
                for (int id = 65; id <= 69; id++)
                {
                    _grid.ShowProperty(_grid.FindProperty(id), (urlMode == 2));
                }
                _grid.ShowProperty(_grid.FindProperty(70), (urlMode > 0));
            }
            finally
            {
                _grid.EndUpdate();
            }
        }

        /// <summary>
        /// Extends the context menu built by CreateBasePopup with the new-entry item and the move
        /// items; _obj may be the tree root, a folder or a menu entry, and each branch checks its
        /// type before using it.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _obj, ContextMenuStrip _cms, CCopyStructure _copy)
        {
            CreateBasePopup(_node, _obj, _cms, false, _copy);

            // The new item is changed only if the base popup added it.
            if (_cms.Items.ContainsKey("miNew1"))
            {
                _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qmenu.miNew");
                // New menu entries can be created only on the tree root or a folder, not on an
                // entry itself.
                _cms.Items["miNew1"].Enabled = _obj is CTreeRoot || _obj is CFolder;
                _cms.Items["miNew1"].Visible = true;
            }

            // The menu keeps the order the user gives it.
            if (_obj is CQuadMenu && (_obj as CQuadMenu).Node != null)
            {
                // Example: the first entry under its parent has no PrevNode, so Move up is shown
                // but disabled; the last one gets Move down disabled.
                _cms.Items["miMoveUp"].Visible = true;
                _cms.Items["miMoveUp"].Enabled = (_obj as CQuadMenu).Node.PrevNode != null;
                _cms.Items["miMoveDown"].Visible = true;
                _cms.Items["miMoveDown"].Enabled = (_obj as CQuadMenu).Node.NextNode != null;
            }

            // Always reports true; nothing here decides against showing the menu.
            return true;
        }

        #region Properties
        /// <summary>
        /// The grid binds to these properties by the names used in CreateGrid, so renaming one
        /// detaches its row.
        /// </summary>
        public CQuadMenuImage Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        public CQuadUserGroupSelector Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        public string Line1
        {
            get { return _Line1; }
            set { _Line1 = value; }
        }

        public string Line2
        {
            get { return _Line2; }
            set { _Line2 = value; }
        }

        public CGridComboBoxItem ListType
        {
            get { return _ListType; }
            set { _ListType = value; }
        }

        /// <summary>
        /// The links are made on first read, so loading, saving and resolving never meet a null
        /// link.
        /// </summary>
        public CObjectLink Room
        {
            get
            {
                if (_Room == null) _Room = new CObjectLink(this, CQuadRoom.DataType, "isRoom");
                return _Room;
            }
            set { _Room = value; }
        }

        public CObjectLink Function
        {
            get
            {
                // Function and plug-in links get only a type; Room and Cobject are also given a
                // filter string.
                if (_Function == null) _Function = new CObjectLink(this, CQuadFunction.DataType);
                return _Function;
            }
            set { _Function = value; }
        }

        public CObjectLink Plugin1
        {
            get
            {
                if (_Plugin1 == null) _Plugin1 = new CObjectLink(this, CQuadPlugin.DataType);
                return _Plugin1;
            }
            set { _Plugin1 = value; }
        }

        public CObjectLink Plugin2
        {
            get
            {
                if (_Plugin2 == null) _Plugin2 = new CObjectLink(this, CQuadPlugin.DataType);
                return _Plugin2;
            }
            set { _Plugin2 = value; }
        }

        public CObjectLink Plugin3
        {
            get
            {
                if (_Plugin3 == null) _Plugin3 = new CObjectLink(this, CQuadPlugin.DataType);
                return _Plugin3;
            }
            set { _Plugin3 = value; }
        }

        public int Plugin1Pos
        {
            get { return _Plugin1Pos; }
            set { _Plugin1Pos = value; }
        }

        public int Plugin2Pos
        {
            get { return _Plugin2Pos; }
            set { _Plugin2Pos = value; }
        }

        public int Plugin3Pos
        {
            get { return _Plugin3Pos; }
            set { _Plugin3Pos = value; }
        }

        public CGridComboBoxItem SetType
        {
            get { return _SetType; }
            set { _SetType = value; }
        }

        /// <summary>
        /// The bus object that is set or toggled; numeric objects only, as for the header.
        /// </summary>
        public CObjectLink Cobject
        {
            get
            {
                if (_Cobject == null) _Cobject = new CObjectLink(this, new int[] { CHsCobjectEIB.DataType, CHsCobjectInternal.DataType }, "isNum");
                return _Cobject;
            }
            set { _Cobject = value; }
        }

        public double SetValue
        {
            get { return _SetValue; }
            set { _SetValue = value; }
        }

        public CGridComboBoxItem URLMode
        {
            get { return _URLMode; }
            set { _URLMode = value; }
        }

        public string Url0
        {
            get { return _Url0; }
            set { _Url0 = value; }
        }

        public string Url1
        {
            get { return _Url1; }
            set { _Url1 = value; }
        }

        public string Url2
        {
            get { return _Url2; }
            set { _Url2 = value; }
        }

        public string Url3
        {
            get { return _Url3; }
            set { _Url3 = value; }
        }

        public string Url4
        {
            get { return _Url4; }
            set { _Url4 = value; }
        }

        public string Url5
        {
            get { return _Url5; }
            set { _Url5 = value; }
        }

        public bool Scrollbars
        {
            get { return _Scrollbars; }
            set { _Scrollbars = value; }
        }
        #endregion

        /// <summary>
        /// Fills the choices and sets every selector to its first entry, so the grid and SaveToXml
        /// always have a value.
        /// </summary>
        public override void InitInstance()
        {
            // The base is set up first, then this class's own values.
            base.InitInstance();
            // Default image category; LoadFromXml keeps it when "imgc" is absent.
            _Image.SetCategorie("menu");

            // Each entry pairs the stored type number with a translated text; the number is what
            // SaveToXml writes and what LoadFromXml looks up, while the text follows the language
            // active when this runs.
            _ListTypes[0] = new CGridComboBoxItem(0, CTranslate.Lng.Translate("#qmenu.list0"));
            _ListTypes[1] = new CGridComboBoxItem(1, CTranslate.Lng.Translate("#qmenu.list1"));
            _ListTypes[2] = new CGridComboBoxItem(2, CTranslate.Lng.Translate("#qmenu.list2"));
            _ListTypes[3] = new CGridComboBoxItem(3, CTranslate.Lng.Translate("#qmenu.list3"));

            _SetTypes[0] = new CGridComboBoxItem(0, CTranslate.Lng.Translate("#qmenu.settype0"));
            _SetTypes[1] = new CGridComboBoxItem(1, CTranslate.Lng.Translate("#qmenu.settype1"));
            _SetTypes[2] = new CGridComboBoxItem(2, CTranslate.Lng.Translate("#qmenu.settype2"));

            _URLModes[0] = new CGridComboBoxItem(0, CTranslate.Lng.Translate("#qmenu.urlmode0"));
            _URLModes[1] = new CGridComboBoxItem(1, CTranslate.Lng.Translate("#qbrowser.mode1"));
            _URLModes[2] = new CGridComboBoxItem(2, CTranslate.Lng.Translate("#qbrowser.mode2"));

            // Example: a new entry starts with list type 0, set type 0 and URL mode 0, so
            // CreateGrid hides rows 41, 42, 52, 53 and 61 to 70.
            ListType = _ListTypes[0];
            SetType = _SetTypes[0];
            URLMode = _URLModes[0];
        }

        /// <summary>
        /// Reads the attributes written by SaveToXml; links keep only their id until RefreshLinks.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            // Writes _ID directly rather than through a setter; parseInt gets the raw attribute
            // text.
            _ID = parseInt(_xml.GetAttribute("id"));
            // Path and caption come from the attributes SaveToXml writes from ShortPath and
            // _Caption.
            SetFullPath(_xml.GetAttribute("path"), _xml.GetAttribute("caption"));
            _Line1 = _xml.GetAttribute("line1");
            _Line2 = _xml.GetAttribute("line2");
            // Only an explicit category replaces the current one, so elements without "imgc" keep
            // the one InitInstance set.
            string c = _xml.GetAttribute("imgc");
            if (c != null)
            {
                _Image.SetCategorie(c);
            }
            _Image.SetImage(_xml.GetAttribute("img"));
            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));
            // A missing "gipc" leaves the current value instead of passing null to parseBool.
            if (_xml.GetAttribute("gipc") != null)
                _GIPC = parseBool(_xml.GetAttribute("gipc"));

            // The stored type number is looked up in this object's own _ListTypes, so the selector
            // points into its own array as the grid expects.
            _ListType = CGridComboBoxItem.GetListType(_ListTypes, parseInt(_xml.GetAttribute("list")), 0);
            // The properties create the links if needed; only the id is stored here, and
            // RefreshLinks later resolves each id to an object.
            Room.SetID(parseInt(_xml.GetAttribute("room")));
            Function.SetID(parseInt(_xml.GetAttribute("function")));

            Plugin1.SetID(parseInt(_xml.GetAttribute("plugin1")));
            Plugin2.SetID(parseInt(_xml.GetAttribute("plugin2")));
            Plugin3.SetID(parseInt(_xml.GetAttribute("plugin3")));
            _Plugin1Pos = parseInt(_xml.GetAttribute("pos1"));
            _Plugin2Pos = parseInt(_xml.GetAttribute("pos2"));
            _Plugin3Pos = parseInt(_xml.GetAttribute("pos3"));

            _SetType = CGridComboBoxItem.GetListType(_SetTypes, parseInt(_xml.GetAttribute("op")), 0);
            Cobject.SetID(parseInt(_xml.GetAttribute("co")));
            _SetValue = parseDouble(_xml.GetAttribute("val"));

            _URLMode = CGridComboBoxItem.GetListType(_URLModes, parseInt(_xml.GetAttribute("urlmode")), 0);
            _Url0 = _xml.GetAttribute("url0");
            _Url1 = _xml.GetAttribute("url1");
            _Url2 = _xml.GetAttribute("url2");
            _Url3 = _xml.GetAttribute("url3");
            _Url4 = _xml.GetAttribute("url4");
            _Url5 = _xml.GetAttribute("url5");
            // Unlike "gipc", "sb" is parsed whether it is present or not.
            _Scrollbars = parseBool(_xml.GetAttribute("sb"));
        }

        /// <summary>
        /// Writes the attributes the converter reads for a menu entry; null selectors as "0".
        /// </summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            // Each entry becomes one "menu" element; the attribute names here and in LoadFromXml
            // must stay the same.
            _xml.WriteStartElement("menu");

            // ID is read through the public property, while LoadFromXml wrote _ID.
            _xml.WriteAttributeString("id", ID.ToString());
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("path", ShortPath);
            _xml.WriteAttributeString("line1", _Line1);
            _xml.WriteAttributeString("line2", _Line2);
            // The image is saved as two attributes, file and category, which LoadFromXml reads
            // back category first.
            _xml.WriteAttributeString("img", Image.GetFile());
            _xml.WriteAttributeString("imgc", Image.Categorie);
            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());
            // bool.ToString writes "True" or "False"; "sb" is written the same way.
            _xml.WriteAttributeString("gipc", _GIPC.ToString());

            // Example: a room list writes list="2", and a null selector writes "0", the same type
            // InitInstance gives a new entry.
            _xml.WriteAttributeString("list", (_ListType != null) ? _ListType.Type.ToString() : "0");
            // Every link is written through GetStringID, whether it has been resolved or not.
            _xml.WriteAttributeString("room", Room.GetStringID());
            _xml.WriteAttributeString("function", Function.GetStringID());

            _xml.WriteAttributeString("plugin1", Plugin1.GetStringID());
            _xml.WriteAttributeString("pos1", _Plugin1Pos.ToString());
            _xml.WriteAttributeString("plugin2", Plugin2.GetStringID());
            _xml.WriteAttributeString("pos2", _Plugin2Pos.ToString());
            _xml.WriteAttributeString("plugin3", Plugin3.GetStringID());
            _xml.WriteAttributeString("pos3", _Plugin3Pos.ToString());

            _xml.WriteAttributeString("op", (_SetType != null) ? _SetType.Type.ToString() : "0");
            _xml.WriteAttributeString("co", Cobject.GetStringID());
            _xml.WriteAttributeString("val", _SetValue.ToString());

            _xml.WriteAttributeString("urlmode", (_URLMode != null) ? _URLMode.Type.ToString() : "0");
            _xml.WriteAttributeString("url0", _Url0);
            _xml.WriteAttributeString("url1", _Url1);
            _xml.WriteAttributeString("url2", _Url2);
            _xml.WriteAttributeString("url3", _Url3);
            _xml.WriteAttributeString("url4", _Url4);
            _xml.WriteAttributeString("url5", _Url5);
            _xml.WriteAttributeString("sb", _Scrollbars.ToString());

            _xml.WriteEndElement(); //menu
        }

        /// <summary>
        /// The links of an entry (and of a MyTouch button) in one list, as the grid rows show them.
        /// </summary>
        private CObjectLink[] GetAllLinks()
        {
            // Each call reads the properties, so missing links are created here; the array is new
            // for each call and holds six links in the order Room, Function, Plugin1 to Plugin3,
            // Cobject.
            return new CObjectLink[] { Room, Function, Plugin1, Plugin2, Plugin3, Cobject };
        }

        public override void RefreshLinks()
        {
            // Resolves every one of the six links from the ids set by LoadFromXml.
            foreach (CObjectLink link in GetAllLinks())
            {
                link.Resolve();
            }
        }

        public override void Free(bool _followLinks)
        {
            // The base object is freed first, then every link; _followLinks is passed only to the
            // base.
            base.Free(_followLinks);
            foreach (CObjectLink link in GetAllLinks())
            {
                link.Free();
            }
        }

        public override void GetLinks(ref List<CObjectLink> _lst)
        {
            // Appends the six links to the caller's list without clearing it, so several objects
            // can collect into one list.
            _lst.AddRange(GetAllLinks());
        }

        /// <summary>
        /// The link of a grid row (41 room, 42 function, 33/35/37 plug-ins, 52 bus object), or null.
        /// </summary>
        private CObjectLink GetGridLink(int _fieldID)
        {
            // The ids are grid rows from CreateGrid; any other row, such as 43 or 34, gives null
            // and so no drop.
            switch (_fieldID)
            {
                case 41: return Room;
                case 42: return Function;
                case 33: return Plugin1;
                case 35: return Plugin2;
                case 37: return Plugin3;
                case 52: return Cobject;
            }
            return null;
        }

        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // Only drops onto grid rows are considered; any other destination is refused without
            // asking a link.
            CObjectLink link = (_dest == DropDestination.Grid) ? GetGridLink(_fieldID) : null;
            return (link != null) && link.CanDrop(_obj);
        }

        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            // CanDrop is checked again here, so a drop on a wrong row or of an unsuitable object
            // changes nothing and returns null.
            if (CanDrop(_obj, _dest, _fieldID))
            {
                // The dropped object becomes the link's destination at once, with no later
                // RefreshLinks needed.
                GetGridLink(_fieldID).Resolve(_obj);
                // Success is reported as a boxed true.
                return (true);
            }
            return (null);
        }

        /// <summary>
        /// The copy gets its own selectors and links, pointing at the same objects.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadMenu obj = new CQuadMenu();
            obj.ImportBaseFrom(this, _newID);
            // Path and caption are copied; the id is the new one already given to ImportBaseFrom.
            obj.SetFullPath(ShortPath, _Caption);
            obj._Line1 = _Line1;
            obj._Line2 = _Line2;
            obj._Image.SetCategorie(_Image.Categorie);
            // The category is copied first, then the image by its xaml file.
            obj._Image.SetImage(_Image.GetXamlFile());
            obj._Groups.SetMask(Groups.GetMask());
            obj._GIPC = _GIPC;

            // The copy's selector is taken from the copy's own arrays and is not shared with the
            // original.
            obj._ListType = CGridComboBoxItem.MyClone(obj._ListTypes, _ListType);
            // Only resolved links are copied: a link holding an id but no Destination yet stays
            // empty on the copy.
            if (Room.Destination != null) obj.Room.Resolve(Room.Destination);
            if (Function.Destination != null) obj.Function.Resolve(Function.Destination);

            if (Plugin1.Destination != null) obj.Plugin1.Resolve(Plugin1.Destination);
            if (Plugin2.Destination != null) obj.Plugin2.Resolve(Plugin2.Destination);
            if (Plugin3.Destination != null) obj.Plugin3.Resolve(Plugin3.Destination);
            obj._Plugin1Pos = _Plugin1Pos;
            obj._Plugin2Pos = _Plugin2Pos;
            obj._Plugin3Pos = _Plugin3Pos;

            obj._SetType = CGridComboBoxItem.MyClone(obj._SetTypes, _SetType);
            if (Cobject.Destination != null) obj.Cobject.Resolve(Cobject.Destination);
            obj._SetValue = _SetValue;

            obj._URLMode = CGridComboBoxItem.MyClone(obj._URLModes, _URLMode);
            obj._Url0 = _Url0;
            obj._Url1 = _Url1;
            obj._Url2 = _Url2;
            obj._Url3 = _Url3;
            obj._Url4 = _Url4;
            obj._Url5 = _Url5;
            obj._Scrollbars = _Scrollbars;

            return obj;
        }

        // --- PreviewInterface ---
        public override bool HasPreview()
        {
            // A menu entry always offers a preview.
            return true;
        }

        /// <summary>
        /// Shows the preview of the chosen image.
        /// </summary>
        public override void ShowPreview(object o)
        {
            // The image's preview file is passed to the inherited two-argument overload.
            ShowPreview(o, _Image.GetPreviewFile());
        }
    }
}
