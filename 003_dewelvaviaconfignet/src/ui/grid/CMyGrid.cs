/*
 * Extends a third-party property grid so it can show and edit the project's configuration objects.
 * ShowObjectInGrid is the entry point: it picks a builder by the kind of object passed in, which
 * can be a field container, a folder, a single meta object or a collection of them. It fills the
 * grid while the display mode is switched off, and it records the selected parent, the selected
 * object and a help topic. Those three fields are read later by the toolbar help button, the
 * button-click, drag-and-drop and change handlers. A lock toggle on the toolbar makes
 * ShowObjectInGrid ignore new selections, so the current contents stay on screen.
 */
using de.welvavia.config_framework;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace de.welvavia.config_net.ui.grid
{
	/// <summary>
	/// Zusammenfassung für CMyGrid.
	/// </summary>
	public class CMyGrid : VisualHint.SmartPropertyGrid.PropertyGrid
	{
		#region Fields
		/// <summary>
		/// Windows message code for a key press; ProcessKeyPreview only acts on messages with this
		/// code.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
		/// <summary>
		/// Shared display attribute for checkbox rows; GetCheckboxText creates it on first use and
		/// then hands out the same instance to every caller.
		/// </summary>
		private static VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute _checkbox = null;
        /// <summary>
        /// Fields currently bound to grid rows by CreatePluginFields. ClearPluginFields empties
        /// this list, and OnPropertyExpanded searches it by row id.
        /// </summary>
        private System.Collections.Generic.List<de.welvavia.config_framework.CGridFieldBase> _PluginFields = new List<CGridFieldBase>();
		/// <summary>
		/// Owner of the shown object, kept only when it is a meta object; tspHelp_Click uses it to
		/// find a plugin or device help file.
		/// </summary>
		private object _SelectedParent = null;
		/// <summary>
		/// Object whose properties are shown. The drag-and-drop handlers, HandleChanged and the
		/// link-editing code read it.
		/// </summary>
		private object _SelectedTag = null;
		/// <summary>
		/// Help state: null means no help is offered and the help button is disabled; an empty
		/// string enables the button, which then opens the help index instead of a topic.
		/// </summary>
		private string _HelpTopic = null;
		/// <summary>
		/// Set and cleared only by the lock toolbar button; while true, ShowObjectInGrid returns at
		/// once.
		/// </summary>
		private bool _locked = false;
		private ToolStripButton tspLock;
		private ToolStripButton tspHelp;
		#endregion 

		#region Control
		/// <summary>
		/// Adds nothing to the base constructor; the toolbar buttons only exist once InitToolbar
		/// has been called.
		/// </summary>
		public CMyGrid() : base()
		{
		}
		#endregion
		#region Init 
		/// <summary>
		/// Lazy accessor: the first call builds the attribute with two display strings, and every
		/// later call returns that same object.
		/// </summary>
		public static VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute GetCheckboxText()
		{
			// The shared attribute is kept in a static field, so one instance serves every grid in
			// the process.
			if (_checkbox == null)
				_checkbox = new VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute(new string[]{"",""});
			
			return _checkbox;
		}

        /// <summary>
        /// ändert den Anzeige- bzw. Enable-Zustand
        /// </summary>
        /// <param name="_sender">auslösendes Feld</param>
        /// <param name="_gridLine">betroffenes GridLineItem</param>
        public static void ChangeState(CGridFieldBase _sender, object _gridLine)
        {
            // Only grid rows from the grid library are handled; any other object, or a null
            // sender, leaves the grid unchanged.
            if (_sender != null && _gridLine != null && _gridLine is VisualHint.SmartPropertyGrid.PropertyEnumerator)
            {
                ((VisualHint.SmartPropertyGrid.PropertyEnumerator)_gridLine).Property.ParentGrid.ShowProperty((VisualHint.SmartPropertyGrid.PropertyEnumerator)_gridLine, _sender.Visible);
                ((VisualHint.SmartPropertyGrid.PropertyEnumerator)_gridLine).Property.ParentGrid.EnableProperty((VisualHint.SmartPropertyGrid.PropertyEnumerator)_gridLine, _sender.Enabled);
            }
        }
		#endregion 
		
		#region Properties
		/// <summary>
		/// liefert true, wenn das Grid für anstehende Änderungen gesperrt ist.
		/// </summary>
		public bool Lock
		{
			// Read-only view of the state toggled by the lock toolbar button.
			get
			{
				return _locked;
			}
		}
		#endregion

		#region ToolBar
		/// <summary>
		/// initializes default toolbar
		/// </summary>
		/// <param name="_showLock"></param>
		/// <param name="_showHelp"></param>
		public void InitToolbar(bool _showLock, bool _showHelp)
		{
			// Each button is optional; the fields stay null when a button is not created, and
			// later code checks tspHelp for null before using it.
			if (_showLock)
			{
				tspLock = new ToolStripButton(CTranslate.Lng.Translate("#grid.lock"));
				tspLock.DisplayStyle = ToolStripItemDisplayStyle.Image;
				// Images are looked up by file name in the shared bitmap list; lime pixels are
				// drawn as transparent.
				tspLock.Image = CUiTools.Bitmaps.Images["grid_lock1.bmp"];
				tspLock.ImageScaling = ToolStripItemImageScaling.None;
				tspLock.ImageTransparentColor = Color.Lime;
				tspLock.Click += new System.EventHandler(this.tsp_Click);
				this.Toolbar.Items.Add(tspLock);
			}
			if (_showHelp)
			{
				// The separator is added only when both buttons are shown, so a lone help button
				// has no separator in front of it.
				if (_showLock)
					this.Toolbar.Items.Add(new ToolStripSeparator());
				tspHelp = new ToolStripButton(CTranslate.Lng.Translate("#grid.help"));
				tspHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
				tspHelp.Image = CUiTools.Bitmaps.Images["tb_help1.bmp"];
				tspHelp.ImageScaling = ToolStripItemImageScaling.None;
				tspHelp.ImageTransparentColor = Color.Lime;
				tspHelp.Click += new System.EventHandler(this.tspHelp_Click);
				this.Toolbar.Items.Add(tspHelp);
			}
		}

		/// <summary>
		/// Looks for a help file through the selected parent, checking each kind in a fixed order;
		/// the first match wins.
		/// </summary>
		private void tspHelp_Click(object sender, EventArgs e)
		{
			string file = "";
			string topic = "";
			// Plugin instance: its external plugin object supplies the help file, if the plugin
			// and its external part are both set.
			if (_SelectedParent != null && _SelectedParent is CQuadPlugin && 
				(_SelectedParent as CQuadPlugin).Plugin != null && (_SelectedParent as CQuadPlugin).Plugin.External != null)
				file = ((CBasePlugIn)(_SelectedParent as CQuadPlugin).Plugin.External).GetHelpFile();
			else
			if (_SelectedParent != null && _SelectedParent is CQuadPluginTemplate && 
				(_SelectedParent as CQuadPluginTemplate).External != null)
				file = ((CBasePlugIn)(_SelectedParent as CQuadPluginTemplate).External).GetHelpFile();
			else
			if (_SelectedParent != null && _SelectedParent is CQuadDevice && 
				(_SelectedParent as CQuadDevice).Template != null && (_SelectedParent as CQuadDevice).Template.External != null)
				file = (_SelectedParent as CQuadDevice).Template.External.GetHelpFile();
			else
			if (_SelectedParent != null && _SelectedParent is CQuadDeviceTemplate && 
				(_SelectedParent as CQuadDeviceTemplate).External != null)
				file = (_SelectedParent as CQuadDeviceTemplate).External.GetHelpFile();
			else
			if (_SelectedParent != null && _SelectedParent is CQuadFunctionDevice)
			{
				file = "";
				CQuadFunctionDevice _device = _SelectedParent as CQuadFunctionDevice;
				file = _device.GetHelpFile();
			}
			else
			if (_SelectedParent != null && _SelectedParent is CQuadRoomDevice)
			{
				file = "";
				CQuadRoomDevice _device = _SelectedParent as CQuadRoomDevice;
				file = _device.GetHelpFile();
			}
			else 
			{
				// Fallback when no parent-specific help applies: the global help file, opened at
				// the topic recorded when the object was shown.
				file = CConfig.HelpPath;
				topic = _HelpTopic;
			}

			// An empty or null file name opens nothing. Only the fallback branch sets a topic, so
			// plugin and device help always opens at the index.
			if (file != null && file.Length > 0)
			{
				if (topic != null && topic.Length > 0)
					Help.ShowHelp(this, file, HelpNavigator.Topic, topic);
				else
					Help.ShowHelp(this, file, HelpNavigator.Index);
			}
		}


		/// <summary>
		/// Eventhandler for Toolbar button press 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tsp_Click(object sender, EventArgs e)
		{
			// Toggles the button's checked state and the lock flag together, so the two always
			// match.
			if (sender is ToolStripButton)
			{
				ToolStripButton b = sender as ToolStripButton;
				if (b.Checked)
				{
					// Unchecking unlocks the grid; from the next selection on, ShowObjectInGrid
					// fills the grid again.
					_locked = false;
					b.Checked = false;
				}
				else
				{
					_locked = true;
					b.Checked = true;
				}
			}
		}
		#endregion

        #region add property values to the grid
		/// <summary>
		/// Setup the grid for this object
		/// </summary>
		/// <param name="_obj"> Object to setup PropertyGrid</param>
		public void ShowObjectInGrid(object _parent, object _obj)
		{
			// While locked, the grid keeps its old contents and its stored selection and help
			// state, and the help button state is not touched.
			if (_locked)
				return;

			// Starts from null so that branches which clear the grid leave the help button
			// disabled when the method ends.
			_HelpTopic = null;
			try
			{
				// Field container, as built by plugins: the fields themselves are rendered, and
				// the parent is kept only if it is a meta object.
				if (_obj is CGridFields)
				{
					if (_parent is CMetaObject)
					{
						_SelectedParent = _parent;
						_SelectedTag = _parent;
					}
					else
					{
						_SelectedParent =  null;
						_SelectedTag = null;
					}

					// The display mode is set to None while rows are built and restored
					// afterwards, and the work runs inside BeginUpdate and EndUpdate.
					this.BeginUpdate();
					try
					{
						VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes d = this.DisplayMode;
						if (this.DisplayMode != VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None)
							this.DisplayMode = VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None;
						ClearGrid();
						// Clears the grid first, then CreatePluginFields sets _HelpTopic from the
						// container when it has at least one field.
						CreatePluginFields(_obj as CGridFields);
						this.DisplayMode = d;
					}
					finally
					{
						this.EndUpdate();
						// Containers without a help topic still enable the help button;
						// tspHelp_Click then falls back to the global help index.
						if (_HelpTopic == null)
							_HelpTopic = "";
					}
				}
				else
				if (_obj is CFolder)
				{
					// A read-only folder disables the whole control; its help topic may be null,
					// which disables the help button.
					this.Enabled = !(_obj as CFolder).ReadOnly;
					_SelectedParent =  null;
					_SelectedTag = _obj;
					_HelpTopic = (_obj as CFolder).HelpTopic;
					this.BeginUpdate();
					try
					{
						VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes d = this.DisplayMode;
						if (this.DisplayMode != VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None)
							this.DisplayMode = VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None;
						CFolder.CreateGrid(_obj as CFolder, this);
						this.DisplayMode = d;
					}
					finally
					{
						this.EndUpdate();
					}
				}
				else
				if ((_obj is CMetaObject) || (_obj is CMetaObjectCollection))
				{
					// A single object is wrapped in a one-item collection so every type-specific
					// builder receives the same pair: the primary object and all selected objects.
					CMetaObject co = null;
					CMetaObjectCollection col = null;
					if (_obj is CMetaObject)
					{	
						co = (CMetaObject)_obj;
						col = new CMetaObjectCollection();
						col.ItemType = co.ItemType;
						col.Add(co);
					}
					else
					{
						col = _obj as CMetaObjectCollection;
						// For a collection, the first item becomes the primary object. An empty
						// collection leaves co null and ends in the clear branch below.
						if (col.Count > 0)
							co = col[0];
					}
					if (co != null)
					{
						if (_parent is CMetaObject)
							_SelectedParent = _parent;
						else
							_SelectedParent = null;
						_SelectedTag = co;

                        // The tree structure entry for the item type provides the help topic and
                        // the read-only flag; when it is missing, both keep their earlier values.
                        CStructureItem _si = CHsProject.Project.TreeStructure.GetObject(co.ItemType);
						if (_si != null)
						{
							// Plugins get an empty topic, which enables the button, while
							// tspHelp_Click takes their help file from the plugin itself.
							if (!(co is CQuadPlugin))
							_HelpTopic = _si.HelpTopic;
							else
							if (co is CQuadPlugin)
							_HelpTopic = "";
							this.Enabled = !_si.IsReadOnly;
						}
						this.BeginUpdate();
						try
						{
							VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes d = this.DisplayMode;
							if (this.DisplayMode != VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None)
								this.DisplayMode = VisualHint.SmartPropertyGrid.PropertyGrid.DisplayModes.None;
							// Dispatch on the item type. Some builders also receive the collection
							// so that InitMultiselect can bind the other selected items; unknown
							// types get an empty grid.
							switch(co.ItemType)
							{
								case CHsConstants.DataType.HSC_OBJ_INTERN:
									CHsCobjectInternal.CreateGrid((co as CHsCobjectInternal), this);
									break;
								case CHsConstants.DataType.HSC_OBJ_EIB:
									CHsCobjectEIB.CreateGrid((co as CHsCobjectEIB), this, null);
									break;
								case CHsConstants.DataType.HSC_ARCHIV:
									CHsArchive.CreateGrid(co as CHsArchive, this);
									break;
								case CHsConstants.DataType.HSC_ARCHIVITEM:
									CHsArchiveItem.CreateGrid(co as CHsArchiveItem, this);
									break;
								case CHsConstants.DataType.HSC_MSGARCHIV:
									CHsMsgArchive.CreateGrid(co as CHsMsgArchive, this);
									break;
								case CHsConstants.DataType.HSC_MSGARCHIVITEM:
									CHsMsgArchiveItem.CreateGrid(co as CHsMsgArchiveItem, this);
									break;
								case CHsConstants.DataType.HSC_CAMARCHIVE:
									CHsCamArchive.CreateGrid(co as CHsCamArchive, this);
									break;
								case CHsConstants.DataType.HSC_SEQUENZ:
									CHsSequence.CreateGrid(co as CHsSequence, this);
									break;
								case CHsConstants.DataType.HSC_USERGROUP:
									CQuadUserGroup.CreateGrid((CQuadUserGroup)co, this, col);
									break;
								case CHsConstants.DataType.HSC_USER:
									CQuadUser.CreateGrid((CQuadUser)co, this, col);
									break;
								case CHsConstants.DataType.HSC_DEVICETEMPLATE:
									CQuadDeviceTemplate.CreateGrid((CQuadDeviceTemplate)co, this, col);
									break;
								case CHsConstants.DataType.HSC_DEVICE:
									CQuadDevice.CreateGrid((CQuadDevice)co, this, col);
									break;
								case CHsConstants.DataType.HSC_ROOM:
									CQuadRoom.CreateGrid((CQuadRoom)co, this, col);
									break;
								case CHsConstants.DataType.HSC_MENU:
									CQuadMenu.CreateGrid((CQuadMenu)co, this, col);
									break;
								case CHsConstants.DataType.HSC_FUNCTION:
									CQuadFunction.CreateGrid(co as CQuadFunction, this, col);
									break;
								case CHsConstants.DataType.HSC_PLUGINTEMPLATE:
									CQuadPluginTemplate.CreateGrid(co as CQuadPluginTemplate, this, col);
									break;
								case CHsConstants.DataType.HSC_PLUGIN:
									CQuadPlugin.CreateGrid(co as CQuadPlugin, this, col);
									break;
								case CHsConstants.DataType.HSC_DEVICEROOM:
									CQuadRoomDevice.CreateGrid(co as CQuadRoomDevice, this, col);
									break;
								case CHsConstants.DataType.HSC_DEVICEFUNCTION:
									CQuadFunctionDevice.CreateGrid(co as CQuadFunctionDevice, this, col);
									break;
								case CHsConstants.DataType.HSC_MYTOUCH:
									CQuadMyTouch.CreateGrid(co as CQuadMyTouch, this, col);
									break;
								case CHsConstants.DataType.HSC_MYTOUCHITEM:
									CQuadMyTouchItem.CreateGrid(co as CQuadMyTouchItem, this);
									break;
								case CHsConstants.DataType.HSC_TOUCH_HEADER:
									CQuadHeader.CreateGrid(co as CQuadHeader, this, col);
									break;
								case CHsConstants.DataType.HSC_BGPICS:
									CQuadBgImages.CreateGrid(co as CQuadBgImages, this, col);
									break;
								case CHsConstants.DataType.HSC_BROWSER_SETTING:
									CQuadBrowserSetting.CreateGrid(co as CQuadBrowserSetting, this, col);
									break;
								case CHsConstants.DataType.HSC_SCENE:
									CHsScene.CreateGrid(co as CHsScene, this);
									break;
								case CHsConstants.DataType.HSC_BROWSER:
									CQuadBrowser.CreateGrid(co as CQuadBrowser, this, col);
									break;
								case CHsConstants.DataType.HSC_GIPC:
									CQuadGIPC.CreateGrid(co as CQuadGIPC, this, col);
									break;
								case CHsConstants.DataType.HSC_DESIGN:
									CQuadDesigns.CreateGrid(co as CQuadDesigns, this, col);
									break;
								default:
									this.ClearGrid();
									break;
							}
								
							// Restored only if the builder did not throw; EndUpdate in the finally
							// block runs in either case.
							this.DisplayMode = d;
						}
						finally
						{
							this.EndUpdate();
						}
					}
					else
					{
						// Empty collection: the selection is reset and the grid emptied.
						_SelectedParent =  null;
						_SelectedTag = null;
						ClearGrid();
					}
				}
				else
				{
					// Any other object type, including null, empties the grid and forgets the
					// selection.
					_SelectedParent = null;
					_SelectedTag = null;
					ClearGrid();
				}
			}
            catch (Exception ex)
            {
				// Exceptions from the builders are logged and not rethrown, so a failing builder
				// can leave the grid partly filled.
				CLog.Error.Log(ex);
            }
			// The help button's state follows the outcome: it is enabled unless _HelpTopic is
			// still null.
			if (tspHelp != null)
				tspHelp.Enabled = (_HelpTopic != null);
		}
		/// <summary>
		/// Disables the help button but leaves the topic as an empty string, not null.
		/// </summary>
		public void ClearHelp()
		{
			_HelpTopic = "";
			if (tspHelp != null)
				tspHelp.Enabled = false;
		}

        /// <summary>
		/// Alle Zeilen im Grid löschen
		/// </summary>
		public void ClearGrid()
		{
			// Bound fields are released before the rows are removed, so no field keeps a reference
			// to a removed grid row.
			ClearPluginFields();
			this.Clear();
		}        
		/// <summary>
		/// Liste aller felder löschen
		/// </summary>
		private void ClearPluginFields()
		{
			// Calls Clear on each field before the list itself is emptied.
			if (_PluginFields != null && _PluginFields.Count > 0)
			{
				foreach(CGridFieldBase _f in _PluginFields)
				{
					_f.Clear();
				}
				_PluginFields.Clear();
			}
		}
		/// <summary>
		/// Liste der Felder in einem GridFields-Container erzeugen
		/// </summary>
		/// <param name="_gf"></param>
		private void CreatePluginField(CGridFields _gf, VisualHint.SmartPropertyGrid.PropertyEnumerator peMainGroup, CGridFieldBase fld)
		{
			// Adds one field under the given category. Line types not listed in the switch add no
			// row and leave the field unregistered.
			VisualHint.SmartPropertyGrid.PropertyEnumerator peChild = null;
			switch(fld.LineType)
			{
				case GridLineType.button:
					// Button, view and link rows all use the registered button feel;
					// HandleButtonClick decides what a click does from the value's type.
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment);
					InitButton(peChild, !_gf.ReadOnly);
					break;
				case GridLineType.view:
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment);
					InitButton(peChild, !_gf.ReadOnly);
					break;
				case GridLineType.text:
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment);
					InitField(peChild, !_gf.ReadOnly);
					break;
				case GridLineType.list:
					// List rows get their display values from the field's Extended data through a
					// display attribute.
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment, 
						new System.Attribute[]{new VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute(false, fld.Extended)});
					InitList(peChild, !_gf.ReadOnly);
					break;
				case GridLineType.link:
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment);
					InitButton(peChild, !_gf.ReadOnly);
					break;
				case GridLineType.checkbox:
					peChild = this.AppendProperty(peMainGroup, fld.ID, fld.Text, fld.Object, fld.Member, fld.Comment, 
						new System.Attribute[]{new VisualHint.SmartPropertyGrid.PropertyValueDisplayedAsAttribute(new string[]{"",""})});
					InitCheckbox(peChild, !_gf.ReadOnly);
					break;
			}
			// Links the field and its row both ways. The field keeps its row, and its state-change
			// event calls ChangeState, so later changes to Visible or Enabled update the grid.
			if (peChild != null)
			{
				this.ShowProperty(peChild, fld.Visible);
				// In a read-only container the row stays disabled from the Init call, whatever the
				// field's own Enabled flag says.
				if (! _gf.ReadOnly)
					this.EnableProperty(peChild, fld.Enabled);
				fld.GridLine = peChild;
				fld.OnChangeState += new ChangeState(CMyGrid.ChangeState);
				_PluginFields.Add(fld);
			}

		}
        /// <summary>
        /// Builds the grid from a field container. Plain fields go under a main category with id 1
        /// and the container's title. Each groupbegin field opens a category of its own with its
        /// children below it.
        /// </summary>
        public void CreatePluginFields(CGridFields _gf)
        {
			ClearPluginFields();

			// A null or empty container only releases the old fields; it adds no rows and leaves
			// _HelpTopic and Enabled unchanged.
			if (_gf != null && _gf.Fields.Count > 0)
			{
				string _title = string.Empty;
				if (_gf.Title != null)
	                _title = _gf.Title;
				_HelpTopic = _gf.HelpTopic;
				VisualHint.SmartPropertyGrid.PropertyEnumerator peMainGroup = this.AppendRootCategory(1, _title);
				foreach(CGridFieldBase _field in _gf.Fields)
				{
					switch(_field.LineType)
					{
						case GridLineType.groupbegin:
						{
							CGridFieldBase child = null;
							CGridFieldGroup grp = _field as CGridFieldGroup;
							// The group field is registered like a plain field, so it reacts to
							// state changes and OnPropertyExpanded can find it by id.
							VisualHint.SmartPropertyGrid.PropertyEnumerator peGroup = this.AppendRootCategory(grp.ID, grp.Text);
							this.ShowProperty(peGroup, _field.Visible);
							this.EnableProperty(peGroup, _field.Enabled);
							_field.GridLine = peGroup;
							_field.OnChangeState += new ChangeState(CMyGrid.ChangeState);
							
							_PluginFields.Add(_field);
							// Null items in the group are skipped; the others are added under the
							// group's category in order.
							for(int i = 0; i < grp.Count; i++)
							{
								child = grp.GetItem(i);
								if (child != null)
	                                CreatePluginField(_gf, peGroup, child);
							}
							// Expands or collapses the group from its stored Open flag, which
							// OnPropertyExpanded keeps up to date.
							this.ExpandProperty(peGroup, grp.Open);
							break;
						}

						default:
							CreatePluginField(_gf, peMainGroup, _field);
							break;
					}
				}
				// Re-enables the control, which an earlier read-only folder or structure entry may
				// have disabled.
				this.Enabled = true;
			}
		}
		#endregion
		
		#region Event Handling
		/// <summary>
		/// Event tritt ein, wenn eine Gruppe auf- bzw. zugeklappt wurde
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPropertyExpanded(VisualHint.SmartPropertyGrid.PropertyExpandedEventArgs e)
		{
			// Writes the new expanded state back to every group field with the row's id, so
			// rebuilding the grid reopens the group in the same state.
			for (int i = 0; i < _PluginFields.Count; i++)
			{
				if (_PluginFields[i].ID == e.PropertyEnum.Property.Id && _PluginFields[i] is CGridFieldGroup)
					(_PluginFields[i] as CGridFieldGroup).Open = e.Expanded;
			}
			// The base handler runs after the stored state has been updated.
			base.OnPropertyExpanded (e);
		}
		/// <summary>
		/// Konvertieren der Pluginlink-Typen in andere Itemtypen
		/// </summary>
		/// <param name="_link"></param>
		/// <returns></returns>
		private int[] ConvertPluginLinkType(CPluginLink _link)
		{
			// Maps link kinds to item types for the selection dialog. For example, AnyOBject
			// becomes two types, EIB and internal objects; any other kind except Archive is passed
			// on as its numeric enum value.
			if (_link.ItemType == EExportedItemType.AnyOBject)
				return new int[]{CHsCobjectEIB.DataType, CHsCobjectInternal.DataType};
			if (_link.ItemType == EExportedItemType.Archive)
				return new int[]{CHsArchive.DataType};
			return new int[]{(int)_link.ItemType};
		}
		/// <summary>
		/// Handler für Button-Click event im propertygrid
		/// </summary>
		/// <param name="e"></param>
		public bool HandleButtonClick(VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
		{
			// Handles button rows by the type of their value. Returns true when the type is known,
			// even if the dialog was cancelled, and false for other types or on an exception,
			// which is logged.
			try 
			{
				VisualHint.SmartPropertyGrid.PropertyValue pv = e.PropertyEnum.Property.Value;
				object pvValue = null;
				// With several selected objects, the first target's value decides which editor
				// opens.
				if (pv.HasMultipleValues)
				{
					pvValue = pv.GetValue(0);
				}
				else
				{
					pvValue = pv.GetValue();
				}
				if (pvValue is CObjectLink)
				{
					CObjectLink link = pvValue as CObjectLink;
					// Object link: a tree dialog filtered by the link's own filter, starting from
					// the current link.
					FSelectObject _tree = new FSelectObject();
					try
					{
						_tree.SetFilter(link.Filter);
						_tree.InitTree(link);
						if (_tree.ShowDialog() == DialogResult.OK)
						{
							this.BeginUpdate();
							try
							{
								object _res = _tree.GetResult();

								// The result is applied to every selected object. Each target's
								// link is cleared first and resolved only when a meta object was
								// chosen; any other result leaves the links empty.
								object[] targets = pv.TargetInstances;
								for(int i = 0; i < targets.Length; i++)
								{
									// BeforeLinkChanged and AfterLinkChanged surround each change,
									// so a target sees both its old and its new link.
									if (targets[i] is CMetaObject)
										(targets[i] as CMetaObject).BeforeLinkChanged(e.PropertyEnum.Property.Id);
	                                CObjectLink obj = pv.GetValue(i) as CObjectLink;
									obj.Clear();
									if (_res != null && _res is CMetaObject)
									{
	                                    obj.Resolve(_res as CMetaObject);
										(_res as CMetaObject).Update();
									}
									if (targets[i] is CMetaObject)
										(targets[i] as CMetaObject).AfterLinkChanged(e.PropertyEnum.Property.Id, _res);
								}
								// The shown object is updated once more after all targets, then
								// the row editor is redrawn and the change is reported through the
								// event args.
								if (_SelectedTag != null && _SelectedTag is CMetaObject)
									(_SelectedTag as CMetaObject).Update();
								this.RefreshInPlaceCtrl();
								e.PropertyChanged = true;
							}
							finally
							{
								this.EndUpdate();
							}
						}
					}
					finally
					{
						// Runs even when the dialog throws or is cancelled.
						_tree.Clear();
					}
				   
					return true;
				}
				if (pvValue is CQuadMenuImage)
				{
					CQuadMenuImage img = pvValue as CQuadMenuImage;
					FSelectImage _select = new FSelectImage();
					List<CImagePreviewItem> l = new List<CImagePreviewItem>();
					// Menu image: every image in the value's category becomes a preview item, the
					// list is sorted, and the current file is preselected.
					List <CXamlImageItem>items = CXamlManager.Manager.GetImages(img.Categorie);
					for(int i = 0; i < items.Count; i++)
					{
						CImagePreviewItem p = new CImagePreviewItem();
						p.Xaml = items[i].Xaml;
						p.Name = items[i].Name;
						p.Preview = items[i].Preview;
						p.Image = items[i];
						l.Add(p);
					}
					ImageListSorter imgSorter = new ImageListSorter();
					l.Sort(imgSorter);
					_select.Init(l, (pvValue as CQuadMenuImage).GetFile());
					if (_select.ShowDialog() == DialogResult.OK)
					{
						this.BeginUpdate();
						try
						{
							int result = _select.ResultIdx;
							// ResultIdx is checked against the sorted list, so a negative or
							// too-large index changes nothing. A valid index sets that image on
							// every target.
							if (result >= 0 && result < l.Count)
							{
								for(int i = 0; i < pv.TargetInstances.Length; i++)
								{
									CQuadMenuImage iimg = pv.GetValue(i) as CQuadMenuImage;
									iimg.SetImage((CXamlImageItem)l[result].Image);
								}
								this.RefreshInPlaceCtrl();
								e.PropertyChanged = true;
							}
						} 
						finally
						{
							this.EndUpdate();
						}
					}
					return true;
				}
				if (pvValue is CQuadUserGroupSelector)
				{
					// Group selector: the state of 60 groups is merged across all targets into a
					// mask, and the mask starts the dialog.
					CQuadUserGroupSelector _mask = new CQuadUserGroupSelector();
					_mask.SetMask(0);
					int[] mask = new int[60];
					for(int i = 0; i < mask.Length; i++)
						mask[i] = 0;
					 
					for(int i = 0; i < pv.TargetInstances.Length; i++)
					{
						CQuadUserGroupSelector m = pv.GetValue(i) as CQuadUserGroupSelector;
						bool[] mskM = m.GetArray();
						if (mskM != null && mskM.Length == 60)
						{
							// Per group, bit 1 means some target has the group and bit 2 means
							// some target lacks it. For example, if the group is set for one of
							// two targets and not for the other, 1|2 gives 3.
							for(int j = 0; j < 60; j++)
							{
								if (mskM[j])
									mask[j] = mask[j] | 1;
								else
									mask[j] = mask[j] | 2;
							}
						}
					}
					// The dialog offers every user group of the project.
					System.Collections.Generic.List<CMetaObject> l = CHsProject.Project.GetData(CQuadUserGroup.DataType);
					FGroupSelector _dlg = new FGroupSelector();
					_dlg.Init(l, mask);
					if (_dlg.ShowDialog() == DialogResult.OK)
					{
						this.BeginUpdate();
						try
						{
							int[] gSelect = _dlg.GetMask();
							if (gSelect != null && gSelect.Length == 60)
							{
								for(int i = 0; i < pv.TargetInstances.Length; i++)
								{
									CQuadUserGroupSelector m = pv.GetValue(i) as CQuadUserGroupSelector;
									// A result of 1 sets the group and 2 clears it on every
									// target; any other value leaves each target's setting as it
									// was. A result array of another length is ignored.
									for(int j = 0; j < 60; j++)
									{
										if (gSelect[j] == 1)
											m.SetGroup(j, true);
										else
											if (gSelect[j] == 2)
											m.SetGroup(j, false);
									}
								}
							}
							this.RefreshInPlaceCtrl();
							e.PropertyChanged = true;
						} 
						finally
						{
							this.EndUpdate();
						}
					}
					return true;
				}
				if (pvValue is CPluginLink)
				{
					CPluginLink link = (CPluginLink)pvValue;
					// Links of kind None open no dialog but still count as handled.
					if (link.ItemType != EExportedItemType.None)
					{
						FSelectObject _tree = new FSelectObject();
						try
						{
							if (link.ItemType == EExportedItemType.Archive)
							{
								// Archive links add the filter string "isChild" to the dialog.
								_tree.SetFilter("isChild");
							}
							int[] l = ConvertPluginLinkType(link);
							_tree.InitTree(l, link.ID);
							if (_tree.ShowDialog() == DialogResult.OK)
							{
								this.BeginUpdate();
								try
								{
									object _res = _tree.GetResult();
									// A chosen meta object sets the link's id and text; any other
									// result, such as none, resets the link with SetID(0).
									if (_res != null && _res is CMetaObject)
									{
										link.ID = ((CMetaObject)_res).ID;
										link.Text = ((CMetaObject)_res).ToString();
										pv.SetValue(link);
										e.PropertyChanged = true;
									}
									else
									{
										link.SetID(0);
										pv.SetValue(link);
										e.PropertyChanged = true;
									}
								}
								finally
								{
									this.EndUpdate();
								}
							} 
						}
						finally
						{
							_tree.Clear();
						}
					}
					return true;
				}
				if (pvValue is CPluginImage)
				{
					CPluginImage img = pvValue as CPluginImage;
					CPluginImageManager man = img.GetImageManager();
					// Without an image manager no dialog opens, and the click still counts as
					// handled.
					if (man != null)
					{
						FSelectImage _select = new FSelectImage();
						List<CImagePreviewItem> l = new List<CImagePreviewItem>();
						List <CPluginImageItem>items = man.GetImages(img.Category);
						for(int i = 0; i < items.Count; i++)
						{
							CImagePreviewItem p = new CImagePreviewItem();
							p.Xaml = items[i].Xaml;
							p.Name = items[i].Name;
                            p.Preview = items[i].Preview;
							l.Add(p);
						}
						ImageListSorter imgSorter = new ImageListSorter();
						l.Sort(imgSorter);
						_select.Init(l, (pvValue as CPluginImage).GetFile());
						if (_select.ShowDialog() == DialogResult.OK)
						{
							this.BeginUpdate();
							try
							{
								int result = _select.ResultIdx;
								if (result >= 0 && result < l.Count)
								{
									// The chosen preview's Xaml value becomes the image file, and
									// the value is written back to the row.
									img.SetFile(l[result].Xaml);
									pv.SetValue(pvValue);
									e.PropertyChanged = true;
								}
							} 
							finally
							{
								this.EndUpdate();
							}
						}
					}
					return true;
				}
				if (pvValue is CFileLink)
				{
					CFileLink image = pvValue as CFileLink;
					OpenFileDialog _dialog = new OpenFileDialog();
					// The file dialog offers jpg and jpeg files first and all files as a second
					// choice, starting from the current file.
					_dialog.Filter = "*.jpg;*.jpeg|*.jpg;*.jpeg|*.*|*.*";
					_dialog.FileName = image.GetFile();
					if (_dialog.ShowDialog() == DialogResult.OK)
					{
						this.BeginUpdate();
						try
						{
							image.SetFile(_dialog.FileName);
							pv.SetValue(image);
							e.PropertyChanged = true;
						}
						finally
						{
							this.EndUpdate();
						}
					}
					return true;
				}
				return false;
			}
			catch(Exception ex)
			{
				CLog.Error.Log(ex);
				return false;
			}
		}
		
		/// <summary>
		/// Mit gehobenem Item über PropertyGrid drag&drop-Oberfläche laufen
		/// </summary>
		/// <param name="e"></param>
		public bool HandleDragDrop(DragEventArgs e)
		{
			// Drag coordinates are screen positions; they are converted to client coordinates
			// before looking up the row under the cursor.
			Point pntMousePos = new Point(e.X, e.Y);
		    pntMousePos = this.PointToClient(pntMousePos);

			Rectangle rctItem = new Rectangle();
			VisualHint.SmartPropertyGrid.PropertyEnumerator pe = 
				this.PropertyItemFromPoint(pntMousePos, out rctItem);
			// A drop only happens onto a row while a meta object is shown, and only tree nodes
			// that carry a meta object are accepted.
			if ((pe != null) && (pe.Property != null) && (_SelectedTag != null) && _SelectedTag is CMetaObject)
			{
				int id = pe.Property.Id;
				if (e.Data.GetDataPresent(typeof(TreeNode)))
				{
					TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
					if (sourceNode.Tag != null && sourceNode.Tag is CMetaObject)
					{
						CMetaObject meta = sourceNode.Tag as CMetaObject;
					
						this.BeginUpdate();
						try
						{
							// A shown plugin handles the drop itself with the row id; otherwise
							// every target of the row's value is offered the dragged object.
							if (_SelectedTag != null && (_SelectedTag is CQuadPlugin))
							{
								if ((_SelectedTag as CMetaObject).CanDrop(meta, DropDestination.Grid, id))
								{
									(_SelectedTag as CMetaObject).Drop(meta, DropDestination.Grid, id);
								}
							}
							else
							{
								object[] t = pe.Property.Value.TargetInstances;
								for(int i = 0; i < t.Length; i++)
								{
									if (t[i] is CMetaObject)
									{
										if ((t[i] as CMetaObject).CanDrop(meta, DropDestination.Grid, id))
										{
											(t[i] as CMetaObject).Drop(meta, DropDestination.Grid, id);
										}
									}
									else
									if (t[i] is CQuadDeviceSlot)
									{
										// Device slots pass the drop to their link, which resolves
										// to the dragged object if CanDrop allows it.
										CQuadDeviceSlot slot = t[i] as CQuadDeviceSlot;
										if (slot.Link != null && slot.Link.CanDrop(meta))
										{
											slot.Link.Resolve(meta);
										}
									}
									else
									if (t[i] is IPlugin)
									{
										if ((t[i] as IPlugin).CanDrop(DragDropDestination.Grid, meta, id))
										{
											(t[i] as IPlugin).DropOverGrid(meta, id);
										}
									}
								}
								this.RefreshInPlaceCtrl();
							}
						}
						finally
						{
							this.EndUpdate();
						}
						// The project is marked modified and true is returned once a valid node is
						// dropped, even if no target accepted it.
						CHsProject.Project.Modify();
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Zu Testzwecken soll verifiziert werden können, ob über
		/// dem dargestellten Zielgebiet ein Drop möglich ist
		/// </summary>
		/// <param name="e"></param>
		public bool HandleDragOver(DragEventArgs e)
		{
			// Checks only whether the shown object accepts the dragged node for the row under the
			// cursor, not each of the row's targets.
			Point pntMousePos = new Point(e.X, e.Y);
			pntMousePos = this.PointToClient(pntMousePos);
			
			Rectangle rctItem = new Rectangle();
			VisualHint.SmartPropertyGrid.PropertyEnumerator pe = 
				this.PropertyItemFromPoint(pntMousePos, out rctItem);
			if ((pe != null) && (pe.Property != null)  && (_SelectedTag != null) && (_SelectedTag is CMetaObject))
			{
				int id = pe.Property.Id;
				if (e.Data.GetDataPresent(typeof(TreeNode)))
				{
					TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
					if ((sourceNode.Tag != null) && (sourceNode.Tag is CMetaObject))
					{
                        if ((_SelectedTag as CMetaObject).CanDrop(sourceNode.Tag as CMetaObject, DropDestination.Grid, id))
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Änderung im Property-Grid
		/// </summary>
		/// <param name="e"></param>
		public object HandleChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
		{
			// Marks the project modified and passes the change on. The return value is the object
			// whose display the caller should refresh, or null when the row has no target.
			VisualHint.SmartPropertyGrid.PropertyValue pv = e.PropertyEnum.Property.Value;
			object _object = pv.TargetInstance;
			if (_object != null)
			{
				CHsProject.Project.Modify();
                
				// For plugins, the change goes to the plugin, through its assembly when a plugin
				// instance is shown, and the target object is returned without the item-change
				// notice.
				if (_SelectedTag is de.welvavia.config_framework.IPlugin ||
					_SelectedTag is CQuadPlugin)
				{
					if (_SelectedTag is CQuadPlugin)
					{
						if ((_SelectedTag as CQuadPlugin).MyAssembly != null)
							(_SelectedTag as CQuadPlugin).MyAssembly.OnGridChanged();
					}
					else
						(_SelectedTag as IPlugin).OnGridChanged();
				}
                else
				if (_object is CMetaObject)
				{
					// Meta objects are announced as changed to the project. Menus, touch items and
					// browsers also get ChangeGrid so that rows which depend on the edited value
					// can be adjusted.
					CHsProject.Project.OnItemChanged((CMetaObject)_object, ItemChangedTypes.Changed);
					//if the item is a quadsolution-database-item and was edited 
					//in the grid the gui has to be updated
                    switch ((_object as CMetaObject).ItemType)
                    {
                        case CHsConstants.DataType.HSC_MENU:
                            CQuadMenu.ChangeGrid(_object as CQuadMenu, this);
                            break;
                        case CHsConstants.DataType.HSC_MYTOUCHITEM:
                            CQuadMyTouchItem.ChangeGrid(_object as CQuadMyTouchItem, this);
                            break;
                        case CHsConstants.DataType.HSC_BROWSER:
                            CQuadBrowser.ChangeGrid(_object as CQuadBrowser, this);
                            break;
                    }
					return _object; //returnvalue ist meta->UI-Update
				}
				else
				if (_object is CFolder)
				{
					// Folders refresh their own node and all child nodes.
					CFolder f = _object as CFolder;
					f.UpdateNode();
					f.UpdateAllChildren();
					return f; //returnvalue ist Folder->UI-Update
				}
				return _object; //returnvalue ist UI-Update
			}
			return null;
		}

		#endregion 

		#region Field-Initializer
		/// <summary>
		/// Property für das Darstellen eines Editierbaren Feldes initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		public void InitField(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe)
		{
			// Shortcut for an editable row.
			InitField(_pe, true);
		}

		/// <summary>
		/// Property für das Darstellen eines Editierbaren Feldes initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		/// <param name="_Enable">Eingabe erlaubt ja nein</param>
		public void InitField(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, bool _Enable)
		{
			this.EnableProperty(_pe, _Enable);
		}

		/// <summary>
		/// Property für das Darstellen eines Buttons initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		public void InitButton(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe)
		{
			InitButton(_pe, true);
		}
		/// <summary>
		/// Property für das Darstellen eines Buttons initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		/// <param name="_Enable">Eingabe erlaubt ja nein</param>
		public void InitButton(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, bool _Enable)
		{
			// Set through the grid's registered feel named "button"; the same naming pattern is
			// used for checkbox and list below.
			_pe.Property.Feel = this.GetRegisteredFeel("button");
			this.EnableProperty(_pe, _Enable);
		}

		/// <summary>
		/// Property für das Darstellen einer Checkbox initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		public void InitCheckbox(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe)
		{
			InitCheckbox(_pe, true);
		}

		/// <summary>
		/// Property für das Darstellen einer Checkbox initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		/// <param name="_Enable">Eingabe erlaubt ja nein</param>
		public void InitCheckbox(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, bool _Enable)
		{
			_pe.Property.Feel = this.GetRegisteredFeel("checkbox");
			// Checkbox rows also get a checkbox look in addition to the feel.
			_pe.Property.Look = new VisualHint.SmartPropertyGrid.PropertyCheckboxLook();
			this.EnableProperty(_pe, _Enable);
		}

		/// <summary>
		/// Property für das Darstellen einer Liste initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		public void InitList(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe)
		{
			InitList(_pe, true);
		}
		/// <summary>
		/// Property für das Darstellen einer Liste initialisieren
		/// </summary>
		/// <param name="_pe">Zu verändernde Control-Zeile</param>
		/// <param name="_Enable">Eingabe erlaubt ja nein</param>
		public void InitList(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, bool _Enable)
		{
			_pe.Property.Feel = this.GetRegisteredFeel("list");
			this.EnableProperty(_pe, _Enable);
		}
		/// <summary>
		/// Überprüfung auf Gültige URL setzen
		/// </summary>
		/// <param name="_pe">Zu prüfendes Feld</param>
		public void InitValidURLOnly(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe)
		{
			// Validation failures reach OnValueValidation, which marks the row red.
			_pe.Property.Value.Validator = new PropertyValidatorURL();
		}

		/// <summary>
		/// Überprüfung auf Min max setzen
		/// </summary>
		/// <param name="_pe">Zu prüfendes Feld</param>
		public void InitValidIntMinMax(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, int _min, int _max)
		{
			// Limits the row's value to the given range with the grid library's min/max validator.
			_pe.Property.Value.Validator = new VisualHint.SmartPropertyGrid.PropertyValidatorMinMax(_min, _max);
		}

		/// <summary>
		/// Mehrfachselektion im Grid initialisieren
		/// </summary>
		/// <param name="_pe"></param>
		/// <param name="_col"></param>
		/// <param name="_Member"></param>
		public void InitMultiselect(VisualHint.SmartPropertyGrid.PropertyEnumerator _pe, CMetaObjectCollection _col, string _Member)
		{
			// Index 0 is the primary object already bound to the row, so only the other items are
			// added as targets. For example, a collection of 3 adds items 1 and 2.
			if (_col != null && _Member != null && _Member.Length > 0)
			{
				for(int i =1; i < _col.Count; i++)
					AddTargetInstance(_pe, _col[i], _Member);
			}
		}
		#endregion
		
		/// <summary>
		///  im keypress-event reagieren wir auf einige Löschkommandos,
		/// ausserdem löschen wir das content-feld, wenn wir in einem
		/// CObjektLink stehen und ein String eingetippt wird.
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		protected override bool ProcessKeyPreview(ref System.Windows.Forms.Message m)
		{
			// Only key-down messages are examined; all others go straight to the base handler.
			if (m.Msg == WM_KEYDOWN)
			{
				if ((int)m.WParam == (int)Keys.Delete)
				{
					// Delete on an object-link row clears the link, surrounded by the link-change
					// callbacks. It raises the change event and consumes the key so the grid does
					// not handle it as well.
					if (this.SelectedPropertyEnumerator != null && this.SelectedPropertyEnumerator.Property != null && this.SelectedPropertyEnumerator.Property.Value != null)
					{
						VisualHint.SmartPropertyGrid.PropertyValue pv = this.SelectedPropertyEnumerator.Property.Value;
						object pvValue = pv.GetValue();
						if (pvValue != null && pvValue is CObjectLink)
						{
							CObjectLink link = pvValue as CObjectLink;
							if (pv.TargetInstance is CMetaObject)
								(pv.TargetInstance as CMetaObject).BeforeLinkChanged(this.SelectedPropertyEnumerator.Property.Id);
							link.Clear();
							if (pv.TargetInstance is CMetaObject)
								(pv.TargetInstance as CMetaObject).AfterLinkChanged(this.SelectedPropertyEnumerator.Property.Id, null);
							pv.SetValue(pvValue);
							this.OnPropertyChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(this.SelectedPropertyEnumerator));
							this.RefreshInPlaceCtrl();
							return true;
						}
					}
				}
				else
				if (this.SelectedPropertyEnumerator != null && this.SelectedPropertyEnumerator.Property != null && this.SelectedPropertyEnumerator.Property.Value != null)
				{
					VisualHint.SmartPropertyGrid.PropertyValue pv = this.SelectedPropertyEnumerator.Property.Value;
					object pvValue = pv.GetValue();
					if (pvValue != null)
					{
						// On a link row, a letter or digit opens a search dialog seeded with that
						// character. Other keys, and rows without links, go to the base handler.
						if (pvValue is CObjectLink || pvValue is CPluginLink)
						{
							string result = string.Empty;
							switch((Keys)(int)m.WParam)
							{
								case Keys.A:
								case Keys.B:
								case Keys.C:
								case Keys.D:
								case Keys.E:
								case Keys.F:
								case Keys.G:
								case Keys.H:
								case Keys.I:
								case Keys.J:
								case Keys.K:
								case Keys.L:
								case Keys.M:
								case Keys.N:
								case Keys.O:
								case Keys.P:
								case Keys.Q:
								case Keys.R:
								case Keys.S:
								case Keys.T:
								case Keys.U:
								case Keys.V:
								case Keys.W:
								case Keys.X:
								case Keys.Y:
								case Keys.Z:
									// Letter keys give the lowercase key name; for example, Keys.K
									// gives "k". Top-row and numeric-keypad digits map to the same
									// text.
									result = ((Keys)(int)m.WParam).ToString().ToLower();
									break;
								case Keys.D0:
								case Keys.NumPad0:
									result = "0";
									break;
								case Keys.D1:
								case Keys.NumPad1:
									result = "1";
									break;
								case Keys.D2:
								case Keys.NumPad2:
									result = "2";
									break;
								case Keys.D3:
								case Keys.NumPad3:
									result = "3";
									break;
								case Keys.D4:
								case Keys.NumPad4:
									result = "4";
									break;
								case Keys.D5:
								case Keys.NumPad5:
									result = "5";
									break;
								case Keys.D6:
								case Keys.NumPad6:
									result = "6";
									break;
								case Keys.D7:
								case Keys.NumPad7:
									result = "7";
									break;
								case Keys.D8:
								case Keys.NumPad8:
									result = "8";
									break;
								case Keys.D9:
								case Keys.NumPad9:
									result = "9";
									break;
							}
							// Once a character is recognised, the key is consumed even when no
							// item types are found and no dialog opens.
							if (result.Length > 0)
							{
								string filter = "";
								int[] l = null;
								if (pvValue is CObjectLink)
								{
									l = (pvValue as CObjectLink).GetItemTypes();
									filter = (pvValue as CObjectLink).Filter;
								}
								else
								if (pvValue is CPluginLink)
								{
									l = ConvertPluginLinkType(pvValue as CPluginLink);
								}
								if (l != null && l.Length > 0)
								{
									FSelectObject _tree = new FSelectObject();
									try
									{
										_tree.SetFilter(filter);
										_tree.InitList(result, l);
										if (_tree.ShowDialog() == DialogResult.OK)
										{
											if (pvValue is CObjectLink)
											{
												if (_tree.SelectedObject != null)
												{
													// For object links the result is resolved like a
													// button selection, but only on the row's single
													// target.
													if (pv.TargetInstance is CMetaObject)
														(pv.TargetInstance as CMetaObject).BeforeLinkChanged(this.SelectedPropertyEnumerator.Property.Id);
													(pvValue as CObjectLink).Resolve(_tree.SelectedObject);
													if (pv.TargetInstance is CMetaObject)
														(pv.TargetInstance as CMetaObject).AfterLinkChanged(this.SelectedPropertyEnumerator.Property.Id, _tree.SelectedObject);
													pv.SetValue(pvValue);
													this.OnPropertyChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(this.SelectedPropertyEnumerator));
												}
											}
											else
											if (pvValue is CPluginLink)
											{
												if (_tree.SelectedObject != null)
												{
													(pvValue as CPluginLink).SetID(_tree.SelectedObject.ID);
													pv.SetValue(pvValue);
													this.OnPropertyChanged(new VisualHint.SmartPropertyGrid.PropertyChangedEventArgs(this.SelectedPropertyEnumerator));
												}
											}
											this.RefreshInPlaceCtrl();
										}
									}
									finally
									{
										_tree.Clear();
										l = null;
									}
								}
								return true;
							}
						}
					}
				}
			}
			return base.ProcessKeyPreview (ref m);
		}

		/// <summary>
		/// Validierungs-Ereignis bei Werteänderung behandeln
		/// </summary>
		/// <param name="e"></param>
		protected override void OnValueValidation(VisualHint.SmartPropertyGrid.ValueValidationEventArgs e)
		{
			// Without a row to mark, validation goes straight to the base class.
			if (e == null || e.PropertyEnum == null || e.PropertyEnum.Property == null)
			{
				base.OnValueValidation (e);
				return;
			}

			// Invalid values turn the row red and replace its comment with a translated message.
			if (e.ValueValidationResult == VisualHint.SmartPropertyGrid.PropertyValue.ValueValidationResult.CannotConvertValue ||
				e.ValueValidationResult == VisualHint.SmartPropertyGrid.PropertyValue.ValueValidationResult.InvalidListValue ||
				e.ValueValidationResult == VisualHint.SmartPropertyGrid.PropertyValue.ValueValidationResult.ValueIsNotValid)
			{
				e.PropertyEnum.Property.ForeColor = Color.Red;
				// The original comment is saved in Tag only once, so repeated failures do not
				// overwrite it with the error message.
				if (e.PropertyEnum.Property.Tag == null)
					e.PropertyEnum.Property.Tag = e.PropertyEnum.Property.Comment;
				e.PropertyEnum.Property.Comment = CTranslate.Lng.Translate("#msg.grid.valuevalidation");
			}
			else
			{
				// A valid value restores the saved comment, clears Tag and resets the text color.
				if (e.PropertyEnum.Property.Tag != null && e.PropertyEnum.Property.Tag is string)
				{
					e.PropertyEnum.Property.Comment = (string)e.PropertyEnum.Property.Tag;
					e.PropertyEnum.Property.Tag = null;
				}
				e.PropertyEnum.Property.ForeColor = SystemColors.ControlText;
			}

			base.OnValueValidation (e);
		}

		/// <summary>
		/// Ermittelt das erste nicht leere Element.
		/// Kategorien sind immer leer. Kategorien können aber
		/// Inhalt haben. 
		/// </summary>
		/// <returns></returns>
		public VisualHint.SmartPropertyGrid.PropertyEnumerator FindFirst()
		{
			// Returns the first row shown. If that row is a root category with children, its first
			// child is returned instead, because categories carry no value of their own.
			VisualHint.SmartPropertyGrid.PropertyEnumerator p = this.FirstDisplayedProperty;
			if (p.Property is VisualHint.SmartPropertyGrid.RootCategory)
			{
				if (p.Count > 0)
					return p.Children;
				else
					return p;
			}
			return p;
		}

	}
}
