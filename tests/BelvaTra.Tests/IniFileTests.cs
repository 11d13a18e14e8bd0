/*
 * Checks that TIniFile round-trips settings. A file is parsed, two keys are changed with setKey
 * and written with SaveSettings. A fresh TIniFile reading the same file must then see the new
 * values and keep the untouched key, and an empty value reads as an empty string.
 */
using System.IO;
using BelvaTra;
using Xunit;

namespace BelvaTra.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void SetKeyAndSaveSettingsAreReadBackByANewIniFile()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "[Database]", "dbPfad=", "Host=localhost", "[Export]", "Sortierkriterium=ACTIVITY", "XMLExportFile=" });

            IInifile ini = new TIniFile();
            ini.IniParser(path);
            Assert.Equal("", ini.getKey("dbPfad"));
            Assert.Equal("localhost", ini.getKey("Host"));
            ini.setKey("Sortierkriterium", "WORKER");
            ini.setKey("XMLExportFile", "mine.xml");
            ini.SaveSettings(path);

            IInifile again = new TIniFile();
            again.IniParser(path);
            Assert.Equal("WORKER", again.getKey("Sortierkriterium"));
            Assert.Equal("mine.xml", again.getKey("XMLExportFile"));
            Assert.Equal("localhost", again.getKey("Host"));
            File.Delete(path);
        }
    }
}
