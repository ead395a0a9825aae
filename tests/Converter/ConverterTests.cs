/*
 * Runs the built Quadconverter.exe under mono as a separate process on a temporary copy of the
 * sample project and checks the files it writes. Convert lays out home.prj beside a home folder
 * holding quadconfig/transfer/co.lst and project.xml, lets the caller edit project.xml and add
 * plug-in data files, then starts the converter with the argument 230, the mode, the project file
 * and the stubs/quad folder. Because the converter does not end by itself, Convert waits for
 * transfer.log, allows a short grace period and kills the process. The tests then read the state
 * in transfer.log (0 for a good run, 2 for a fatal one) and the upload files under hsupload/quad.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.Converter
{
    /// <summary>
    /// Runs the built converter as the host does, on a copy of the sample project.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Walks up from the test binary's folder until it finds quad.sln, so stub and sample paths
        /// resolve from any build output depth; the value is computed on each get, and the editor
        /// tests use it too.
        /// </summary>
        public static string Repo
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "quad.sln"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// Copies the sample, applies the edit to its project.xml, adds the files of _plugins (an
        /// editor's quadconfig/plugins) to quadconfig/plugins, converts it and returns the project folder.
        /// </summary>
        public static string Convert(string _mode, Func<string, string> _edit, string _plugins = null)
        {
            // A GUID folder per call lets several conversions run without sharing files; home.prj
            // lies in tmp, and the project data lies in tmp/home beside it.
            string tmp = Path.Combine(Path.GetTempPath(), "conv_" + Guid.NewGuid().ToString("N"));
            string home = Path.Combine(tmp, "home");
            Directory.CreateDirectory(Path.Combine(home, "quadconfig", "transfer"));
            File.WriteAllText(Path.Combine(tmp, "home.prj"), "");
            string sample = Path.Combine(Repo, "stubs", "sample", "home", "quadconfig");
            // Only co.lst and project.xml come from the sample; _edit receives the whole
            // project.xml text and returns the text to write, and null writes it unchanged.
            File.Copy(Path.Combine(sample, "transfer", "co.lst"), Path.Combine(home, "quadconfig", "transfer", "co.lst"));
            string project = File.ReadAllText(Path.Combine(sample, "project.xml"));
            File.WriteAllText(Path.Combine(home, "quadconfig", "project.xml"), _edit == null ? project : _edit(project));
            // Plug-in data files are copied flat, without subfolders, so that a project saved by
            // the editor can be converted together with its plug-in files.
            if (_plugins != null)
            {
                Directory.CreateDirectory(Path.Combine(home, "quadconfig", "plugins"));
                foreach (string f in Directory.GetFiles(_plugins))
                    File.Copy(f, Path.Combine(home, "quadconfig", "plugins", Path.GetFileName(f)));
            }

            // The arguments are the quoted converter path, 230, the mode, the quoted home.prj path
            // and the quoted stubs/quad folder; MONO_IOMAP=all makes Mono resolve backslash paths
            // and case differences in file names.
            ProcessStartInfo psi = new ProcessStartInfo("mono");
            psi.Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quadconverter.exe") + "\" 230 " + _mode + " \"" +
                Path.Combine(tmp, "home.prj") + "\" \"" + Path.Combine(Repo, "stubs", "quad") + "\"";
            psi.UseShellExecute = false;
            psi.WorkingDirectory = tmp;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            string log = Path.Combine(home, "quadconfig", "transfer", "transfer.log");
            using (Process p = Process.Start(psi))
            {
                // The window stays open after the conversion; the status file is written last.
                for (int i = 0; i < 600 && !File.Exists(log); i++) Thread.Sleep(100);
                // The loop gives up after 600 × 100 ms = 60 s; the extra 300 ms lets the converter
                // finish writing before the kill, and Kill runs only if the process is still
                // alive.
                Thread.Sleep(300);
                if (!p.HasExited) p.Kill();
            }
            // If the log never appeared, the test fails here, after the process has already been
            // stopped.
            Assert.True(File.Exists(log), "no transfer.log");
            return home;
        }

        static string Read(string _home, string _file)
        {
            // The tests write paths with backslashes; they are turned into the platform separator
            // here.
            return File.ReadAllText(Path.Combine(_home, _file.Replace('\\', Path.DirectorySeparatorChar)));
        }

        [Fact]
        public void SubmitWritesClientAndSystemFiles()
        {
            // The unedited sample in submit mode ends with state 0 and writes the client project,
            // the plug-in list, the system files trans_ko and user_stamm, and timer.txt. The
            // switch device's uhr id 1000000001 is carried into both the client project and the
            // timer rows.
            string home = Convert("submit", null);
            Assert.Contains("<state>0</state>", Read(home, @"quadconfig\transfer\transfer.log"));
            string project = Read(home, @"hsupload\quad\client\client_project.xml");
            Assert.Contains("room=\"2\"", project);
            Assert.Contains("<device id=\"10\" txt=\"Ceiling light\" template=\"switch\" uhr=\"1000000001\">", project);
            Assert.Contains("<uhr id=\"1000000001\" key=\"1000000001\" />", project);
            Assert.Contains("<connect slot=\"sw\" tag=\"100\" />", project);
            Assert.Contains("id=\"30\" class=\"quadservice\" title=\"Service\"", Read(home, @"hsupload\quad\client\quad_plugin.xml"));
            Assert.Contains("100|5001", Read(home, @"hsupload\quad\system\trans_ko.txt"));
            Assert.Contains("\"admin\"", Read(home, @"hsupload\quad\system\user_stamm.txt"));
            string timer = Read(home, @"quadconfig\transfer\timer.txt");
            Assert.Contains("8115|1000000001|1000000001|0", timer);
            Assert.Contains("8116|1000000001|1|\"On\"", timer);
            Assert.Contains("8116|1000000001|2|\"Off\"", timer);
            Assert.Contains("8117|1000000001|2|1|1|5001|0", timer);
        }

        [Theory]
        [InlineData("usergrp=\"1\"", "usergrp=\"61\"", "kfusergoor")]
        [InlineData("floorid=\"1\" usergrps", "floorid=\"9\" usergrps", "kfroompar")]
        [InlineData("tpl=\"switch\"", "tpl=\"dimmer\"", "kftempdevnf")]
        [InlineData("floorid=\"0\" usergrps", "floorid=\"3\" usergrps=\"1\" /><floor id=\"3\" caption=\"Upper floor\" floorid=\"1\" usergrps", "kfflooown")]
        public void BrokenRuleEndsFatalWithItsKey(string _from, string _to, string _key)
        {
            // Each case changes one value in project.xml: user group 61, a room on floor 9, a
            // device template dimmer, or a new floor 3 placed on floor 1. The log must then show
            // state 2 and the key of the rule that failed.
            string home = Convert("submit", s => s.Replace(_from, _to));
            string log = Read(home, @"quadconfig\transfer\transfer.log");
            Assert.Contains("<state>2</state>", log);
            Assert.Contains("key=\"" + _key + "\"", log);
        }

        /// <summary>
        /// A browser place (menu, MyTouch button, browser) in a URL mode without its URL
        /// attributes is checked, and the files are still written.
        /// </summary>
        [Theory]
        [InlineData("list=\"2\"", "urlmode=\"1\" list=\"2\"")]
        [InlineData("list=\"2\"", "urlmode=\"2\" list=\"2\"")]
        [InlineData("</menues>", "</menues><mytouch><mytouchbtns id=\"40\" usergrps=\"1\"><mytouchbtn id=\"41\" caption=\"Web\" img=\"lamp.xaml\" close=\"true\" urlmode=\"1\" /></mytouchbtns></mytouch>")]
        [InlineData("</menues>", "</menues><browsers><browser id=\"50\" caption=\"Web\" usergrps=\"1\" urlmode=\"1\" sb=\"false\" /></browsers>")]
        public void MissingUrlIsCheckedAndFilesAreWritten(string _from, string _to)
        {
            // For every case the log must not contain kfexcproj, and client_project.xml must still
            // hold menu items.
            string home = Convert("submit", s => s.Replace(_from, _to));
            Assert.DoesNotContain("kfexcproj", Read(home, @"quadconfig\transfer\transfer.log"));
            Assert.Contains("<mnu_item ", Read(home, @"hsupload\quad\client\client_project.xml"));
        }

        [Fact]
        public void OtherModeWritesNoOutput()
        {
            // A mode other than submit (here check) writes transfer.log with state 0 but creates
            // no hsupload folder.
            string home = Convert("check", null);
            Assert.False(Directory.Exists(Path.Combine(home, "hsupload")));
            Assert.Contains("<state>0</state>", Read(home, @"quadconfig\transfer\transfer.log"));
        }
    }
}
