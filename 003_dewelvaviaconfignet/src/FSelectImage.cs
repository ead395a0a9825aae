using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
    /// <summary>
    /// Picks an image from previews (menu images of CXamlManager or a plug-in's images): each
    /// shown with its preview and name, the current file preselected. ResultIdx is the index of
    /// the chosen preview in the list given to Init.
    /// </summary>
    public partial class FSelectImage : Form
    {
        private int _ResultIdx = -1;

        public FSelectImage()
        {
            InitializeComponent();
            CTranslate.Lng.TranslateForm(this, "selectimage");
        }

        /// <summary>
        /// -1 until the dialog was closed with OK.
        /// </summary>
        public int ResultIdx
        {
            get { return _ResultIdx; }
        }

        /// <summary>
        /// Shows the previews in their order; the one whose xaml file is _file is selected.
        /// </summary>
        public void Init(List<CImagePreviewItem> _items, string _file)
        {
            _ResultIdx = -1;
            lvImages.BeginUpdate();
            try
            {
                lvImages.Items.Clear();
                ilPreview.Images.Clear();
                for (int i = 0; i < _items.Count; i++)
                {
                    ilPreview.Images.Add(LoadPreview(_items[i].Preview));
                    ListViewItem lvi = lvImages.Items.Add(_items[i].Name, i);
                    lvi.Tag = i;
                    if ((_file != null) && (_file.Length > 0) && (_items[i].Xaml == _file))
                    {
                        lvi.Selected = true;
                        lvi.Focused = true;
                    }
                }
            }
            finally
            {
                lvImages.EndUpdate();
            }
            if (lvImages.SelectedItems.Count > 0)
            {
                lvImages.SelectedItems[0].EnsureVisible();
            }
        }

        /// <summary>
        /// The preview file as a picture; an empty one when it is missing or cannot be read.
        /// </summary>
        private Image LoadPreview(string _path)
        {
            try
            {
                if ((_path != null) && File.Exists(_path))
                {
                    using (FileStream fs = File.OpenRead(_path))
                    {
                        using (Image img = Image.FromStream(fs))
                        {
                            return new Bitmap(img);
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                CLog.Error.Log(_ex);
            }
            return new Bitmap(ilPreview.ImageSize.Width, ilPreview.ImageSize.Height);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (lvImages.SelectedItems.Count == 1)
            {
                _ResultIdx = (int)lvImages.SelectedItems[0].Tag;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void lvImages_DoubleClick(object sender, EventArgs e)
        {
            btnOk_Click(sender, e);
        }
    }
}
