using System;

namespace de.welvavia.config_framework {

	/// <summary>
	/// Describes a property of a data object as a line of the grid: its text (a language key), the
	/// id of the line and of its group (-1: main group), the property, the name under which it is
	/// stored, the help key, and whether it is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DataPropertyAttribute : Attribute {

		public string Text;
		public int ID;
		public int GroupID;
		public string Member;
		public string Name;
		public string Comment;
		public bool Visible;

		public DataPropertyAttribute(string _text, int _id, int _groupID, string _member, string _name, string _comment, bool _visible) {
			Text = _text;
			ID = _id;
			GroupID = _groupID;
			Member = _member;
			Name = _name;
			Comment = _comment;
			Visible = _visible;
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
