// Stand-in for the commercial property grid library VisualHint.SmartPropertyGrid, which no package
// registry serves. Written from the calls of the configuration editor (003) alone, with only the
// types and members that it uses. This file: the rows (root categories and properties), their
// values bound by reflection to members of the target objects, feels, looks, validators,
// attributes and event arguments. The control itself is in PropertyGrid.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// One row of the grid: a property bound to a member of its target objects, or a category.
	/// </summary>
	public class Property
	{
		internal readonly List<Property> myChildren = new List<Property>();
		internal readonly PropertyEnumerator myEnum;
		internal readonly string myText;
		internal Property myParent;
		internal bool myVisible = true;
		internal bool myEnabled = true;
		internal bool myExpanded = true;
		private readonly PropertyGrid myGrid;
		private readonly int myId;
		private readonly PropertyValue myValue;
		private string myComment;
		private Color myForeColor = SystemColors.ControlText;
		private PropertyFeel myFeel;
		private PropertyLook myLook;

		internal Property(PropertyGrid _grid, int _id, string _text, string _comment, PropertyValue _value)
		{
			myGrid = _grid;
			myId = _id;
			myText = _text;
			myComment = _comment;
			myValue = _value;
			myEnum = new PropertyEnumerator(this);
		}

		public int Id { get { return myId; } }
		public PropertyGrid ParentGrid { get { return myGrid; } }
		/// <summary>The bound value; a category has one without targets.</summary>
		public PropertyValue Value { get { return myValue; } }
		public object Tag { get; set; }

		public string Comment
		{
			get { return myComment; }
			set { myComment = value; myGrid.RowChanged(this); }
		}

		public Color ForeColor
		{
			get { return myForeColor; }
			set { myForeColor = value; myGrid.RowChanged(this); }
		}

		/// <summary>How the value is edited: null is a text box, else a feel of GetRegisteredFeel.</summary>
		public PropertyFeel Feel
		{
			get { return myFeel; }
			set { myFeel = value; myGrid.RowChanged(this); }
		}

		/// <summary>How the value is drawn: null draws its text.</summary>
		public PropertyLook Look
		{
			get { return myLook; }
			set { myLook = value; myGrid.RowChanged(this); }
		}
	}

	/// <summary>A category at the top level; its properties are shown below it while it is expanded.</summary>
	public class RootCategory : Property
	{
		internal RootCategory(PropertyGrid _grid, int _id, string _text)
			: base(_grid, _id, _text, "", new PropertyValue())
		{
		}
	}

	/// <summary>Handle of a row, as handed out by the grid.</summary>
	public class PropertyEnumerator
	{
		private readonly Property myProperty;

		internal PropertyEnumerator(Property _property)
		{
			myProperty = _property;
		}

		public Property Property { get { return myProperty; } }
		/// <summary>Number of rows directly below this one.</summary>
		public int Count { get { return myProperty.myChildren.Count; } }
		/// <summary>The first row below this one, null if there is none.</summary>
		public PropertyEnumerator Children
		{
			get { return Count > 0 ? myProperty.myChildren[0].myEnum : null; }
		}
	}

	/// <summary>
	/// The value of a row: the named member of one or more target objects, read and written by
	/// reflection (property or field, public or not).
	/// </summary>
	public class PropertyValue
	{
		public enum ValueValidationResult { Validated, CannotConvertValue, InvalidListValue, ValueIsNotValid }

		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private readonly List<object> myTargets = new List<object>();
		private readonly List<MemberInfo> myMembers = new List<MemberInfo>();
		internal PropertyValueDisplayedAsAttribute myDisplayedAs;

		public PropertyValidatorBase Validator { get; set; }
		public object TargetInstance { get { return myTargets.Count > 0 ? myTargets[0] : null; } }
		public object[] TargetInstances { get { return myTargets.ToArray(); } }

		/// <summary>True when the targets do not all hold the same value.</summary>
		public bool HasMultipleValues
		{
			get
			{
				for (int i = 1; i < myTargets.Count; i++)
					if (!Equals(GetValue(0), GetValue(i)))
						return true;
				return false;
			}
		}

		/// <summary>Binds one more target; a null target is left out.</summary>
		internal MemberInfo AddTarget(object _target, string _member)
		{
			if (_target == null)
				return null;
			MemberInfo m = null;
			for (Type t = _target.GetType(); t != null && m == null; t = t.BaseType)
				m = (MemberInfo)t.GetProperty(_member, Members) ?? t.GetField(_member, Members);
			if (m == null)
				throw new ArgumentException("No member '" + _member + "' in " + _target.GetType().FullName);
			myTargets.Add(_target);
			myMembers.Add(m);
			return m;
		}

		public object GetValue()
		{
			return myTargets.Count > 0 ? GetValue(0) : null;
		}

		public object GetValue(int _index)
		{
			PropertyInfo p = myMembers[_index] as PropertyInfo;
			if (p != null)
				return p.GetValue(myTargets[_index], null);
			return ((FieldInfo)myMembers[_index]).GetValue(myTargets[_index]);
		}

		/// <summary>Writes the value to every target whose member can be written.</summary>
		public void SetValue(object _value)
		{
			for (int i = 0; i < myTargets.Count; i++)
			{
				PropertyInfo p = myMembers[i] as PropertyInfo;
				if (p != null)
				{
					if (p.GetSetMethod(true) != null)
						p.SetValue(myTargets[i], _value, null);
				}
				else
				if (!((FieldInfo)myMembers[i]).IsInitOnly)
					((FieldInfo)myMembers[i]).SetValue(myTargets[i], _value);
			}
		}

		internal bool CanWrite
		{
			get
			{
				if (myMembers.Count == 0)
					return false;
				PropertyInfo p = myMembers[0] as PropertyInfo;
				return p != null ? p.GetSetMethod(true) != null : !((FieldInfo)myMembers[0]).IsInitOnly;
			}
		}

		internal Type ValueType
		{
			get
			{
				if (myMembers.Count == 0)
					return typeof(object);
				PropertyInfo p = myMembers[0] as PropertyInfo;
				return p != null ? p.PropertyType : ((FieldInfo)myMembers[0]).FieldType;
			}
		}

		/// <summary>The text shown for the targets' value; empty when they differ.</summary>
		internal string Text
		{
			get
			{
				object v = GetValue();
				if (v == null || HasMultipleValues)
					return "";
				if (myDisplayedAs != null)
				{
					int i = ToIndex(v);
					string[] c = Choices();
					return i >= 0 && i < c.Length ? c[i] : v.ToString();
				}
				return TypeDescriptor.GetConverter(v).ConvertToString(v);
			}
		}

		/// <summary>
		/// The entries of a list: the given items, or the display strings, which stand for the
		/// values 0, 1, ... (false and true for a bool, the numeric value for an enum).
		/// </summary>
		internal string[] Choices()
		{
			if (myDisplayedAs == null)
				return new string[0];
			if (myDisplayedAs.myItems == null)
				return myDisplayedAs.myStrings;
			List<string> l = new List<string>();
			foreach (object o in myDisplayedAs.myItems)
				l.Add(o == null ? "" : o.ToString());
			return l.ToArray();
		}

		internal int ToIndex(object _value)
		{
			if (myDisplayedAs != null && myDisplayedAs.myItems != null)
			{
				int i = 0;
				foreach (object o in myDisplayedAs.myItems)
				{
					if (Equals(o, _value))
						return i;
					i++;
				}
				return -1;
			}
			return _value is IConvertible ? Convert.ToInt32(_value) : -1;
		}

		internal object FromIndex(int _index)
		{
			if (myDisplayedAs.myItems != null)
			{
				foreach (object o in myDisplayedAs.myItems)
					if (_index-- == 0)
						return o;
				return null;
			}
			Type t = ValueType;
			if (t == typeof(bool))
				return _index != 0;
			if (t.IsEnum)
				return Enum.ToObject(t, _index);
			return Convert.ChangeType(_index, t);
		}

		/// <summary>Turns the text typed by the user into a value of the member's type.</summary>
		internal ValueValidationResult Parse(string _text, out object _value)
		{
			_value = null;
			if (myDisplayedAs != null)
			{
				int i = Array.IndexOf(Choices(), _text);
				if (i < 0)
					return ValueValidationResult.InvalidListValue;
				_value = FromIndex(i);
				return ValueValidationResult.Validated;
			}
			Type t = ValueType;
			if (t == typeof(string) || t == typeof(object))
			{
				_value = _text;
				return ValueValidationResult.Validated;
			}
			try
			{
				_value = TypeDescriptor.GetConverter(t).ConvertFromString(_text);
				return ValueValidationResult.Validated;
			}
			catch (Exception)
			{
				return ValueValidationResult.CannotConvertValue;
			}
		}
	}

	/// <summary>An editing behaviour registered with the grid under a name ("button", "checkbox", "list").</summary>
	public class PropertyFeel
	{
		internal readonly string myName;

		internal PropertyFeel(string _name)
		{
			myName = _name;
		}
	}

	/// <summary>Draws the value of a row as text.</summary>
	public class PropertyLook
	{
		internal virtual void Draw(Graphics _g, Rectangle _r, Property _p, Color _color)
		{
			TextRenderer.DrawText(_g, _p.Value.Text, _p.ParentGrid.Font, _r, _color,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}
	}

	/// <summary>Draws a bool value as a check box, followed by its display text.</summary>
	public class PropertyCheckboxLook : PropertyLook
	{
		internal override void Draw(Graphics _g, Rectangle _r, Property _p, Color _color)
		{
			object v = _p.Value.GetValue();
			ButtonState s = ButtonState.Flat;
			if (_p.Value.HasMultipleValues || !_p.ParentGrid.IsEnabled(_p))
				s |= ButtonState.Inactive;
			else
			if (v is bool && (bool)v)
				s |= ButtonState.Checked;
			ControlPaint.DrawCheckBox(_g, _r.X + 2, _r.Y + (_r.Height - 13) / 2, 13, 13, s);
			base.Draw(_g, new Rectangle(_r.X + 18, _r.Y, Math.Max(0, _r.Width - 18), _r.Height), _p, _color);
		}
	}

	/// <summary>Checks a value before it is written to the targets.</summary>
	public abstract class PropertyValidatorBase
	{
		/// <param name="value">the converted value</param>
		/// <param name="modify">true when the value is about to be written</param>
		public abstract bool Check(object value, bool modify);
	}

	/// <summary>Accepts whole numbers from min to max.</summary>
	public class PropertyValidatorMinMax : PropertyValidatorBase
	{
		private readonly int myMin;
		private readonly int myMax;

		public PropertyValidatorMinMax(int _min, int _max)
		{
			myMin = _min;
			myMax = _max;
		}

		public override bool Check(object value, bool modify)
		{
			try
			{
				long v = Convert.ToInt64(value);
				return v >= myMin && v <= myMax;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// The texts under which a value is shown and chosen: display strings for the values 0, 1, ...
	/// (for a bool: false, true), or a list of items that are the values themselves.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class PropertyValueDisplayedAsAttribute : Attribute
	{
		internal readonly string[] myStrings;
		internal readonly ICollection myItems;

		public PropertyValueDisplayedAsAttribute(params string[] _strings)
		{
			myStrings = _strings;
		}

		/// <param name="_flag">passed as false by every caller; the items keep their order</param>
		public PropertyValueDisplayedAsAttribute(bool _flag, ICollection _items)
		{
			myItems = _items;
		}
	}

	/// <summary>Names the registered feel a member is edited with.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class PropertyFeelAttribute : Attribute
	{
		internal readonly string myFeel;

		public PropertyFeelAttribute(string _feel)
		{
			myFeel = _feel;
		}
	}

	public class PropertyChangedEventArgs : EventArgs
	{
		public PropertyChangedEventArgs(PropertyEnumerator _pe)
		{
			PropertyEnum = _pe;
		}

		public PropertyEnumerator PropertyEnum { get; private set; }
	}

	public class PropertyButtonClickedEventArgs : EventArgs
	{
		internal PropertyButtonClickedEventArgs(PropertyEnumerator _pe)
		{
			PropertyEnum = _pe;
		}

		public PropertyEnumerator PropertyEnum { get; private set; }
		/// <summary>Set by the handler when it changed the value; the grid then raises PropertyChanged.</summary>
		public bool PropertyChanged { get; set; }
	}

	public class PropertyExpandedEventArgs : EventArgs
	{
		internal PropertyExpandedEventArgs(PropertyEnumerator _pe, bool _expanded)
		{
			PropertyEnum = _pe;
			Expanded = _expanded;
		}

		public PropertyEnumerator PropertyEnum { get; private set; }
		public bool Expanded { get; private set; }
	}

	public class ValueValidationEventArgs : EventArgs
	{
		internal ValueValidationEventArgs(PropertyEnumerator _pe, PropertyValue.ValueValidationResult _result)
		{
			PropertyEnum = _pe;
			ValueValidationResult = _result;
		}

		public PropertyEnumerator PropertyEnum { get; private set; }
		public PropertyValue.ValueValidationResult ValueValidationResult { get; private set; }
	}
}
