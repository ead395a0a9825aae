using System.IO;
using hs_client_framework;
using Xunit;

namespace Tests.Framework
{
    // Only the parts of the framework that load without WPF (CLog, CTranslate) run here.
    [Collection("ClientLog")]
    public class FrameworkTests
    {
        // A translation file that cannot be read is logged with a time line to the error file;
        // an empty info path turns the info file off.
        [Fact]
        public void UnreadableTranslationIsLoggedToErrorFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fw_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string err = Path.Combine(dir, "errors.txt");
            CLog.init(err, "");

            CTranslate.readTransData(Path.Combine(dir, "missing_language.xml"));
            CTranslate.readTransData(Path.Combine(dir, "missing_language.xml"));
            CLog.logInfo("not written");

            string[] lines = File.ReadAllLines(err);
            Assert.StartsWith("---------- ", lines[0]);
            Assert.Contains("missing_language.xml", lines[1]);
            Assert.Equal(2, System.Array.FindAll(lines, l => l.StartsWith("---------- ")).Length);
            Assert.Single(Directory.GetFiles(dir));
        }
    }
}
