/*
 * Base item of the project tree: it holds a caption and a backslash-separated path, a parent and
 * an ordered child list, the objects that use it, and the TreeNode or ListViewItem that shows it.
 * Static helpers decide whether a cut, copy or drag may be pasted, and they set up a shared
 * context menu by item name. CreateBasePopup or CreateReadOnlyPopup runs first, derived code may
 * then enable the new entries, and AfterCreatePopup tidies the separators last. Setting Caption
 * rebuilds FullPath and calls Changed, which notifies the project and refreshes any attached node
 * or list item. Most virtual members are empty defaults for derived items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using de.welvavia.config_framework;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
	public class CMetaObject : CHsBase
	{
		/// <summary>
		/// Shared by every instance: InitInstance copies it into _ItemType, so it is the item type
		/// a new object starts with. It is separate from the per-object _DataType set through
		/// SetDataType.
		/// </summary>
		public static int DataType = 0;
	
		protected CHsProject _Project = null;
		protected CStructureItem _Structure = null;
		/// <summary>
		/// Ordered children; AddChild and InsertChild set each child's _Parent to this, and
		/// RemoveChild and ClearChilds clear it.
		/// </summary>
		private List<CMetaObject> _Childs = new List<CMetaObject>();
		protected string _Caption = string.Empty;
		private CMetaObject _Parent = null;
		private int _DataType = 0;
		public object Tag = null;
	
		/// <summary>
		/// Folder part of the location. FullPath is ShortPath and _Caption joined by one backslash;
		/// ChangeFullPath and SetFullPath rebuild it, and Search uses it.
		/// </summary>
		public string ShortPath = string.Empty;
		public string FullPath = string.Empty;

		/// <summary>
		/// Objects that use this one, kept without duplicates by UsedBy and NotUsedBy; a non-empty
		/// list makes the Links menu entry visible in CreateBasePopup.
		/// </summary>
		private List<CMetaObject> _Linked = new List<CMetaObject>();
	
		/// <summary>
		/// Tree node and list item that currently show this object; Changed rewrites their text
		/// only while they are attached to a control.
		/// </summary>
		private TreeNode _Node = null;
		private ListViewItem _ListItem = null;

		public bool IsHS3 = false;
		public bool ReadOnly = false;

		#region ----- public static functions -----
		/// <summary>
		/// First walks up from the destination node to the root. If it meets the source node,
		/// pasting would move a node into itself or its own subtree, so it is refused. Example:
		/// source A and destination A\B, where B's parent is A, gives false. After that, drag and
		/// drop is allowed unless both tags are folders of different ItemType, and other active
		/// modes follow the folder and object rules below. A null copy or mode None gives false.
		/// </summary>
		public static bool CanPaste(CCopyStructure _copy, object _dest, bool _showMsg)
		{
			if ((_copy != null) && (_copy.Dest != null) && (_copy.Src != null))
			{
				for (TreeNode bn = _copy.Dest; bn != null; bn = bn.Parent)
				{
					if (bn.Equals(_copy.Src))
					{
						//Baum (das Verschieben wuerde zu einem Kreis fuehren) ---> nicht zulaessig
						if (_showMsg)
						{
							MessageBox.Show(CTranslate.Lng.Translate("#msg.paste.recursive"), CTranslate.Lng.Translate("#msg.msg"));
						}
						return false;
					}
				}
			}

			if ((_copy != null) && (_copy.Mode == CopyMode.DragDrop))
			{
				if ((_copy.Src != null) && (_copy.Dest != null) &&
					(_copy.Src.Tag != null) &&
					(_copy.Dest.Tag != null) &&
					(_copy.Src.Tag is CFolder) &&
					(_copy.Dest.Tag is CFolder) &&
					(((CFolder)_copy.Src.Tag).ItemType != ((CFolder)_copy.Dest.Tag).ItemType))
				{
					return false;
				}

				return true;
			}
			else if ((_copy != null) && (_copy.Mode != CopyMode.None))
			{
				// A folder source on a destination that is neither folder, root nor CMetaObject,
				// such as null, falls through to the final false.
				if ((_copy.Src != null) && (_copy.Src.Tag is CFolder))
				{
					//Ordner als Quelle
					if ((_dest != null) && (_dest is CFolder))
					{
						//Ordner auf Ordner ----> immer zulaessig
						return true;
					}
					else if ((_dest != null) && (_dest is CTreeRoot))
					{
						return true;
					}
					else if ((_dest != null) && (_dest is CMetaObject))
					{
						//Ordner auf Objekt     ----> NIE!!! zulaessig
						return false;
					}
				}
				else if ((_copy.Src != null) && (_copy.Src.Tag is CMetaObject))
				{
					// An object source decides for itself through the virtual instance CanPaste,
					// so derived types can change the rules.
					CMetaObject mo = _copy.Src.Tag as CMetaObject;
					return mo.CanPaste(_dest, _copy);
				}
			}
			return false; //EmptyFiller ---> nicht zulaessig
		}

		/// <summary>
		/// Sets the visibility and enabled state of the shared menu items by name, so the strip
		/// must contain an item for every key used here. The editing entries depend on whether
		/// _copy is given and on _readOnly.
		/// </summary>
		public static void CreateBasePopup(TreeNode _node, object _tag, ContextMenuStrip _cms, bool _readOnly, CCopyStructure _copy)
		{
			//Expand / Collapse
			if ((_tag is CTreeRoot) || (_tag is CFolder))
			{
				// Containers always show expand and collapse but enable them only when the node
				// has at least one child node; other items show them only in that case.
				_cms.Items["miNodeExpand"].Visible = true;
				_cms.Items["miNodeCollapse"].Visible = true;
				_cms.Items["miNodeExpand"].Enabled = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miNodeCollapse"].Enabled = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miSepExpand"].Visible = true;
			}
			else
			{
				_cms.Items["miNodeExpand"].Visible = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miNodeCollapse"].Visible = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miSepExpand"].Visible = (_node != null) && (_node.FirstNode != null);
			}

			//Copy, Cut, Paste
			_cms.Items["miCut"].Visible = _copy != null;
			// The entries appear only when a copy structure is passed in, and the root node can
			// never be cut or copied.
			_cms.Items["miCut"].Enabled = !(_tag is CTreeRoot);

			_cms.Items["miCopy"].Visible = _copy != null;
			_cms.Items["miCopy"].Enabled = !(_tag is CTreeRoot);

			_cms.Items["miPaste"].Visible = _copy != null;
			// Paste is checked against the clicked tag with messages off, so opening the menu
			// never shows the recursion warning.
			_cms.Items["miPaste"].Enabled = (!_readOnly) && (CanPaste(_copy, _tag, false));

			//duplicate
			_cms.Items["miDuplicate"].Visible = (_copy != null) && (_tag is CMetaObject);
			_cms.Items["miDuplicate"].Enabled = _tag is CMetaObject;

			//DeleteWithLinks
			_cms.Items["miDeleteWithLinks"].Visible = false;
			_cms.Items["miDeleteWithLinks"].Enabled = false;

			//Loeschen
			_cms.Items["miDelete"].Enabled = (!_readOnly)
				&& !(_tag is CTreeRoot);
			_cms.Items["miDelete"].Visible = true;

			_cms.Items["miSep1"].Visible = true;

			//up / down
			_cms.Items["miMoveUp"].Visible = false;
			_cms.Items["miMoveDown"].Visible = false;

			_cms.Items["miSep2"].Visible = true;

			//links
			bool vis = (_tag != null) && (_tag is CMetaObject) && ((_tag as CMetaObject).CheckIfLinked());
			_cms.Items["miLinks"].Visible = vis;
			_cms.Items["miLinks"].Enabled = vis;

			_cms.Items["miSep3"].Visible = true;

			//new (das passiert schon in den abgeleiteten Populate()-Methoden)
			_cms.Items["miNewFolder"].Enabled = (_tag is CFolder) || (_tag is CTreeRoot);
			_cms.Items["miNewFolder"].Visible = !_readOnly && ((_tag is CFolder) || (_tag is CTreeRoot));

			_cms.Items["miNew1"].Visible = false;
			_cms.Items["miNew2"].Visible = false;
			_cms.Items["miNew3"].Visible = false;
			_cms.Items["miNew4"].Visible = false;
			
			return;
		}

		/// <summary>
		/// Read-only variant with the same expand and collapse rules: every editing entry is
		/// hidden, and Delete stays visible but disabled. The first separator stays only for roots
		/// and folders.
		/// </summary>
		public static void CreateReadOnlyPopup(TreeNode _node, object _tag, ContextMenuStrip _cms)
		{
			//Expand / Collapse
			if ((_tag is CTreeRoot) || (_tag is CFolder))
			{
				_cms.Items["miNodeExpand"].Visible = true;
				_cms.Items["miNodeCollapse"].Visible = true;
				_cms.Items["miNodeExpand"].Enabled = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miNodeCollapse"].Enabled = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miSepExpand"].Visible = true;
			}
			else
			{
				_cms.Items["miNodeExpand"].Visible = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miNodeCollapse"].Visible = (_node != null) && (_node.FirstNode != null);
				_cms.Items["miSepExpand"].Visible = (_node != null) && (_node.FirstNode != null);
			}

			//Copy, Cut, Paste
			_cms.Items["miCut"].Visible = false;
			_cms.Items["miCopy"].Visible = false;
			_cms.Items["miPaste"].Visible = false;

			//duplicate
			_cms.Items["miDuplicate"].Visible = false;

			//Loeschen
			_cms.Items["miDelete"].Enabled = false;
			_cms.Items["miDelete"].Visible = true;

			//DeleteWithLinks
			_cms.Items["miDeleteWithLinks"].Visible = false;
			_cms.Items["miDeleteWithLinks"].Enabled = false;

			_cms.Items["miSep1"].Visible = (_tag is CTreeRoot) || (_tag is CFolder);

			//up / down
			_cms.Items["miMoveUp"].Visible = false;
			_cms.Items["miMoveDown"].Visible = false;

			_cms.Items["miSep2"].Visible = false;

			//links
			_cms.Items["miLinks"].Visible = false;

			_cms.Items["miSep3"].Visible = false;

			//new (das passiert schon in den abgeleiteten Populate()-Methoden)
			_cms.Items["miNewFolder"].Visible = false;

			_cms.Items["miNew1"].Visible = false;
			_cms.Items["miNew2"].Visible = false;
			_cms.Items["miNew3"].Visible = false;
			_cms.Items["miNew4"].Visible = false;
			
			return;
		}

		/// <summary>
		/// Hides the new entries that are disabled, then scans the items in order and remembers the
		/// last one that reads as visible. A visible separator right after another one is hidden,
		/// and a separator left at the end is hidden too. Example: with Cut, Sep1, Sep2 and Sep3
		/// visible in that order, Cut and Sep1 are kept, Sep2 and Sep3 are hidden, and then Sep1 is
		/// hidden as the trailing one. A separator at the very top is left alone.
		/// </summary>
		public static void AfterCreatePopup(ContextMenuStrip _cms)
		{
			ToolStripItem last = null;

			//new ausblenden, wenn der Punkt deaktiviert ist
			if (!_cms.Items["miNew1"].Enabled)
			{
				_cms.Items["miNew1"].Visible = false;
			}

			if (!_cms.Items["miNew2"].Enabled)
			{
				_cms.Items["miNew2"].Visible = false;
			}

			if(!_cms.Items["miNew3"].Enabled)
			{
				_cms.Items["miNew3"].Visible = false;
			}

			if (!_cms.Items["miNew4"].Enabled)
			{
				_cms.Items["miNew4"].Visible = false;
			}

			//unnötige trennzeichenbeseitigen
			for (int i = 0; i < _cms.Items.Count; i++)
			{
				ToolStripItem mi = _cms.Items[i];

				if (mi.Visible)
				{
					if ((mi is ToolStripSeparator) && (last != null) && (last is ToolStripSeparator)) //letztes Element war auch ein Trennzeichen
					{
						mi.Visible = false;
					}
					else
					{
						last = mi;
					}
				}
			}

			//ggf. auch noch das letzte Trennzeichen ausblenden
			if ((last != null) && (last is ToolStripSeparator))
			{
				last.Visible = false;
			}
		}
		#endregion

		#region ----- public non virtual functions -----
		//###################################################################################
		//*** ImportBaseFrom für Import ***
		public void ImportBaseFrom(CMetaObject _src, int _newID)
		{
			// Copies the project, structure, data type, item type, PID and GID from _src but takes
			// _newID; caption, paths, children and links are not copied.
			this.SetProject(_src._Project);
			this.SetStructure(_src._Structure);
			this.SetDataType(_src.GetDataType());
			this.SetItemType(_src._ItemType);
			this.SetID(_newID); //new ID ist wichtig um Kollisionen zu vermeiden
			this.SetPID(_src._PID);
			this.SetGID(_src._GID);
		}

		//###################################################################################
		//*** setter/getter ***
		public CStructureItem Structure
		{
			get { return _Structure; }
		}

		public List<CMetaObject> Childs
		{
			get { return _Childs; }
		}

		public CMetaObject Parent
		{
			get { return _Parent; }
		}

		public void SetDataType(int _type)
		{
			_DataType = _type;
		}

		public int GetDataType()
		{
			return _DataType;
		}

		public void SetItemType(int _type)
		{
			_ItemType = _type;
		}

		public void SetID(int _id)
		{
			_ID = _id;
		}

		public void SetPID(int _id)
		{
			_PID = _id;
		}

		public void SetGID(int _id)
		{
			_GID = _id;
		}

		public string Caption
		{
			get { return _Caption; }
			// ChangeFullPath(null, value) keeps ShortPath and rebuilds FullPath with the new
			// caption. A null value leaves the old caption in place but still raises Changed.
			set { ChangeFullPath(null, value); Changed(); }
		}

		/// <summary>
		/// Goes through ToString, so a derived ToString override also changes GetCaption; the base
		/// ToString returns Caption.
		/// </summary>
		public override string GetCaption()
		{
			return ToString();
		}

		//###################################################################################
		//*** daten fuer den Node-Zugriff ***
		public TreeNode Node
		{
			get { return _Node; }
		}

		public virtual void SetNode(TreeNode _node)
		{
			_Node = _node;
		}

		public virtual void ClearNode()
		{
			_Node = null;
		}

		//###################################################################################
		//*** daten fuer den ListViewItem-Zugriff ***
		public ListViewItem ListItem
		{
			get { return _ListItem; }
			set { _ListItem = value; }
		}
		#endregion

		#region ----- public virtual functions -----
		//###################################################################################
		//*** bereitet das Objekt vor, bevor es dupliziert (geklont) wird (je nach Kopiermodus) ***
		//    (ziel der Aktion ist es einen Modus auf None zu setzen
		public virtual bool BeforeClone(CCopyStructure _copy)
		{
			return true;
		}

		//###################################################################################
		//*** kann ggf. ausgefuehrt werden, nachdem die item via myClone() gegklont wurden ***
		public virtual void AfterClone(CCopyStructure _copy, object _tag)
		{

		}

		//###################################################################################
		//*** die eigentliche Klon-Methode ***
		public virtual CMetaObject MyClone(int _newID, object _tag)
		{
			return null;
		}

		//###################################################################################
		//*** eigentlicher konstruktor ***
		public CMetaObject()
		{
			InitInstance();
		}

		//###################################################################################
		//*** eigentlicher konstruktor ***
		public CMetaObject(CHsProject _parent)
		{
			_Project = _parent;

			InitInstance();
		}

		//###################################################################################
		//*** Aenderungen am Item benachrichtigen ***
		protected virtual void Changed()
		{
			// Tells the project first when one is set. Then it refreshes the text and tooltip of
			// the node and the list item, each only while it is attached to a TreeView or
			// ListView.
			if (_Project != null)
			{
				_Project.OnItemChanged(this, ItemChangedTypes.Change);
			}

			if ((_Node != null) && (_Node.TreeView != null))
			{
				_Node.Text = ToNodeString();
				_Node.ToolTipText = GetToolTipText();
			}

			if ((_ListItem != null) && (_ListItem.ListView != null))
			{
				_ListItem.Text = ToNodeString();
				_ListItem.ToolTipText = GetToolTipText();
			}
		}

		//###################################################################################
		//*** aktualisiert das Projekt ***
		public void SetProject(CHsProject _parent)
		{
			_Project = _parent;
		}

		//###################################################################################
		//*** Structure setzen ***
		public void SetStructure(CStructureItem _struc)
		{
			_Structure = _struc;
		}

		//###################################################################################
		//*** aktualisiert den node ***
		public override string ToString()
		{
			return Caption;
		}

		//###################################################################################
		//*** string fuer den Node ***
		public virtual string ToNodeString()
		{
			// An empty caption shows a translated placeholder instead of a blank node.
			if ((Caption != null) && (Caption.Length > 0))
			{
				return Caption;
			}

			return CTranslate.Lng.Translate("#link.no_text");
		}

		//###################################################################################
		//*** initialisiert das Item - kann von abgeleiteten Klassen ueberschrieben werden ***
		public virtual void InitInstance()
		{
			// Runs from both constructors, so an override executes before the derived class's own
			// constructor body.
			_ItemType = DataType;
		}

		//###################################################################################
		//*** erzeugt das Item aus einem Meta-String ***
		public virtual void LoadFromLine(string[] _line)
		{

		}

		//###################################################################################
		//*** erzeugt einen String fürs Framework ***
		public virtual string SaveToLine()
		{
			return null;
		}

		//###################################################################################
		//*** erzeugt das Item aus einem XML-File ***
		public virtual void LoadFromXml(XmlReader _xml)
		{

		}

		//###################################################################################
		//*** erzeugt einen String fürs Framework ***
		public virtual void SaveToXml(XmlWriter _xml)
		{

		}

		//###################################################################################
		//*** prueft ob das Item auf einen Suchbegriff passt ***
		public virtual bool Search(string _text)
		{
			// Case-insensitive substring test on FullPath or the caption; null or empty text
			// matches every item. Example: pump matches the FullPath Plant\Pumps\P1.
			if ((_text != null) && (_text.Length > 0)
				&& (FullPath.ToLower().IndexOf(_text.ToLower()) == -1)
				&& (_Caption.ToLower().IndexOf(_text.ToLower()) == -1))
			{
				return false;
			}

			return true;
		}

		//###################################################################################
		//*** prueft, ob das Objekt ok ist ***
		public virtual bool Validate()
		{
			return true;
		}

		//###################################################################################
		//*** stellt das Item in einem Grid dar ***
		public virtual void ShowInGrid(PropertyGrid _grid)
		{
			_grid.SelectedObject = this;
		}

		//###################################################################################
		//*** Links neu laden ***
		public virtual void RefreshLinks()
		{

		}

		//###################################################################################
		//*** Link-ListView wird changed ***
		public virtual void BeforeLinkChanged(int _gridID)
		{

		}

		//###################################################################################
		//** Link changed **
		public virtual void AfterLinkChanged(int _gridID, object _link)
		{

		}
		#endregion

		#region ----- child functions -----

		//###################################################################################
		//** fügt ein Child-Element hinzu - kann aber von abgeleiteten Klassen ignoriert werden ***
		public virtual void AddChild(CMetaObject _obj)
		{
			// Sets the child's parent to this and appends it; adding the same object twice lists
			// it twice.
			if (_obj != null)
			{
				//das Element kann nur ein Eltern-Element haben
				if (_Parent != null)
				{
					CLog.Error.Log("Interner Fehler: PARENT in base.AddChild() schon vorhanden"); //---> OK
				}

				_obj._Parent = this;
				_Childs.Add(_obj);
			}
		}

		//###################################################################################
		//*** voegt ein Child-Element an bestimmter Stelle ein ***
		public virtual void InsertChild(CMetaObject _obj, int _index)
		{
			// An index outside 0 to Count-1 appends instead of throwing; with three children,
			// index 3 or -1 both put the object last.
			if (_obj != null)
			{
				_obj._Parent = this;

				if ((_index >= 0) && (_index < _Childs.Count))
				{
					_Childs.Insert(_index, _obj);
				}
				else
				{
					_Childs.Add(_obj);
				}
			}
		}

		//###################################################################################
		//*** kind-element wurde im childs veraendert ***
		public virtual void ChangeChild(CMetaObject _obj)
		{
			// Only direct children are reported, and the project is notified with the child, not
			// with this object; _Project must be set.
			if (_Childs.Contains(_obj))
			{
				//Changes from child to parent
				_Project.OnItemChanged(_obj, ItemChangedTypes.Change);
			}
		}

		//###################################################################################
		//*** kind-element entfernen ***
		public virtual void RemoveChild(CMetaObject _obj)
		{
			// The parent link is cleared even if the object was not in the list.
			_obj._Parent = null;
			_Childs.Remove(_obj);
		}

		//###################################################################################
		//*** kind verschieben ***
		public virtual void MoveChild(CMetaObject _obj, int _dir)
		{
			// _dir 1 moves the object one place toward the front and 2 one place toward the back;
			// any other value does nothing. Example: in [A, B, C], B with 1 is found at index 1,
			// removed and inserted at 0, giving [B, A, C]. The first item cannot move up, and the
			// last cannot move down.
			if (_dir == 1) //up
			{
				int idx = _Childs.IndexOf(_obj);
				if (idx > 0)
				{
					_Childs.Remove(_obj);
					_Childs.Insert(idx - 1, _obj);
				}
			}
			else if (_dir == 2) //down
			{
				int idx = _Childs.IndexOf(_obj);

				if (idx < _Childs.Count - 1)
				{
					_Childs.Remove(_obj);
					_Childs.Insert(idx + 1, _obj);
				}
			}
		}

		//###################################################################################
		//*** checkt ob Element enthalten ist ***
		public virtual bool ContainsChild(CMetaObject _obj)
		{
			return _Childs.Contains(_obj);
		}

		//###################################################################################
		//** eigenen Kinder wechseln/liefern ***
		public virtual List<CMetaObject> GetChilds()
		{
			return _Childs;
		}

		//###################################################################################
		//*** löscht die Kinder ***
		public virtual void ClearChilds()
		{
			// Detaches each child and hands it to the project's Delete with false before emptying
			// the list; _Project must be set whenever children exist.
			if (_Childs != null)
			{
				for (int i = 0; i < _Childs.Count; i++)
				{
					_Childs[i]._Parent = null;
					_Project.Delete(_Childs[i], false);
				}
				_Childs.Clear();
			}
		}

		//###################################################################################
		//*** free ***
		public virtual void Free(bool _followLinks)
		{
			//vorherige Objekte in mir löschen
			ClearChilds();
			
			//mich aus Parent löschen
			if (_Parent != null)
			{
				// Runs after ClearChilds has removed the children: this object then leaves its
				// parent's list, and its back-links are dropped last.
				_Parent.RemoveChild(this);
				_Parent = null;
			}

			//links löschen
			_Linked.Clear();
		}
		#endregion

		#region ----- internal functions -----
		//###################################################################################
		//*** liefert die Position in der ItemTyp-Liste (oder -1) ***
		public int IsType(int[] _types)
		{
			// Returns the index of the first entry equal to ItemType, or -1. Example: ItemType 5
			// with {3, 5, 5} gives 1, and an empty array gives -1.
			int res = -1;
			for (int i = 0; i < _types.Length; i++)
			{
				if (ItemType == _types[i])
				{
					res = i;
					break;
				}
			}

			return res;
		}

		//###################################################################################
		//*** Path und Caption berechnen -> Full-Path-Berechnung mit _newPath==null und _newCaption==null aktualisiert nur den FullPath ***
		public void ChangeFullPath(string _newPath, string _newCaption)
		{
			// A null argument keeps that part. One backslash separates path and caption unless
			// ShortPath already ends in one or is empty. Example with caption C: ShortPath A\B
			// gives A\B\C, A\ gives A\C, and an empty ShortPath gives C. Changed is not raised
			// here.
			if (_newPath != null)
			{
				ShortPath = _newPath;
			}

			if (_newCaption != null)
			{
				_Caption = _newCaption;
			}
			
			if (ShortPath.EndsWith("\\"))
			{
				FullPath = ShortPath + _Caption;
			}
			else if (ShortPath.Length > 0)
			{
				FullPath = ShortPath + "\\" + _Caption;
			}
			else
			{
				FullPath = _Caption;
			}
		}

		//###################################################################################
		//*** Path und Caption neu berechnen ***
		public void SetFullPath(string _newPath, string _newCaption)
		{
			// Unlike ChangeFullPath, null resets the part to empty instead of keeping it. The
			// result is built the same way, and Changed is not raised.
			if (_newPath == null)
			{
				ShortPath = string.Empty;
			}
			else
			{
				ShortPath = _newPath;
			}

			if (_newCaption == null)
			{
				_Caption = string.Empty;
			}
			else
			{
				_Caption = _newCaption;
			}
				
			//schnell machen
			if (ShortPath.Length == 0)
			{
				FullPath = _Caption;
			}
			else if (ShortPath.EndsWith("\\"))
			{
				FullPath = ShortPath + _Caption;
			}
			else
			{
				FullPath = ShortPath + "\\" + _Caption;
			}
		}

		/// <summary>
		/// Splits at the last backslash into path and caption. A\B\C gives path A\B and caption C,
		/// a name without a backslash gives an empty path, and A\ gives path A with an empty
		/// caption. _newPath must not be null.
		/// </summary>
		protected void SetFullPath(string _newPath)
		{
			string path = null;
			string caption = null;

			string[] sp = _newPath.Split('\\');

			if (sp.Length > 1)
			{
				path = string.Join("\\", sp, 0, sp.Length - 1);
			}
			
			if (sp.Length > 0)
			{
				caption = sp[sp.Length - 1];
			}

			SetFullPath(path, caption);
		}
		#endregion


		#region ----- protected helper -----
		//###################################################################################
		//*** eine Zahl aus einem String erzeugen ***
		protected float parseFloat(string _text)
		{
			// Each numeric parse helper uses the current culture and turns any failure, including
			// null or non-numeric text, into 0, so a bad value looks the same as a real zero.
			try
			{
				return float.Parse(_text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		protected double parseDouble(string _text)
		{
			try
			{
				return Double.Parse(_text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		//###################################################################################
		//*** eine Zahl aus einem String erzeugen ***
		protected int parseInt(string _text)
		{
			try
			{
				return int.Parse(_text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		protected Int64 parseInt64(string _text)
		{
			try
			{
				return Int64.Parse(_text);
			}
			catch (Exception)
			{
				return 0;
			}
		}
		
		//###################################################################################
		//*** einen Bool aus einem String erzeugen ***
		protected bool parseBool(string _text)
		{
			// Only 0 and false in any letter case give false, and null gives false; everything
			// else, including an empty string or no, gives true.
			if (_text != null)
			{
				if ((_text.CompareTo("0") == 0) || (_text.ToLower().CompareTo("false") == 0))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			return false;
		}

		//###################################################################################
		//*** liefert ein Objekt von NR aus einer ID-Liste ***
		protected CMetaObject GetObject(System.Collections.Hashtable _idlist, int _id)
		{
			// A missing key yields null from the Hashtable; a stored value that is not a
			// CMetaObject throws InvalidCastException.
			return (CMetaObject) _idlist[_id];
		}
		#endregion



		#region ----- public interfaces -----
		/// <summary>
		/// The translated text is used as a format string, with the caption as argument {0}.
		/// </summary>
		public virtual String GetToolTipText()
		{
			return string.Format(CTranslate.Lng.Translate("#tooltips.standard"),
				ToString());
		}

		public virtual bool HasPreview()
		{
			return false;
		}

		public virtual string GetPreviewPath()
		{
			return null;
		}

		public virtual void ShowPreview(object o)
		{

		}

		public virtual bool HasChilds()
		{
			return (_Childs != null) && (_Childs.Count > 0);
		}

		public virtual bool CanDrop(CMetaObject _obj, DropDestination _dest, int _fieldID)
		{
			return false;
		}

		public virtual object Drop(CMetaObject _obj, DropDestination _dest, int _fieldID)
		{
			return null;
		}

		public virtual bool AfterInit(object _tag)
		{
			return true;
		}

		public virtual void AfterCreate()
		{

		}

		/// <summary>
		/// Objects without a structure get an empty icon key.
		/// </summary>
		public virtual string GetIconKey()
		{
			if (_Structure == null)
			{
				return "";
			}
			return _Structure.IconKey;
		}

		public virtual void LearnFromParent(CMetaObject _parent)
		{
			
		}

		public virtual void SetAsParent(CMetaObject _parent, int _index)
		{
			
		}

		//Suchfilter - z.B. bei Variablen, damit man bei Expansionmodulen nur 
		//             die "zulässigen" Variablensymbole sieht
		public virtual bool SelectionFilter(string _filter)
		{
			return true;
		}

		public virtual void Update()
		{
			
		}

		/// <summary>
		/// True only when the structure lists at least one sub-child type; without a structure
		/// there are no sub-elements.
		/// </summary>
		public virtual bool CanHaveSubElements()
		{
			if (_Structure == null)
			{
				return false;
			}
			if ((_Structure.SubChilds != null) && (_Structure.SubChilds.Length > 0))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Objects without a structure may always be deleted; otherwise the structure's CanDeleted
		/// decides.
		/// </summary>
		public virtual bool AllowDelete()
		{
			if (_Structure == null)
			{
				return true;
			}
			else
			{
				return _Structure.CanDeleted;
			}
		}

		//***
		public virtual ListViewItem CreateListViewItem()
		{
			// The new item is stored in ListItem so that later Changed calls keep its text and
			// tooltip current, and its Tag points back to this object.
			ListViewItem res = new ListViewItem();
			res.SubItems.Clear();
			res.Text = ToNodeString();
			res.Tag = this;

			ListItem = res;

			return res;
		}

		/// <summary>
		/// Moves only when the previous sibling node holds a CMetaObject. The project swap goes
		/// through the static CHsProject.Project with the earlier item first, and then the parent's
		/// child list is reordered. True is returned even without a parent.
		/// </summary>
		public virtual bool MoveUp()
		{
			if ((Node != null)
				&& (Node.PrevNode != null)
				&& (Node.PrevNode.Tag != null)
				&& (Node.PrevNode.Tag is CMetaObject))
			{
				CMetaObject mo = Node.PrevNode.Tag as CMetaObject;

				if (mo != null)
				{
					CHsProject.Project.ChangeItems(mo, this);
					
					if (_Parent != null)
					{
						_Parent.MoveChild(this, 1);
					}

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirror of MoveUp: ChangeItems again gets the earlier item first, here this object and
		/// then the next sibling.
		/// </summary>
		public virtual bool MoveDown()
		{
			if ((Node != null)
				&& (Node.NextNode != null)
				&& (Node.NextNode.Tag != null)
				&& (Node.NextNode.Tag is CMetaObject))
			{
				CMetaObject mo = Node.NextNode.Tag as CMetaObject;
				
				if (mo != null)
				{
					CHsProject.Project.ChangeItems(this, mo);
					
					if (_Parent != null)
					{
						_Parent.MoveChild(this, 2);
					}

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Derives ShortPath from the tree position by dropping the first segment of the parent
		/// node's FullPath. Example: a parent path Root\A\B gives A\B, and a parent that is the
		/// root gives an empty path. This relies on the tree using the backslash as its path
		/// separator, and the caption is kept.
		/// </summary>
		public void UpdatePathFromNode()
		{
			if ((Node != null) && (Node.TreeView != null))
			{
				string path = "";
				if (Node.Parent != null)
				{
					string[] p = Node.Parent.FullPath.Split('\\');
					path = string.Join("\\", p, 1, p.Length - 1);
				}

				ChangeFullPath(path, null);
			}
		}

		/// <summary>
		/// Loads only into a PictureBox and only for a non-empty path; a missing file clears the
		/// image. The box's visibility is left to the caller.
		/// </summary>
		protected void ShowPreview(object o, string _path)
		{
			if ((o is PictureBox) && (_path != null) && (_path.Length > 0))
			{
				PictureBox pb = o as PictureBox;
				if (System.IO.File.Exists(_path))
				{
					pb.LoadAsync(_path);
				}
				else
				{
					pb.Image = null;
				}
			}
		}

		/// <summary>
		/// Folders always accept, a root accepts when its CanDrop allows this ItemType, and every
		/// other destination, including null, is refused.
		/// </summary>
		public virtual bool CanPaste(object _dest, CCopyStructure _copy)
		{
			if ((_dest != null) && (_dest is CFolder))
			{
				//Objekt auf einen Ordner ----> immer zulaessig
				return true;
			}
			else if ((_dest != null) && (_dest is CTreeRoot))
			{
				//Objekt auf Root ---> zulaessig, wenn am Root DropTyp vorhanden ist
				if ((_dest as CTreeRoot).CanDrop(ItemType))
				{
					return true;
				}
			}
			else if ((_dest != null) && (_dest is CMetaObject))
			{
				//Objekt auf Objekt     ----> NIE!!! zulaessig
				return false;
			}
			return false; //EmptyFiller
		}

		/// <summary>
		/// Wird von den Objekten überschrieben (memo)
		/// </summary>
		public virtual void BeforeMove(object _dest, CCopyStructure _copy)
		{
		}

		/// <summary>
		/// Re-derives the path from the node's new place, so an override that skips this base call
		/// leaves ShortPath and FullPath at the old location.
		/// </summary>
		public virtual void AfterMove(object _dest, CCopyStructure _copy)
		{
			UpdatePathFromNode();
		}

		/// <summary>
		/// Items with a structure report its MasterItemType; others fall back to their own item
		/// type.
		/// </summary>
		public virtual int GetRootItemType()
		{ 
			if (_Structure != null)
			{
				return _Structure.MasterItemType;
			}
			return _ItemType;
		}

		/// <summary>
		/// Walks from this object's own node up to the root and returns true if any node's tag is
		/// _obj, including this node itself; without a node the result is false.
		/// </summary>
		protected bool IsLoop(CMetaObject _obj)
		{
			for (TreeNode tn = Node; tn != null; tn = tn.Parent)
			{
				if ((tn.Tag is CMetaObject) && ((tn.Tag as CMetaObject) == _obj))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Adds _obj once, so repeated calls add no duplicates; NotUsedBy removes it again.
		/// </summary>
		public void UsedBy(CMetaObject _obj)
		{
			if (!_Linked.Contains(_obj))
			{
				_Linked.Add(_obj);
			}
		}

		public void NotUsedBy(CMetaObject _obj)
		{
			if (_Linked.Contains(_obj))
			{
				_Linked.Remove(_obj);
			}
		}

		public List<CMetaObject> GetLinkedList()
		{
			return _Linked;
		}

		public bool CheckIfLinked()
		{
			return _Linked.Count > 0; 
		}

		public virtual void GetLinks(ref List<CObjectLink> _lst)
		{
		}

		/// <summary>
		/// The default insertion point is the parent of this object's node, so new items land
		/// beside it; _Node must be set.
		/// </summary>
		public virtual TreeNode GetInsertNode(object _tag)
		{
			return _Node.Parent;
		}

		public virtual bool CanDoDrag()
		{
			return true;
		}
		#endregion
	}
}
