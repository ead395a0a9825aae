using System.Collections.Generic;
using System.Xml;

namespace de.welvavia.config_framework {

	/// <summary>
	/// Where an object of the project is dropped on a plug-in: on a line of its grid or on the list
	/// of its sub elements.
	/// </summary>
	public enum DragDropDestination : int {
		Grid        = 1,
		SubElements = 2
	}

	/// <summary>
	/// What happened to an object of the project: Change (its own data, e.g. the caption), Changed
	/// (edited in the grid) or Deleted.
	/// </summary>
	public enum ItemChangedTypes : int {
		Change  = 1,
		Changed = 2,
		Deleted = 3
	}

	/// <summary>
	/// The editor's side of a plug-in: the class named in the plug-in's description, created from
	/// its plugin_config.dll. The editor hands it its data (LoadFromArray / SaveToArray), lets it
	/// fill the grid and keep a list of sub elements, and tells it about changes of the project.
	/// </summary>
	public interface IPlugin {
		/// <summary>
		/// Called once after creation: the editor's language, the plug-in's config_data.xml (null if
		/// there is none) and the manager of the images in its preview folder.
		/// </summary>
		void Init(string _languageCode, XmlReader _config, CPluginImageManager _images);
		void Free();

		void LoadFromArray(byte[] _data);
		/// <summary>
		/// Sets _data to the bytes to keep; null keeps nothing.
		/// </summary>
		void SaveToArray(ref byte[] _data);
		/// <summary>
		/// Adds the faults of the plug-in's data to _errors.
		/// </summary>
		void Validate(ref List<CPluginErrorItem> _errors);
		/// <summary>
		/// Adds the objects of the project the plug-in refers to.
		/// </summary>
		void GetLinks(ref List<CPluginLink> _links);

		void OnSelectNode(CGridFields _fields);
		void OnSelectChild(CPluginListItem _child, CGridFields _fields);
		void OnGridChanged();
		void OnItemChanged(CHsBase _item, ItemChangedTypes _type);

		bool CanDrop(DragDropDestination _dest, CHsBase _obj, int _fieldID);
		void DropOverGrid(CHsBase _obj, int _fieldID);
		/// <summary>
		/// Returns the sub element made of the dropped object, or null.
		/// </summary>
		CPluginListItem DropOverList(CHsBase _obj);

		CPluginListItems GetChilds();
		CPluginListItem CreateChild();
		bool DeleteChild(CPluginListItem _child);
		void MoveChildUp(CPluginListItem _child);
		void MoveChildDown(CPluginListItem _child);
		bool CanAddChilds();
		bool CanDeleteChilds();
		bool CanMoveChilds();
	}
}
