namespace de.welvavia.config_framework {

	/// <summary>
	/// Base of the editor's data objects, as plug-ins see them: the object's id, the id of its
	/// parent (PID) and its kind (ItemType, one of CHsConstants.DataType).
	/// </summary>
	public class CHsBase {

		#region MEMBER
		protected int _ID       = 0;
		protected int _PID      = 0;
		protected int _GID      = 0;
		protected int _ItemType = 0;
		#endregion

		#region PROPERTIES
		public int ID {
			get { return _ID; }
		}
		public int PID {
			get { return _PID; }
		}
		public int ItemType {
			get { return _ItemType; }
		}
		#endregion

		#region MEMBER FUNCTIONS
		/// <summary>
		/// Text under which the object is shown; the data classes give their caption.
		/// </summary>
		public virtual string GetCaption() {
			return string.Empty;
		}
		#endregion
	}
}
