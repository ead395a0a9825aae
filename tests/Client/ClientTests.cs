using System.IO;
using valbefen;
using Xunit;

namespace Tests.Client
{
    // Only the client's settings reader loads without WPF; the rest of the client is compile-only.
    public class ClientTests
    {
        static string Write(string text)
        {
            string f = Path.Combine(Path.GetTempPath(), "client_" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(f, text);
            return f;
        }

        // The start reads config.xml: the shipped file points the client at this machine, and a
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
    }
}
