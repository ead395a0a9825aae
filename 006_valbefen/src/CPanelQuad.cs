/*
 * Loads plug-in content into up to four quad panels. init wires the CQuadEnvironment callbacks to
 * the home-server, tag and main-window services and creates the shared registries. onDesignData
 * builds the panels from design XML, and readQuadData fills the class and instance registries from
 * plug-in XML. preparePlugins then links each class in use to one assembly record per assembly
 * name. createPlugins loads each assembly once, creates the class by name, passes it its language,
 * design, icon, project and user data, and registers it with a panel. The remaining static methods
 * forward calls to every existing panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Interop;
using System.Xml;
using System.Reflection;
using System.Globalization;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// One record per assembly name, shared by every class that names it, so each assembly is
    /// loaded at most once.
    /// </summary>
    class CQuadAssembly
    {
        internal string myAssemblyName;
        /// <summary>
        /// Byte image passed to Assembly.Load when no assembly path is configured.
        /// </summary>
        internal byte[] myAssemblyData;
        /// <summary>
        /// Null until createPlugins loads it; after that it is reused for every later class in the
        /// same assembly.
        /// </summary>
        internal Assembly myAssembly;

        /// <summary>
        /// Turns each pair of hex digits into one byte, so "0A1F" gives 0x0A, 0x1F. An odd length
        /// makes text[i + 1] run past the end and throw.
        /// </summary>
        private static byte[] stringToByteArray(String text)
        {
            byte[] bTemp = new byte[text.Length / 2];
            for (int i = 0; i < text.Length; i += 2)
            {
                bTemp[i / 2] = byte.Parse(text[i].ToString() + text[i + 1].ToString(), NumberStyles.HexNumber);
            }
            return bTemp;
        }
    }

    /// <summary>
    /// Describes one plug-in class as read from XML. The data byte arrays are filled outside the
    /// code shown here and are used only when not null.
    /// </summary>
    class CQuadClass
    {
        public string myId;
        public string myAssemblyName;
        public string myClass;
        public string myDesign;
        public string myIcons;
        public string myLanguage;

        internal byte[] myDesignData;
        internal byte[] myIconsData;
        internal byte[] myLanguageData;
        /// <summary>
        /// Set by preparePlugins when at least one instance names this class. Only such classes get
        /// an assembly record.
        /// </summary>
        internal bool isUsed;
        internal CQuadAssembly myAssemblyItem;

        public void onQuadClassData(XmlReader _xml)
        {
            myId = _xml.GetAttribute("id");
            myAssemblyName = _xml.GetAttribute("assembly");
            myClass = _xml.GetAttribute("class");
            myDesign = _xml.GetAttribute("design");
            myIcons = _xml.GetAttribute("icons");
            myLanguage = _xml.GetAttribute("language");
        }
    }

    class CQuadInstance
    {
        public string myClass;
        public int myId;
        public string myTitle;
        public string myProject;
        public string myUserDef;
        /// <summary>
        /// Panel number, 1 to 4, that the instance is placed in.
        /// </summary>
        public int myQuadId;

        public byte[] myProjectData;
        public byte[] myUserDefData;
        public IQuadContent myQuadContent;

        /// <summary>
        /// Tag id whose changes select a tab in this instance. 0 means no tag is watched.
        /// </summary>
        public int myCoCallPlugIn;

        public bool onQuadInstanceData(XmlReader _xml)
        {
            try
            {
                // group is a bit mask matched against the user's groups. For example, group 6 with
                // user group 2 gives 2 > 0, so the instance is accepted. A missing or non-numeric
                // group stays 0 and is rejected.
                long myExtUserGroup = 0;
                long.TryParse(_xml.GetAttribute("group"), out myExtUserGroup);
                if ((myExtUserGroup & CHomeServer._item._extUserGroup) > 0)
                {
                    myClass = _xml.GetAttribute("class");
                    myId = int.Parse(_xml.GetAttribute("id"));
                    myTitle = _xml.GetAttribute("title");
                    myProject = _xml.GetAttribute("project");
                    myUserDef = _xml.GetAttribute("userdef");
                    int.TryParse(_xml.GetAttribute("coCallPlugIn"), out myCoCallPlugIn);
                    // The default is 1, but int.TryParse writes 0 when the attribute is missing or
                    // not a number. Such an instance gets quad 0 and createPlugins skips it.
                    myQuadId = 1;
                    // Designs 2 and 3 read quad_2. Other designs read the attribute named after
                    // maxQuad, for example quad_4.
                    if (CConfig.designKey == 2 || CConfig.designKey == 3)
                    {
                        int.TryParse(_xml.GetAttribute("quad_2"), out myQuadId);
                    }
                    else
                    {
                        int.TryParse(_xml.GetAttribute("quad_" + CQuads.maxQuad.ToString()), out myQuadId);
                    }
                    // Only accepted instances return true. A missing or invalid id throws, is
                    // logged, and gives false.
                    return true;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
            return false;
        }

        public void RegisterEvents()
        {
            if (myCoCallPlugIn > 0)
            {
                // OnCallPlugIn then runs whenever that tag changes.
                CTags._item.registerChangeEvents(myCoCallPlugIn, OnCallPlugIn);
            }
        }

        private void SelectTab(int pos)
        {
            if (CMain.myItem != null)
            {
                CMain.myItem.onTopAndClearPopups(myQuadContent, pos);
            }
        }

        /// <summary>
        /// The tag value is a 1-based tab number. 3 selects tab 2, a fraction is truncated (2.7
        /// selects tab 1), and 0 or negative values are ignored.
        /// </summary>
        public void OnCallPlugIn(int _tagId, double _numValue, string _textValue)
        {
            if (_numValue > 0)
            {
                SelectTab((int)_numValue - 1);
            }
        }
    }

    class CQuads
    {
        /// <summary>
        /// Slot i holds the panel with id i + 1. Empty slots stay null and every loop skips them.
        /// </summary>
        public static CPanelQuad[] aPanel = new CPanelQuad[4];

        public static Dictionary<string, CQuadClass> quadClassDict = null;
        public static List<CQuadInstance> quadInstanceList = null;
        /// <summary>
        /// Keyed by instance id. A later duplicate id replaces the earlier entry here, while
        /// quadInstanceList keeps both.
        /// </summary>
        public static Dictionary<int, CQuadInstance> quadInstanceDict = null;
        public static Dictionary<string, CQuadAssembly> quadAssemblyDict = null;

        /// <summary>
        /// Used only to pick the quad_ attribute in onQuadInstanceData.
        /// </summary>
        public static int maxQuad = 0;
        
        /// <summary>
        /// The registries are created at the end of this method, so it must run before readQuadData
        /// and preparePlugins. Calling it again discards everything read before.
        /// </summary>
        public static void init(Canvas _canvas, Window _mainWindow, double _scaleWidth, double _scaleHeight)
        {
            CQuadEnvironment._item.mainCanvas = _canvas;
            CQuadEnvironment._item.mainWindow = _mainWindow;
            CQuadEnvironment._item.cbSendBroadcast = sendBroadcast;
            CQuadEnvironment._item.cbUploadUserDef = uploadUserDef;

            CQuadEnvironment._item.cbRegisterTag = CTags._item.registerChangeEvents;
            CQuadEnvironment._item.cbWriteTagNum = CTags._item.writeTagNum;
            CQuadEnvironment._item.cbWriteTagText = CTags._item.writeTagString;
            CQuadEnvironment._item.cbToggleTagNum = CTags._item.toggleTagNum;

            CQuadEnvironment._item.cbGetArchiv = CHomeServer._item.downloadArchiv;
            CQuadEnvironment._item.cbGetMsgArchiv = CHomeServer._item.downloadMsgArchiv;
            CQuadEnvironment._item.cbGetCamArchiv = CHomeServer._item.downloadCamArchiv;
            CQuadEnvironment._item.cbBuildCamArchivPicUrl = CHomeServer._item.buildCamArchPicUrl;

            CQuadEnvironment._item.cbCallSequenceCmd = CHomeServer._item.cmdSequenz;
            CQuadEnvironment._item.cbCallSceneCmd = CHomeServer._item.cmdSzene;

            CQuadEnvironment._item.scaleWidth = _scaleWidth;
            CQuadEnvironment._item.scaleHeight = _scaleHeight;
            CQuadEnvironment._item.scaleImage = CConfig.scaleImage;
            CQuadEnvironment._item.scaleCamera = CConfig.scaleCamera;

            CQuadEnvironment._item.cbOnTopAndClearPopups = CMain._item.onTopAndClearPopups;
            CQuadEnvironment._item.cbOnTopEnqueue = CMain._item.onTopEnqueue;

            quadClassDict = new Dictionary<string, CQuadClass>();
            quadInstanceList = new List<CQuadInstance>();
            quadAssemblyDict = new Dictionary<string, CQuadAssembly>();
            quadInstanceDict = new Dictionary<int, CQuadInstance>();
        }

        /// <summary>
        /// Ids outside 1 to 4 are dropped. A repeated id replaces the panel already in that slot.
        /// </summary>
        public static void createPanel(CPanelQuadData _data)
        {
            CPanelQuad panelQuad = new CPanelQuad(_data);
            if (panelQuad.myId >= 1 && panelQuad.myId <= 4)
            {
                aPanel[panelQuad.myId - 1] = panelQuad;
            }
        }

        public static void run(Canvas _canvas)
        {
            // The system id is copied at this point, so CHomeServer must already hold it. Panels
            // are added to the canvas before they run.
            CQuadEnvironment._item.systemId = CHomeServer._item._systemId;
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    _canvas.Children.Add(aPanel[i]);
                    aPanel[i].run();
                }
            }
        }

        public static void selectTab(int _id, int _pos)
        {
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    aPanel[i].selectTab(_id, _pos);
                }
            }
        }

        /// <summary>
        /// Elements named classes or instances are handled at any depth. Each handler reads to its
        /// own end tag, so this loop resumes after it.
        /// </summary>
        public static void readQuadData(Stream _xmlStream)
        {
            XmlReader iXml = XmlReader.Create(_xmlStream);
            iXml.MoveToContent();
            if (!iXml.IsEmptyElement)
            {
                while (iXml.Read())
                {
                    if (iXml.NodeType == XmlNodeType.Element)
                    {
                        switch (iXml.Name)
                        {
                            case "classes":
                                onQuadClassesData(iXml);
                                break;
                            case "instances":
                                onQuadInstancesData(iXml);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// mail.status and audio.play also update the status panel. Every message, including those
        /// two, is forwarded to all panels.
        /// </summary>
        public static void sendBroadcast(string _msg, string _value)
        {
            if (_msg == "mail.status")
            {
                CPanelStatus._item.setStatusMail(_value);
            }
            else if (_msg == "audio.play")
            {
                CPanelStatus._item.setStatusAudio(_value);
            }
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    aPanel[i].sendBroadcast(_msg, _value);
                }
            }
        }

        /// <summary>
        /// Only tells the environment that the foreground state changed to false; bringToFront does
        /// the same with true.
        /// </summary>
        public static void bringToBack()
        {
            CQuadEnvironment._item.forgroundChanged(false);
        }

        public static void bringToFront()
        {
            CQuadEnvironment._item.forgroundChanged(true);
        }

        public static void sendAbortAction()
        {
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    aPanel[i].sendAbortAction();
                }
            }
        }

        public static void sendHaltPlugin()
        {
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    aPanel[i].sendHaltPlugin();
                }
            }
        }

        public static void setConfigState(bool _state)
        {
            for (int i = 0; i < aPanel.Length; i++)
            {
                if (aPanel[i] != null)
                {
                    aPanel[i].setConfigState(_state);
                }
            }
        }

        public static void onQuadClassesData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string myName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        CQuadClass myClass;
                        switch (_xml.Name)
                        {
                            case "plugin_class":
                                myClass = new CQuadClass();
                                myClass.onQuadClassData(_xml);
                                // Keyed by id, so a later class with the same id replaces the
                                // earlier one. A missing id is a null key, which makes the
                                // dictionary throw, and this method does not catch it.
                                quadClassDict[myClass.myId] = myClass;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        public static void onQuadInstancesData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string myName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        CQuadInstance myInstance;
                        switch (_xml.Name)
                        {
                            case "plugin_instance":
                                myInstance = new CQuadInstance();
                                // Rejected instances are not kept. Accepted ones go to both the
                                // list, which fixes the creation order, and the dictionary.
                                if (myInstance.onQuadInstanceData(_xml))
                                {
                                    quadInstanceList.Add(myInstance);
                                    quadInstanceDict[myInstance.myId] = myInstance;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        public static void uploadUserDef(int _id, byte[] _data)
        {
            try
            {
                // Unknown ids are ignored. The upload name is the instance's userdef file under
                // plugins/userdef/.
                if (quadInstanceDict.ContainsKey(_id))
                {
                    CQuadInstance instance = quadInstanceDict[_id];
                    string iname = "plugins/userdef/" + instance.myUserDef;
                    CHomeServer._item.sendUpload(iname, _data);
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Must run after readQuadData and before createPlugins. The first loop marks every class
        /// that some instance names.
        /// </summary>
        public static void preparePlugins()
        {
            try
            {
                foreach (CQuadInstance item in quadInstanceList)
                {
                    if (quadClassDict.ContainsKey(item.myClass))
                    {
                        CQuadClass classItem = quadClassDict[item.myClass];
                        classItem.isUsed = true;
                    }
                }
                // The second loop gives each used class the shared record for its assembly name.
                // For example, two classes in the same assembly end up with one record.
                foreach (CQuadClass item in quadClassDict.Values)
                {
                    if (item.isUsed)
                    {
                        if (quadAssemblyDict.ContainsKey(item.myAssemblyName))
                        {
                            item.myAssemblyItem = quadAssemblyDict[item.myAssemblyName];
                        }
                        else
                        {
                            CQuadAssembly newItem = new CQuadAssembly();
                            newItem.myAssemblyName = item.myAssemblyName;
                            quadAssemblyDict[newItem.myAssemblyName] = newItem;
                            item.myAssemblyItem = newItem;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining classes and is only logged.
                CLog.logError(e.ToString());
            }

        }

        public static void createPlugins()
        {
            try
            {

                foreach (CQuadInstance item in quadInstanceList)
                {
                    try
                    {
                        // The instance is skipped when its class is unknown, its class has no
                        // assembly record, or its quad number is outside 1 to 4.
                        if (quadClassDict.ContainsKey(item.myClass))
                        {
                            CQuadClass classItem = quadClassDict[item.myClass];
                            if (classItem.myAssemblyItem != null && item.myQuadId >= 1 && item.myQuadId <= 4)
                            {
                                // Designs 2 and 3 put every instance into panel 0 when that panel
                                // exists, whatever its quad number. Other designs need the
                                // instance's own panel.
                                if ((aPanel[item.myQuadId - 1] != null) || ((CConfig.designKey == 2 || CConfig.designKey == 3) && aPanel[0] != null))
                                {
                                    try
                                    {
                                        CPanelQuad myPanelQuad = null;
                                        if (CConfig.designKey == 2 || CConfig.designKey == 3)
                                        {
                                            myPanelQuad = aPanel[0];
                                        }
                                        else
                                        {
                                            myPanelQuad = aPanel[item.myQuadId - 1];
                                        }
                                        // The assembly is loaded on first use and then cached in
                                        // the shared record.
                                        if (classItem.myAssemblyItem.myAssembly == null)
                                        {
                                            // The path is joined directly to the assembly name, so
                                            // it has to end with a separator.
                                            if (CConfig.assemblyPath != null && CConfig.assemblyPath.Length > 0)
                                            {
                                                classItem.myAssemblyItem.myAssembly = Assembly.LoadFrom(CConfig.assemblyPath + classItem.myAssemblyItem.myAssemblyName);
                                            }
                                            else
                                            {
                                                classItem.myAssemblyItem.myAssembly = Assembly.Load(classItem.myAssemblyItem.myAssemblyData);
                                            }
                                        }
                                        // Assembly.CreateInstance returns null when the class is
                                        // not found. The init call below then throws and is logged
                                        // by this catch. A class that does not implement
                                        // IQuadContent fails at the cast in the same way.
                                        IQuadContent myQuadContent = ((IQuadContent)classItem.myAssemblyItem.myAssembly.CreateInstance(classItem.myClass));

                                        item.myQuadContent = myQuadContent;

                                        // Translations are loaded before init, and icons after the
                                        // design data.
                                        if (classItem.myLanguageData != null)
                                        {
                                            CTranslate.readTransData(new MemoryStream(classItem.myLanguageData));
                                        }

                                        myQuadContent.init(item.myId, item.myTitle);
                                        if (classItem.myDesignData != null)
                                        {
                                            myQuadContent.onDesignData(classItem.myDesignData);
                                        }
                                        if (classItem.myIconsData != null)
                                        {
                                            CIconVector.addArchiv(new MemoryStream(classItem.myIconsData));
                                        }
                                        if (item.myProjectData != null)
                                        {
                                            myQuadContent.onProjectData(item.myProjectData);
                                        }
                                        if (item.myUserDefData != null)
                                        {
                                            myQuadContent.onUserDefData(item.myUserDefData);
                                        }
                                        // The content is registered with its panel only after all
                                        // its data has been passed in.
                                        myPanelQuad.registerContent(myQuadContent);
                                    }
                                    catch (Exception e)
                                    {
                                        // A failure here is logged and the loop continues with the
                                        // next instance.
                                        CLog.logError(e.ToString());
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CLog.logError(e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// quad elements create panels; the other elements configure the shared quad control, list
        /// and sub-control defaults.
        /// </summary>
        public static void onDesignData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string myName = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "quad_control":
                                CQuadControlData controlData = new CQuadControlData(_xml);
                                CQuadControl.init(controlData);
                                break;
                            case "quad":
                                CPanelQuadData quadData = new CPanelQuadData(_xml);
                                createPanel(quadData);
                                break;
                            case "quad_liste_full":
                                CQuadListe.loadListeDataDefault(_xml);
                                break;
                            case "quad_sub_control":
                                CQuadSubControl.loadDefaultData(_xml);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows every existing panel; doHide does the same for hiding.
        /// </summary>
        public static void doShow()
        {
            foreach (CPanelQuad item in aPanel)
            {
                if (item != null)
                {
                    item.doShow();
                }
            }
        }
        public static void doHide()
        {
            foreach (CPanelQuad item in aPanel)
            {
                if (item != null)
                {
                    item.doHide();
                }
            }
        }
    }
}
