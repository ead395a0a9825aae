/*
 * Defines a user group as a meta object whose children may only be users, together with its
 * property-grid setup, XML persistence and drag-and-drop handling, plus two small holders that
 * link to an expert item or a file. A user joins a group either through AddChild or by being
 * dropped on it, which calls ChangeUsergroup on the user. SaveToXml writes a usergrp element with
 * id and caption attributes. LoadFromXml lets the base class process the element first and then
 * reads those same two attributes back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using de.welvavia.config_net;
using de.welvavia.config_net.ui.grid;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    #region user management
    public class CQuadUserGroup : CMetaObject
    {
        public const int DataType = 999002;

        public List<CQuadUser> Users = new List<CQuadUser>();

        public static void CreateGrid(CQuadUserGroup _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            // Without a grid there is nothing to fill, so the method returns before clearing
            // anything.
            if (_grid == null)
                return;

            _grid.Clear();
            _grid.ClearGrid();

            PropertyEnumerator pe = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));

            PropertyEnumerator pe0 = _grid.AppendProperty(pe, 10, CTranslate.Lng.Translate("#grid.caption"),
           	 _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));

            _grid.InitField(pe0);
            _grid.InitMultiselect(pe0, _col, "Caption");
        }

        public override void SaveToXml(XmlWriter _xml)
        {
            _xml.WriteStartElement("usergrp");

            _xml.WriteAttributeString("id", this.ID.ToString());
            _xml.WriteAttributeString("caption", this.Caption);

            _xml.WriteEndElement();
        }

        public override void LoadFromXml(XmlReader _xml)
        {
            base.LoadFromXml(_xml);

            _ID = parseInt(_xml.GetAttribute("id"));
            this.SetFullPath(null, _xml.GetAttribute("caption"));
        }

        public override void AddChild(CMetaObject _obj)
        {
            // Any object other than a user is ignored without an error, so a group's children are
            // only ever users.
            if (_obj is CQuadUser)
            {
                base.AddChild(_obj);
            }
        }

        public override void Free(bool _followLinks)
        {
        	// Only the child list is cleared, and _followLinks is not consulted.
        	this.Childs.Clear();
        }

        public override bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
			// A user is accepted both as a sub-element and on the tree, and _fieldID plays no
			// part.
			if (_dest == DropDestination.SubElements)
			{
				if (_obj is CQuadUser)
				{
					return true;
				}
			}
			else if (_dest == DropDestination.Tree)
			{
				if (_obj is CQuadUser)
				{
					return true;
				}
			}


			return false;
        }

        public override object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
        {
			if ((_obj is CQuadUser) &&(_dest == DropDestination.SubElements))
			{
				CQuadUser user = (CQuadUser)_obj;
				// A user who is already in this group is left alone, and the method falls through
				// to return null, as it does for any other object or destination.
				if (user.Group.GetID() != this.ID)
				{
					user.ChangeUsergroup(this);
					return user;
				}
			}
			else if ((_obj is CQuadUser) &&(_dest == DropDestination.Tree))
			{
				CQuadUser user = (CQuadUser)_obj;
				if (user.Group.GetID() != this.ID)
				{
					user.ChangeUsergroup(this);
					return user;
				}
			}
			return null;
        }
    }
    #endregion
}

namespace de.welvavia.config_net
{
    #region execute expert/file

    public class CExperteLink
    {
        public long ItemType;
        public long ID;

        public CExperteLink(long _type, long _id)
        {
            ItemType = _type;
            ID = _id;
        }
    }

    public class CFileLink
    {
        private string _Filename = string.Empty;
        public void SetFile(string _file)
        {
            _Filename = _file;
        }
        public string GetFile()
        {
            // SetFile may store null, so a null name is reported as an empty string.
            if (_Filename != null)
                return _Filename;
            return string.Empty;
        }

        public override string ToString()
        {
            // An empty or null name shows a translated placeholder instead of blank text.
            if (_Filename != null && _Filename.Length > 0)
                return _Filename;
            return CTranslate.Lng.Translate("#link.no_file");
        }
    }
    #endregion
}
