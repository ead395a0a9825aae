/*
 * Holds the converter's settings as static fields and fills them once from the command line in
 * readConfigData, which must run before other code reads a path or writes a log file, because it
 * also sets up CLog's files. The arguments are expected in this order: version, mode, project file
 * and an optional quad folder. The output, template, plugin, public and client paths are all
 * derived from the project file and the quad folder. With three or fewer arguments every field
 * keeps its initial value.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using System.Globalization;

namespace Quadconverter
{
    class CConfig
    {
        public static String TARGET_EXP_VERSION = "230";
        public static String LanguageCode = "de";
		public static String PluginPath = string.Empty;
		public static String TemplatePath = string.Empty;
		public static String ClientPath = string.Empty;
		public static String PublicPath = string.Empty;
        public static String ProjectFile = "";
        public static String ProjectPath = "";
        public static String OutputPath = "";
        public static String Mode = "submit";
        public static String Version = "1.2.100903";
        /// <summary>
        /// Filled by readConfigData with '.' as decimal and ',' as group separator for currency,
        /// number and percent, so parsing or formatting with it gives 1,234.5 whatever the machine
        /// culture; it is null until then.
        /// </summary>
        public static NumberFormatInfo GlobalNFI = null;

        public static void readConfigData(String _xmlFile)
        {
            GlobalNFI = new NumberFormatInfo();
            GlobalNFI.CurrencyDecimalSeparator = ".";
            GlobalNFI.NumberDecimalSeparator = ".";
            GlobalNFI.PercentDecimalSeparator = ".";
            GlobalNFI.CurrencyGroupSeparator = ",";
            GlobalNFI.NumberGroupSeparator = ",";
            GlobalNFI.PercentGroupSeparator = ",";
            try
            {
                String quadpath = "";
                // Kommandozeilenargumente auslesen
                String[] args = Environment.GetCommandLineArgs();
                // args[0] is the program path, so more than three entries means version, mode and
                // project file are all present.
                if (args.Length > 3)
                {
                    TARGET_EXP_VERSION = args[1];
                    String logpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte 2.5");
                    if (TARGET_EXP_VERSION .StartsWith("24")) logpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte");
				    if (TARGET_EXP_VERSION == "231") logpath = "";
                    // An empty logpath makes Path.Combine return the bare file names, so the logs
                    // land in the working directory; this happens for version 231 and whenever the
                    // chosen folder does not exist.
                    logpath = Directory.Exists(logpath) ? logpath : "";
                    CLog.init(Path.Combine(logpath, "transfer_log_error.txt"), Path.Combine(logpath, "transfer_log_info.txt"));
                    Mode = args[2];
                    if (args.Length > 4)
                    {
                        quadpath = args[4];
                        CLog.logInfo("Quadpath = " + args[4]);
                    }
                    else
                    {
                        // Without a fifth argument the quad folder is taken two levels above the
                        // startup folder, e.g. C:\a\b\c gives C:\a\quad.
                        quadpath = Directory.GetParent(Application.StartupPath).Parent.FullName;
                        quadpath = Path.Combine(quadpath, "quad");
                    }
                    ProjectFile = args[3];
                    // Example: project file C:\p\proj.x gives ProjectPath C:\p\proj\quadconfig and
                    // OutputPath C:\p\proj, and ProjectFile is then replaced by
                    // C:\p\proj\quadconfig\project.xml.
                    ProjectPath = Path.Combine(Path.GetDirectoryName(ProjectFile), Path.GetFileNameWithoutExtension(ProjectFile) + @"\quadconfig");
                    OutputPath = Path.Combine(Path.GetDirectoryName(ProjectFile), Path.GetFileNameWithoutExtension(ProjectFile));
                    ProjectFile = Path.Combine(ProjectPath, "project.xml");

                    TemplatePath = Path.Combine(quadpath, "templates");
                    PluginPath = Path.Combine(quadpath, "plugins");
                    PublicPath = Path.Combine(quadpath, "public");
                    if (!TemplatePath.EndsWith("\\"))
                    {
                        TemplatePath += "\\";
                    }

                    // The trailing backslash makes GetParent return the templates folder itself,
                    // so .Parent is the quad folder and ClientPath becomes e.g. C:\a\quad\client.
                    DirectoryInfo inf = Directory.GetParent(TemplatePath).Parent;
                    ClientPath = inf.FullName + @"\client";
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged as fatal, which sets the global status to 2; paths
                // assigned before the failure keep their new values.
                CLog.logError(ex.ToString(), CLog.Errortype.fatal, "kfexc", CLog.Itemtype.none, 0);
            }
            CLog.logInfo("PluginPath = " + PluginPath);
            CLog.logInfo("TemplatePath = " + TemplatePath);
            CLog.logInfo("ProjectPath = " + ProjectFile);
            CLog.logInfo("Mode = " + Mode);
        }
    }
}
