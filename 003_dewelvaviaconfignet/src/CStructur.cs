/*
 * Builds a lookup of per-data-type descriptors that tell the configuration tree and list views how
 * to show and edit each kind of object, keyed by numeric type ID. The CStructur constructor
 * creates one CStructureItem per data type, fills in translated titles, icon and help keys, create
 * and delete rights, drag-drop targets, sort and order flags and optional handlers, and then
 * stores it in a Hashtable under its ItemType. GetObject hands the descriptor back, or null for an
 * unregistered type. CStructureItem supplies a default tree sorter and a default tree view handler
 * on first read. CStrucListCol turns a percentage into a width, and CListButton and
 * CDragDropDestination only carry data.
 */
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
	public class CStructur
	{
		/// <summary>
		/// Maps each int ItemType to its CStructureItem; Hashtable.Add throws ArgumentException on
		/// a duplicate key, so each data type can be registered only once or the constructor fails.
		/// </summary>
		private System.Collections.Hashtable hash = new Hashtable();

		/// <summary>
		/// Every CTranslate.Lng.Translate call runs here and its result is stored as a string, so
		/// titles and column captions keep the language that was active when this instance was
		/// built.
		/// </summary>
		public CStructur()
		{

			// One variable is reused for every region, so each region must start with a new
			// CStructureItem; reusing the old instance would store the same object under several
			// keys and later settings would overwrite earlier ones.
			CStructureItem NItem = null;

			#region CHsCobjectInternal
			// Read-only pattern: IsReadOnly plus CanCreate(false) and CanDeleted = false. The two
			// list columns take 75 and 25 percent, adding up to 100, so at a client width of 400
			// GetWidth gives 300 and 100.
			NItem = new CStructureItem();
			NItem.SetItemType(data.CHsCobjectInternal.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.coint");
			NItem.SingleName = CTranslate.Lng.Translate("#cobject.name");
			NItem.IconKey = "co_internal.ico";
			NItem.HelpTopic = "html/CHsCobjectInternal.html";
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.ListColumns.Add(new CStrucListCol(CTranslate.Lng.Translate("#grid.caption"), 75));
			NItem.ListColumns.Add(new CStrucListCol(CTranslate.Lng.Translate("#cobject.ga"), 25));
			// Order change off and sorting on, so MyTreeSorter returns a comparer (the default
			// TreeSorter here, since no custom sorter is set).
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsCobjectEIB
			NItem = new CStructureItem();
			NItem.SetItemType(data.CHsCobjectEIB.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.coeib");
			NItem.SingleName = CTranslate.Lng.Translate("#cobject.name");
			NItem.IconKey = "co_eib.ico";
			NItem.HelpTopic = "html/CHsCobjectEIB.html";
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.ListColumns.Add(new CStrucListCol(CTranslate.Lng.Translate("#grid.caption"), 75));
			NItem.ListColumns.Add(new CStrucListCol(CTranslate.Lng.Translate("#cobject.ga"), 25));
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsArchive
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsArchive.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.archive");
			NItem.SingleName = CTranslate.Lng.Translate("#archive.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.ShowChildsInTree = true;
			NItem.IconKey = "hsarchive.ico";
			NItem.HelpTopic = "html/CHsArchive.html";
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsArchiveItem
			NItem = new CStructureItem();
			// The two-argument form makes CHsArchive the master type, so ItemType and
			// MasterItemType differ for this entry; the one-argument form sets both to the same
			// value.
			NItem.SetItemType(de.welvavia.config_net.data.CHsArchiveItem.DataType, de.welvavia.config_net.data.CHsArchive.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#archiveitem.name");
			NItem.SingleName = CTranslate.Lng.Translate("#archiveitem.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "hsarchiveitem.ico";
			NItem.HelpTopic = "html/CHsArchive.html";
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsMsgArchive
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsMsgArchive.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.msgarchive");
			NItem.SingleName = CTranslate.Lng.Translate("msgarchive.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "hsmsgarchive.ico";
			NItem.HelpTopic = "html/CHsMsgArchive.html";
			// A non-empty SubChilds array makes SubEdit() return true; this entry lists message
			// archive items with SubGrid on and SubToolbar off.
			NItem.SubChilds = new int[] { de.welvavia.config_net.data.CHsMsgArchiveItem.DataType };
			NItem.SubGrid = true;
			NItem.SubToolbar = false;
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsMsgArchiveItem
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsMsgArchiveItem.DataType, de.welvavia.config_net.data.CHsMsgArchive.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#msgarchiveitem.name");
			NItem.SingleName = CTranslate.Lng.Translate("#msgarchiveitem.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.HelpTopic = "html/CHsMsgArchive.html";
			// Columns and ColumnsWidth are parallel arrays paired by index: one caption column
			// with width 100.
			NItem.Columns = new string[] { CTranslate.Lng.Translate("#grid.caption") };
			NItem.ColumnsWidth = new int[] { 100 };
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsScene
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsScene.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.scene");
			NItem.SingleName = CTranslate.Lng.Translate("#scene.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "hsscene.ico";
			NItem.HelpTopic = "html/CHsScene.html";
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsSequence
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsSequence.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.seq");
			NItem.SingleName = CTranslate.Lng.Translate("#seq.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "hsseq.ico";
			NItem.HelpTopic = "html/CHsSequence.html";
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CHsCamArchive
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CHsCamArchive.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.camarchive");
			NItem.SingleName = CTranslate.Lng.Translate("camarchive.name");
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "hscamarchive.ico";
			NItem.HelpTopic = "html/CHsCamArchive.html";
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadPluginTemplate
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadPluginTemplate.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qplugintpl");
			NItem.SingleName = CTranslate.Lng.Translate("#qplugintpl.name");
			NItem.IconKey = "qplugintpl.ico";
			NItem.HelpTopic = "html/CQuadPluginTemplate.html";
			NItem.IsReadOnly = true;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			// Preview and sub-element display are switched on here, while create and delete stay
			// off.
			NItem.CanPreview = true;
			NItem.ShowSubElements = true;
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadUserGroup
			// No AllowTreeFunctions call here, so AllowChangeOrder and AllowSorting keep their
			// false defaults and MyTreeSorter returns null.
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadUserGroup.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qgroup.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qgroups");
			NItem.IconKey = "qusergrp.ico";
			NItem.HelpTopic = "html/CQuadUserGroup.html";
			NItem.CanDeleted = false;
			NItem.CanCreate(false);
			NItem.ShowPopupInTree = false;
			NItem.SubChilds = new int[] { de.welvavia.config_net.data.CQuadUser.DataType };
			NItem.SubGrid = false;
			NItem.SubToolbar = true;
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadUser
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadUser.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#quser.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.quser");
			NItem.IconKey = "quser.ico";
			NItem.HelpTopic = "html/CQuadUser.html";
			// The drag-drop arrays list the data types that may be dropped onto a folder or onto
			// the root of this branch; here only users themselves.
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadUser.DataType };
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadUser.DataType };
			NItem.Columns = new string[] { CTranslate.Lng.Translate("#grid.caption") };
			NItem.ColumnsWidth = new int[] { 100 };
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadDeviceTemplate
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadDeviceTemplate.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qtpl.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qdevtpl");
			NItem.IconKey = "qdevicetpl.ico";
			NItem.HelpTopic = "html/CQuadDeviceTemplate.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IsReadOnly = true;
			NItem.CanPreview = true;
			// Both the tree view handler and the sorter are replaced. The custom sorter is only
			// handed out because AllowTreeFunctions(false, true) below turns sorting on; with
			// sorting off MyTreeSorter would return null despite this assignment.
			NItem.TreeViewHandler = new CTreeViewDeviceTplHandler();
			NItem.CustomTreeSorter = new CDeviceTplTreeSorter();
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadDevice
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadDevice.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qdevice.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qdev");
			NItem.IconKey = "qdevice.ico";
			NItem.HelpTopic = "html/CQuadDevice.html";
			// Device templates may be dropped on empty space as well as on folders and the root;
			// devices only on folders and the root.
			NItem.AllowDragDropOnEmpty = new int[] { de.welvavia.config_net.data.CQuadDeviceTemplate.DataType };
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadDeviceTemplate.DataType, de.welvavia.config_net.data.CQuadDevice.DataType };
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadDeviceTemplate.DataType, de.welvavia.config_net.data.CQuadDevice.DataType };
			NItem.SubToolbar = false;
			NItem.SubGrid = false;
			NItem.CanPreview = true;
			NItem.AllowTreeFunctions(false, true);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadRoom
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadRoom.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qroom.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qrooms");
			NItem.IconKey = "proj_qrooms.ico";
			NItem.TreeViewHandler = new CTreeViewRoomHandler();
			NItem.HelpTopic = "html/CQuadRoom.html";
			NItem.ShowChildsInTree = true;
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadRoom.DataType };
			// Manual ordering is enabled without an AllowTreeFunctions call, so AllowSorting stays
			// false and MyTreeSorter returns null, leaving the user-defined order in place.
			NItem.AllowChangeOrder = true;
			// Both tags map to CQuadRoomDevice, so GetItemType("device") or
			// GetItemType("devicetpl") on this descriptor yields the room device type instead of
			// the room type.
			NItem.AddNodeChild("device", de.welvavia.config_net.data.CQuadRoomDevice.DataType);
			NItem.AddNodeChild("devicetpl", de.welvavia.config_net.data.CQuadRoomDevice.DataType);
			// Three list buttons, in this order: devices with no tag, then rooms tagged "isRoom"
			// and "isFloor"; the tag travels unchanged in CListButton.Tag while the text is
			// translated now.
			NItem.AddListButton(de.welvavia.config_net.data.CQuadRoomDevice.DataType, "#maintree.qdev", null);
			NItem.AddListButton(de.welvavia.config_net.data.CQuadRoom.DataType, "#qroom.room", "isRoom");
			NItem.AddListButton(de.welvavia.config_net.data.CQuadRoom.DataType, "#qroom.floor", "isFloor");
			NItem.RootPreview = "qroom_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadRoomDevice
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadRoomDevice.DataType, de.welvavia.config_net.data.CQuadRoom.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qroom.device");
			NItem.ItemTitle = CTranslate.Lng.Translate("#qroom.device");
			NItem.IconKey = "qdevice.ico";
			NItem.HelpTopic = "html/CQuadRoomDevice.html";
			NItem.ShowPopupInTree = true;
			NItem.CanPreview = true;
			NItem.AllowCreateOnItem = false;
			// Order change on and sorting off, the reverse of most top-level entries.
			NItem.AllowTreeFunctions(true, false);
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadMenu
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadMenu.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qmenu.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qmenu");
			NItem.IconKey = "qmenu.ico";
			NItem.AllowTreeFunctions(true, false);
			NItem.CanPreview = true;
			NItem.HelpTopic = "html/CQuadMenu.html";
			NItem.AllowTreeFunctions(true, false);
			NItem.RootPreview = "qmenu_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadFunction
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadFunction.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qfct.name");
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qfct");
			NItem.IconKey = "qfct.ico";
			NItem.ShowChildsInTree = true;
			// Sorting is enabled by AllowTreeFunctions(false, true) further down; because
			// MyTreeSorter checks AllowSorting when it is read, the order of these two settings
			// does not matter.
			NItem.CustomTreeSorter = new CFunctionTreeSorter();
			NItem.AddNodeChild("device", de.welvavia.config_net.data.CQuadFunctionDevice.DataType);
			NItem.AddNodeChild("devicetpl", de.welvavia.config_net.data.CQuadFunctionDevice.DataType);
			NItem.AddListButton(de.welvavia.config_net.data.CQuadFunctionDevice.DataType, "#maintree.qdev", null);
			NItem.AddListButton(de.welvavia.config_net.data.CQuadFunction.DataType, "#maintree.qfct", null);
			NItem.HelpTopic = "html/CQuadFunction.html";
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadFunction.DataType };
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadFunction.DataType };
			NItem.AllowTreeFunctions(false, true);
			NItem.RootPreview = "qfct_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadFunctionDevice
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadFunctionDevice.DataType, de.welvavia.config_net.data.CQuadFunction.DataType);
			NItem.SingleName = CTranslate.Lng.Translate("#qfct.device");
			NItem.ItemTitle = CTranslate.Lng.Translate("#qfct.device");
			NItem.IconKey = "qdevice.ico";
			NItem.HelpTopic = "html/CQuadFunctionDevice.html";
			NItem.AllowTreeFunctions(true, false);
			NItem.AllowCreateOnItem = false;
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadPlugin
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadPlugin.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qplugins");
			NItem.SingleName = CTranslate.Lng.Translate("#qplugin.name");
			NItem.IconKey = "qplugin.ico";
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadPluginTemplate.DataType, de.welvavia.config_net.data.CQuadPlugin.DataType };
			// Nothing may be dropped on the root and nothing created there; since CanCreate is not
			// called, the other create flags keep their true defaults.
			NItem.AllowDragDropOnRoot = null;
			NItem.AllowCreateOnRoot = false;
			NItem.HelpTopic = "html/CQuadPlugin.html";
			NItem.TreeViewHandler = new CTreeViewQuadPluginHandler();
			NItem.AllowTreeFunctions(true, false);
			NItem.CanPreview = true;
			// Folders are read-only while the items themselves are not marked IsReadOnly.
			NItem.IsFolderReadOnly = true;
			NItem.RootPreview = "qplugin_quad_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadSystem
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadSystem.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qsystem");
			// SingleName is set to a plain empty string, not a translated key.
			NItem.SingleName = "";
			NItem.IconKey = "qsystem.ico";
			NItem.HelpTopic = "html/CQuadSystem.html";
			NItem.ShowChildsInTree = false;
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			// Both tree functions off, so this branch neither reorders nor sorts and MyTreeSorter
			// returns null.
			NItem.AllowTreeFunctions(false, false);
			NItem.RootPreview = "qsystem_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadMyTouch
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadMyTouch.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qmytouch");
			NItem.SingleName = CTranslate.Lng.Translate("#qmytouch.name");
			NItem.IconKey = "qmytouch.ico";
			NItem.HelpTopic = "html/CQuadMyTouch.html";
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadMyTouch.DataType };
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadMyTouch.DataType };
			NItem.ShowChildsInTree = true;
			// CanCreate(true) and CanDeleted = true match the defaults; they state full rights for
			// this branch explicitly.
			NItem.CanCreate(true);
			NItem.CanDeleted = true;
			NItem.AllowTreeFunctions(false, true);
			NItem.FolderPreview = "qmytouch_folder.png";
			NItem.RootPreview = "qmytouch_root.png";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadMyTouchItem
			// No titles are set for this entry, so SingleName and ItemTitle stay string.Empty;
			// CQuadMyTouch is its master type.
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadMyTouchItem.DataType, de.welvavia.config_net.data.CQuadMyTouch.DataType);
			NItem.IconKey = "qmytouchbtn.ico";
			NItem.HelpTopic = "html/CQuadMyTouchItem.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.ShowPopupInTree = false;
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadHeader
			// This and the following minimal entries set only help, icon and create/delete rights;
			// titles stay empty and every other flag keeps its default.
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadHeader.DataType);
			NItem.HelpTopic = "html/CQuadHeader.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "qheader.ico";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadBgImages
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadBgImages.DataType);
			NItem.HelpTopic = "html/CQuadBgImages.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "qbgimages.ico";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadGIPC
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadGIPC.DataType);
			NItem.HelpTopic = "html/CQuadGIPC.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "qgipc.ico";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadBrowser
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadBrowser.DataType);
			NItem.ItemTitle = CTranslate.Lng.Translate("#maintree.qbrowser");
			NItem.SingleName = CTranslate.Lng.Translate("#qbrowser.name");
			NItem.HelpTopic = "html/CQuadBrowser.html";
			NItem.IconKey = "qbrowser.ico";
			NItem.AllowDragDropOnFolder = new int[] { de.welvavia.config_net.data.CQuadBrowser.DataType };
			NItem.AllowDragDropOnRoot = new int[] { de.welvavia.config_net.data.CQuadBrowser.DataType };
			NItem.CanCreate(true);
			NItem.CanDeleted = true;
			NItem.AllowTreeFunctions(false, true);
			NItem.Columns = new string[] { CTranslate.Lng.Translate("#grid.caption") };
			NItem.ColumnsWidth = new int[] { 100 };
			NItem.RootPreview = "qbrowser_root.png";
			NItem.FolderPreview = "qbrowser_folder.png";
			NItem.CanPreview = true;
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadBrowserSetting
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadBrowserSetting.DataType);
			NItem.HelpTopic = "html/CQuadBrowserSetting.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "qbrowser_to.ico";
			hash.Add(NItem.ItemType, NItem);
			#endregion

			#region CQuadDesigns
			NItem = new CStructureItem();
			NItem.SetItemType(de.welvavia.config_net.data.CQuadDesigns.DataType);
			NItem.HelpTopic = "html/CQuadDesigns.html";
			NItem.CanCreate(false);
			NItem.CanDeleted = false;
			NItem.IconKey = "qdesigns.ico";
			hash.Add(NItem.ItemType, NItem);
			#endregion
		}

		/// <summary>
		/// Returns the descriptor registered for the type, or null when none exists, so callers
		/// must handle null.
		/// </summary>
		public CStructureItem GetObject(int _type)
		{
			if (hash.ContainsKey(_type))
				return (CStructureItem)hash[_type];
			return null;
		}
	}

	/// <summary>
	/// Mutable descriptor for one data type; most settings are public fields read directly by the
	/// UI, and the defaults below apply to whatever a registration does not set.
	/// </summary>
	public class CStructureItem
	{
		#region Member Variables
		public string SingleName = string.Empty;
		public string ItemTitle = string.Empty;

		public int LastSelectedID = 0;

		public string IconKey = string.Empty;
		/// <summary>
		/// Every entry keeps this root icon, since no registration overrides it.
		/// </summary>
		public string RootIconKey = "root.ico";
		public string FolderPreview = "";
		public string RootPreview = "";

		/// <summary>
		/// Both type values can only be changed through SetItemType and stay 0 until it is called.
		/// </summary>
		private int _ItemType = 0;
		private int _MasterItemType = 0;

		public bool CanDeleted = true;
		public bool AllowCreate = true;
		public bool AllowCreateOnRoot = true;
		public bool AllowCreateOnItem = true;
		public bool AllowCreateOnFolder = true;

		public bool ShowPopupInTree = true;
		public bool CanPreview = false;
		public bool AllowChangeOrder = false;
		public bool AllowSorting = false;

		/// <summary>
		/// Only writable from outside through CustomTreeSorter and read back through MyTreeSorter,
		/// which applies the AllowSorting check.
		/// </summary>
		private System.Collections.IComparer _CustomTreeSorter = null;

		public bool ShowChildsInTree = false;

		public bool IsReadOnly = false;
		public bool IsFolderReadOnly = false;
		public bool ShowSubElements = false;
		public bool SubGrid = true;
		public bool SubToolbar = true;
		public int[] SubChilds = null;

		public string HelpTopic = "html/index.htm";

		public string[] Columns = null;
		public int[] ColumnsWidth = null;
		public List<CStrucListCol> ListColumns = new List<CStrucListCol>();

		/// <summary>
		/// Maps node tag strings to the item type they stand for; read by GetItemType and
		/// HasNodeChilds.
		/// </summary>
		private Dictionary<string, int> _AllowedNodeChilds = new Dictionary<string, int>();

		/// <summary>
		/// Buttons keep insertion order, which is the index GetListButton uses.
		/// </summary>
		private List<CListButton> _ListButtons = new List<CListButton>();

		public int ItemType
		{
			get
			{
				return _ItemType;
			}
		}

		public int MasterItemType
		{
			get
			{
				return _MasterItemType;
			}
		}

		/// <summary>
		/// Null means no data type is listed for that drop target.
		/// </summary>
		public int[] AllowDragDropOnEmpty = null;
		public int[] AllowDragDropOnFolder = null;
		public int[] AllowDragDropOnRoot = null;

		private CTreeViewHandler _TreeViewHandler = null;

		#endregion

		#region Member Methodes
		/// <summary>
		/// A top-level type is its own master: SetItemType(x) is SetItemType(x, x).
		/// </summary>
		public void SetItemType(int _type)
		{
			this.SetItemType(_type, _type);
		}
		public void SetItemType(int _type, int _root)
		{
			_ItemType = _type;
			_MasterItemType = _root;
		}

		/// <summary>
		/// Sets all four create flags at once; entries that need mixed rights set single fields
		/// afterwards or instead, as the plugin entry does with AllowCreateOnRoot.
		/// </summary>
		public void CanCreate(bool _can)
		{
			AllowCreate = _can;
			AllowCreateOnFolder = _can;
			AllowCreateOnItem = _can;
			AllowCreateOnRoot = _can;
		}

		/// <summary>
		/// Sets ordering and sorting together; AllowTreeOrder and AllowTreeSort below change one
		/// flag each.
		/// </summary>
		public void AllowTreeFunctions(bool _order, bool _sort)
		{
			AllowChangeOrder = _order;
			AllowSorting = _sort;
		}

		public void AllowTreeOrder(bool _order)
		{
			AllowChangeOrder = _order;
		}

		public void AllowTreeSort(bool _sort)
		{
			AllowSorting = _sort;
		}

		public System.Collections.IComparer CustomTreeSorter
		{
			set
			{
				_CustomTreeSorter = value;
				
			}
		}

		/// <summary>
		/// Returns null whenever AllowSorting is false, even if a custom sorter was assigned.
		/// Otherwise, on the first read without a custom sorter it creates a TreeSorter through the
		/// setter and caches it, so later reads return the same instance and a sorter assigned
		/// earlier takes precedence.
		/// </summary>
		public System.Collections.IComparer MyTreeSorter
		{
			get
			{
				if (AllowSorting)
				{
					if (_CustomTreeSorter == null)
					{
						CustomTreeSorter = new TreeSorter();
					}
					return _CustomTreeSorter;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// The getter never returns null: an empty field, including one set to null on purpose, is
		/// filled with a new CTreeViewStandardHandler on the next read.
		/// </summary>
		public CTreeViewHandler TreeViewHandler
		{
			
			get
			{
				if (_TreeViewHandler == null)
				{
					_TreeViewHandler = new CTreeViewStandardHandler();
				}
				return _TreeViewHandler;
				
			}
			set
			{
				_TreeViewHandler = value;
			}
		}

		/// <summary>
		/// True only when SubChilds holds at least one type; both null and an empty array give
		/// false.
		/// </summary>
		public bool SubEdit()
		{
			if (SubChilds!=null&&SubChilds.Length > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True once at least one tag has been registered through AddNodeChild.
		/// </summary>
		public bool HasNodeChilds()
		{
			return _AllowedNodeChilds != null && _AllowedNodeChilds.Count > 0;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException for a tag already present and
		/// ArgumentNullException for a null tag.
		/// </summary>
		public void AddNodeChild(string _tag, int _type)
		{
			_AllowedNodeChilds.Add(_tag, _type);
		}

		/// <summary>
		/// Resolves a tree node tag to a data type: null, a non-string tag or an unregistered
		/// string all fall back to ItemType. On the room descriptor "device" yields
		/// CQuadRoomDevice.DataType, while "room" or an int tag yields the room type itself.
		/// </summary>
		public int GetItemType(object _tag)
		{
			if (_tag == null)
				return ItemType;

			if (_tag is string)
			{
				if (_AllowedNodeChilds.ContainsKey(_tag as string))
				{
					return _AllowedNodeChilds[_tag as string];
				}
				else
					return ItemType;
			}
			else
				return ItemType;
		}

		/// <summary>
		/// No bounds check: an index outside 0 to GetListButtonCount() - 1 throws
		/// ArgumentOutOfRangeException from the list.
		/// </summary>
		public CListButton GetListButton(int _idx)
		{
			return _ListButtons[_idx];
		}

		public int GetListButtonCount()
		{
			return _ListButtons.Count;
		}

		/// <summary>
		/// The language key is translated at once and only the resulting text is stored; the tag is
		/// kept as given, null included.
		/// </summary>
		public void AddListButton(int _type, string _lngKey,string _tag)
		{
			CListButton NButton = new CListButton();
			NButton.ItemType = _type;
			NButton.Text = CTranslate.Lng.Translate(_lngKey);
			NButton.Tag = _tag;

			_ListButtons.Add(NButton);
		}

		#endregion
	}

	/// <summary>
	/// A list column whose width is a percentage of the list's client width rather than a fixed
	/// size.
	/// </summary>
	public class CStrucListCol
	{
		public string Text = "";
		public int PercWidth = 100;

		public CStrucListCol(string _text, int _width)
		{
			Text = _text;
			PercWidth = _width;
		}

		/// <summary>
		/// Computes in double and truncates toward zero: for a client width of 333, 75 percent
		/// gives 249.75, returned as 249, and 25 percent gives 83.25, returned as 83, so the
		/// columns can total slightly less than the client width.
		/// </summary>
		public int GetWidth(int _clientWidth)
		{
			double myClientWidth = _clientWidth;
			double myPercWidth = PercWidth;
			double myRealWidth = myClientWidth / 100d * myPercWidth;

			return (int)myRealWidth;
		}
	}

	public class CListButton
	{
		public int ItemType;
		public string Tag;
		public string Text = "";
	}

	/// <summary>
	/// Data holder for a drop target: item type, mode and tag; it has no behavior of its own.
	/// </summary>
	public class CDragDropDestination
	{
		public int ItemType;
		public int Mode;
		public string Tag;
	}

	/// <summary>
	/// Declares only an empty public constructor and holds no state.
	/// </summary>
	public class TreeViewCreater
	{
		public TreeViewCreater()
		{
		}
	}
}
