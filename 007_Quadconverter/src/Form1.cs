using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Quadconverter
{
    /// <summary>
    /// The converter's window: shows the lines CLog hands it and runs the conversion once it is
    /// shown.
    /// </summary>
    public partial class Form1 : Form
    {
        public static Form1 form = null;

        public Form1()
        {
            form = this;
            InitializeComponent();
        }

        /// <summary>
        /// The conversion runs in its own thread once the window is shown, so the window can show
        /// the log meanwhile.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            new Thread(convert).Start();
        }

        /// <summary>
        /// Templates and plugins are read before the project, whose devices and plugin instances
        /// are resolved against them; the status file is written last.
        /// </summary>
        private void convert()
        {
            try
            {
                CConfig.readConfigData(null);
                CReader.readClientsPath(CConfig.ClientPath);
                CReader.readTemplatesPath(Path.Combine(CConfig.TemplatePath, "data"));
                CReader.readPluginsPath(Path.Combine(CConfig.PluginPath, "data"));
                CReader.readProject(CConfig.ProjectFile);
                OutputFiles.CProject.writeStatus();
                CLog.logInfo("FINISHED");
            }
            catch (Exception ex)
            {
                // Without the command line arguments CLog is not initialised and nothing can be
                // written; the window shows why.
                writeStr(ex.ToString(), 2);
            }
        }

        /// <summary>
        /// Level 0 info, 1 warning, 2 fatal. May be called from any thread.
        /// </summary>
        public void writeStr(String _msg, int _level)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<String, int>(writeStr), _msg, _level);
                return;
            }
            myLog.SelectionColor = _level == 2 ? Color.Red : (_level == 1 ? Color.DarkOrange : Color.Black);
            myLog.AppendText(_msg + Environment.NewLine);
        }
    }
}
