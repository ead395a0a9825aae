/*
 * Application-wide name, version and debug flag, used to build title format strings in which {0}
 * is filled in by the caller.
 */
namespace de.welvavia.config_net
{
    public class CQCSystem
    {
        public static string APP_NAME = "QuadConfig";
        public static string APP_VERSION = "1.2.100902";
        /// <summary>
        /// Built once when the type initializes, so later changes to APP_NAME or APP_VERSION reach
        /// GetAppTitleFormat but not this field.
        /// </summary>
        public static string APP_TITLE = "{0} - " + APP_NAME + " " + APP_VERSION;

        public static bool DEBUG = false;

        public static string GetAppTitleFormat()
        {
            return "{0} - " + APP_NAME + " " + APP_VERSION;
        }

    }
}
