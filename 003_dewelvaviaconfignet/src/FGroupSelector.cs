/*
 * Dialog that lists objects as check boxes and returns the user's choices as a number array. Init
 * fills the list from each object's ToString text and a parallel state array. The user edits the
 * list, with buttons to check or clear all. After OK, the caller reads the result with GetMask,
 * which uses the same codes as Init.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net
{
	public partial class FGroupSelector : Form
	{
		private int _Length = 0;
		public FGroupSelector()
		{
            InitializeComponent();
            CTranslate.Lng.TranslateForm(this, "qgroupsel");
		}

		public void Init(List<CMetaObject> _data, int[] _default)
		{
			this.clb1.Items.Clear();
			// The list is filled only when both arrays are given with equal lengths; otherwise it
			// stays empty. Code 1 is checked, 2 unchecked and 3 indeterminate; any other code
			// shows as unchecked.
			if (_default != null && _data != null && _default != null && _data.Count == _default.Length)
			{
				this._Length = _default.Length;
				for (int i = 0; i < _data.Count; i++)
				{
					switch (_default[i])
					{
						case 1:
                            this.clb1.Items.Add(_data[i].ToString(), CheckState.Checked);
							break;
						case 2:
                            this.clb1.Items.Add(_data[i].ToString(), CheckState.Unchecked);
							break;
						case 3:
                            this.clb1.Items.Add(_data[i].ToString(), CheckState.Indeterminate);
							break;
						default:
                            this.clb1.Items.Add(_data[i].ToString(), CheckState.Unchecked);
							break;
					}
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.clb1.Items.Count; i++)
			{
				this.clb1.SetItemCheckState(i, CheckState.Checked);
			}
		}

		private void btnNothing_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.clb1.Items.Count; i++)
			{
				this.clb1.SetItemCheckState(i, CheckState.Unchecked);
			}
		}

		public int[] GetMask()
		{
			// Returns null until Init has accepted a non-empty array. Every state maps back to 1,
			// 2 or 3, so Init with 1, 0, 3 gives back 1, 2, 3.
			if (this._Length > 0)
			{
				int[] values = new int[this._Length];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = 0;
					switch (this.clb1.GetItemCheckState(i))
					{
						case CheckState.Unchecked:
							values[i] = 2;
							break;
						case CheckState.Checked:
							values[i] = 1;
							break;
						default:
							values[i] = 3;
							break;
					}
				}
				return values;
			}
			return null;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
