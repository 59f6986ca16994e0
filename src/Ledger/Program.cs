/*
 * Starts the Windows Forms application: enables visual styles, turns off compatible text
 * rendering, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace Ledger
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
