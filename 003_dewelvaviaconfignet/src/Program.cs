/*
 * Starts the configuration program from three command-line values: a version, a project file and a
 * data folder. The version picks the settings folder; then logging, paths, translations, icons and
 * plugin managers are set up, and the main FDock window opens on the project. Start-up ends early
 * when arguments are missing, when the project file does not exist, when another instance holds
 * the version's named key, or when the system key exists. Step order matters: the image and help
 * paths, and the translation language, are built from CConfig.LanguageCode after readConfigData
 * has run.
 */
namespace de.welvavia.config_net
{
  using System;
  using System.Windows.Forms;
  using System.IO;
  using de.welvavia.config_lib;
  using de.welvavia.config_net.ui;
  using de.welvavia.config_net.data;

  static class Program
  {
    /// <summary>
    /// Der Haupteinstiegspunkt für die Anwendung.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      string pathExe = Path.GetDirectoryName(Application.ExecutablePath);

      string dataProject = "";
      string version = "000";
      string dataExe = ""; 
      string[] args = Environment.GetCommandLineArgs();
      // GetCommandLineArgs puts the executable path at index 0, so four entries mean three user
      // values; for example "config.exe 250 <project file> <data folder>" gives version "250".
      if (args != null && args.Length >= 4)
      {
        version = args[1];
        dataProject = args[2];
        dataExe = args[3];
      }
      else
      {
        Application.Exit();
        // Application.Exit does nothing further here because no message loop is running yet; the
        // return is what leaves Main.
        return; // close program
      }
      // Versions are matched as text; "250" and "240" keep settings in their own folder under the
      // per-user local application data folder and call MoveLocalSetting for each log, layout and
      // config file, while "231" keeps settings beside the executable.
      if (version.CompareTo("250") == 0)
      {
        CConfig.SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte 2.5");
        CConfig.TempPath = "";
        CConfig.MoveLocalSetting(pathExe, "error.log");
        CConfig.MoveLocalSetting(pathExe, "default.layout");
        CConfig.MoveLocalSetting(pathExe, "profile0.layout");
        CConfig.MoveLocalSetting(pathExe, "profile1.layout");
        CConfig.MoveLocalSetting(pathExe, "profile2.layout");
        CConfig.MoveLocalSetting(pathExe, "profile3.layout");
        CConfig.MoveLocalSetting(pathExe, "config.xml");
        CConfig.ExpVersion = 250;
      }
      else if (version.CompareTo("240") == 0)
      {
        CConfig.SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte");
        CConfig.TempPath = "";
        CConfig.MoveLocalSetting(pathExe, "error.log");
        CConfig.MoveLocalSetting(pathExe, "default.layout");
        CConfig.MoveLocalSetting(pathExe, "profile0.layout");
        CConfig.MoveLocalSetting(pathExe, "profile1.layout");
        CConfig.MoveLocalSetting(pathExe, "profile2.layout");
        CConfig.MoveLocalSetting(pathExe, "profile3.layout");
        CConfig.MoveLocalSetting(pathExe, "config.xml");
        CConfig.ExpVersion = 240;
      }
      else if (version.CompareTo("231") == 0)
      {
        CConfig.SettingsPath = pathExe;
        CConfig.TempPath = "";
        CConfig.ExpVersion = 231;
      }
      else
      {
        // An unknown version only shows a message; start-up goes on with whatever CConfig already
        // holds.
        MessageBox.Show("Wrong version (" + version + ")!\n" + dataProject);
      }

      // The error log is written into the settings folder chosen above, which is why logging is
      // set up only after the version branch.
      CLog.Error.Init(Path.Combine(CConfig.SettingsPath, "error.log"));
      CLog.Msg.Init(null);
      CLog.Warn.Init(null);

