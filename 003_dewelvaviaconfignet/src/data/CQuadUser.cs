/*
 * Models a user entry with name, password, system-user and remote flags and a link to one user
 * group, and keeps that link two-way. SetNewUGrp points the link at a group and adds the user to
 * that group's children, while RemoveUGrp clears the link and removes the child. LoadFromXml
 * stores only the group's id, so RefreshLinks must run afterwards to resolve it and register the
 * child. Drops, grid edits of row 14 and ChangeUsergroup all detach from the old group before
 * joining the new one.
 */
using System;
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using System.Xml;
using System.Windows.Forms;
using de.welvavia.config_net.ui.grid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    public class CQuadUser : CMetaObject
    {
        public const int DataType = 999003;

        #region properties
        private string _Username = String.Empty;
        private string _Pw = String.Empty;
        private CObjectLink _Group = null;
        private bool _SystemUser = false;
        private bool _RemoteSU = false;
        private bool _RemoteSY = false;
        private bool _RemoteNO = false;

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }
        public string Pw
        {
            get { return _Pw; }
            set { _Pw = value; }
        }
        /// <summary>
        /// Created on first read as a link to the user-group type, so Group never returns null and
        /// LoadFromXml can call SetID on it directly. The setter replaces the link without touching
        /// any group's child list.
        /// </summary>
        public CObjectLink Group
        {
            get
            {
                if (_Group == null)
                {
                    _Group = new CObjectLink(this, CQuadUserGroup.DataType);
                }
                return _Group;
            }
            set
            {
                _Group = value;
            }
        }
        public bool SystemUser
        {
            get { return _SystemUser; }
            set { _SystemUser = value; }
        }
        public bool RemoteSU
        {
            get { return _RemoteSU; }
            set { _RemoteSU = value; }
        }
        public bool RemoteSY
        {
            get { return _RemoteSY; }
            set { _RemoteSY = value; }
        }
        public bool RemoteNO
        {
            get { return _RemoteNO; }
            set { _RemoteNO = value; }
        }

        #endregion

        #region construction
        public CQuadUser()
            : base()
        {
        }
        #endregion

        #region implementation: CMetaObject

        /// <summary>
        /// XmlReader.GetAttribute returns null for a missing attribute, so an absent name or pw
        /// leaves that field null rather than empty; the numeric and flag attributes go through
        /// parseInt and parseBool.
        /// </summary>
        public override void LoadFromXml(System.Xml.XmlReader _xml)
        {
            _ID = parseInt(_xml.GetAttribute("id"));
            SetFullPath(
                _xml.GetAttribute("path"),
                _xml.GetAttribute("caption")
                );
            _Username = _xml.GetAttribute("name");
            _Pw = _xml.GetAttribute("pw");
            // Only the id is kept here; RefreshLinks later turns it into the group object and
            // joins the user to it.
            Group.SetID(parseInt(_xml.GetAttribute("usergrp")));
            _SystemUser = parseBool(_xml.GetAttribute("su"));
            _RemoteSY = parseBool(_xml.GetAttribute("rsy"));
            _RemoteSU = parseBool(_xml.GetAttribute("rsu"));
            _RemoteNO = parseBool(_xml.GetAttribute("rno"));
        }

        /// <summary>
        /// Uses the same attribute names LoadFromXml reads, with usergrp taken from the link's id
        /// string.
        /// </summary>
        public override void SaveToXml(System.Xml.XmlWriter _xml)
        {
            _xml.WriteStartElement("user");
            _xml.WriteAttributeString("id", ID.ToString());
            _xml.WriteAttributeString("caption", Caption);
            _xml.WriteAttributeString("path", ShortPath);
            _xml.WriteAttributeString("name", _Username);
            _xml.WriteAttributeString("pw", _Pw);
            _xml.WriteAttributeString("usergrp", Group.GetStringID());
            _xml.WriteAttributeString("su", _SystemUser.ToString());
            _xml.WriteAttributeString("rsy", "0");
            _xml.WriteAttributeString("rsu", "0");
            _xml.WriteAttributeString("rno", "0");
            _xml.WriteEndElement();
        }

        /// <summary>
        /// Only user groups reach the base child list; any other object is ignored.
        /// </summary>
        public override void AddChild(CMetaObject _obj)
        {
            if (_obj is CQuadUserGroup)
            {
                base.AddChild(_obj);
            }
        }

        /// <summary>
        /// Resolves the id set by LoadFromXml into the group object, then SetNewUGrp adds this user
        /// to that group's children; SetNewUGrp does nothing when the destination is null or not a
        /// group.
        /// </summary>
        public override void RefreshLinks()
        {
            Group.Resolve();
            SetNewUGrp(Group.Destination);
        }

        public override void Free(bool _followLinks)
        {
            base.Free(_followLinks);
            Group.Free();
            RemoveUGrp(Group.Destination);
        }

        public override void GetLinks(ref List<CObjectLink> _lst)
        {
            _lst.Add(Group);
        }

        /// <summary>
        /// The copy gets the new id with the same path and caption, joins the same group as a
        /// child, and takes over name, password and the system-user flag.
        /// </summary>
        public override CMetaObject MyClone(int _newID, object _tag)
        {
            CQuadUser result = new CQuadUser();
            result.ImportBaseFrom(this, _newID);
            result.SetFullPath(
                this.ShortPath,
                this._Caption
                );
            if (Group.Destination != null)
            {
                result.SetNewUGrp(Group.Destination);
            }
            result.Username = this._Username;
            result.Pw = this._Pw;
            result.SystemUser = this._SystemUser;
            return result;
        }

        #endregion

        #region datastructure functionality
        /// <summary>
        /// Anything that is not a group is ignored. Moving from group A to B first clears the link
        /// and removes the user from A's children, then resolves the link to B and adds the user to
        /// B's.
        /// </summary>
        public void ChangeUsergroup(object _grp)
        {
            if (_grp != null && _grp is CQuadUserGroup)
            {
                this.RemoveUGrp(Group.Destination);
                this.SetNewUGrp(_grp);
            }
        }
        private void SetNewUGrp(object _grp)
        {
            if (_grp != null && _grp is CQuadUserGroup)
            {
                CQuadUserGroup newGrp = (CQuadUserGroup)_grp;
                Group.Resolve(newGrp);
                if (newGrp != null)
                {
                    newGrp.AddChild(this);
                }
            }
        }
        /// <summary>
        /// Every caller shown passes the current Group.Destination.
        /// </summary>
        public void RemoveUGrp(object _grp)
        {
            if (_grp != null && _grp is CQuadUserGroup)
            {
                CQuadUserGroup newGrp = (CQuadUserGroup)_grp;
                Group.Clear();
                if (newGrp != null)
                {
                    newGrp.RemoveChild(this);
                }
            }
        }
        #endregion

        #region implementation: GUI

        /// <summary>
        /// Field 14 is the Group row added in CreateGrid, so a group can be dropped onto that row
        /// or onto the user's tree node; everything else is refused.
        /// </summary>
        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Grid
                && _fieldID == 14
                && _obj is CQuadUserGroup) { return true; }
            if (_dest == DropDestination.Tree
                && _obj is CQuadUserGroup) { return true; }
            return false;
        }
        /// <summary>
        /// Handles exactly the cases CanDrop accepts by moving the user to the dropped group and
        /// returning true; null means nothing was dropped.
        /// </summary>
        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
            if (_dest == DropDestination.Grid
                && _fieldID == 14
                && _obj is CQuadUserGroup) 
            {
                this.ChangeUsergroup(_obj);
                return true;
            }
            if (_dest == DropDestination.Tree
                && _obj is CQuadUserGroup)
            {
                this.ChangeUsergroup(_obj);
                return true;
            }
            return null;
        }

        /// <summary>
        /// Leaving the current group before the Group row (id 14) changes lets AfterLinkChanged
        /// join the new group without the old one still listing this user.
        /// </summary>
        public override void BeforeLinkChanged(int _gridID)
        {
            if (_gridID == 14)
            {
                RemoveUGrp(Group.Destination);
            }
        }

        /// <summary>
        /// A null or non-group value leaves the user without a group, because BeforeLinkChanged has
        /// already detached it.
        /// </summary>
        public override void AfterLinkChanged(int _gridID, object _link)
        {
            if (_gridID == 14)
            {
                SetNewUGrp(_link);
            }
        }
        /// <summary>
        /// Fills the grid with one category holding caption, user name, password, group and
        /// system-user rows. The numbers passed to AppendProperty are field ids, and 14 must stay
        /// in step with the checks in CanDrop, Drop and the link-change handlers. Each row names
        /// its property as a string twice, once for binding and once for multiselect, so renaming a
        /// property means changing both. Nothing happens when no grid is given.
        /// </summary>
        public static void CreateGrid(CQuadUser _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            if (_grid == null) { return; }
            _grid.ClearGrid();
            PropertyEnumerator grpMain = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            PropertyEnumerator ccaption = _grid.AppendProperty(
                grpMain, 10, CTranslate.Lng.Translate("#grid.caption"), 
                _obj, "Caption", 
                CTranslate.Help.Translate("#grid.caption")
                );
            _grid.InitField(ccaption);
            _grid.InitMultiselect(ccaption, _col, "Caption");

            PropertyEnumerator cqdusr = _grid.AppendProperty(
                grpMain, 11, CTranslate.Lng.Translate("#quser.user"), 
                _obj, "Username", 
                CTranslate.Help.Translate("#quser.user")
                );
            _grid.InitField(cqdusr);
            _grid.InitMultiselect(cqdusr, _col, "Username");

            PropertyEnumerator cqdpw = _grid.AppendProperty(
                grpMain, 12, CTranslate.Lng.Translate("#quser.pw"),
                _obj, "Pw", 
                CTranslate.Help.Translate("#quser.pw")
                );
            _grid.InitField(cqdpw);
            _grid.InitMultiselect(cqdpw, _col, "Pw");

            PropertyEnumerator cqdgrp = _grid.AppendProperty(
                grpMain, 14, CTranslate.Lng.Translate("#quser.grps"),
                _obj, "Group", 
                CTranslate.Help.Translate("#quser.grps")
                );
            _grid.InitButton(cqdgrp);
            _grid.InitMultiselect(cqdgrp, _col, "Group");

            PropertyEnumerator cqdsu = _grid.AppendProperty(
                grpMain, 15, CTranslate.Lng.Translate("#quser.systemuser"), 
                _obj, "SystemUser",
                CTranslate.Help.Translate("#quser.systemuser"),
                new Attribute[]
                {
                    new PropertyValueDisplayedAsAttribute(new string[]{"", ""})
                }
                );
            _grid.InitCheckbox(cqdsu);
            _grid.InitMultiselect(cqdsu, _col, "SystemUser");
        }

        /// <summary>
        /// Starts from the base menu and adapts its three new-item slots: miNew1 becomes the
        /// create-user entry, enabled only for a folder or the tree root, and miNew2 and miNew3 are
        /// hidden. Each slot is checked with ContainsKey because the base menu may lack it.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, Object _obj, 
            ContextMenuStrip _cms, CCopyStructure _copy)
        {
            CMetaObject.CreateBasePopup(_node, _obj, _cms, false, _copy);

            // options for folder:
            // add new items
            if (_cms.Items.ContainsKey("miNew1"))
            {
                _cms.Items["miNew1"].Text = 
                    CTranslate.Lng.Translate("#quser.miUser");
                _cms.Items["miNew1"].Enabled = (
                    _obj is CFolder
                    || _obj is CTreeRoot
                    );
                _cms.Items["miNew1"].Visible = true;
            }

            if (_cms.Items.ContainsKey("miNew2"))
            {
                _cms.Items["miNew2"].Visible = false;
            }
            if (_cms.Items.ContainsKey("miNew3"))
            {
                _cms.Items["miNew3"].Visible = false;
            }

            return true;
        }

        /// <summary>
        /// Matches where the create-user menu entry is enabled: the tree root or a folder.
        /// </summary>
        public override bool CanPaste(object _dest, CCopyStructure _copy)
        {
            if (_dest is CTreeRoot) { return true; }
            if (_dest is CFolder) { return true; }
            return false;
        }

        #endregion
    }
}
