using System;

namespace de.welvavia.config_framework {

	/// <summary>
	/// Describes a property of a data object as a line of the grid: its text (a language key), the
	/// id of the line and of its group (-1: main group), the property, the name under which it is
	/// stored, the help key, and whether it is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DataPropertyAttribute : Attribute {

		public DataPropertyAttribute(string _text, int _id, int _groupID, string _member, string _name, string _comment, bool _visible) {
		}
	}

	/// <summary>
	/// Marks a member of a data object; isPublic false keeps it from the plug-ins.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
	public class DataObjectAttribute : Attribute {

		public bool isPublic = true;
	}
}
