// Stand-in for the config class of the sample's service plug-in, which the host installs with the
// plug-in's package as plugins/data/quadservice/plugin_config.dll (named by nsconfig in its
// interface.xml). Written from its callers alone: what the editor (003) calls through IPlugin and
// what the service tile (002, CQuadService.onProjectData) reads from the data.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using de.welvavia.config_framework;

namespace hs_config_quad_service
{
	/// <summary>
	/// The editor's side of the service tile: the one communication object the tile shows, kept as
	/// &lt;quadservice&gt;&lt;myko id="..." /&gt;&lt;/quadservice&gt;, set on its grid row (by the
	/// selection or a drop). No sub elements.
	/// </summary>
	public class CQuadServiceConfig : IPlugin
	{
		/// <summary>
		/// Id of the object's grid row.
		/// </summary>
		public const int FieldKo = 1001;

		private CPluginLink myKo = new CPluginLink(EExportedItemType.AnyOBject, 0, string.Empty);

		/// <summary>
		/// The row's value; the grid sets its id.
		/// </summary>
		public CPluginLink Ko
		{
			get { return myKo; }
		}

		public void Init(string _languageCode, XmlReader _config, CPluginImageManager _images)
		{
		}

		public void Free()
		{
		}

		public void LoadFromArray(byte[] _data)
		{
			XmlReader xml = XmlReader.Create(new MemoryStream(_data));
			try
			{
				while (xml.Read())
				{
					if (xml.NodeType == XmlNodeType.Element && xml.Name == "myko")
					{
						int id = 0;
						int.TryParse(xml.GetAttribute("id"), out id);
						myKo.SetID(id);
					}
				}
			}
			finally
			{
				xml.Close();
			}
		}

		public void SaveToArray(ref byte[] _data)
		{
			MemoryStream ms = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			XmlWriter xml = XmlWriter.Create(ms, settings);
			xml.WriteStartElement("quadservice");
			xml.WriteStartElement("myko");
			xml.WriteAttributeString("id", myKo.ID.ToString());
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.Close();
			_data = ms.ToArray();
		}

		public void Validate(ref List<CPluginErrorItem> _errors)
		{
			if (myKo.ID <= 0)
				_errors.Add(new CPluginErrorItem(EPluginErrorMsgType.Error, "Service: kein Objekt gewählt."));
		}

		public void GetLinks(ref List<CPluginLink> _links)
		{
			_links.Add(myKo);
		}

		public void OnSelectNode(CGridFields _fields)
		{
			_fields.Title = "Service";
			_fields.Fields.Add(new CGridFieldBase(GridLineType.link, FieldKo, "Objekt", this, "Ko", "Das Objekt, das die Kachel zeigt."));
		}

		public void OnSelectChild(CPluginListItem _child, CGridFields _fields)
		{
		}

		public void OnGridChanged()
		{
		}

		public void OnItemChanged(CHsBase _item, ItemChangedTypes _type)
		{
			if (_type == ItemChangedTypes.Deleted && _item.ID == myKo.ID)
				myKo.SetID(0);
		}

		public bool CanDrop(DragDropDestination _dest, CHsBase _obj, int _fieldID)
		{
			return _dest == DragDropDestination.Grid && _fieldID == FieldKo &&
				(_obj.ItemType == CHsConstants.DataType.HSC_OBJ_EIB || _obj.ItemType == CHsConstants.DataType.HSC_OBJ_INTERN);
		}

		public void DropOverGrid(CHsBase _obj, int _fieldID)
		{
			myKo.SetID(_obj.ID);
		}

		public CPluginListItem DropOverList(CHsBase _obj)
		{
			return null;
		}

		public CPluginListItems GetChilds()
		{
			return new CPluginListItems();
		}

		public CPluginListItem CreateChild()
		{
			return null;
		}

		public bool DeleteChild(CPluginListItem _child)
		{
			return false;
		}

		public void MoveChildUp(CPluginListItem _child)
		{
		}

		public void MoveChildDown(CPluginListItem _child)
		{
		}

		public bool CanAddChilds()
		{
			return false;
		}

		public bool CanDeleteChilds()
		{
			return false;
		}

		public bool CanMoveChilds()
		{
			return false;
		}
	}
}
