/*
 * Stores three settings as key=value lines in a UTF-8 file under the user's local application data
 * folder: the fiscal year end date, the input file and the output file. LoadSettings leaves the
 * fields unchanged when the folder or file is missing. SaveSettings rewrites the matching lines
 * where they stand, keeps every other line, and appends any missing keys. Both methods parse a
 * line the same way: text from "//" onward is dropped, the line is split at the first "=", and the
 * key is upper-cased before it is compared.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

namespace Ledger
{
    /// <summary>
    /// 設定ファイルの読み書き
    /// </summary>
    public class SettingsManager
    {
        /// <summary>
        /// 決算日
        /// </summary>
        public DateTime FiscalYearEnd = new DateTime();

        /// <summary>
        /// 読込ファイル
        /// </summary>
        public string InputFile = "";

        /// <summary>
        /// 出力ファイル
        /// </summary>
        public string OutputFile = "";

        /// <summary>
        /// ユーザ設定フォルダを取得
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            string senv = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Load and save both resolve the settings file through this one fixed folder.
            senv += "\\SyvelioSystem\\ShiwakeDataConv";
            return senv;
        }

        /// <summary>
        /// 設定ファイルパスを取得
        /// </summary>
        /// <returns></returns>
        private string GetSettingFilePath()
        {
            return GetPath() + "\\Setting.conf";
        }
        
        /// <summary>
        /// 設定ファイルを読み込む
        /// </summary>
        public void LoadSettings()
        {
            //パスがない場合はデフォルト
            if (!Directory.Exists(GetPath()))
            {
                // The fields keep their initial values: FiscalYearEnd stays DateTime.MinValue, and
                // the file names stay empty.
                return;
            }

            //設定ファイルがない場合はデフォルト
            if (!File.Exists(GetSettingFilePath()))
            {
                return;
            }

            //設定ファイルの読込
            string[] sLines = File.ReadAllLines(GetSettingFilePath(), Encoding.UTF8);
            foreach (string item in sLines)
            {
                string sLine = item;

                //コメントを排除する
                int iStart = sLine.IndexOf("//");
                if(iStart >= 0)
                {
                    // "OutFile=a.csv // note" becomes "OutFile=a.csv ", and a value that contains
                    // "//" is cut at that point as well.
                    sLine = sLine.Substring(0, iStart);
                }

                //最初の"="を区切り文字と扱う
                int iLength = sLine.IndexOf("=");
                // Skips a line with no "=" (-1) or with "=" as its first character (0), because
                // its key would be empty.
                if(iLength <= 0)
                {
                    continue;
                }
                string sKey = sLine.Substring(0, iLength).Trim();
                // Everything after the first "=" is the value, so "InpFile=a=b" gives key
                // "InpFile" and value "a=b".
                string sVal = sLine.Substring(iLength+1).Trim();

                // Unknown keys are ignored, and when a key appears more than once the last line
                // wins.
                switch (sKey.ToUpper())
                {
                    case "KESSAN"://決算日
                        try
                        {
                            // Parse uses the current culture, the same culture whose ToString()
                            // format SaveSettings writes.
                            FiscalYearEnd = DateTime.Parse(sVal);
                        }
                        catch
                        {
                            //変換失敗時は初期化のまま
                        }
                        break;
                    case "INPFILE"://読込ファイル
                        InputFile = sVal;
                        break;
                    case "OUTFILE"://出力ファイル
                        OutputFile = sVal;
                        break;
                }
            }

        }
        
        /// <summary>
        /// 設定ファイルを上書く
        /// </summary>
        public void SaveSettings()
        {
            //パスがない場合は作成する
            if (!Directory.Exists(GetPath()))
            {
                // CreateDirectory creates the whole nested path, so the final write has a folder
                // to go into.
                Directory.CreateDirectory(GetPath());
            }

            //設定ファイルの全行
            List<string> lstMemo = new List<string>();

            //旧設定ファイルの読込
            if (File.Exists(GetSettingFilePath()))
            {
                string[] sLines = File.ReadAllLines(GetSettingFilePath(), Encoding.UTF8);
                // Comments, blank lines and unknown keys are carried over unchanged into the
                // rewritten file.
                lstMemo.AddRange(sLines);
            }

            // These flags record which keys already have a line, so that only missing keys are
            // appended afterward.
            bool bFindKessan = false;
            bool bFindInp = false;
            bool bFindOut = false;

            //情報を精査
            for (int i = 0;i< lstMemo.Count;i++)
            {
                string sLine = lstMemo[i];

                //コメントを排除する
                int iStart = sLine.IndexOf("//");
                if (iStart >= 0)
                {
                    // Stripping happens only on the local copy, so a line that is not replaced
                    // keeps its comment.
                    sLine = sLine.Substring(0, iStart);
                }

                int iLength = sLine.IndexOf("=");
                if (iLength <= 0)
                {
                    continue;
                }
                string sKey = sLine.Substring(0, iLength).Trim();
                string sVal = sLine.Substring(iLength + 1).Trim();

                switch (sKey.ToUpper())
                {
                    case "KESSAN"://決算日
                        // The whole line is replaced, which keeps the key's original spelling but
                        // drops any trailing "//" comment. Every duplicate line of the key is
                        // rewritten.
                        lstMemo[i] = sKey + "=" + FiscalYearEnd.ToString();
                        bFindKessan = true;
                        break;
                    case "INPFILE"://読込ファイル
                        lstMemo[i] = sKey + "=" + InputFile;
                        bFindInp = true;
                        break;
                    case "OUTFILE"://出力ファイル
                        lstMemo[i] = sKey + "=" + OutputFile;
                        bFindOut = true;
                        break;
                }

            }

            // When the file is absent, these appends yield exactly three lines: Kessan, InpFile
            // and OutFile.
            if(!bFindKessan)
            {
                lstMemo.Add("Kessan=" + FiscalYearEnd.ToString());
            }
            if(!bFindInp)
            {
                lstMemo.Add("InpFile=" + InputFile);
            }
            if(!bFindOut)
            {
                lstMemo.Add("OutFile=" + OutputFile);
            }

            //設定値の保存
            File.WriteAllLines(GetSettingFilePath(), lstMemo.ToArray(),Encoding.UTF8);
        }

    }
}
