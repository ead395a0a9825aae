namespace de.welvavia.config_framework {

	/// <summary>
	/// Kinds of the data objects (ItemType). The values are those of the data classes' DataType and
	/// of the project export, so both may be compared and used as case labels.
	/// </summary>
	public static class CHsConstants {

		public static class DataType {
			public const int HSC_OBJ_INTERN        = 11001;
			public const int HSC_OBJ_EIB           = 11002;
			public const int HSC_CAMARCHIVE        = 16100;
			public const int HSC_ARCHIV            = 16200;
			public const int HSC_ARCHIVITEM        = 16201;
			public const int HSC_MSGARCHIV         = 16300;
			public const int HSC_MSGARCHIVITEM     = 16301;
			public const int HSC_SEQUENZ           = 19001;
			public const int HSC_SCENE             = 19101;
			public const int HSC_PLUGINTEMPLATE    = 999001;
			public const int HSC_USERGROUP         = 999002;
			public const int HSC_USER              = 999003;
			public const int HSC_DEVICETEMPLATE    = 999004;
			public const int HSC_DEVICE            = 999005;
			public const int HSC_ROOM              = 999006;
			public const int HSC_DEVICEROOM        = 999007;
			public const int HSC_MENU              = 999008;
			public const int HSC_FUNCTION          = 999009;
			public const int HSC_DEVICEFUNCTION    = 999010;
			public const int HSC_PLUGIN            = 999011;
			public const int HSC_MYTOUCH           = 999012;
			public const int HSC_MYTOUCHITEM       = 999013;
			public const int HSC_TOUCH_HEADER      = 999014;
			public const int HSC_BGPICS            = 999016;
			public const int HSC_BROWSER           = 999017;
			public const int HSC_BROWSER_SETTING   = 999018;
			public const int HSC_GIPC              = 999019;
			public const int HSC_DESIGN            = 999020;
		}
	}
}
