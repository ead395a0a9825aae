using System;
using System.IO;

namespace de.welvavia.config_lib {

	/// <summary>
	/// Logger in three instances: Error, Warn and Msg. Each writes to its own file when Init got a
	/// path (null: no file) and hands UI messages to OnLogUI, which the editor points at its
	/// message panel. Without a handler a UI message is dropped.
	/// </summary>
	public class CLog {

		public delegate void dLogUI(string _msg, object _tag);

		#region MEMBER
		private static CLog _Error = null;
		private static CLog _Warn  = null;
		private static CLog _Msg   = null;

		private string _File    = null;
		private object _lockObj = new object();

		/// <summary>
		/// Receives every UI message with its tag (may be null); may be called from any thread.
		/// </summary>
		public dLogUI OnLogUI = null;
		#endregion

		#region PROPERTIES
		public static CLog Error {
			get {
				if(_Error == null) _Error = new CLog();
				return _Error;
			}
		}
		public static CLog Warn {
			get {
				if(_Warn == null) _Warn = new CLog();
				return _Warn;
			}
		}
		public static CLog Msg {
			get {
				if(_Msg == null) _Msg = new CLog();
				return _Msg;
			}
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Sets the log file; later entries are appended to it. Null or empty writes no file.
		/// </summary>
		public void Init(string _path) {
			_File = _path;
		}

		/// <summary>
		/// Writes the message to the file and to the UI.
		/// </summary>
		public void Log(string _msg) {
			LogFile(_msg);
			LogUI(_msg);
		}

		public void Log(Exception _ex) {
			LogFile(_ex.ToString());
			LogUI(_ex.Message);
		}

		/// <summary>
		/// The key is translated and put before the exception's message; an empty key logs the
		/// exception alone.
		/// </summary>
		public void Log(string _key, Exception _ex) {
			if(string.IsNullOrEmpty(_key)) {
				Log(_ex);
				return;
			}
			string text = CTranslate.Lng.Translate(_key);
			LogFile(text + Environment.NewLine + _ex.ToString());
			LogUI(text + " " + _ex.Message);
		}

		public void LogFile(string _msg) {
			if(_File == null || _File.Length == 0) return;
			try {
				lock(_lockObj) {
					using(StreamWriter sw = File.AppendText(_File)) {
						sw.WriteLine("---------- " + DateTime.Now.ToString());
						sw.WriteLine(_msg);
					}
				}
			} catch(Exception) {
				// a log that can not be written must not stop the caller
			}
		}

		public void LogUI(string _msg) {
			LogUI(_msg, null);
		}

		public void LogUI(string _msg, object _tag) {
			dLogUI handler = OnLogUI;
			if(handler != null) handler(_msg, _tag);
		}
		#endregion
	}
}
