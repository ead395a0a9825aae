/*
 * Wraps a plugin-supplied device template as a project object that can only be viewed. Its Ext
 * properties read through to External and fall back to empty values when no plugin is attached.
 * CreateGrid shows those values in the property grid, and it adds one row per template slot only
 * when exactly one item is selected. Delete is refused, and the context menu is the read-only one.
 * The preview and the icon both come from the plugin's files and folder when they are available.
 */
using System;
using System.Windows.Forms;

using de.welvavia.config_lib;
using VisualHint.SmartPropertyGrid;
using de.welvavia.config_net.ui.grid;

using de.welvavia.config_net;


namespace de.welvavia.config_net.data
{
    public class CQuadDeviceTemplate : CMetaObject
    {
        public static int DataType = 999004;
        /// <summary>
        /// Source of every Ext value; it may be null or a plugin that is not a CDeviceTemplate, in
        /// which case the template-specific properties return fallbacks.
        /// </summary>
        public CBasePlugIn External;

        /// <summary>
        /// The grid is cleared first, then each row is bound to _obj by property name and, through
        /// InitMultiselect, to the same property across every selected object in _col.
        /// </summary>
        public static void CreateGrid(CQuadDeviceTemplate _obj, CMyGrid _grid, CMetaObjectCollection _col)
        {
            _grid.ClearGrid();
            PropertyEnumerator mainc = _grid.AppendRootCategory(1, CTranslate.Lng.Translate("#grid.maingroup"));
            PropertyEnumerator pe;

            pe = _grid.AppendProperty(mainc, 10, CTranslate.Lng.Translate("#grid.caption"), _obj, "Caption", CTranslate.Help.Translate("#grid.caption"));
            _grid.InitField(pe); _grid.InitMultiselect(pe, _col, "Caption");

            pe = _grid.AppendProperty(mainc, 12, CTranslate.Lng.Translate("#qtpl.version"), _obj, "ExtVersion", CTranslate.Help.Translate("#qtpl.version"));
            _grid.InitField(pe); _grid.InitMultiselect(pe, _col, "ExtVersion");

            pe = _grid.AppendProperty(mainc, 12, CTranslate.Lng.Translate("#qtpl.manufacturer"), _obj, "ExtManufacturer", CTranslate.Help.Translate("#qtpl.manufacturer"));
            _grid.InitField(pe); _grid.InitMultiselect(pe, _col, "ExtManufacturer");

            pe = _grid.AppendProperty(mainc, 12, CTranslate.Lng.Translate("#qtpl.contact"), _obj, "ExtContact", CTranslate.Help.Translate("#qtpl.contact"));
            _grid.InitField(pe); _grid.InitMultiselect(pe, _col, "ExtContact");

            // Both entries in the display-as attribute are empty strings, so the checkbox shows no
            // text for either state.
            pe = _grid.AppendProperty(mainc, 12, CTranslate.Lng.Translate("#qtpl.hastimer"), _obj, "ExtHasTimer", CTranslate.Help.Translate("#qtpl.hastimer"),
                new System.Attribute[] { new PropertyValueDisplayedAsAttribute(new string[] { "", "" }) }
                );
            _grid.InitCheckbox(pe, false); _grid.InitMultiselect(pe, _col, "ExtHasTimer");

            // Slot rows depend on one template, so they are skipped for multi-selection; with
            // three slots they get grid IDs 20, 21 and 22.
            if ((_obj.External is CDeviceTemplate) && (_col.Count == 1))
            {
                CDeviceTemplate dt = _obj.External as CDeviceTemplate;
                if (dt.Slots.Count > 0)
                {
                    PropertyEnumerator slotc = _grid.AppendRootCategory(2, CTranslate.Lng.Translate("#qtpl.slots"));
                    for (int n = 0; n < dt.Slots.Count; n++)
                    {
                        CTemplateSlot slot = dt.Slots[n];
                        pe = _grid.AppendProperty(slotc, 20 + n, slot.Text, slot, "SlotTypeString", slot.ShortHelp);
                        _grid.InitField(pe);
                    }

                }
            }
        }



        /// <summary>
        /// Always builds the read-only menu and reports success.
        /// </summary>
        public static bool CreatePopup(TreeNode _node, object _tag, ContextMenuStrip _cms)
        {
            CreateReadOnlyPopup(_node, _tag, _cms);
            return true;
        }

        
        public string ExtInternalID
        {
            get 
            {
                if ((External != null) && (External is CDeviceTemplate))
                {
                    return (External as CDeviceTemplate).InternalID;
                }
                return "";
            }
        }
        
        public string ExtVersion
        {
            get 
            {
                if (External != null)
                {
                    return External.Version;
                }
                return "";
            }
        }

        public string ExtManufacturer
        {
            get
            {
                if (External != null)
                {
                    return External.Manufacturer;
                }
                return "";
            }
        }

        public string ExtContact
        {
            get
            {
                if (External != null)
                {
                    return External.Contact;
                }
                return "";
            }
        }

        public bool ExtHasTimer
        {
            get
            {
                if ((External != null) && (External is CDeviceTemplate))
                    return (External as CDeviceTemplate).HasTimer;
                else
                    return false;
            }
        }

        /// <summary>
        /// Unlike the other Ext properties, this returns null instead of an empty string when no
        /// CDeviceTemplate is attached.
        /// </summary>
        public string ExtFunctionKey
        {
            get
            {
                if ((External != null) && (External is CDeviceTemplate))
                    return (External as CDeviceTemplate).FunctionKey;
                else
                    return null;
            }
        }


        /// <summary>
        /// Templates come from plugins, so they can never be deleted from the project.
        /// </summary>
        public override bool AllowDelete()
        {
            return false;
        }

        /// <summary>
        /// True only when a plugin is attached, its file path is non-empty, and the file named by
        /// GetPreviewFile exists on disk.
        /// </summary>
        public override bool HasPreview()
        {
            if ((External != null) && (External.FilePath != null) && (External.FilePath.Length > 0))
                if (System.IO.File.Exists(External.GetPreviewFile()))
                    return true;
            return false;
        }

        /// <summary>
        /// Other display targets are ignored, and HasPreview is rechecked so a missing file is
        /// never loaded.
        /// </summary>
        public override void ShowPreview(object o)
        {
            if ((o is PictureBox) && HasPreview())
                ShowPreview(o, External.GetPreviewFile());
        }

        
        public override void AfterCreate()
        {
        }

        /// <summary>
        /// Template-backed items ask the plugin's folder for an icon and pass the default icon key
        /// along; everything else uses the default key directly.
        /// </summary>
        public override string GetIconKey()
        {
            if ((External != null) && (External is CDeviceTemplate))
                return CPlugInFolder.Devices.GetEntryIcon((External as CDeviceTemplate).FolderKey, "qdevicetpl.ico");

            return "qdevicetpl.ico";
        }

    }
}
