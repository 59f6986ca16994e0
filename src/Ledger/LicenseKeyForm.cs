/*
 * Collects an install key in a fixed-size dialog. The register button copies the text box into
 * LicenseKey and sets LicenseMode to 1, and the trial button sets LicenseMode to 0. The caller
 * reads both public fields after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ledger
{
    /// <summary>
    /// Install-key dialog, shown while the license is not registered. Both buttons close it with
    /// OK; closing it any other way returns Cancel.
    /// </summary>
    public class LicenseKeyForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox textBoxKey;
        private Button buttonRegist;
        private Button buttonTrial;
        /// <summary>
        /// 入力されたインストールキー
        /// </summary>
        public string LicenseKey = "";
        /// <summary>
        /// 1 = register the typed key, 0 = go on with the trial.
        /// </summary>
        public int LicenseMode = 0;

        public LicenseKeyForm()
        {
            InitializeComponent();
        }

        //      登録ボタン押下
        private void buttonRegist_Click(object sender, EventArgs e)
        {
            // The key is copied exactly as typed, untrimmed and possibly empty, and nothing here
            // checks it.
            LicenseKey = textBoxKey.Text;
            LicenseMode = 1;
        }

        //      体験版ボタン押下
        private void buttonTrial_Click(object sender, EventArgs e)
        {
            // The mode is set here as well, so a dialog reused after a register click still
            // reports trial. LicenseKey keeps the text from that earlier click.
            LicenseMode = 0;
        }
        //**********************************
        //             破棄
        //**********************************
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here and the controls
            // are disposed only through the base class.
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
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.buttonRegist = new System.Windows.Forms.Button();
            this.buttonTrial = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(185, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "インストールキーを入力して下さい。";
            // 
            // textBoxKey
            // 
            this.textBoxKey.Location = new System.Drawing.Point(20, 44);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(292, 19);
            this.textBoxKey.TabIndex = 1;
            // 
            // buttonRegist
            // 
            this.buttonRegist.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonRegist.Location = new System.Drawing.Point(20, 84);
            this.buttonRegist.Name = "buttonRegist";
            this.buttonRegist.Size = new System.Drawing.Size(120, 23);
            this.buttonRegist.TabIndex = 2;
            this.buttonRegist.Text = "登録";
            this.buttonRegist.UseVisualStyleBackColor = true;
            this.buttonRegist.Click += new System.EventHandler(this.buttonRegist_Click);
            // 
            // buttonTrial
            // 
            this.buttonTrial.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonTrial.Location = new System.Drawing.Point(192, 84);
            this.buttonTrial.Name = "buttonTrial";
            this.buttonTrial.Size = new System.Drawing.Size(120, 23);
            this.buttonTrial.TabIndex = 3;
            this.buttonTrial.Text = "体験版として使用";
            this.buttonTrial.UseVisualStyleBackColor = true;
            this.buttonTrial.Click += new System.EventHandler(this.buttonTrial_Click);
            // 
            // LicenseKeyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 125);
            this.Controls.Add(this.buttonTrial);
            this.Controls.Add(this.buttonRegist);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "インストールキー入力";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
