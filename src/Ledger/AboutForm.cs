/*
 * Shows a fixed-size dialog with the program version and the registration status. The caller sets
 * the three public fields, and the Load handler turns them into label text. The close button
 * carries DialogResult.OK, so it ends the modal dialog without any handler of its own.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ledger
{
    public class AboutForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button button1;
        private Label label1;
        private Label label2;
        private Label labelVersion;
        private Label labelMode;
        private Label label3;
        /// <summary>
        /// These are read only in the Load handler, so they must be set before ShowDialog; later
        /// changes do not update the labels.
        /// </summary>
        public bool IsRegistered = false;
        public string InstallDate = "";
        public string RegistrationDate = "";

        public AboutForm()
        {
            InitializeComponent();
        }

        private void FormVersion_Load(object sender, EventArgs e)
        {
            //バージョン
            labelVersion.Text =
                System.Windows.Forms.Application.ProductVersion;
            if (IsRegistered)
            {
                // Registered mode shows both stored dates on separate lines; an empty date string
                // leaves its line blank after the colon.
                labelMode.Text = "通常版\r\n\r\n"
                    + "インストール日：" + InstallDate + "\r\n"
                    + "登　録　日　　：" + RegistrationDate;
            }
            else
            {
                labelMode.Text = "体験版(1度の変換数は最大20仕分けまで)";
            }
        }
        //**********************************
        //             破棄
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
        //         Windows フォーム デザイナで生成されたコード
        //**********************************
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelMode = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(128, 131);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "閉じる";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(185, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "会計ソフト仕分けデータ変換プログラム";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "バージョン：";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(102, 48);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(35, 12);
            this.labelVersion.TabIndex = 3;
            this.labelVersion.Text = "label3";
            // 
            // labelMode
            // 
            this.labelMode.AutoSize = true;
            this.labelMode.Location = new System.Drawing.Point(102, 74);
            this.labelMode.Name = "labelMode";
            this.labelMode.Size = new System.Drawing.Size(35, 12);
            this.labelMode.TabIndex = 4;
            this.labelMode.Text = "label3";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(29, 74);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "登録状況：";
            // 
            // FormVersion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 165);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelMode);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormVersion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "バージョン情報";
            this.Load += new System.EventHandler(this.FormVersion_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
