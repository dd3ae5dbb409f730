using RENBELIX.Application.Model;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label10 = new Label();
            this.label11 = new Label();
            this.label12 = new Label();
            this.label13 = new Label();
            this.label14 = new Label();
            this.lblWelcome = new Label();
            this.lblUserType = new Label();
            this.lblFY = new Label();
            this.lblLoginId = new Label();
            this.lblVersionNumber = new Label();
            this.lblSerialNumber = new Label();
            this.lblBatchNumber = new Label();
            this.lblBatchDate = new Label();
            this.lblSignatoryLevel = new Label();
            this.pictureBox1 = new PictureBox();
            this.tabDigitalFileInfo = new TabControl();
            this.tabPage1 = new TabPage();
            this.txtRENBELIXDetails = new RichTextBox();
            this.tabPage3 = new TabPage();
            this.lblProcessing3 = new Label();
            this.btnAction = new Button();
            this.btnEbillSign = new Button();
            this.btnePPoSign = new Button();
            this.btnMultipleEsign = new Button();
            this.textBox1 = new TextBox();
            this.tabDigitalFileInfo.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new Point(10, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(70, 70);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabStop = false;
            // 
            // header labels
            // 
            SetHeaderLabel(this.label10, "label10", "Welcome :", 95, 12);
            SetHeaderLabel(this.lblWelcome, "lblWelcome", string.Empty, 215, 12);
            SetHeaderLabel(this.label11, "label11", "User Type :", 95, 37);
            SetHeaderLabel(this.lblUserType, "lblUserType", string.Empty, 215, 37);
            SetHeaderLabel(this.label12, "label12", "Financial Year :", 95, 62);
            SetHeaderLabel(this.lblFY, "lblFY", string.Empty, 215, 62);
            SetHeaderLabel(this.label13, "label13", "Login ID :", 560, 12);
            SetHeaderLabel(this.lblLoginId, "lblLoginId", string.Empty, 680, 12);
            SetHeaderLabel(this.label14, "label14", "Version :", 560, 37);
            SetHeaderLabel(this.lblVersionNumber, "lblVersionNumber", string.Empty, 680, 37);
            SetHeaderLabel(this.lblSerialNumber, "lblSerialNumber", string.Empty, 560, 62);
            SetHeaderLabel(this.lblBatchNumber, "lblBatchNumber", string.Empty, 680, 62);
            SetHeaderLabel(this.lblBatchDate, "lblBatchDate", string.Empty, 800, 62);
            SetHeaderLabel(this.lblSignatoryLevel, "lblSignatoryLevel", string.Empty, 800, 37);
            // 
            // tabDigitalFileInfo
            // 
            this.tabDigitalFileInfo.Font = new Font("Calibri", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.tabDigitalFileInfo.Location = new Point(10, 94);
            this.tabDigitalFileInfo.Name = "tabDigitalFileInfo";
            this.tabDigitalFileInfo.Padding = new Point(10, 10);
            this.tabDigitalFileInfo.SelectedIndex = 0;
            this.tabDigitalFileInfo.Size = new Size(960, 475);
            this.tabDigitalFileInfo.TabIndex = 0;
            this.tabDigitalFileInfo.SelectedIndexChanged += new EventHandler(this.tabDigitalFileInfo_SelectedIndexChanged);
            // 
            // txtRENBELIXDetails
            // 
            this.txtRENBELIXDetails.Dock = DockStyle.Fill;
            this.txtRENBELIXDetails.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtRENBELIXDetails.Name = "txtRENBELIXDetails";
            this.txtRENBELIXDetails.ReadOnly = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtRENBELIXDetails);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(952, 429);
            this.tabPage1.Text = "RENBELIX Details";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lblProcessing3
            // 
            this.lblProcessing3.AutoSize = true;
            this.lblProcessing3.Font = new Font("Calibri", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblProcessing3.ForeColor = Color.Red;
            this.lblProcessing3.Location = new Point(20, 396);
            this.lblProcessing3.Name = "lblProcessing3";
            this.lblProcessing3.Size = new Size(131, 23);
            this.lblProcessing3.Visible = false;
            // 
            // action buttons
            // 
            SetActionButton(this.btnAction, "btnAction", new EventHandler(this.btnAction_Click));
            SetActionButton(this.btnEbillSign, "btnEbillSign", new EventHandler(this.btnEbillSign_Click));
            SetActionButton(this.btnePPoSign, "btnePPoSign", new EventHandler(this.btnePPoSign_Click));
            SetActionButton(this.btnMultipleEsign, "btnMultipleEsign", new EventHandler(this.btnMultipleEsign_Click));
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = Color.FromArgb(242, 244, 235);
            this.tabPage3.Controls.Add(this.lblProcessing3);
            this.tabPage3.Controls.Add(this.btnAction);
            this.tabPage3.Controls.Add(this.btnEbillSign);
            this.tabPage3.Controls.Add(this.btnePPoSign);
            this.tabPage3.Controls.Add(this.btnMultipleEsign);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new Padding(2);
            this.tabPage3.Size = new Size(952, 429);
            this.tabPage3.Text = "RENBELIX";
            this.tabDigitalFileInfo.Controls.Add(this.tabPage3);
            this.tabDigitalFileInfo.Controls.Add(this.tabPage1);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Location = new Point(10, 574);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(952, 16);
            // 
            // DigitalSignMaster
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(242, 244, 235);
            this.ClientSize = new Size(977, 595);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.lblWelcome);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.lblUserType);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.lblFY);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.lblLoginId);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.lblVersionNumber);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.lblBatchNumber);
            this.Controls.Add(this.lblBatchDate);
            this.Controls.Add(this.lblSignatoryLevel);
            this.Controls.Add(this.tabDigitalFileInfo);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "DigitalSignMaster";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "RENBELIX Digital Signature";
            this.Load += new EventHandler(this.DigitalSignMaster_Load);
            this.tabDigitalFileInfo.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SetHeaderLabel(Label label, string name, string text, int x, int y)
        {
            label.AutoSize = true;
            label.Font = new Font("Times New roman", 10F, FontStyle.Bold);
            label.ForeColor = Color.FromArgb(45, 62, 81);
            label.Location = new Point(x, y);
            label.Name = name;
            label.Text = text;
        }

        private void SetActionButton(Button button, string name, EventHandler click)
        {
            button.BackColor = Color.FromArgb(36, 71, 111);
            button.FlatAppearance.BorderSize = 0;
            button.Font = new Font("Calibri", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            button.ForeColor = Color.WhiteSmoke;
            button.Location = new Point(750, 390);
            button.Name = name;
            button.Size = new Size(180, 33);
            button.UseVisualStyleBackColor = false;
            button.Visible = false;
            button.Click += click;
        }
    }
}
