/*
 * Keeps the selected state of 60 user groups as a bool array and converts it to and from a 64-bit
 * bit mask. It also builds a translated summary text. The text names the first selected group when
 * the project resolves that number to a user group.
 */
using System;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
	public class CQuadUserGroupSelector
	{
		private const int QUAD_USERGROUP_MASK_SIZE = 60;

		public int Count {
			get {
				return _MaskArray.Length;
			}
		}

		/// <summary>
		/// Every group starts selected, so a new selector reports "all".
		/// </summary>
		private bool[] _MaskArray = new bool[60];

		public CQuadUserGroupSelector()
		{
			for (int i=0; i<_MaskArray.Length; i++) {
				_MaskArray[i]=true;
			}			
		}


	
		/// <summary>
		/// Takes 1-based group numbers, so group 1 reads index 0. Numbers above 60 return false.
		/// </summary>
		public bool Checked(int _grp) {

			if (_grp<=_MaskArray.Length) {
				return _MaskArray[_grp-1];
			}

			return false;
		}
		
		/// <summary>
		/// Uses the same 1-based numbering as Checked, and numbers above 60 are ignored.
		/// </summary>
		public void SetState(int _grp, bool _state) {
			if (_grp<=_MaskArray.Length) {
				_MaskArray[_grp-1]=_state;
			} else {
				return ;
			}
		}


		/// <summary>
		/// Counts the selected and unselected groups and records the 1-based number of the first
		/// selected one. For example, if only groups 3 and 7 are selected, that number is 3. The
		/// project item with ID 3 is then looked up, and the "more" text is shown with its name.
		/// </summary>
		public override string ToString() {

			int cc=0;
			int cu=0;
			int fc=-1;
			for (int i=0; i<QUAD_USERGROUP_MASK_SIZE; i++) {
				if (!_MaskArray[i]) {
					cu++;
				} else {
					cc++;
					if (fc==-1) {
						fc=i+1;
					}
				}
			}


			if (cc==QUAD_USERGROUP_MASK_SIZE) {
				return CTranslate.Lng.Translate("#qgroup.sel_all");
			} else if (cu==QUAD_USERGROUP_MASK_SIZE) {
				return CTranslate.Lng.Translate("#qgroup.sel_nothing");
			} else if (cc>=1) {
				CMetaObject o=CHsProject.Project.GetItemByID(fc, false);
				if (o!=null && o is CQuadUserGroup && cc==1) {
					return string.Format(CTranslate.Lng.Translate("#qgroup.sel_one"), o.ToString());
				} else if (o!=null && o is CQuadUserGroup && cc>1) {
					return string.Format(CTranslate.Lng.Translate("#qgroup.sel_more"), o.ToString());
				} else {
					return CTranslate.Lng.Translate("#qgroup.sel_part");
				}
			} else {
				return CTranslate.Lng.Translate("#qgroup.sel_part");
			}
		}

		/// <summary>
		/// Bit i maps to index i. For example, mask 5 (bits 0 and 2) selects groups 1 and 3.
		/// </summary>
		public void SetMask(long _mask) {
			for (int i=0; i<QUAD_USERGROUP_MASK_SIZE; i++) {
				long val=(long)Math.Pow(2, i);
				if ((_mask & val) > 0 ) {
					_MaskArray[i]=true;
				} else {
					_MaskArray[i]=false;
				}
			}

		}

		/// <summary>
		/// Performs the inverse of SetMask: with groups 1 and 3 selected, the result is 1 + 4 = 5.
		/// </summary>
		public long GetMask() {
			long ret=0;
			for (int i=0; i<QUAD_USERGROUP_MASK_SIZE; i++) {
				if (_MaskArray[i]) {
					ret+=(long)Math.Pow(2, i);
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the internal array itself, so writes through it change this selector.
		/// </summary>
		public bool[] GetArray() {
			return _MaskArray;
		}


		/// <summary>
		/// Unlike SetState, this method takes a 0-based index and ignores out-of-range values.
		/// </summary>
		public void SetGroup(int _index, bool _select) {
			if (_index>=0 && _index<_MaskArray.Length) {
				_MaskArray[_index]=_select;
			}
		}



	}

	public class CQuadUserGroupSelectorItem {
		public bool Checked;
		public bool Unchecked;
	}
}
