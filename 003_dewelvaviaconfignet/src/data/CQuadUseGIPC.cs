/*
 * Adds a GIPC flag, true by default, to CMetaObject, with helpers that collect every CQuadUseGIPC
 * object in a tree-node subtree.
 */
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_net.ui.grid;
using VisualHint.SmartPropertyGrid;

namespace de.welvavia.config_net.data
{
    public class CQuadUseGIPC : CMetaObject
    {
        protected bool _GIPC = true;

        public bool GIPC
        {
            get
            {
                return _GIPC;
            }
            set
            {
                _GIPC = value;
            }
        }
		
		/// <summary>
		/// Collects nothing unless the start node itself holds a CQuadUseGIPC, then adds that node
		/// and everything below it.
		/// </summary>
		protected CMetaObjectCollection GetGIPCCollection(TreeNode _tn)
		{
			CMetaObjectCollection _col = new CMetaObjectCollection();
			if (_tn != null && _tn.Tag != null && _tn.Tag is CQuadUseGIPC)
			{
				_col.Add((CQuadUseGIPC)_tn.Tag);

				GetGIPCCollection(_tn.FirstNode, _col);
			}
			
			return _col;
		}

		/// <summary>
		/// Visits _tn and each later sibling, recursing into children depth first, so objects are
		/// added in pre-order.
		/// </summary>
		protected void GetGIPCCollection(TreeNode _tn, CMetaObjectCollection _col)
		{
			if (_tn == null)
			{
				return;
			}
			
			for (TreeNode tn = _tn; tn != null; tn = tn.NextNode)
			{
				if (tn.Tag is CQuadUseGIPC)
				{
					_col.Add((CQuadUseGIPC)tn.Tag);
				}
				
				if (tn.FirstNode != null)
				{
					GetGIPCCollection(tn.FirstNode, _col);
				}
			}
		}
    }
}
