using System.IO;
using System.Reflection;
using hs_client_framework;
using valbefen;
using Xunit;

namespace Tests.Client
{
    // Only the client's settings reader and timer data load without WPF; the rest of the client is
    // compile-only. The settings set the framework's static CLog, as the framework's test does.
    [Collection("ClientLog")]
    public class ClientTests
    {
        static string Write(string text)
        {
            string f = Path.Combine(Path.GetTempPath(), "client_" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(f, text);
            return f;
        }

        // The start reads config.xml: the shipped file points the client at this machine, names
        // its keyboard layout and language and logs errors to error.txt in the working folder; a
        // later file keeps what it cannot use (design key outside 1..4, system without "enabled").
        [Fact]
        public void StartReadsShippedConfigAndKeepsInvalidValues()
        {
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "006_valbefen", "config.xml")))
                dir = Path.GetDirectoryName(dir);
            CConfig.readConfigData(Path.Combine(dir, "006_valbefen", "config.xml"));
            Assert.Equal("127.0.0.1", CConfig.homeServerIp);
            Assert.True(CConfig.homeServerPort > 0);
            Assert.Equal("de", CConfig.keyboardLanguage1);
            Assert.Equal("de", CTranslate._langCode);
            string probe = Path.GetRandomFileName();
            CLog.logError(probe);
            CLog.init(null, null);
            Assert.Contains(probe, File.ReadAllText("error.txt"));
            File.Delete("error.txt");

            CConfig.readConfigData(Write("<config><design key=\"3\"/></config>"));
            CConfig.readConfigData(Write("<config><design key=\"7\"/><system can_close=\"1\"/>"
                + "<size width=\"800\"/><assembly path=\"plugins\"/></config>"));
            Assert.Equal(3, CConfig.designKey);
            Assert.Equal(1, CConfig.systemEnabled);
            Assert.Equal(1, CConfig.systemCanClose);
            Assert.Equal(800, CConfig.screenWidth);
            Assert.Equal(-1, CConfig.screenTop);
            Assert.Equal("plugins\\", CConfig.assemblyPath);
        }

        // The timer's time-down step: 10:00 gives 09:59, 00:00 wraps to 23:59 (digits HHMM).
        [Fact]
        public void TimeDownStepsBackOneMinute()
        {
            CUhrEventData data = new CUhrEventData();
            FieldInfo time = typeof(CUhrEventData).GetField("aktTime", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo down = typeof(CUhrEventData).GetMethod("aktTimeDown", BindingFlags.NonPublic | BindingFlags.Instance);
            time.SetValue(data, new[] { 1, 0, 0, 0 });
            down.Invoke(data, null);
            Assert.Equal(new[] { 0, 9, 5, 9 }, (int[])time.GetValue(data));
            time.SetValue(data, new[] { 0, 0, 0, 0 });
            down.Invoke(data, null);
            Assert.Equal(new[] { 2, 3, 5, 9 }, (int[])time.GetValue(data));
        }
    }
}
