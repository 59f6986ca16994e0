/*
 * Main window of the converter. On load it settles the license state, either handling a
 * command-line install or registration request and closing, or asking for a key, and then restores
 * the saved paths and closing date. The mode field, true only when the license state is 3, drives
 * the trial captions, the converter's options and the about dialog. A conversion runs
 * synchronously on the UI thread after checking the input file, the month-end closing date and
 * overwrite, and it saves the settings first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace Ledger
{
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private DateTimePicker dateTimePicker1;
        private Label label4;
        private Button buttonHelp;
        private Label label6;
        private Label label7;
        private Label labelInpFile;
        private Label label9;
        private Label labelOutFile;
        private Button buttonInpFileSet;
        private Button buttonOutFileSet;
        private Button buttonChangeStart;
        private Label label3;
        private Button buttonVersion;
        /// <summary>
        /// True only when LicenseState is 3, either after loading or after elevated registration;
        /// false means trial limits: no department columns and at most 20 rows.
        /// </summary>
        private bool mode;

        /// <summary>
        /// Both are loaded in FormMain_Load before use; instdt holds the license state and dates,
        /// userdt the remembered file paths and closing date.
        /// </summary>
        private LicenseManager instdt = new LicenseManager();
        private SettingsManager userdt = new SettingsManager();

        public MainForm()
        {
           InitializeComponent();
        }

        //      フォーム初期化
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Loaded first because the command-line branches below test LicenseState and
            // StartDateText.
            instdt.LoadLicense();
            //
            //      コマンドライン引数
            //
            string[] args = System.Environment.GetCommandLineArgs();
            // Exactly one argument selects an install-time action, and each such case closes the
            // form before it is shown.
            if (args.Length == 2)
            {
                string cmd = args[1];
                if (cmd == "-InstallSequence")
                {
                    // The trial start is written only when the state is below 1, so rerunning the
                    // install step does not reset an existing start time.
                    if (instdt.LicenseState < 1)
                    {
                        instdt.StartDateText = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                        instdt.ExpiryDateText = "";
                        instdt.InstallKey = "Tryal";
                        instdt.SaveLicense();
                    }
                    Close();
                    return;
                }
                else if (cmd == "-InstallClearSequencePsalm")
                {
                    instdt.DeleteLicense();
                    Close();
                    return;
                }
            }
            else if (args.Length == 3
                && args[1] == "-RegistSequence")
            {
                // The argument must be "-K" followed by at least 12 characters that IsValidKey
                // accepts; otherwise nothing is saved. The process closes either way, and the
                // launching instance finds out the result by reloading the license.
                if (instdt.LicenseState < 3)
                {
                    if (args[2].Length >= (2 + 12) && args[2].IndexOf("-K") == 0
                        && LicenseManager.IsValidKey(args[2].Substring(2)))
                    {
                        if (instdt.StartDateText.Length == 0)
                        {
                            // The start time is back-dated one minute when missing, so it precedes
                            // the registration time written next.
                            instdt.StartDateText = System.DateTime.Now.AddMinutes(-1).ToString("yyyy/MM/dd HH:mm:ss");
                        }
                        instdt.ExpiryDateText = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                        instdt.InstallKey = args[2].Substring(2);
                        instdt.SaveLicense();
                    }
                }
                Close();
                return;
            }
            //
            //      インストールキー入力
            //
            if (instdt.LicenseState == 3)
            {
                mode = true;
            }
            else
            {
                // Shown whenever the install is not fully registered. LicenseMode 1 means a key
                // was entered, any other OK result continues in trial mode, and cancel closes the
                // main form.
                LicenseKeyForm fmkey = new LicenseKeyForm();
                if (fmkey.ShowDialog() == DialogResult.OK)
                {
                    if (fmkey.LicenseMode == 1)
                    {
                        MessageBox.Show("インストールキー登録のため管理者モードで実行します"
                            , "注意", MessageBoxButtons.OK, MessageBoxIcon.Question);
                        System.Diagnostics.ProcessStartInfo psi
                            = new System.Diagnostics.ProcessStartInfo();
                        psi.FileName = System.Windows.Forms.Application.ExecutablePath;
                        // Quotes and backslashes are stripped so the key stays within one quoted
                        // argument; the child receives "-K" plus the key, which the
                        // -RegistSequence branch above expects.
                        psi.Arguments = "-RegistSequence" + " \"-K" + (fmkey.LicenseKey ?? "").Replace("\"", "").Replace("\\", "") + "\"";
                        // RunAs asks Windows to start the copy elevated, and WaitForExit blocks
                        // until it finishes, so the reload below sees whatever it saved.
                        psi.Verb = "RunAs";
                        System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
                        p.WaitForExit();
                        instdt.LoadLicense();
                        if (instdt.LicenseState == 3)
                        {
                            mode = true;
                        }
                        else
                        {
                            mode = false;
                        }
                    }
                    else
                    {
                        mode = false;
                    }
                }
                else
                {
                   Close();
                    return;
                }
            }
            if (mode == false)
            {
                // Only the captions change here; the actual limits come from passing mode to the
                // converter.
                this.Text += "  (体験版)";
                buttonChangeStart.Text += " (体験版のため最大20仕分けまで) ";
            }

            userdt.LoadSettings();

            // A year of 1910 or earlier is treated as never saved, such as a default DateTime.
            if (userdt.FiscalYearEnd.Year > 1910)
            {
                dateTimePicker1.Value = userdt.FiscalYearEnd;
            }
            else
            {
                //
                //  現在が１月～３月    －＞今年の３月末日
                //  　　　４月～１２月   －＞来年の３月末日
                //
                //  単純に決算年度が現状年度０期というより、
                //  出力対象データ年度に合わせるために設定している
                //
                DateTime dd = System.DateTime.Now;
                // Defaults to the coming 31 March: January to March use this year, April onward
                // next year.
                if (dd.Month < 4)
                {
                    dateTimePicker1.Value = new DateTime(System.DateTime.Now.Year, 3, 31);
                }
                else
                {
                    dateTimePicker1.Value = new DateTime(System.DateTime.Now.Year + 1, 3, 31);
                }
            }
            // Red marks a remembered input file that no longer exists.
            if (userdt.InputFile.Length > 0)
            {
                labelInpFile.Text = userdt.InputFile;
                if (System.IO.File.Exists(userdt.InputFile))
                {
                    labelInpFile.ForeColor = Color.Black;
                }
                else
                {
                    labelInpFile.ForeColor = Color.Red;
                }
            }
            if (userdt.OutputFile.Length > 0)
            {
                labelOutFile.Text = userdt.OutputFile;
                // For the output, red warns that an existing file would be overwritten or that its
                // folder is gone; black means a new file can be created.
                if (System.IO.File.Exists(userdt.OutputFile))
                {
                    labelOutFile.ForeColor = Color.Red;
                }
                else
                {
                    if (!System.IO.Directory.Exists
                        (System.IO.Path.GetDirectoryName(userdt.OutputFile)))
                    {
                        labelOutFile.ForeColor = Color.Red;
                    }
                    else
                    {
                        labelOutFile.ForeColor = Color.Black;
                    }
                }                
            }
            else
            {
                labelOutFile.ForeColor = Color.Black;
            }
        }


        /// <summary>
        /// Opens the PDF next to the executable through the shell's default handler.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // ヘルプファイルを起動する
             System.Diagnostics.Process.Start(System.Windows.Forms.Application.StartupPath
                 + "\\ShiwakeDataConv.pdf");
        }
        //**********************************
        //          参照ボタン押下
        //**********************************
        private void buttonInpFileSet_Click(object sender, EventArgs e)
        {
            // The dialog starts at the remembered path, and cancel keeps the previous one. A new
            // path stays in memory only until a conversion saves the settings.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.FileName = userdt.InputFile;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                userdt.InputFile = ofd.FileName;
                labelInpFile.Text = userdt.InputFile;
            }
        }
        //**********************************
        //          参照ボタン押下
        //**********************************
        private void buttonOutFileSet_Click(object sender, EventArgs e)
        {
            SaveFileDialog ofds = new SaveFileDialog();
            ofds.FileName = userdt.OutputFile;
            if (ofds.ShowDialog() == DialogResult.OK)
            {
                userdt.OutputFile = ofds.FileName;
                labelOutFile.Text = userdt.OutputFile;
                // Same overwrite warning colour as at load, but without the missing-folder check.
                if (System.IO.File.Exists(userdt.OutputFile))
                {
                    labelOutFile.ForeColor = Color.Red;
                }
                else
                {
                    labelOutFile.ForeColor = Color.Black;
                }
            }
        }
        //**********************************
        //          変換開始ボタンクリック
        //**********************************
        private void buttonChangeStart_Click(object sender, EventArgs e)
        {
            //読込ファイルの存在
            if (!System.IO.File.Exists(userdt.InputFile))
            {
                System.Windows.Forms.MessageBox.Show("読込ファイルが既が見つかりません。"
                    ,"注意", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            //決算月
            userdt.FiscalYearEnd = dateTimePicker1.Value;
            // Month-end test: the next day must be the 1st, so 31 March passes and 30 March, whose
            // next day is the 31st, is rejected; 29 February passes in leap years.
            if (userdt.FiscalYearEnd.AddDays(1).Day != 1)
            {
                System.Windows.Forms.MessageBox.Show("決算日が月末になっていません。"
                    , "注意", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            //保存ファイルの存在
            if (System.IO.File.Exists(userdt.OutputFile))
            {
                // Declining the overwrite prompt returns before the settings are saved.
                if (System.Windows.Forms.MessageBox.Show("保存ファイルが既にあります。上書きしますか？"
                    , "注意", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                   != DialogResult.OK)
                {
                    return;
                }
            }
            //
            userdt.SaveSettings();
            // Tax columns are always merged here, so output tax amounts are 0 and labels are the
            // fixed not-applicable text; mode decides departments and the row cap.
            JournalConverter fu = new JournalConverter();
            fu.MergeTaxColumns = true;
            fu.ExtendedColumnsEnabled = mode;
            fu.UnlimitedRows = mode;

            fu.ClosingDate = userdt.FiscalYearEnd;
            fu.ConvertFile(userdt.InputFile, userdt.OutputFile);
        }
        //
        private void buttonVersion_Click(object sender, EventArgs e)
        {
            AboutForm fv = new AboutForm();
            // The dates come straight from the license record, and the dialog shows them only when
            // mode is true.
            fv.IsRegistered = mode;
            fv.InstallDate = instdt.StartDateText;
            fv.RegistrationDate = instdt.ExpiryDateText;
            fv.ShowDialog();
            // Disposed explicitly because a form shown with ShowDialog is not disposed when it
            // closes.
            fv.Dispose();
        }

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            DateTime dd = dateTimePicker1.Value;
            // Colours the drop-down calendar red while the chosen day is not a month end, using
            // the same test as the conversion check.
            if (dd.AddDays(1).Day == 1)
            {
                dateTimePicker1.CalendarForeColor = System.Drawing.Color.Black;
            }
            else
            {
                dateTimePicker1.CalendarForeColor = System.Drawing.Color.Red;
            }
        }


        //**********************************
        //         Windows フォーム デザイナで生成されたコード
        //**********************************
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //**********************************
        //     デザイン
        //**********************************
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labelInpFile = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.labelOutFile = new System.Windows.Forms.Label();
            this.buttonInpFileSet = new System.Windows.Forms.Button();
            this.buttonOutFileSet = new System.Windows.Forms.Button();
            this.buttonChangeStart = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonVersion = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(372, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "会計王の仕訳データ → 弥生会計の仕訳データ 変換";
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dateTimePicker1.Location = new System.Drawing.Point(29, 269);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(157, 23);
            this.dateTimePicker1.TabIndex = 4;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Location = new System.Drawing.Point(46, 39);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(456, 30);
            this.label4.TabIndex = 6;
            this.label4.Text = "このバージョンは、非課税、または簡易課税のみ対応です。\r\nエクスポート時の区切り文字は”タブ”を推奨します。";
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.Location = new System.Drawing.Point(13, 384);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 6;
            this.buttonHelp.Text = "ヘルプ";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(27, 242);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(266, 12);
            this.label6.TabIndex = 9;
            this.label6.Text = "③決算仕訳に摘要する決算仕訳日を指定して下さい。";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(22, 83);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(258, 12);
            this.label7.TabIndex = 10;
            this.label7.Text = "①変換元（会計王）の仕訳ファイルを指定して下さい。";
            // 
            // labelInpFile
            // 
            this.labelInpFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInpFile.Location = new System.Drawing.Point(118, 103);
            this.labelInpFile.Name = "labelInpFile";
            this.labelInpFile.Size = new System.Drawing.Size(384, 38);
            this.labelInpFile.TabIndex = 11;
            this.labelInpFile.Text = "設定ボタン指定してください";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(23, 165);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(282, 12);
            this.label9.TabIndex = 12;
            this.label9.Text = "②変換後（弥生会計）の仕訳ファイル名を設定して下さい。";
            // 
            // labelOutFile
            // 
            this.labelOutFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOutFile.Location = new System.Drawing.Point(118, 182);
            this.labelOutFile.Name = "labelOutFile";
            this.labelOutFile.Size = new System.Drawing.Size(384, 39);
            this.labelOutFile.TabIndex = 13;
            this.labelOutFile.Text = "設定ボタンで指定してください";
            // 
            // buttonInpFileSet
            // 
            this.buttonInpFileSet.Location = new System.Drawing.Point(25, 103);
            this.buttonInpFileSet.Name = "buttonInpFileSet";
            this.buttonInpFileSet.Size = new System.Drawing.Size(75, 38);
            this.buttonInpFileSet.TabIndex = 2;
            this.buttonInpFileSet.Text = "設定";
            this.buttonInpFileSet.UseVisualStyleBackColor = true;
            this.buttonInpFileSet.Click += new System.EventHandler(this.buttonInpFileSet_Click);
            // 
            // buttonOutFileSet
            // 
            this.buttonOutFileSet.Location = new System.Drawing.Point(25, 182);
            this.buttonOutFileSet.Name = "buttonOutFileSet";
            this.buttonOutFileSet.Size = new System.Drawing.Size(75, 39);
            this.buttonOutFileSet.TabIndex = 3;
            this.buttonOutFileSet.Text = "設定";
            this.buttonOutFileSet.UseVisualStyleBackColor = true;
            this.buttonOutFileSet.Click += new System.EventHandler(this.buttonOutFileSet_Click);
            // 
            // buttonChangeStart
            // 
            this.buttonChangeStart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonChangeStart.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.buttonChangeStart.Location = new System.Drawing.Point(16, 318);
            this.buttonChangeStart.Name = "buttonChangeStart";
            this.buttonChangeStart.Size = new System.Drawing.Size(490, 49);
            this.buttonChangeStart.TabIndex = 5;
            this.buttonChangeStart.Text = "変 換 実 行";
            this.buttonChangeStart.UseVisualStyleBackColor = true;
            this.buttonChangeStart.Click += new System.EventHandler(this.buttonChangeStart_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(207, 275);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(188, 12);
            this.label3.TabIndex = 19;
            this.label3.Text = "（会計期間の末日を設定して下さい。）";
            // 
            // buttonVersion
            // 
            this.buttonVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonVersion.Location = new System.Drawing.Point(415, 382);
            this.buttonVersion.Name = "buttonVersion";
            this.buttonVersion.Size = new System.Drawing.Size(88, 23);
            this.buttonVersion.TabIndex = 7;
            this.buttonVersion.Text = "バージョン";
            this.buttonVersion.UseVisualStyleBackColor = true;
            this.buttonVersion.Click += new System.EventHandler(this.buttonVersion_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(522, 413);
            this.Controls.Add(this.buttonVersion);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonChangeStart);
            this.Controls.Add(this.buttonOutFileSet);
            this.Controls.Add(this.buttonInpFileSet);
            this.Controls.Add(this.labelOutFile);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.labelInpFile);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(538, 451);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "会計ソフト仕訳データ　コンバータ";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
