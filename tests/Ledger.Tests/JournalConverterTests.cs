/*
 * Feeds hand-built tab-separated exports through JournalConverter and checks both the CSV it
 * writes and the caption of the dialog that ends the run. Each test gets its own folder under the
 * temp path, named by a GUID, and Dispose removes that folder with everything in it. Row builds
 * one journal row, and ConvertAsTrial runs the conversion while a timer dismisses the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Ledger;
using Xunit;

namespace Ledger.Tests
{
    /// <summary>
    /// Converts a tab-separated export with the converter set up as MainForm sets it up when
    /// unregistered: tax merged, no departments, 20-entry cap.
    /// </summary>
    public class JournalConverterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string input, output;

        public JournalConverterTests()
        {
            Directory.CreateDirectory(folder);
            input = Path.Combine(folder, "export.txt");
            output = Path.Combine(folder, "import.csv");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static string Row(int group, int line, string date)
        {
            // Builds 29 columns, all empty except those set below. The expected output shows
            // column 16 with its space removed and column 27 joined to column 28.
            string[] c = new string[29];
            for (int i = 0; i < c.Length; i++) c[i] = "";
            c[0] = group.ToString();
            c[1] = line.ToString();
            c[2] = date;
            c[4] = "\"現金\"";
            c[8] = "\"本社\"";
            c[10] = "1";
            c[12] = "8";
            c[13] = "10000";
            c[14] = "800";
            c[16] = "\"売上 高\"";
            c[20] = "\"本社\"";
            c[25] = "10800";
            c[26] = "0";
            c[27] = "\"摘要" + group + "\"";
            c[28] = "\"補足\"";
            return string.Join("\t", c);
        }

        /// <summary>
        /// Runs the trial conversion and returns the caption of the message box it ends with.
        /// </summary>
        private string ConvertAsTrial(List<string> rows)
        {
            File.WriteAllLines(input, rows.ToArray(), Encoding.Default);
            JournalConverter fu = new JournalConverter();
            fu.MergeTaxColumns = true;
            fu.ExtendedColumnsEnabled = false;
            fu.UnlimitedRows = false;
            fu.ClosingDate = new DateTime(2013, 3, 31);

            string caption = null;
            // This Windows Forms timer ticks only while a message loop runs, such as a modal
            // dialog's. Every 100 ms it keeps the caption of the first open form and closes that
            // form, so the run ends without user input. If no form was open, caption stays null.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        caption = f.Text;
                        f.Close();
                        return;
                    }
                };
                timer.Start();
                fu.ConvertFile(input, output);
            }
            return caption;
        }

        [Fact]
        public void TrialConversion_WritesPatternsAndTaxInclusiveAmountsUpToTwentyEntries()
        {
            List<string> rows = new List<string> { "header" };
            rows.Add(Row(1, 1, "20120401"));
            rows.Add(Row(1, 2, "20120401"));
            rows.Add(Row(2, 1, "20120415"));
            rows.Add(Row(2, 2, "20120415"));
            rows.Add(Row(2, 3, "20120415"));
            rows.Add(Row(3, 1, "13/3/31"));
            for (int group = 4; group <= 25; group++)
            {
                rows.Add(Row(group, 1, group == 4 ? "2012/5/1" : "20120501"));
            }

            Assert.Equal("実行結果", ConvertAsTrial(rows));

            string[] lines = File.ReadAllLines(output, Encoding.Default);
            Assert.Equal(20, lines.Length);
            Assert.Equal("\"2110\",1,\"\",\"2012/04/01\",\"現金\",\"\",\"\",\"対象外\",10800,0,"
                + "\"売上高\",\"\",\"\",\"対象外\",10800,0,\"摘要1補足\",\"\",\"\",3,\"\",\"\",\"\",\"\",\"\"", lines[0]);
            // Per line, entry 1 expects 2110 then 2101, entry 2 expects 2110, 2100 and 2101, and
            // the single-line entry 3 expects 2111.
            string[] patterns = { "2101", "2110", "2100", "2101", "2111" };
            for (int i = 0; i < patterns.Length; i++)
            {
                Assert.StartsWith("\"" + patterns[i] + "\",", lines[i + 1]);
            }
            // The two-digit-year date 13/3/31 equals ClosingDate and comes out as 2013/03/31 with
            // 本決 in the third column. Group 4's 2012/5/1 comes out the same as the compact
            // 20120501.
            Assert.StartsWith("\"2111\",3,\"本決\",\"2013/03/31\",", lines[5]);
            Assert.StartsWith("\"2111\",4,\"\",\"2012/05/01\",", lines[6]);
            Assert.StartsWith("\"2111\",17,\"\",\"2012/05/01\",", lines[19]);
        }

        [Fact]
        public void EntryOutsideFiscalYear_WarnsAndWritesNothing()
        {
            // 20110331 lies more than a year before the closing date 2013/3/31, so the run ends
            // with a warning and writes no file even though the first row is fine.
            List<string> rows = new List<string> { "header", Row(1, 1, "20120401"), Row(2, 1, "20110331") };

            Assert.Equal("警告", ConvertAsTrial(rows));

            Assert.False(File.Exists(output));
        }
    }
}
