/*
 * Loads client settings from an XML file into static fields and passes some of them on to other
 * components as they are read: the language code, the log paths and the skin layouts.
 * readConfigData walks every element of the document in order and matches it by name at any depth;
 * unknown names are skipped. A later element with the same name overwrites what an earlier one
 * set. An exception, such as a file that cannot be opened or parsed, ends reading at that point
 * and is logged. Fields read before it keep their values and the rest keep their defaults.
 */
using System;
using System.Linq;
using System.Xml;
using hs_client_framework;
using System.Windows;

namespace valbefen
{
    /// <summary>
    /// Until readConfigData runs, readers see the initializers below, for example designKey 1 and
    /// systemEnabled 1.
    /// </summary>
    public static class CConfig
    {
        static string languageKey = null;
       public static int screenWidth = 0;
       public static int screenHeight = 0;
        public static int screenFull = 0;
        /// <summary>
        /// -1 marks a position that was not configured; readConfigData restores it when the
        /// attribute is missing or not a number.
        /// </summary>
        public static int screenTop = -1;
        public static int screenLeft = -1;
        public static int scaleImage = 0;
        public static int scaleCamera = 0;
        static string logErrorPath = null;
        static string logInfoPath = null;
        public static int designKey = 1;
        public static string imageDir = null;
        public static string homeServerIp = null;
        public static int homeServerPort = 0;
        public static string loginUser = null;
        public static string loginPassword = null;
        public static string keyboardLanguage1 = null;
        public static string keyboardLanguage2 = null;
        public static int myTouchTimeout = 0;
        public static int splashDuration = 0;
        public static int cleanDuration = 0;
        public static int systemEnabled = 1;
        public static int systemCanClose = 0;
        public static int skinMenu = 0;
        public static int skinRooms = 0;
        public static int skinDevices = 0;
        public static string assemblyPath = null;
        public static string dataPath = null;
        public static int screenBorder = 0;

        public static void readConfigData(string _xmlFile)
        {
            try
            {
                XmlReader myXml = XmlReader.Create(_xmlFile);
                myXml.MoveToContent();
                // An empty root element leaves every field at its initializer.
                if (!myXml.IsEmptyElement)
                {
                    while (myXml.Read())
                    {
                        if (myXml.NodeType == XmlNodeType.Element)
                        {
                            switch (myXml.Name)
                            {
                                case "language":
                                    languageKey = myXml.GetAttribute("key");
                                    CTranslate._langCode = languageKey;
                                    break;
                                case "keyboard":
                                    keyboardLanguage1 = myXml.GetAttribute("lang_1");
                                    keyboardLanguage2 = myXml.GetAttribute("lang_2");
                                    break;
                                case "splash":
                                    // int.TryParse writes 0 into the field on failure, so a
                                    // missing or invalid attribute sets these values to 0 rather
                                    // than keeping the initializer.
                                    int.TryParse(myXml.GetAttribute("duration"), out splashDuration);
                                    break;
                                case "clean":
                                    int.TryParse(myXml.GetAttribute("duration"), out cleanDuration);
                                    break;
                                case "size":
                                    int.TryParse(myXml.GetAttribute("width"), out screenWidth);
                                    int.TryParse(myXml.GetAttribute("height"), out screenHeight);
                                    int.TryParse(myXml.GetAttribute("full"), out screenFull);
                                    // A failed TryParse would leave 0 here, which is a real
                                    // coordinate, so a failed parse restores -1 explicitly.
                                    if (!int.TryParse(myXml.GetAttribute("top"), out screenTop))
                                        screenTop = -1;
                                    if (!int.TryParse(myXml.GetAttribute("left"), out screenLeft))
                                        screenLeft = -1;
                                    break;
                                case "logging":
                                    logErrorPath = myXml.GetAttribute("error");
                                    // A name without any dot gets ".txt" appended: "errors"
                                    // becomes "errors.txt", while "err.log" is kept as is. A null
                                    // or empty value is passed to CLog.init unchanged.
                                    if (logErrorPath != null && logErrorPath.Length > 0)
                                        if (logErrorPath.Contains(".") == false)
                                            logErrorPath = logErrorPath + ".txt";

                                    logInfoPath = myXml.GetAttribute("info");
                                    if (logInfoPath != null && logInfoPath.Length > 0)
                                        if (logInfoPath.Contains(".") == false)
                                            logInfoPath = logInfoPath + ".txt";

                                    CLog.init(logErrorPath, logInfoPath);
                                    break;
                                case "login":
                                    loginUser = myXml.GetAttribute("user");
                                    loginPassword = myXml.GetAttribute("password");
                                    break;
                                case "design":
                                    int tmp = 0;
                                    int.TryParse(myXml.GetAttribute("key"), out tmp);

                                    // Only keys 1 to 4 are accepted. Any other value, such as 7 or
                                    // the 0 that a failed parse produces, leaves the previous
                                    // designKey in place.
                                    if (1<=tmp && tmp<=4)
                                        designKey = tmp;

                                    int.TryParse(myXml.GetAttribute("border"), out screenBorder);
                                    break;
                                case "images":
                                    int.TryParse(myXml.GetAttribute("scale"), out scaleImage);
                                    imageDir = myXml.GetAttribute("dir");
                                    break;
                                case "system":
                                     // A missing or invalid "enabled" falls back to 1 instead of
                                     // TryParse's 0, unlike "can_close", which becomes 0.
                                     if (!int.TryParse(myXml.GetAttribute("enabled"), out systemEnabled))
                                         systemEnabled = 1;
                                     int.TryParse(myXml.GetAttribute("can_close"), out systemCanClose);
                                     break;
                                case "cameras":
                                    int.TryParse(myXml.GetAttribute("scale"), out scaleCamera);
                                     break;
                                case "homeserver":
                                    homeServerIp = myXml.GetAttribute("ip");
                                    int.TryParse(myXml.GetAttribute("port"), out homeServerPort);
                                    break;
                                case "mytouch":
                                    int.TryParse(myXml.GetAttribute("timeout"), out myTouchTimeout);
                                    break;
                                case "skin":
                                    int.TryParse(myXml.GetAttribute("menu"), out skinMenu);
                                    // Each skin value is copied to CSkins right after parsing, so
                                    // CSkins receives 0 for a missing attribute.
                                    CSkins._layoutMenu = skinMenu;
                                    int.TryParse(myXml.GetAttribute("rooms"), out skinRooms);
                                    CSkins._layoutRooms = skinRooms;
                                    int.TryParse(myXml.GetAttribute("devices"), out skinDevices);
                                    CSkins._layoutDevices = skinDevices;
                                    break;
                                case "assembly":
                                    assemblyPath = myXml.GetAttribute("path");
                                    // A non-empty path is normalised to end with a backslash, so
                                    // "plugins" becomes "plugins\". A null or empty path is left
                                    // as is.
                                    if (assemblyPath != null && assemblyPath.Length > 0)
                                    {
                                        if (!assemblyPath.EndsWith("\\"))
                                        {
                                            assemblyPath = assemblyPath + "\\";
                                        }
                                    }
                                    break;
                                case "data":
                                    // Follows the same trailing-backslash rule as the assembly
                                    // path.
                                    dataPath = myXml.GetAttribute("path");
                                    if (dataPath != null && dataPath.Length > 0)
                                    {
                                        if (!dataPath.EndsWith("\\"))
                                        {
                                            dataPath = dataPath + "\\";
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception eg)
            {
                CLog.logError(eg.ToString());
            }
        }


    }
}
