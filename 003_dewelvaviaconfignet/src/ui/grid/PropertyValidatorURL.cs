using System;

namespace de.welvavia.config_net.ui.grid
{
	public class PropertyValidatorURL : VisualHint.SmartPropertyGrid.PropertyValidatorBase
	{
		public override bool Check(object value, bool modify)
		{
			if (value != null && value is string)
			{
				string sValue = value as string;

				if (sValue.Length == 0)
					return true;

				if (sValue.Length > 0 && sValue.StartsWith("http://"))
					return true;

				if (sValue.Length > 0 && sValue.StartsWith("https://"))
					return true;

			}
			return false;
		}
	}
}
