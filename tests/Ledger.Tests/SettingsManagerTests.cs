/*
 * Checks that SettingsManager saves over an existing settings file line by line and that
 * LoadSettings reads the values back. The test works on the real file, found by calling the
 * private GetSettingFilePath through reflection. For that reason the constructor keeps the file's
 * bytes, and Dispose restores them or deletes the file if there was none.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Ledger;
using Xunit;

namespace Ledger.Tests
{
    /// <summary>
    /// Saves and loads the user's settings file. The file found before the test is put back
    /// after it.
    /// </summary>
    public class SettingsManagerTests : IDisposable
    {
        private readonly string path;
        private readonly byte[] found;

        public SettingsManagerTests()
        {
            path = (string)typeof(SettingsManager)
                .GetMethod("GetSettingFilePath", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new SettingsManager(), null);
            found = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public void Dispose()
        {
            if (found == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllBytes(path, found);
            }
        }

        [Fact]
        public void SaveSettings_KeepsCommentsAndLoadSettingsReadsValuesBack()
        {
            // A first save makes the settings folder.
            new SettingsManager().SaveSettings();
            File.WriteAllLines(path, new[] { "// 仕訳変換の設定", "InpFile=old.txt" }, Encoding.UTF8);

            SettingsManager saved = new SettingsManager();
            saved.FiscalYearEnd = new DateTime(2013, 3, 31);
            saved.InputFile = "/tmp/export.txt";
            saved.OutputFile = "/tmp/import.csv";
            saved.SaveSettings();

            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            Assert.Equal("// 仕訳変換の設定", lines[0]);
            Assert.Equal("InpFile=/tmp/export.txt", lines[1]);

            // A fresh instance is used, so the compared values can only have come from the file.
            SettingsManager loaded = new SettingsManager();
            loaded.LoadSettings();
            Assert.Equal(saved.FiscalYearEnd, loaded.FiscalYearEnd);
            Assert.Equal(saved.InputFile, loaded.InputFile);
            Assert.Equal(saved.OutputFile, loaded.OutputFile);
        }
    }
}
