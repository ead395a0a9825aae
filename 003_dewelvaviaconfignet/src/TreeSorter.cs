/*
 * Orders tree nodes by the object in each node's Tag: folders sort ahead of meta objects, and any
 * other pair is ordered by caption. Each comparer casts both arguments to TreeNode. The
 * function-tree comparer keeps function devices in their project list order instead.
 * CCopyStructure groups a source node, a destination node and a copy mode.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using de.welvavia.config_net.data;

namespace de.welvavia.config_net
{
	public class TreeSorter : IComparer
	{
		public int Compare(object x,
		object y)
		{
			TreeNode tx = x as TreeNode;
			TreeNode ty = y as TreeNode;

			// When either node has no Tag, the folder rule cannot apply, so the pair is ordered by
			// caption alone.
			if (tx.Tag != null && ty.Tag != null)
			{
				if (tx.Tag is CMetaObject && ty.Tag is CFolder)
				{
					return(1);
				}

				if (tx.Tag is CFolder && ty.Tag is CMetaObject)
				{
					return (-1);
				}

				return (String.Compare(tx.Text, ty.Text));
			}

			return(String.Compare(tx.Text, ty.Text));
		}
	}

	public class CDeviceTplTreeSorter : IComparer
	{
		public int Compare(object x,
		object y)
		{
			TreeNode tx = x as TreeNode;
			TreeNode ty = y as TreeNode;

			if (tx.Tag != null && ty.Tag != null)
			{
				// Two folders are compared by caption before the folder-versus-object rules are
				// reached.
				if(tx.Tag is CFolder && ty.Tag is CFolder)
					return(String.Compare(tx.Text, ty.Text));

				if (tx.Tag is CMetaObject && ty.Tag is CFolder)
				{
					return(1);
				}

				if (tx.Tag is CFolder && ty.Tag is CMetaObject)
				{
					return (-1);
				}

				return (String.Compare(tx.Text, ty.Text));
			}

			return(String.Compare(tx.Text, ty.Text));
		}
	}

	public class CFunctionTreeSorter : IComparer
	{
		public int Compare(object x,
		object y)
		{
			TreeNode tx = x as TreeNode;
			TreeNode ty = y as TreeNode;

			if (tx.Tag != null && ty.Tag != null)
			{
				// This is checked before the folder rules, so two function devices are ordered by
				// their index in the project list. For example, indexes 3 and 7 give a negative
				// result, which places the first device above the second.
				if (tx.Tag is CQuadFunctionDevice && ty.Tag is CQuadFunctionDevice)
				{
					int i1 = CHsProject.Project.GetListIndex(tx.Tag as CMetaObject);
					int i2 = CHsProject.Project.GetListIndex(ty.Tag as CMetaObject);

					return i1.CompareTo(i2);
				}

				if (tx.Tag is CMetaObject && ty.Tag is CFolder)
				{
					return(1);
				}

				if (tx.Tag is CFolder && ty.Tag is CMetaObject)
				{
					return (-1);
				}

				if (tx.Tag is CFolder && ty.Tag is CFolder)
				{
					return(String.Compare(tx.Text, ty.Text));
				}

				if (tx.Tag is CMetaObject && ty.Tag is CMetaObject)
				{
					return(String.Compare(tx.Text, ty.Text));
				}

				return (String.Compare(tx.Text, ty.Text));
			}

			return(String.Compare(tx.Text, ty.Text));
		}
	}

	public class CCopyStructure
	{
		public TreeNode Src;
		public TreeNode Dest;
		public CopyMode Mode;
	}

}
