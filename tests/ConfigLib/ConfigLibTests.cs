/*
 * Exercises the configuration library's plug-in managers, settings file and named mutex through
 * their static entry points. Each plug-in test builds its own temporary base folder with NewDir,
 * writes package files (version.xml, interface.xml, plugin_config.dll) and, where an import is
 * needed, packs them with SharpZipLib's FastZip; it then calls Init on that base before
 * ImportPlugIn, CheckPlugIn or Delete on the shared manager. The managers and CConfig are statics,
 * so the collection attribute keeps these tests from running alongside the editor tests, which
 * share the same collection and statics.
 */
using System.IO;
using System.Linq;
using de.welvavia.config_lib;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests.ConfigLib
{
    // The library keeps its managers and settings in statics, so its tests run one after another.
    [Collection("ConfigLib")]
    public class ConfigLibTests
    {
        /// <summary>
        /// A random name under the temp folder gives each call its own directory, so a test does
        /// not see packages left there by another.
        /// </summary>
        static string NewDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "cfglib_" + Path.GetRandomFileName());
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// Creates the parent folders first, so callers can write nested package paths such as
        /// data/p1/version.xml in a single call.
        /// </summary>
        static void Write(string file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        /// <summary>
        /// Builds a minimal version.xml with the given root element. With id null the id element is
        /// left out, which CheckPlugIn refuses in the first test. Example: Version("plugin", "p1")
        /// gives a header with version 1.0, id p1 and name Np1.
        /// </summary>
        static string Version(string root, string id)
        {
            return "<" + root + "><header><version>1.0</version>" + (id == null ? "" : "<id>" + id + "</id>")
                + "<name>N" + id + "</name></header></" + root + ">";
        }

        // a plug-in package folder: version.xml, interface.xml, plugin_config.dll
        static string PlugInDir(string dir, string id)
        {
            Write(Path.Combine(dir, "version.xml"), Version("plugin", id));
            // The class name is Ns.C followed by the id, so the first test expects Ns.Cp1 as
            // ClassName for id p1.
            Write(Path.Combine(dir, "interface.xml"), "<plugin><class nsconfig=\"Ns.C" + id + "\" remanent=\"true\"/></plugin>");
            Write(Path.Combine(dir, "plugin_config.dll"), "x");
            return dir;
        }

        /// <summary>
        /// Packs the folder recursively (true) with an empty filter into pkg.zip inside a fresh
        /// directory, so the archive never lies inside the folder it packs.
        /// </summary>
        static string Zip(string dir)
        {
            string zip = Path.Combine(NewDir(), "pkg.zip");
            new FastZip().CreateZip(zip, dir, true, "");
            return zip;
        }

        /// <summary>
        /// Folder p1 is a complete package and bad has a version.xml without an id; Init keeps only
        /// p1 in GetData, and CheckPlugIn returns null for the file that has no id.
        /// </summary>
        [Fact]
        public void Init_FindsInstalledPackage_CheckPlugInRefusesMissingId()
        {
            string b = NewDir();
            PlugInDir(Path.Combine(b, "data", "p1"), "p1");
            Write(Path.Combine(b, "data", "bad", "version.xml"), Version("plugin", null));

            CPlugInManager.PlugIns.Init(b, EPlugInType.ePlugIn);

            CPluginTemplate p = (CPluginTemplate)CPlugInManager.PlugIns.GetData().Single();
            Assert.Equal("p1", p.InternalID);
            Assert.Equal("Ns.Cp1", p.ClassName);
            Assert.NotNull(CPlugInManager.PlugIns.CheckPlugIn(Path.Combine(b, "data", "p1", "version.xml"), "p1"));
            Assert.Null(CPlugInManager.PlugIns.CheckPlugIn(Path.Combine(b, "data", "bad", "version.xml"), "bad"));
        }

        [Fact]
        public void ImportPlugIn_InstallsUnderDataId()
        {
            string b = NewDir();
            CPlugInManager.PlugIns.Init(b, EPlugInType.ePlugIn);
            bool overwrite;

            // The package is zipped from a folder outside the base, so the assertions show what
            // the import does: it unpacks to data/p2, keeps the archive as src/p2.zip, adds the
            // item to Items, and reports overwrite false because p2 was not installed before.
            CBasePlugIn p = CPlugInManager.PlugIns.ImportPlugIn(Zip(PlugInDir(NewDir(), "p2")), out overwrite);

            Assert.NotNull(p);
            Assert.False(overwrite);
            Assert.Equal(Path.Combine(b, "data", "p2"), p.FilePath);
            Assert.True(File.Exists(Path.Combine(b, "data", "p2", "interface.xml")));
            Assert.True(File.Exists(Path.Combine(b, "src", "p2.zip")));
            Assert.Same(p, CPlugInManager.PlugIns.Items.Single());
        }

        [Fact]
        public void ImportPlugIn_RefusesIdThatIsNoFolderName()
        {
            string b = NewDir();
            CPlugInManager.PlugIns.Init(b, EPlugInType.ePlugIn);
            bool overwrite;

            // The id ".." combined with data would point at the base folder itself; the import
            // returns null and leaves both the data folder and Items empty.
            Assert.Null(CPlugInManager.PlugIns.ImportPlugIn(Zip(PlugInDir(NewDir(), "..")), out overwrite));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(b, "data")));
            Assert.Empty(CPlugInManager.PlugIns.Items);
        }

        [Fact]
        public void Delete_RemovesInstalledPlugIn()
        {
            string b = NewDir();
            PlugInDir(Path.Combine(b, "data", "p3"), "p3");
            CPlugInManager.PlugIns.Init(b, EPlugInType.ePlugIn);

            // Delete returns true, removes the package folder from disk and drops the item from
            // Items.
            Assert.True(CPlugInManager.PlugIns.Delete(CPlugInManager.PlugIns.Items.Single()));
            Assert.False(Directory.Exists(Path.Combine(b, "data", "p3")));
            Assert.Empty(CPlugInManager.PlugIns.Items);
        }

        /// <summary>
        /// An icon package (root qcm) is split up on import: its xaml goes into the design's
        /// icons.zip next to the entries already there, each language's previews go to
        /// preview/&lt;lang&gt;/menu, and its version.xml is kept under the client's data/m1.
        /// </summary>
        [Fact]
        public void MenuImageInstall_PutsIconsIntoDesignIconsZip()
        {
            string b = NewDir();
            string client = Path.Combine(b, "client");
            Write(Path.Combine(client, "design_a", "icons", "old.xaml"), "<old/>");
            // The archive is made non-recursively from the icons folder and holds old.xaml, so the
            // test can check that the import adds to the archive instead of replacing it.
            new FastZip().CreateZip(Path.Combine(client, "design_a", "icons.zip"), Path.Combine(client, "design_a", "icons"), false, "");
            Directory.CreateDirectory(Path.Combine(client, "preview", "de", "menu"));
            Directory.CreateDirectory(Path.Combine(client, "preview", "en", "menu"));
            // These statics are pointed at this test's folders before the import, because CConfig
            // is shared with every other test.
            CConfig.ClientPath = client;
            CConfig.BasePath = b;
            string pkg = NewDir();
            Write(Path.Combine(pkg, "version.xml"), Version("qcm", "m1"));
            Write(Path.Combine(pkg, "config_lang.xml"), "<texts/>");
            Write(Path.Combine(pkg, "xaml", "m1_lamp.xaml"), "<lamp/>");
            Write(Path.Combine(pkg, "preview_de", "m1_lamp.png"), "p");
            Write(Path.Combine(pkg, "preview_en", "m1_lamp.png"), "p");
            CPlugInManager.MenuImages.Init(client, EPlugInType.eIcon);
            bool overwrite;

            Assert.NotNull(CPlugInManager.MenuImages.ImportPlugIn(Zip(pkg), out overwrite));

            // ZipFile keeps the archive open until Close, so it is closed in finally even when an
            // assertion fails.
            ZipFile zip = new ZipFile(Path.Combine(client, "design_a", "icons.zip"));
            try
            {
                Assert.True(zip.FindEntry("m1_lamp.xaml", true) >= 0);
                Assert.True(zip.FindEntry("old.xaml", true) >= 0);
            }
            finally { zip.Close(); }
            Assert.True(File.Exists(Path.Combine(client, "preview", "de", "menu", "m1_lamp.png")));
            Assert.True(File.Exists(Path.Combine(client, "data", "m1", "version.xml")));
        }

        [Fact]
        public void Config_SaveThenReadGivesValuesBack()
        {
            string file = Path.Combine(NewDir(), "config.xml");
            // Reading a file that does not exist yet still ties CConfig to this path:
            // SaveConfigData writes there, and the later read gives the saved values back.
            CConfig.readConfigData(file);
            CConfig.LanguageCode = "en";
            CConfig.AskBeforeDelete = false;
            CConfig.TreeSearchPos = 7;
            CConfig.Profile2 = "p";
            CConfig.DefaultProject = "home";
            CConfig.SaveConfigData();
            // The values are changed between save and read, so the assertions can only pass if
            // readConfigData loads them from the file.
            CConfig.LanguageCode = "de";
            CConfig.AskBeforeDelete = true;
            CConfig.TreeSearchPos = 2;
            CConfig.Profile2 = "";
            CConfig.DefaultProject = "";

            CConfig.readConfigData(file);

            Assert.Equal("en", CConfig.LanguageCode);
            Assert.False(CConfig.AskBeforeDelete);
            Assert.Equal(7, CConfig.TreeSearchPos);
            Assert.Equal("p", CConfig.Profile2);
            Assert.Equal("home", CConfig.DefaultProject);
            // Sets language and delete prompt back to de and true, since the static CConfig
            // outlives this test.
            CConfig.LanguageCode = "de";
            CConfig.AskBeforeDelete = true;
        }

        [Fact]
        public void Mutex_ExistsOnlyBetweenCreateAndFree()
        {
            // CreateKey with a random second part gives a name that no other test holds. Exist is
            // false before Create and true after it, and Free releases the mutex so that Exist
            // turns false again.
            string key = CMutex.CreateKey("T", Path.GetRandomFileName());
            Assert.False(CMutex.Exist(key));
            Assert.True(CMutex.Create(key));
            Assert.True(CMutex.Exist(key));
            CMutex.Free();

            string key2 = CMutex.CreateKey("T", Path.GetRandomFileName());
            Assert.True(CMutex.Create(key2));
            CMutex.Free();
            Assert.False(CMutex.Exist(key2));
        }

        [Fact]
        public void Mutex_CreateOnATakenKeyKeepsTheHeldOne()
        {
            string held = CMutex.CreateKey("T", Path.GetRandomFileName());
            string taken = CMutex.CreateKey("T", Path.GetRandomFileName());
            // A system mutex opened on taken plays the part of another holder. Create on taken
            // fails, and the failed call leaves held as CMutex's mutex: Free releases held, while
            // taken still exists through other until the using block disposes it.
            using (System.Threading.Mutex other = new System.Threading.Mutex(false, taken))
            {
                Assert.True(CMutex.Create(held));
                Assert.False(CMutex.Create(taken));
                CMutex.Free();
                Assert.False(CMutex.Exist(held));
                Assert.True(CMutex.Exist(taken));
            }
        }
    }
}
