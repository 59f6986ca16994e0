/*
 * Drives the built Ledger.exe through its installer arguments and checks the license record each
 * run leaves behind, reading it in-process with LicenseManager. xUnit builds a new instance for
 * each test, so the constructor snapshots the record before every test and Dispose writes it back
 * afterwards. Because every test shares that one machine-wide file, the assembly attribute turns
 * off parallel runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Ledger;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ledger.Tests
{
    /// <summary>
    /// Runs the built Ledger.exe with each installer argument, then reads the machine's license
    /// record back. The record found before each test is put back after it.
    /// </summary>
    public class InstallerModeTests : IDisposable
    {
        private readonly LicenseManager found = new LicenseManager();

        public InstallerModeTests()
        {
            found.LoadLicense();
        }

        public void Dispose()
        {
            // LoadLicense gives state 0 only when no file exists, since any file loads as 1 or 3.
            // A test that started with no record therefore ends with none, and otherwise the three
            // loaded fields are written back.
            if (found.LicenseState == 0)
            {
                found.DeleteLicense();
            }
            else
            {
                found.SaveLicense();
            }
        }

        private static LicenseManager RunLedger(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ledger.exe");
            using (Process p = Process.Start(new ProcessStartInfo(exe, arguments) { UseShellExecute = false }))
            {
                // The test fails if the process is still running after 60000 ms (60 s), and the
                // record is read only once the process has exited.
                Assert.True(p.WaitForExit(60000));
            }
            LicenseManager after = new LicenseManager();
            after.LoadLicense();
            return after;
        }

        [Fact]
        public void InstallSequence_WritesTrialRecord()
        {
            // Clearing first makes sure any record read afterwards was written by this run.
            new LicenseManager().DeleteLicense();

            LicenseManager after = RunLedger("-InstallSequence");

            Assert.Equal(1, after.LicenseState);
            Assert.Equal("Tryal", after.InstallKey);
            Assert.NotEqual("", after.StartDateText);
        }

        [Fact]
        public void RegistSequence_RefusedKey_LeavesTrialRecordUnchanged()
        {
            LicenseManager trial = new LicenseManager();
            trial.StartDateText = "2026/01/02 03:04:05";
            trial.InstallKey = "Tryal";
            trial.SaveLicense();

            LicenseManager after = RunLedger("-RegistSequence \"-K123456789012\"");

            Assert.Equal(1, after.LicenseState);
            Assert.Equal("Tryal", after.InstallKey);
            Assert.Equal("2026/01/02 03:04:05", after.StartDateText);
            Assert.Equal("", after.ExpiryDateText);
        }

        [Fact]
        public void InstallClearSequence_RemovesRecord()
        {
            LicenseManager trial = new LicenseManager();
            trial.InstallKey = "Tryal";
            trial.SaveLicense();

            LicenseManager after = RunLedger("-InstallClearSequencePsalm");

            Assert.Equal(0, after.LicenseState);
            Assert.Equal("", after.InstallKey);
        }
    }
}
