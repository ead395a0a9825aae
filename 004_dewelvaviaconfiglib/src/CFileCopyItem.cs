namespace de.welvavia.config_lib {
	/// <summary>
	/// Element type of the copy list in CMenuImagePackage.Install.
	/// </summary>
	public class CFileCopyItem {
	}
}
