/*
 * Numeric type codes for the data objects. Every value is set explicitly, so reordering members
 * changes no code.
 */
namespace de.welvavia.config_net
{
    public enum DataTypes : int
    {
        None = 0,
        CO_EIB = 11002,
        CO_INTERNAL = 11001,
        /// <summary>
        /// Equals CHsCamArchive.DataType, which repeats 16100 as a separate constant, so the two
        /// must change together.
        /// </summary>
        HS_CAMARCHIVE = 16100,
        HS_ARCHIVE = 16200,
        HS_ARCHIVE_ITEM = 16201,
        HS_MSG = 16300,
        HS_MSG_ITEM = 16301,
        HS_SEQ = 19001,
        HS_SCENE = 19101,
        QC_PLUGIN_TEMPLATES = 999001,
        QC_USERGRPS = 999002,
        QC_USERS = 999003,
        QC_DEVICE_TEMPLATES = 999004,
        QC_DEVICE = 999005,
        QC_ROOMS = 999006,
        QC_ROOM_DEVICE = 999007,
        QC_MENU = 999008,
        QC_FUNCTION = 999009,
        QC_FUNCTION_DEVICE = 999010,
        QC_PLUGIN = 999011,
        QC_MYTOUCH = 999012,
        QC_MYTOUCH_ITEM = 999013,
        QC_HEADER = 999014,
        QC_SYSTEM = 999015,
        QC_BGIMAGES = 999016,
        QC_BROWSER = 999017,
        QC_QCBROWSER = 999018,
        QC_GIPC = 999019,
        QC_DESIGNS =  999020,

    }
}
