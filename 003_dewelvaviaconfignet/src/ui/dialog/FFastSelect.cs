/*
 * Lets the user pick one project object by typing. Init collects the objects of the given type
 * codes, and each text change reruns Find, which lists the objects whose Search matches the text
 * and whose SelectionFilter accepts the current filter, preselecting the first. The select button
 * stores the chosen object in Selected and closes with OK. SetFilter must be called before Init,
 * because Init already runs Find.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net.ui.dialog
{
    public partial class FFastSelect : Form
    {
        private CMetaObject _selected = null;
        public CMetaObject Selected
        {
            get { return _selected; }
        }
        private List<CMetaObject> _data = new List<CMetaObject>();
        protected string _filter = "";

        public FFastSelect() 
            : base()
        {
            InitializeComponent();
            // Translate all controls
            config_lib.CTranslate.Lng.TranslateForm(this, "fastselect");
        }
        
        public void Clear()
        {
            this._data.Clear();
            this._selected = null;
            lvItems.Items.Clear();
        }

        /// <summary>
        /// Only objects that pass the filter (SelectionFilter, e.g. "isNum") are offered.
        /// </summary>
        public void SetFilter(string _text)
        {
            _filter = (_text == null) ? "" : _text;
        }

        /// <summary>
        /// iTypes must not be null, and type codes for which GetData returns null are skipped.
        /// Setting the text fires TextChanged, and the explicit Find still fills the list when the
        /// text is empty or unchanged.
        /// </summary>
        public void Init(string _text, int[] iTypes)
        {
            _data.Clear();
            List<CMetaObject> lstTmp = null;
            for (int i = 0; i < iTypes.Length; ++i )
            {
                lstTmp = CHsProject.Project.GetData(iTypes[i]);
                if (lstTmp != null)
                    _data.AddRange(lstTmp);
            }
            if (_text != null && _text.Length > 0)
            {
                textBox1.Text = _text;
                // Puts the caret after the prefilled text so typing continues it.
                textBox1.Select(textBox1.Text.Length, 0);
            }
            Find();
        }

        private void Find()
        {
            lvItems.BeginUpdate();
            try
            {
                lvItems.Items.Clear();
                // An empty search text leaves the list empty.
                if (textBox1.Text.Length > 0)
                {
                    ListViewItem lvi;
                    for (int i = 0; i < _data.Count; ++i)
                    {
                        if (_data[i].Search(textBox1.Text) && _data[i].SelectionFilter(_filter))
                        {
                            lvi = lvItems.Items.Add(_data[i].ToString());
                            lvi.Tag = _data[i];
                        }
                    }
                    if (lvItems.Items.Count > 0)
                    {
                        lvItems.Items[0].Selected = true;
                    }
                }
            }
            finally
            {
                lvItems.EndUpdate();
            }
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            Find();
        }

        /// <summary>
        /// Does nothing unless exactly one row tagged with an object is selected, so the dialog
        /// stays open and Selected keeps its previous value.
        /// </summary>
        protected virtual void btnSelect_Click(object sender, EventArgs e)
        {
            if (lvItems.SelectedItems.Count == 1 
                && lvItems.SelectedItems[0].Tag != null
                && lvItems.SelectedItems[0].Tag is CMetaObject)
            {
                _selected = (CMetaObject)lvItems.SelectedItems[0].Tag;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
