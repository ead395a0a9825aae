namespace de.welvavia.config_framework {

	/// <summary>
	/// Weight of a fault; written as its number into the plug-ins' error log, whose state is 2 when
	/// an Error is among them.
	/// </summary>
	public enum EPluginErrorMsgType : int {
		Error   = 2
	}

	/// <summary>
	/// One fault found by IPlugin.Validate.
	/// </summary>
	public class CPluginErrorItem {

		public EPluginErrorMsgType Message = EPluginErrorMsgType.Error;
		public string Text = string.Empty;

		public CPluginErrorItem(EPluginErrorMsgType _msg, string _text) {
			Message = _msg;
			Text = _text;
		}
	}
}
