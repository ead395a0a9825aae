/*
 * Presents a plugin template in the configuration tree, backed by an optional External plugin
 * description that supplies version, manufacturer, contact and preview file. CreateGrid binds grid
 * rows to this object's properties by name, so the Ext properties feed the read-only rows. The
 * popup, delete and preview overrides keep the node read-only and show an image only when one
 * exists on disk.
 */
using System;

using System.Windows.Forms;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
	public class CQuadPluginTemplate : CMetaObject
	{

		public static int DataType=999001;

		public CPluginTemplate External=null;


		/// <summary>
		/// Does nothing when no grid is given. Otherwise it clears the grid and builds one main
		/// category: an editable Caption row, then three read-only rows. Each row is bound through
		/// the property name string, so renaming ExtVersion, ExtManufacturer or ExtContact would
		/// break the binding.
		/// </summary>
		public static void CreateGrid(CQuadPluginTemplate _obj, de.welvavia.config_net.ui.grid.CMyGrid _grid, CMetaObjectCollection _col) {

			if (_grid==null) return;
			_grid.ClearGrid();

			VisualHint.SmartPropertyGrid.PropertyEnumerator pe1;
			VisualHint.SmartPropertyGrid.PropertyEnumerator pe;
		
			//*** MAIN GROUP ***
			pe1=_grid.AppendRootCategory((int)CHSGridPropertyLine.HalGridItemTypes.TYPE_GENERIC_SECTION, CTranslate.Lng.Translate("#grid.maingroup"));

			//caption
			pe=_grid.AppendProperty(pe1, (int)CHSGridPropertyLine.HalGridItemTypes.TYPE_GENERIC_STRING, CTranslate.Lng.Translate("#grid.caption"),_obj,"Caption", CTranslate.Help.Translate("#grid.caption"));
			_grid.InitField(pe);
			_grid.InitMultiselect(pe, _col, "Caption");  


			//Version
			pe=_grid.AppendProperty(pe1, (int)CHSGridPropertyLine.HalGridItemTypes.TYPE_GENERIC_READONLY_STRING, CTranslate.Lng.Translate("#qplugin.version"),_obj,"ExtVersion", CTranslate.Help.Translate("#qplugin.version"));
			_grid.InitField(pe);
			_grid.InitMultiselect(pe, _col, "ExtVersion");  

			//Manufact
			pe=_grid.AppendProperty(pe1, (int)CHSGridPropertyLine.HalGridItemTypes.TYPE_GENERIC_READONLY_STRING, CTranslate.Lng.Translate("#qplugin.manufacturer"),_obj,"ExtManufacturer", CTranslate.Help.Translate("#qplugin.manufacturer"));
			_grid.InitField(pe);
			_grid.InitMultiselect(pe, _col, "ExtManufacturer");  

			//Contact
			pe=_grid.AppendProperty(pe1, (int)CHSGridPropertyLine.HalGridItemTypes.TYPE_GENERIC_READONLY_STRING, CTranslate.Lng.Translate("#qplugin.contact"),_obj,"ExtContact", CTranslate.Help.Translate("#qplugin.contact"));
			_grid.InitField(pe);
			_grid.InitMultiselect(pe, _col, "ExtContact");  

		}

		/// <summary>
		/// Always gives the node the shared read-only context menu and reports success.
		/// </summary>
		public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms) {

			CMetaObject.CreateReadOnlyPopup(_node, _tag, _cms);

			return true;
		}


		/// <summary>
		/// An empty string stands in when no External description is attached, so the grid never
		/// receives null. The other two Ext properties follow the same rule.
		/// </summary>
		public string ExtVersion {
			get {
				if(External != null) {
					return External.Version;
				}
				return "";
			}
		}

		public string ExtManufacturer {
			get {
				if(External != null) {
					return External.Manufacturer;
				}
				return "";
			}
		}

		public string ExtContact {
			get {
				if(External != null) {
					return External.Contact;
				}
				return "";
			}
		}


		/// <summary>
		/// Plugin templates can never be deleted from the tree.
		/// </summary>
		public override bool AllowDelete()
		{
			return false;
		}



		/// <summary>
		/// Short-circuit order matters: External and its FilePath are checked before GetPreviewFile
		/// is called, and the file must exist on disk.
		/// </summary>
		public override bool HasPreview() {
			return External!=null && External.FilePath!=null && External.FilePath.Length>0 && System.IO.File.Exists(External.GetPreviewFile());
		}

		/// <summary>
		/// Only a PictureBox target is handled, and only when HasPreview holds; otherwise the call
		/// does nothing.
		/// </summary>
		public override void ShowPreview(object o) {
			if (o is System.Windows.Forms.PictureBox) {
				if (HasPreview()) {
					ShowPreview(o, External.GetPreviewFile());
				}
			}
		}





	}

}
