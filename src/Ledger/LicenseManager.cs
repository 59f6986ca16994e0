using System;
using System.IO;
using System.Text;

namespace Ledger
{
    /// <summary>
    /// ライセンス情報の読み書き
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// 0 = no record, 1 = trial record, 3 = registered key. Set by LoadLicense.
        /// </summary>
        public int LicenseState = 0;

        /// <summary>
        /// インストール日
        /// </summary>
        public string StartDateText = "";

        /// <summary>
        /// 登録日
        /// </summary>
        public string ExpiryDateText = "";

        /// <summary>
        /// インストールキー
        /// </summary>
        public string InstallKey = "";

        /// <summary>
        /// 共通設定フォルダを取得
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            // Machine-wide, because the installer and the registration run elevated.
            string senv = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            senv += "\\Ledger";
            return senv;
        }

        /// <summary>
        /// ライセンスファイルパスを取得
        /// </summary>
        /// <returns></returns>
        private string GetLicenseFilePath()
        {
            return GetPath() + "\\License.conf";
        }

        /// <summary>
        /// ライセンスファイルを読み込む
        /// </summary>
        public void LoadLicense()
        {
            LicenseState = 0;
            StartDateText = "";
            ExpiryDateText = "";
            InstallKey = "";

            //ファイルがない場合は未インストール
            if (!File.Exists(GetLicenseFilePath()))
            {
                return;
            }

            string[] sLines = File.ReadAllLines(GetLicenseFilePath(), Encoding.UTF8);
            foreach (string sLine in sLines)
            {
                //最初の"="を区切り文字と扱う
                int iLength = sLine.IndexOf("=");
                if (iLength <= 0)
                {
                    continue;
                }
                string sKey = sLine.Substring(0, iLength).Trim();
                string sVal = sLine.Substring(iLength + 1).Trim();

                switch (sKey.ToUpper())
                {
                    case "STARTDATE"://インストール日
                        StartDateText = sVal;
                        break;
                    case "EXPIRYDATE"://登録日
                        ExpiryDateText = sVal;
                        break;
                    case "INSTALLKEY"://インストールキー
                        InstallKey = sVal;
                        break;
                }
            }

            // Any record is a trial until its key passes the check.
            LicenseState = IsValidKey(InstallKey) ? 3 : 1;
        }

        /// <summary>
        /// ライセンスファイルを上書く
        /// </summary>
        public void SaveLicense()
        {
            //パスがない場合は作成する
            if (!Directory.Exists(GetPath()))
            {
                Directory.CreateDirectory(GetPath());
            }

            string[] sLines =
            {
                "StartDate=" + StartDateText,
                "ExpiryDate=" + ExpiryDateText,
                "InstallKey=" + InstallKey
            };
            File.WriteAllLines(GetLicenseFilePath(), sLines, Encoding.UTF8);
        }

        /// <summary>
        /// ライセンスファイルを削除する
        /// </summary>
        public void DeleteLicense()
        {
            if (File.Exists(GetLicenseFilePath()))
            {
                File.Delete(GetLicenseFilePath());
            }
        }

        /// <summary>
        /// Stand-in for the maker's install-key scheme, which is not part of this source. It
        /// refuses every key, so no key registers and the program stays in trial mode.
        /// </summary>
        public static bool IsValidKey(string key)
        {
            return false;
        }
    }
}
