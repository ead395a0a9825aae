/*
 * Models a touch-button container and its button items for a configuration tree that is edited in
 * a property grid and stored as XML. The container's mode decides how many items it holds, one or
 * four. Changing the mode through the Buttons setter deletes the existing items and creates new
 * ones through the project factory. Each new item is linked to a TreeNode in both directions.
 * AddChild picks each item's image category from the current mode. InitInstance must fill the
 * combo-box arrays before the grid, XML loading or cloning look up entries in them.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using VisualHint.SmartPropertyGrid;
using System.Drawing;
using System.IO;

using de.welvavia.config_net.data;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;
using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_net.data
{
    /// <summary>
    /// Container node whose children are CQuadMyTouchItem buttons. It is saved as a "mytouchbtns"
    /// element with the button elements nested inside it.
    /// </summary>
    public class CQuadMyTouch : CMetaObject
    {
        /// <summary>
        /// Type code that CQuadMyTouchItem.GetRootItemType returns for its container.
        /// </summary>
        public const int DataType = 999012;

        /// <summary>
        /// Holds the mode choices: index 0 has Type 0 (one button) and index 1 has Type 1 (four
        /// buttons). Both entries stay null until InitInstance runs.
        /// </summary>
        protected CGridComboBoxItem[] _ButtonTypes = new CGridComboBoxItem[2];
        /// <summary>
        /// Current mode. It is null until set, and SaveToXml and AddChild treat null the same as
        /// one-button mode.
        /// </summary>
        private CGridComboBoxItem _Buttons;
        private string _BgImage = string.Empty;

        /// <summary>
        /// User-group selection, stored in XML as a 64-bit mask under "usergrps".
        /// </summary>
        private CQuadUserGroupSelector _Groups = new CQuadUserGroupSelector();
        public CQuadMyTouch()
            : base()
        {
        }
        /// <summary>
        /// Fills the grid with one category of four rows: ids 10, 12, 13 and 14. Each row is also
        /// passed to InitMultiselect with the collection and the same property name.
        /// </summary>
        public static void CreateGrid(CQuadMyTouch _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            // With no grid there is nothing to build, so the grid is left unchanged.
            if (_grid == null) return;

            _grid.ClearGrid();
            PropertyEnumerator properties;
            PropertyEnumerator category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));


            properties = _grid.AppendProperty(category, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "Caption");

            // The mode row offers the entries of _ButtonTypes, so InitInstance must already have
            // filled that array.
            properties = _grid.AppendProperty(category, 12, CTranslate.Lng.Translate("#qmytouch.mode"), _obj, "Buttons", CTranslate.Help.Translate("#qmytouch.mode"),
                new PropertyValueDisplayedAsAttribute(false, _obj._ButtonTypes));
            _grid.InitList(properties);
            _grid.InitMultiselect(properties, _col, "Buttons");

            properties = _grid.AppendProperty(category, 13, CTranslate.Lng.Translate("#qmytouch.usergrp"), _obj, "Groups", CTranslate.Help.Translate("#qmenu.usergrp"));
            _grid.InitButton(properties);
            _grid.InitMultiselect(properties, _col, "Groups");

            properties = _grid.AppendProperty(category, 14, CTranslate.Lng.Translate("#qmytouch.imagebg"), _obj, "BgImage", CTranslate.Help.Translate("#qmenu.imagebg"));
            _grid.InitField(properties);
            _grid.InitMultiselect(properties, _col, "BgImage");
        }

        public static void ChangeGrid(CQuadMenu _obj, CMyGrid _grid)
        {
        }

        /// <summary>
        /// Builds the shared context menu and then relabels its "miNew1" entry. That entry is
        /// enabled only when the clicked object is the tree root or a folder. The method returns
        /// true in every case.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _obj, ContextMenuStrip _cms, CCopyStructure _copy)
        {
            CreateBasePopup(_node, _obj, _cms, false, _copy);

            if (_cms.Items.ContainsKey("miNew1"))
            {
                _cms.Items["miNew1"].Text = CTranslate.Lng.Translate("#qmytouch.miNew");
                _cms.Items["miNew1"].Enabled = _obj is CTreeRoot || _obj is CFolder;
                _cms.Items["miNew1"].Visible = true;
            }

            return true;
        }

        /// <summary>
        /// The setter stores the mode first, so AddChild inside AddButton already sees the new mode
        /// when it picks the image category. Example: switching to four buttons while one child
        /// node exists gives Type 1 and a count of 1, not 4. That clears the old button and adds
        /// buttons 1 to 4.
        /// </summary>
        public CGridComboBoxItem Buttons
        {
            get
            {
                return _Buttons;
            }
            set
            {
                _Buttons = value;

                // Without a node inside a tree view, as after LoadFromXml or MyClone, only the
                // field changes and no buttons are created.
                if (value != null && Node != null && Node.TreeView != null)
                {
                    // Repainting is suspended while nodes are removed and added. The finally block
                    // resumes it even if deleting or creating an item throws.
                    Node.TreeView.BeginUpdate();
                    try
                    {
                        // The node-count check means re-selecting the current mode keeps the
                        // existing buttons and their settings. A mode Type other than 0 or 1
                        // leaves the children untouched.
                        if (value.Type == 0 && Node.Nodes.Count != 1)
                        {
                            // ein Button
                            ClearButtons();
                            AddButton(Node, 1);
                        }
                        else if (value.Type == 1 && Node.Nodes.Count != 4)
                        {
                            // 4 Buttons
                            ClearButtons();
                            AddButton(Node, 1);
                            AddButton(Node, 2);
                            AddButton(Node, 3);
                            AddButton(Node, 4);
                        }
                    }
                    finally
                    {
                        Node.TreeView.EndUpdate();
                    }
                }
            }
        }

        public string BgImage
        {
            get
            {
                return _BgImage;
            }
            set
            {
                _BgImage = value;
            }
        }

        public CQuadUserGroupSelector Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                _Groups = value;
            }
        }

        /// <summary>
        /// Fills the two mode choices with translated captions after the base setup.
        /// </summary>
        public override void InitInstance()
        {
            base.InitInstance();


            _ButtonTypes[0] = new CGridComboBoxItem(0, CTranslate.Lng.Translate("#qmytouch.1button"));
            _ButtonTypes[1] = new CGridComboBoxItem(1, CTranslate.Lng.Translate("#qmytouch.4buttons"));
        }

        /// <summary>
        /// Reads only this element's attributes. The mode is written to the field directly,
        /// bypassing the setter, so loading never deletes or creates button nodes.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            SetFullPath(_xml.GetAttribute("path"), _xml.GetAttribute("caption"));

            // Looks up the saved "mode" number in _ButtonTypes, passing 0 as the final argument.
            _Buttons = CGridComboBoxItem.GetListType(_ButtonTypes, parseInt(_xml.GetAttribute("mode")), 0);

            _Groups.SetMask(parseInt64(_xml.GetAttribute("usergrps")));
            _BgImage = _xml.GetAttribute("bg");
        }

        /// <summary>
        /// Writes the container element and its attributes, then each child's own element, then
        /// closes the container. This nests the buttons inside "mytouchbtns".
        /// </summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("mytouchbtns");

            _xml.WriteAttributeString("id", ID.ToString());           
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("path", ShortPath);
            // A missing mode is written as "0", the one-button Type.
            if (_Buttons != null)
            {
                _xml.WriteAttributeString("mode", _Buttons.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("mode", "0");
            }

            _xml.WriteAttributeString("usergrps", _Groups.GetMask().ToString());
            _xml.WriteAttributeString("bg", _BgImage);

            for (int i = 0; i < Childs.Count; i++)
            {
                Childs[i].SaveToXml(_xml);
            }

            _xml.WriteEndElement(); //mytouchbtns
        }

        /// <summary>
        /// Accepts only CQuadMyTouchItem children; any other object is ignored without being added.
        /// Four-button mode gives an item the image category "mytouch4", and any other mode, null
        /// included, gives "mytouch1". This replaces the "mytouch" category that the item's
        /// InitInstance set.
        /// </summary>
        public override void AddChild(CMetaObject _obj)
        {
            if (_obj is CQuadMyTouchItem)
            {
                if (_Buttons != null && _Buttons.Type == 1)
                {
                    (_obj as CQuadMyTouchItem).Image.SetCategorie("mytouch4");
                }
                else
                {
                    (_obj as CQuadMyTouchItem).Image.SetCategorie("mytouch1");
                }

                base.AddChild(_obj);
            }
        }

        /// <summary>
        /// No extra work is needed after initialisation, so it reports success.
        /// </summary>
        public override bool AfterInit(object _tag)
        {
            return true;
        }

        /// <summary>
        /// A newly created container starts in one-button mode. Because this goes through the
        /// setter, one button is created if a tree node is already attached.
        /// </summary>
        public override void AfterCreate()
        {
            Buttons = _ButtonTypes[0];
        }

        /// <summary>
        /// Repeatedly takes the first child node until none remain. Each node tagged with a button
        /// item has that item deleted from the project (with false as the second argument) and
        /// removed from this container's children. The node's Tag is cleared before the node is
        /// removed. Node must be non-null; the Buttons setter checks that before calling.
        /// </summary>
        private void ClearButtons()
        {
            while (Node.Nodes.Count > 0)
            {
                TreeNode button = Node.Nodes[0];
                if (button != null && button.Tag != null && button.Tag is CQuadMyTouchItem)
                {
                    CHsProject.Project.Delete(button.Tag as CQuadMyTouchItem, false);
                    RemoveChild(button.Tag as CQuadMyTouchItem);
                    button.Tag = null;
                }

                // Runs for every node, tagged or not, so the loop always ends.
                Node.Nodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// Creates one button at position _idx and attaches it both as a child and as a tree node
        /// under _parent. If the factory returns null, nothing is added.
        /// </summary>
        private void AddButton(TreeNode _parent, int _idx)
        {
            // The direct cast throws InvalidCastException if the factory returns an object of
            // another type. A null result is handled by the check below.
            CQuadMyTouchItem mytouch = (CQuadMyTouchItem) CHsProject.Project.CreateItem(CQuadMyTouchItem.DataType, true);
            if (mytouch != null)
            {
                // The translated pattern receives the index as its first placeholder, giving
                // numbered default captions.
                string caption =  String.Format(CTranslate.Lng.Translate("#qmytouch.new_button"), _idx);
                mytouch.SetFullPath(null, caption);
                // Records this container's ID as the parent ID and sets the position before
                // ToNodeString, so the node label shows the number.
                mytouch.SetPID(ID);
                mytouch.Pos = _idx;

                AddChild(mytouch);

                TreeNode nd = _parent.Nodes.Add(mytouch.ToNodeString());
                nd.ImageKey = mytouch.GetIconKey();
                nd.SelectedImageKey = nd.ImageKey;
                nd.ToolTipText = mytouch.GetToolTipText();
                // The Tag lets ClearButtons find the item again. SetNode gives the item its node,
                // which AfterClone uses to reach the parent.
                nd.Tag = mytouch;
                mytouch.SetNode(nd);             
                _parent.Expand();
            }
        }

        /// <summary>
        /// Copies the base data under the new ID, then the path, caption, background and group
        /// mask. The mode is resolved against the clone's own _ButtonTypes. The mode is assigned to
        /// the field rather than through the setter, so cloning itself creates no buttons.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadMyTouch obj = new CQuadMyTouch();
            obj.ImportBaseFrom(this, _newID);
            obj.SetFullPath(ShortPath, _Caption);

            obj._BgImage = _BgImage;
            obj._Groups.SetMask(Groups.GetMask());
            
            obj._Buttons = CGridComboBoxItem.MyClone(obj._ButtonTypes, _Buttons);

            return obj;
        }

        // --- PreviewInterface ---
        public override bool HasPreview()
        {
            return true;
        }

        /// <summary>
        /// Works only on a PictureBox. It loads a fixed image from the images folder
        /// asynchronously, so the call returns before the picture appears. If the file does not
        /// exist, the picture is cleared.
        /// </summary>
        public override void ShowPreview(Object o)
        {
            if (o is PictureBox)
            {
                PictureBox image = o as PictureBox;
                string filename = Path.Combine(CConfig.ImagesPath, "folder\\qmytouch_item.png");

                if (filename != null && filename.Length > 0 && File.Exists(filename))
                {
                    image.LoadAsync(filename);
                }
                else
                {
                    image.Image = null;
                }
            }
        }

    }

    /// <summary>
    /// One touch button under a CQuadMyTouch. It inherits the menu-entry settings (list, plugins,
    /// set value and browser URLs) from CQuadMenu and adds a close flag and a position. It cannot
    /// be pasted onto or deleted directly, and its root item type is the container.
    /// </summary>
    public class CQuadMyTouchItem : CQuadMenu
    {
        /// <summary>
        /// Type code passed to CreateItem when the container creates buttons.
        /// </summary>
        public const int DataType = 999013;

        /// <summary>
        /// Close flag; defaults to true and is stored as "close".
        /// </summary>
        private bool _Close = true;
        /// <summary>
        /// Position shown in the node text. AddButton sets it to 1 through 4.
        /// </summary>
        private int _Pos = 1;

        public CQuadMyTouchItem()
            : base()
        {
        }

        /// <summary>
        /// Builds five categories. The visibility of dependent rows follows the current combo
        /// values. Row ids 41, 42, 52, 53, 61, 65–69 and 70 must match the ids that ChangeGrid
        /// looks up with FindProperty.
        /// </summary>
        public static void CreateGrid(CQuadMyTouchItem _obj, CMyGrid _grid)
        {
            if (_grid == null) return;

            _grid.ClearGrid();
            PropertyEnumerator properties;
            PropertyEnumerator category = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            properties = _grid.AppendProperty(category, 10, CTranslate.Lng.Translate("#qmenu.line1"), _obj, "Caption", CTranslate.Help.Translate("#qmenu.line1"));
            _grid.InitField(properties);

            properties = _grid.AppendProperty(category, 13, CTranslate.Lng.Translate("#qmenu.image"), _obj, "Image", CTranslate.Help.Translate("#qmenu.image"));
            _grid.InitButton(properties);

            properties = _grid.AppendProperty(category, 14, CTranslate.Lng.Translate("#qmytouch.close"), _obj, "Close", CTranslate.Help.Translate("#qmytouch.close"),
                new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
            _grid.InitCheckbox(properties);


            PropertyEnumerator category2 = _grid.AppendRootCategory(4, CTranslate.Lng.Translate("#qmenu.list"));
            // A null list type counts as 0, which hides both the room row and the function row.
            int listType = 0;
            if (_obj.ListType != null) listType = _obj.ListType.Type;

            properties = _grid.AppendProperty(category2, 43, CTranslate.Lng.Translate("#qmenu.roomtype"), _obj, "ListType", CTranslate.Help.Translate("#qmenu.roomtype"),
                new PropertyValueDisplayedAsAttribute(false, _obj._ListTypes));
            _grid.InitList(properties);

            properties = _grid.AppendProperty(category2, 41, CTranslate.Lng.Translate("#qmenu.room"), _obj, "Room", CTranslate.Help.Translate("#qmenu.room"));
            _grid.InitButton(properties, true);
            // The room row is visible only for list type 2, and the function row below only for
            // type 3.
            _grid.ShowProperty(properties, (listType == 2));

            properties = _grid.AppendProperty(category2, 42, CTranslate.Lng.Translate("#qmenu.function"), _obj, "Function", CTranslate.Help.Translate("#qmenu.function"));
            _grid.InitButton(properties, true);
            _grid.ShowProperty(properties, (listType == 3));

            PropertyEnumerator category3 = _grid.AppendRootCategory(3, CTranslate.Lng.Translate("#qmenu.plugin"));

            properties = _grid.AppendProperty(category3, 33, CTranslate.Lng.Translate("#qmenu.plugin1"), _obj, "Plugin1", CTranslate.Help.Translate("#qmenu.plugin1"));
            _grid.InitButton(properties);

            properties = _grid.AppendProperty(category3, 34, CTranslate.Lng.Translate("#qmenu.plugin1pos"), _obj, "Plugin1Pos", CTranslate.Help.Translate("#qmenu.plugin1pos"));
            _grid.InitField(properties);

            properties = _grid.AppendProperty(category3, 35, CTranslate.Lng.Translate("#qmenu.plugin2"), _obj, "Plugin2", CTranslate.Help.Translate("#qmenu.plugin2"));
            _grid.InitButton(properties);

            properties = _grid.AppendProperty(category3, 36, CTranslate.Lng.Translate("#qmenu.plugin2pos"), _obj, "Plugin2Pos", CTranslate.Help.Translate("#qmenu.plugin2pos"));
            _grid.InitField(properties);


            PropertyEnumerator category4 = _grid.AppendRootCategory(5, CTranslate.Lng.Translate("#qmenu.setvalue"));
            int setType = 0;
            if (_obj.SetType != null) setType = _obj.SetType.Type;

            properties = _grid.AppendProperty(category4, 51, CTranslate.Lng.Translate("#qmenu.settype"), _obj, "SetType", CTranslate.Lng.Translate("#qmenu.settype"),
                new PropertyValueDisplayedAsAttribute(false, _obj._SetTypes));
            _grid.InitList(properties);

            properties = _grid.AppendProperty(category4, 52, CTranslate.Lng.Translate("#qmenu.co"), _obj, "Cobject", CTranslate.Help.Translate("#qmenu.co"));
            _grid.InitButton(properties);
            // A set type of 0 hides both the object row and the value row.
            _grid.ShowProperty(properties, (setType > 0));

            properties = _grid.AppendProperty(category4, 53, CTranslate.Lng.Translate("#qmenu.value"), _obj, "SetValue", CTranslate.Help.Translate("#qmenu.value"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (setType > 0));


            PropertyEnumerator category5 = _grid.AppendRootCategory(6, CTranslate.Lng.Translate("#qmenu.browser"));
            // URL mode 1 shows Url0 alone, and mode 2 shows Url1 to Url5 and hides Url0. The
            // scrollbar row appears for any mode above 0, so mode 0 hides every browser row except
            // the mode selector.
            int urlMode = 0;
            if (_obj.URLMode != null) urlMode = _obj.URLMode.Type;

            properties = _grid.AppendProperty(category5, 60, CTranslate.Lng.Translate("#qbrowser.urlmode"), _obj, "URLMode", CTranslate.Help.Translate("#qbrowser.urlmode"),
                new PropertyValueDisplayedAsAttribute(false, _obj._URLModes));
            _grid.InitList(properties);

            properties = _grid.AppendProperty(category5, 61, CTranslate.Lng.Translate("#qbrowser.url0"), _obj, "Url0", CTranslate.Help.Translate("#qbrowser.url0"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 1));

            properties = _grid.AppendProperty(category5, 65, CTranslate.Lng.Translate("#qbrowser.url1"), _obj, "Url1", CTranslate.Help.Translate("#qbrowser.url1"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 2));

            properties = _grid.AppendProperty(category5, 66, CTranslate.Lng.Translate("#qbrowser.url2"), _obj, "Url2", CTranslate.Help.Translate("#qbrowser.url2"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 2));

            properties = _grid.AppendProperty(category5, 67, CTranslate.Lng.Translate("#qbrowser.url3"), _obj, "Url3", CTranslate.Help.Translate("#qbrowser.url3"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 2));

            properties = _grid.AppendProperty(category5, 68, CTranslate.Lng.Translate("#qbrowser.url4"), _obj, "Url4", CTranslate.Help.Translate("#qbrowser.url4"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 2));

            properties = _grid.AppendProperty(category5, 69, CTranslate.Lng.Translate("#qbrowser.url5"), _obj, "Url5", CTranslate.Help.Translate("#qbrowser.url5"));
            _grid.InitField(properties);
            _grid.ShowProperty(properties, (urlMode == 2));

            properties = _grid.AppendProperty(category5, 70, CTranslate.Lng.Translate("#qbrowser.scrollbar"), _obj, "Scrollbars", CTranslate.Help.Translate("#qbrowser.scrollbar"),
                new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
            _grid.InitCheckbox(properties);
            _grid.ShowProperty(properties, (urlMode > 0));
        }

        /// <summary>
        /// Reapplies the visibility rules of CreateGrid after a value changes, without rebuilding
        /// the grid. The finally block always pairs EndUpdate with the update started here.
        /// </summary>
        public static void ChangeGrid(CQuadMyTouchItem _obj, CMyGrid _grid)
        {
            try
            {
                _grid.BeginUpdate();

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
                _grid.ShowProperty(_grid.FindProperty(61), (urlMode == 1));
                _grid.ShowProperty(_grid.FindProperty(65), (urlMode == 2));
                _grid.ShowProperty(_grid.FindProperty(66), (urlMode == 2));
                _grid.ShowProperty(_grid.FindProperty(67), (urlMode == 2));
                _grid.ShowProperty(_grid.FindProperty(68), (urlMode == 2));
                _grid.ShowProperty(_grid.FindProperty(69), (urlMode == 2));
                _grid.ShowProperty(_grid.FindProperty(70), (urlMode > 0));
            }
            finally
            {
                _grid.EndUpdate();
            }
        }

        public bool Close
        {
            get
            {
                return _Close;
            }
            set
            {
                _Close = value;
            }
        }

        public int Pos
        {
            get
            {
                return _Pos;
            }
            set
            {
                _Pos = value;
            }
        }

        /// <summary>
        /// After the base setup, sets the image category to "mytouch" and selects the first entry
        /// of each combo list. The category is later replaced by AddChild or by a saved "imgc"
        /// value.
        /// </summary>
        public override void InitInstance()
        {
            base.InitInstance();
            _Image.SetCategorie("mytouch");

            SetType = _SetTypes[0];
            ListType = _ListTypes[0];
            URLMode = _URLModes[0];
        }

        /// <summary>
        /// Reads the attributes written by SaveToXml under the same names. The path is passed as
        /// null, so only the caption is set.
        /// </summary>
        public override void LoadFromXml(XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            SetFullPath(null, _xml.GetAttribute("caption"));
            string c = _xml.GetAttribute("imgc");
            // If "imgc" is absent, the category already set stays in place.
            if (c != null)
            {
                _Image.SetCategorie(c);
            }
            _Image.SetImage(_xml.GetAttribute("img"));
            _Pos = parseInt(_xml.GetAttribute("pos"));
            _Close = parseBool(_xml.GetAttribute("close"));

            _ListType = CGridComboBoxItem.GetListType(_ListTypes, parseInt(_xml.GetAttribute("list")), 0);
            // Only numeric IDs are restored into the existing reference objects; the reference
            // objects themselves are not replaced.
            Room.SetID(parseInt(_xml.GetAttribute("room")));
            Function.SetID(parseInt(_xml.GetAttribute("function")));

            Plugin1.SetID(parseInt(_xml.GetAttribute("plugin1")));
            Plugin2.SetID(parseInt(_xml.GetAttribute("plugin2")));
            _Plugin1Pos = parseInt(_xml.GetAttribute("pos1"));
            _Plugin2Pos = parseInt(_xml.GetAttribute("pos2"));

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
            _Scrollbars = parseBool(_xml.GetAttribute("sb"));
        }

        /// <summary>
        /// Writes a childless "mytouchbtn" element. A null combo value is written as "0", and
        /// booleans are written with bool.ToString, which gives "True" or "False".
        /// </summary>
        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("mytouchbtn");

            _xml.WriteAttributeString("id", ID.ToString());
            _xml.WriteAttributeString("caption", _Caption);
            _xml.WriteAttributeString("img", Image.GetFile());
            _xml.WriteAttributeString("imgc", Image.Categorie);
            _xml.WriteAttributeString("pos", _Pos.ToString());
            _xml.WriteAttributeString("close", _Close.ToString());

            if (_ListType != null)
            {
                _xml.WriteAttributeString("list", _ListType.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("list", "0");
            }
            _xml.WriteAttributeString("room", Room.GetStringID());
            _xml.WriteAttributeString("function", Function.GetStringID());

            _xml.WriteAttributeString("plugin1", Plugin1.GetStringID());
            _xml.WriteAttributeString("pos1", _Plugin1Pos.ToString());
            _xml.WriteAttributeString("plugin2", Plugin2.GetStringID());
            _xml.WriteAttributeString("pos2", _Plugin2Pos.ToString());

            if (_SetType != null)
            {
                _xml.WriteAttributeString("op", _SetType.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("op", "0");
            }
            _xml.WriteAttributeString("co", Cobject.GetStringID());
            _xml.WriteAttributeString("val", _SetValue.ToString());

            if (_URLMode != null)
            {
                _xml.WriteAttributeString("urlmode", _URLMode.Type.ToString());
            }
            else
            {
                _xml.WriteAttributeString("urlmode", "0");
            }
         
            _xml.WriteAttributeString("url0", _Url0);
            _xml.WriteAttributeString("url1", _Url1);
            _xml.WriteAttributeString("url2", _Url2);
            _xml.WriteAttributeString("url3", _Url3);
            _xml.WriteAttributeString("url4", _Url4);
            _xml.WriteAttributeString("url5", _Url5);
            _xml.WriteAttributeString("sb", _Scrollbars.ToString());

            _xml.WriteEndElement(); //mytouchbtn
        }

        /// <summary>
        /// Fills the translated pattern with Pos as the first argument and ToString() as the
        /// second.
        /// </summary>
        public override string ToNodeString()
        {
            return String.Format(CTranslate.Lng.Translate("#qmytouch.button_text"), _Pos, ToString());
        }

        /// <summary>
        /// Copies every field. Reference objects are duplicated through their own MyClone rather
        /// than shared with the source. Combo values are resolved against the clone's own lists.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadMyTouchItem obj = new CQuadMyTouchItem();
            obj.ImportBaseFrom(this, _newID);
            obj._Caption = _Caption;
            obj._Image.SetCategorie(_Image.Categorie);
            obj._Image.SetImage(_Image.GetXamlFile());
            obj._Groups.SetMask(Groups.GetMask());

            obj._Room = Room.MyClone();
            obj._Function = Function.MyClone();

            obj._Plugin1 = Plugin1.MyClone();
            obj._Plugin1Pos = _Plugin1Pos;
            obj._Plugin2 = Plugin2.MyClone();
            obj._Plugin2Pos = _Plugin2Pos;

            obj._Cobject = Cobject.MyClone();

            obj._ListType = CGridComboBoxItem.MyClone(obj._ListTypes, _ListType);
            obj._SetType = CGridComboBoxItem.MyClone(obj._SetTypes, _SetType);
            obj._SetValue = _SetValue;
            obj._URLMode = CGridComboBoxItem.MyClone(obj._URLModes, _URLMode);
            obj._Url0 = _Url0;
            obj._Url1 = _Url1;
            obj._Url2 = _Url2;
            obj._Url3 = _Url3;
            obj._Url4 = _Url4;
            obj._Url5 = _Url5;
            obj._Scrollbars = _Scrollbars;

            obj._Close = _Close;
            obj._Pos = _Pos;

            return obj;
        }

        /// <summary>
        /// If the clone's node sits under a container node, registers the clone with that container
        /// through AddChild. This also sets its image category from the container's mode. In any
        /// other case nothing happens.
        /// </summary>
        public override void AfterClone(CCopyStructure _copy, object _tag)
        {
            if (Node != null && Node.TreeView != null && Node.Parent != null && Node.Parent.Tag != null && Node.Parent.Tag is CQuadMyTouch)
            {
                CQuadMyTouch parent = Node.Parent.Tag as CQuadMyTouch;
                parent.AddChild(this);
            }
        }

        /// <summary>
        /// Nothing can be pasted onto a button.
        /// </summary>
        public override bool CanPaste(object _dest, CCopyStructure _copy)
        {
            return false;
        }

        /// <summary>
        /// Direct deletion is refused. The container removes its buttons itself in ClearButtons
        /// through CHsProject.Project.Delete.
        /// </summary>
        public override bool AllowDelete()
        {
            return false;
        }

        public override int GetRootItemType()
        {
            return CQuadMyTouch.DataType;
        }

    }
}