      //--- close if no project found
      if (dataProject.Length == 0 || File.Exists(dataProject) == false)
      {
        CLog.Error.Log("EXIT: No project");
        Application.Exit();
        return;
      }
      //--- close if another config is running
      string key = CMutex.CreateKey(CConfig.ExpVersion.ToString(), "QCONFIG");
      if (CMutex.Exist(key))
      {
        CUiTools.BringAppToFront(dataProject);
        Application.Exit();
        return;
      }
      // The key is claimed only after the project check passes, and it is released again at the
      // system-running exit below.
      CMutex.Create(key);

      CConfig.readConfigData(Path.Combine(CConfig.SettingsPath, "config.xml"));
      CConfig.PluginPath = Path.Combine(dataExe, "plugins\\");
      CConfig.TemplatePath = Path.Combine(dataExe, "templates\\");
      CConfig.ClientPath = Path.Combine(dataExe, "client\\");
      // The preview images folder is chosen per language, e.g. LanguageCode "de" gives
      // dataExe\client\preview\de\, and falls back to the DefaultCode folder when that directory
      // is missing; the help file follows the same pattern but checks for a file.
      CConfig.ImagesPath = Path.Combine(dataExe, "client\\preview\\" + CConfig.LanguageCode + "\\");
      if (Directory.Exists(CConfig.ImagesPath) == false) 
      {
        CConfig.ImagesPath = Path.Combine(dataExe, "client\\preview\\" + CConfig.DefaultCode + "\\");
      }
      CConfig.HelpPath = Path.Combine(pathExe, "config_" + CConfig.LanguageCode + ".chm");
      if (File.Exists(CConfig.HelpPath) == false)
      { 
        CConfig.HelpPath = Path.Combine(pathExe, "config_" + CConfig.DefaultCode + ".chm");
      }

      // The language code has to be set before Open so the right translations are read.
      CTranslate.Lng.LanguageCode = CConfig.LanguageCode;
      CTranslate.Lng.Open(Path.Combine(pathExe, "language.xml"));
      CLanguages.Lng.Init(Path.Combine(pathExe, "languages.xml"));

      //--- close if system is running
      if (CMutex.Exist(CMutex.CreateKey("", "QCSYSTEM"))) 
      {
        MessageBox.Show(CTranslate.Lng.Translate("#msg.system.isrunning"), CTranslate.Lng.Translate("#msg.error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        CMutex.Free();
        Application.Exit();
        return;
      }
      CPlugInFolder.Devices.Load(Path.Combine(pathExe, "folder.xml"));
      CTranslate.Help.LanguageCode = CConfig.LanguageCode;
      CTranslate.Help.Open(Path.Combine(pathExe, "shorthelp.xml"));
      // FDockTree takes its ImageList from CUiTools.Icons, so icons must be read before the main
      // form builds any tree panel.
      CUiTools.ReadIcons(Path.Combine(pathExe, "icons.zip"));
      //---
      FDock myForm = new FDock();
      // Stored state 2 means Normal and 3 means Minimized; any other value, including an unset
      // one, opens the window maximized.
      if (CConfig.WindowState == 2)
      {
        myForm.WindowState = FormWindowState.Normal;
      }
      else if (CConfig.WindowState == 3)
      {
        myForm.WindowState = FormWindowState.Minimized;
      }
      else
      {
        myForm.WindowState = FormWindowState.Maximized;
      }
      CPlugInManager.PlugIns.Init(CConfig.PluginPath, EPlugInType.ePlugIn);
      CPlugInManager.Templates.Init(CConfig.TemplatePath, EPlugInType.eTemplate);
      CPlugInManager.MenuImages.Init(CConfig.ClientPath, EPlugInType.eIcon);
      CXamlManager.Manager.Init(CConfig.ImagesPath);
      // The project is loaded before the dock panel is set up; WatchProject then reads
      // CHsProject.Project.ProjectPath, which is taken after this load.
      myForm.LoadProject(dataProject);
      myForm.InitDockPanel();
      myForm.ShowMsgCache();
      CTransfer.State.WatchProject(CHsProject.Project.ProjectPath);
      // Run blocks until the main form closes.
      Application.Run(myForm);
    }
  }
}
