/*
 * Builds the certificate enrollment tab at run time and reacts when the user picks a certificate.
 * ConstructorRENBELIXEnrollment creates every control as a local and captions them from the first
 * DisplayProperties entry. It places them in a group box on tabPage3, resizes the tab control,
 * textBox1 and the form, then hands the purpose and certificate dropdowns to the binding helpers.
 * ComboBox1_SelectedIndexChanged reads a serial number from the chosen item and looks it up in the
 * current user's personal certificate store. It stores a match in the shared
 * useSelectedCertificate field and fills the read-only detail boxes, which it finds again by Name,
 * so the constructor must run first.
 */
using RENBELIX.Application.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using TextBox = System.Windows.Forms.TextBox;
using System.Security.Cryptography;
using System.Net.Http;
using RENBELIX.FileWriter;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Every label, button caption, the group title and the tab title are read from
        /// DisplayProperties[0], so the list must hold at least one entry. With an empty list the
        /// first read throws, and the catch shows the message and logs with the fixed type text
        /// because Count is 0.
        /// </summary>
        private void ConstructorRENBELIXEnrollment( RENBELIXEnroll renbeLixEnroll)
        {
            try
            { 
                // A null argument skips the whole build: no controls are created, no message is
                // shown and nothing is logged.
                if(renbeLixEnroll != null)
                {
                    #region Construct
                    // These controls are locals, not fields, so later code reaches them only
                    // through the control tree by their Name values, as
                    // ComboBox1_SelectedIndexChanged does; each one must keep the Name set below.
                    GroupBox groupBox2 = new GroupBox();
                    Label label9 = new Label();
                    ComboBox comboBox1 = new ComboBox();
                    Label label4 = new Label();
                    Label label5 = new Label();
                    Label lblCertificateSerialNumber = new Label();
                    Label lblCertificateValidityDates = new Label();
                    Label label8 = new Label();
                    TextBox txtCertificateIssuingCompany = new TextBox();
                    TextBox txtCertificateSerialNumber = new TextBox();
                    TextBox txtCertificateIssuedTo = new TextBox();
                    TextBox txtOwnerOrganizationUnit = new TextBox();
                    TextBox txtOwnerOrganization = new TextBox();
                    TextBox txtToDate = new TextBox();
                    TextBox txtFromDate = new TextBox();
                    Label label6 = new Label();
                    ComboBox ddlPurpose = new ComboBox();
                    Button btnAddPurpose = new Button();
                    DataGridView dgPurpose = new DataGridView();
                    DataGridViewTextBoxColumn dgID = new DataGridViewTextBoxColumn();
                    DataGridViewTextBoxColumn dgDisplayText = new DataGridViewTextBoxColumn();
                    Label lblProcessing1 = new Label();
                    Label lblIssuerOrganization = new Label();
                    Label lblCertificateIssuedTo = new Label();
                    Button btnRENBELIXEnroll = new Button();
                    //
                    DataGridViewButtonColumn dataGridViewButtonColumn = new DataGridViewButtonColumn();
                    // With UseColumnTextForButtonValue set, every row shows this column's Text, so
                    // bound rows need no value for it; clicks on it reach
                    // DgPurpose_CellContentClick, which is wired to the grid below.
                    dataGridViewButtonColumn.HeaderText = "Action";
                    dataGridViewButtonColumn.Text = "Delete";
                    dataGridViewButtonColumn.UseColumnTextForButtonValue = true;
                    dataGridViewButtonColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    dataGridViewButtonColumn.FlatStyle = FlatStyle.Standard;
                    dataGridViewButtonColumn.CellTemplate.Style.BackColor = System.Drawing.Color.Black;

                    //
                    // groupBox2
                    //
                    groupBox2.Controls.Add(btnRENBELIXEnroll);
                    // All boxes, labels, both dropdowns, the grid and the enroll button become
                    // children of groupBox2, so attaching groupBox2 to tabPage3 later brings the
                    // whole screen along; the handler's search from tabDigitalFileInfo finds them
                    // only if tabPage3 sits inside that tab control.
                    groupBox2.Controls.Add(lblProcessing1);
                    groupBox2.Controls.Add(dgPurpose);
                    groupBox2.Controls.Add(btnAddPurpose);
                    groupBox2.Controls.Add(ddlPurpose);
                    groupBox2.Controls.Add(label6);
                    groupBox2.Controls.Add(txtToDate);
                    groupBox2.Controls.Add(txtFromDate);
                    groupBox2.Controls.Add(txtOwnerOrganizationUnit);
                    groupBox2.Controls.Add(label4);
                    groupBox2.Controls.Add(txtOwnerOrganization);
                    groupBox2.Controls.Add(label5);
                    groupBox2.Controls.Add(label8);
                    groupBox2.Controls.Add(label9);
                    groupBox2.Controls.Add(comboBox1);
                    groupBox2.Controls.Add(txtCertificateIssuingCompany);
                    groupBox2.Controls.Add(txtCertificateSerialNumber);
                    groupBox2.Controls.Add(txtCertificateIssuedTo);
                    groupBox2.Controls.Add(lblCertificateValidityDates);
                    groupBox2.Controls.Add(lblIssuerOrganization);
                    groupBox2.Controls.Add(lblCertificateSerialNumber);
                    groupBox2.Controls.Add(lblCertificateIssuedTo);

                    groupBox2.ForeColor = Color.FromArgb(64, 64, 64);
                    groupBox2.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
                    // At (34, 29) with size 881 x 384 the box ends at x 915 and y 413, inside the
                    // 952 x 429 tab page set further down; every child below is positioned
                    // relative to this box.
                    groupBox2.Location = new Point(34, 29);
                    groupBox2.Margin = new Padding(3);
                    groupBox2.Name = "groupBox2";
                    groupBox2.Padding = new Padding(3);
                    groupBox2.Size = new Size(881, 384);
                    groupBox2.TabIndex = 25;
                    groupBox2.TabStop = false;
                    // First read of DisplayProperties[0]; with an empty list the exception is
                    // raised here, before the box is attached to tabPage3, so nothing appears on
                    // the tab.
                    groupBox2.Text = renbeLixEnroll.DisplayProperties[0].GrpDisplayName;


                    //
                    // Enroll Digital Signature Button
                    //

                    btnRENBELIXEnroll.BackColor = Color.FromArgb(36, 71, 111);
                    btnRENBELIXEnroll.FlatAppearance.BorderSize = 0;
                    btnRENBELIXEnroll.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    btnRENBELIXEnroll.ForeColor = Color.WhiteSmoke;
                    btnRENBELIXEnroll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    // At (638, 336) with size 219 x 34 the button ends at x 857 and y 370, inside
                    // the 384-high group box and lined up with the right edge of the grid and the
                    // certificate list.
                    btnRENBELIXEnroll.Location = new Point(638, 336);
                    btnRENBELIXEnroll.Margin = new Padding(3);
                    btnRENBELIXEnroll.Name = "btnRENBELIXEnroll";
                    btnRENBELIXEnroll.Size = new Size(219, 34);
                    btnRENBELIXEnroll.TabIndex = 95;
                    btnRENBELIXEnroll.Text = renbeLixEnroll.DisplayProperties[0].BtnEnrollEmnet;
                    btnRENBELIXEnroll.UseVisualStyleBackColor = false;
                    btnRENBELIXEnroll.Click += new System.EventHandler(BtnRENBELIXEnroll_Click);
                    // 
                    // lblProcessing1
                    // 
                    lblProcessing1.AutoSize = true;
                    lblProcessing1.Font = new Font("Calibri", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
                    lblProcessing1.ForeColor = Color.Red;
                    lblProcessing1.Location = new Point(20, 332);
                    lblProcessing1.Name = "lblProcessing1";
                    lblProcessing1.Size = new Size(131, 23);
                    lblProcessing1.TabIndex = 94;
                    lblProcessing1.Text = renbeLixEnroll.DisplayProperties[0].LblProgressDisplayMsg;
                    // Starts hidden; the label is handed to BindEnrollPurposeDropdownList at the
                    // end of this method, which is the only place this method passes it on.
                    lblProcessing1.Visible = false;


                    //
                    // dgPurpose
                    //
                    DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
                    DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
                    DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
                    // With AllowUserToAddRows off and EditMode set to EditProgrammatically further
                    // down, the grid shows no blank new-row line and users cannot type into cells,
                    // so rows are only added, changed or removed by code.
                    dgPurpose.AllowUserToAddRows = false;

                    dataGridViewCellStyle1.BackColor = System.Drawing.Color.LightYellow;
                    dataGridViewCellStyle1.Font = new Font("Times New Roman", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
                    dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Tomato;
                    dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.AliceBlue;
                    // Alternating rows use this light yellow style; all other rows use
                    // dataGridViewCellStyle2 set below.
                    dgPurpose.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
                    dgPurpose.BackgroundColor = System.Drawing.Color.FromArgb(242, 244, 235);
                    dgPurpose.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                    // Column order is fixed here: hidden ID first, Purpose second, the Delete
                    // button third, so the button column has index 2 in the grid.
                    dgPurpose.Columns.AddRange(new DataGridViewColumn[] { dgID, dgDisplayText, dataGridViewButtonColumn });
                    dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
                    dataGridViewCellStyle2.BackColor = System.Drawing.Color.PaleGoldenrod;
                    dataGridViewCellStyle2.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
                    dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
                    dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Tomato;
                    dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.AliceBlue;
                    dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
                    dgPurpose.DefaultCellStyle = dataGridViewCellStyle2;
                    dgPurpose.EditMode = DataGridViewEditMode.EditProgrammatically;
                    dgPurpose.GridColor = System.Drawing.Color.White;
                    // At (555, 219) with size 302 x 101 the grid ends at x 857 and y 320, leaving
                    // a 16-pixel gap above the enroll button at y 336.
                    dgPurpose.Location = new Point(555, 219);
                    dgPurpose.Margin = new Padding(3);
                    dgPurpose.Name = "dgPurpose";
                    dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
                    dataGridViewCellStyle3.BackColor = System.Drawing.Color.Blue;
                    dataGridViewCellStyle3.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
                    dataGridViewCellStyle3.ForeColor = SystemColors.Info;
                    dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
                    dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
                    dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
                    dgPurpose.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
                    dgPurpose.RowHeadersVisible = false;
                    // Clicking any cell selects its whole row.
                    dgPurpose.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                    dgPurpose.ShowEditingIcon = false;
                    dgPurpose.Size = new Size(302, 101);
                    dgPurpose.TabIndex = 81;
                    dgPurpose.CellContentClick += new DataGridViewCellEventHandler(DgPurpose_CellContentClick);
                    
                    //
                    // dgID
                    //
                    dgID.DataPropertyName = "Value";
                    // The hidden ID column binds to a Value property and the Purpose column to a
                    // Text property, so a bound list whose items expose Value and Text fills both
                    // while only the text is shown.
                    dgID.HeaderText = "ID";
                    dgID.Name = "ID";
                    dgID.Visible = false;
                    //
                    // dgDisplayText
                    //
                    dgDisplayText.DataPropertyName = "Text";
                    dgDisplayText.HeaderText = "Purpose";
                    dgDisplayText.Name = "Purpose";
                    // Width 210 of the grid's 302 pixels goes to the purpose text; the Delete
                    // column sizes itself to its cells.
                    dgDisplayText.Width = 210;
                    //
                    // btnAddPurpose
                    //
                    btnAddPurpose.BackColor = Color.FromArgb(36, 71, 111);
                    btnAddPurpose.FlatAppearance.BorderColor = Color.Green;
                    btnAddPurpose.Font = new Font("Calibri", 12f);
                    btnAddPurpose.ForeColor = Color.White;
                    // Placed at (713, 184), between the purpose dropdown at y 151 and the grid at
                    // y 219; unlike the other captions, its Text is fixed here rather than read
                    // from DisplayProperties.
                    btnAddPurpose.Location = new Point(713, 184);
                    btnAddPurpose.Margin = new Padding(3);
                    btnAddPurpose.Name = "btnAddPurpose";
                    btnAddPurpose.Padding = new Padding(2);
                    btnAddPurpose.Size = new Size(142, 30);
                    btnAddPurpose.TabIndex = 78;
                    btnAddPurpose.Text = "Add Purpose";
                    btnAddPurpose.UseVisualStyleBackColor = false;
                    btnAddPurpose.Click += new System.EventHandler(BtnAddPurpose_Click);
                    //
                    // ddlPurpose
                    //
                    ddlPurpose.DropDownStyle = ComboBoxStyle.DropDownList;
                    // DropDownList lets the user pick only items already in the list, so no
                    // purpose can be typed freely; the list is filled by
                    // BindEnrollPurposeDropdownList at the end of this method.
                    ddlPurpose.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    ddlPurpose.ForeColor = System.Drawing.Color.Black;
                    ddlPurpose.FormattingEnabled = true;
                    ddlPurpose.Location = new Point(608, 151);
                    ddlPurpose.ImeMode = System.Windows.Forms.ImeMode.Off;
                    ddlPurpose.Margin = new Padding(3);
                    ddlPurpose.Name = "ddlPurpose";
                    ddlPurpose.Size = new Size(248, 24);
                    ddlPurpose.TabIndex = 77;

                    //
                    // label6
                    //
                    label6.AutoSize = true;
                    label6.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    label6.Location = new Point(536, 154);
                    label6.Margin = new Padding(3, 0, 3, 0);
                    label6.Name = "label6";
                    label6.Size = new Size(68, 16);
                    label6.TabIndex = 76;
                    // Each caption is read from the same DisplayProperties[0] entry as the group
                    // title.
                    label6.Text = renbeLixEnroll.DisplayProperties[0].LblPurpose;
                    //
                    // txtToDate
                    //
                    txtToDate.Enabled = false;
                    // Disabled like the other detail boxes, so users cannot edit it; it is passed
                    // to SetIssuerDetails after a certificate is chosen, once it has been found
                    // again by the Name below.
                    txtToDate.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtToDate.Location = new Point(608, 113);
                    txtToDate.Margin = new Padding(3);
                    txtToDate.Multiline = true;
                    txtToDate.Name = "txtToDate";
                    txtToDate.Size = new Size(250, 24);
                    txtToDate.TabIndex = 75;
                    //
                    // txtFromDate
                    //
                    txtFromDate.Enabled = false;
                    // From-date box in the left column at x 199, on the same row (y 113) as the
                    // to-date box at x 608.
                    txtFromDate.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtFromDate.Location = new Point(199, 113);
                    txtFromDate.Margin = new Padding(3);
                    txtFromDate.Multiline = true;
                    txtFromDate.Name = "txtFromDate";
                    txtFromDate.Size = new Size(250, 24);
                    txtFromDate.TabIndex = 74;
                    //
                    // txtOwnerOrganizationUnit
                    //
                    txtOwnerOrganizationUnit.Enabled = false;
                    // The handler looks this box up by the name txtOwnerOrganizationUnit; if this
                    // Name changes, the lookup finds nothing and the as TextBox cast yields null
                    // without any error.
                    txtOwnerOrganizationUnit.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtOwnerOrganizationUnit.Location = new Point(199, 238);
                    txtOwnerOrganizationUnit.Margin = new Padding(3);
                    txtOwnerOrganizationUnit.Multiline = true;
                    txtOwnerOrganizationUnit.Name = "txtOwnerOrganizationUnit";
                    txtOwnerOrganizationUnit.Size = new Size(250, 24);
                    txtOwnerOrganizationUnit.TabIndex = 73;
                    //
                    // label4
                    //
                    label4.AutoSize = true;
                    label4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    label4.Location = new Point(27, 241);
                    label4.Margin = new Padding(3, 0, 3, 0);
                    label4.Name = "label4";
                    label4.Size = new Size(163, 16);
                    label4.TabIndex = 72;
                    label4.Text = renbeLixEnroll.DisplayProperties[0].LblOwnOrganizationUnit;
                    //
                    // txtOwnerOrganization
                    //
                    txtOwnerOrganization.Enabled = false;
                    txtOwnerOrganization.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtOwnerOrganization.Location = new Point(199, 278);
                    txtOwnerOrganization.Margin = new Padding(3);
                    txtOwnerOrganization.Multiline = true;
                    txtOwnerOrganization.Name = "txtOwnerOrganization";
                    txtOwnerOrganization.Size = new Size(250, 24);
                    txtOwnerOrganization.TabIndex = 71;
                    //
                    // label5
                    //
                    label5.AutoSize = true;
                    label5.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    label5.Location = new Point(58, 281);
                    label5.Margin = new Padding(3, 0, 3, 0);
                    label5.Name = "label5";
                    label5.Size = new Size(137, 16);
                    label5.TabIndex = 70;
                    label5.Text = renbeLixEnroll.DisplayProperties[0].LblOwnerOrganization;
                    //
                    // label8
                    //
                    label8.AutoSize = true;
                    label8.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    label8.Location = new Point(464, 115);
                    label8.Margin = new Padding(3, 0, 3, 0);
                    label8.Name = "label8";
                    label8.Size = new Size(139, 16);
                    label8.TabIndex = 68;
                    label8.Text = renbeLixEnroll.DisplayProperties[0].LblCertificateUpto;
                    //
                    // label9
                    //
                    label9.AutoSize = true;
                    label9.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    label9.ForeColor = Color.FromArgb(64, 64, 64);
                    label9.Location = new Point(74, 39);
                    label9.Margin = new Padding(3, 0, 3, 0);
                    label9.Name = "label9";
                    label9.Size = new Size(116, 16);
                    label9.TabIndex = 65;
                    label9.Text = renbeLixEnroll.DisplayProperties[0].LblIssuedCertificate;
                    //
                    // comboBox1
                    //
                    comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
                    comboBox1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    comboBox1.ForeColor = Color.Black;
                    comboBox1.FormattingEnabled = true;
                    comboBox1.ImeMode = System.Windows.Forms.ImeMode.Off;
                    comboBox1.Location = new Point(199, 36);
                    comboBox1.Margin = new Padding(3);
                    comboBox1.Name = "comboBox1";
                    // The certificate list is the widest control, 658 pixels from x 199, ending at
                    // x 857 like the grid and the enroll button.
                    comboBox1.Size = new Size(658, 24);
                    comboBox1.TabIndex = 64;
                    // The handler parses a serial number out of the chosen item's text, so the
                    // item format produced by BindCertificateDropdown and the parsing in
                    // ComboBox1_SelectedIndexChanged must agree.
                    comboBox1.SelectedIndexChanged += new EventHandler(ComboBox1_SelectedIndexChanged);

                    //
                    // txtCertificateIssuingCompany
                    //
                    txtCertificateIssuingCompany.Enabled = false;
                    txtCertificateIssuingCompany.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtCertificateIssuingCompany.Location = new Point(199, 74);
                    txtCertificateIssuingCompany.Margin = new Padding(3);
                    txtCertificateIssuingCompany.Multiline = true;
                    txtCertificateIssuingCompany.Name = "txtCertificateIssuingCompany";
                    txtCertificateIssuingCompany.Size = new Size(657, 24);
                    txtCertificateIssuingCompany.TabIndex = 63;
                    //
                    // txtCertificateSerialNumber
                    //
                    txtCertificateSerialNumber.Enabled = false;
                    // Unlike the other detail boxes this one is single-line, so its height follows
                    // the 12-point font (26) instead of the 24 given to the multiline boxes.
                    txtCertificateSerialNumber.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtCertificateSerialNumber.Location = new Point(199, 153);
                    txtCertificateSerialNumber.Margin = new Padding(3);
                    txtCertificateSerialNumber.Name = "txtCertificateSerialNumber";
                    txtCertificateSerialNumber.Size = new Size(250, 26);
                    txtCertificateSerialNumber.TabIndex = 62;
                    //
                    // txtCertificateIssuedTo
                    //
                    txtCertificateIssuedTo.Enabled = false;
                    txtCertificateIssuedTo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    txtCertificateIssuedTo.Location = new Point(198, 197);
                    txtCertificateIssuedTo.Margin = new Padding(3);
                    txtCertificateIssuedTo.Multiline = true;
                    txtCertificateIssuedTo.Name = "txtCertificateIssuedTo";
                    txtCertificateIssuedTo.Size = new Size(250, 24);
                    txtCertificateIssuedTo.TabIndex = 61;
                    //
                    // lblCertificateValidityDates
                    //
                    lblCertificateValidityDates.AutoSize = true;
                    lblCertificateValidityDates.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    lblCertificateValidityDates.Location = new Point(50, 115);
                    lblCertificateValidityDates.Margin = new Padding(3, 0, 3, 0);
                    lblCertificateValidityDates.Name = "lblCertificateValidityDates";
                    lblCertificateValidityDates.Size = new Size(141, 16);
                    lblCertificateValidityDates.TabIndex = 57;
                    lblCertificateValidityDates.Text = renbeLixEnroll.DisplayProperties[0].LblCertificateForm;
                    //
                    // lblCertificateIssuingCompany
                    //
                    lblIssuerOrganization.AutoSize = true;
                    lblIssuerOrganization.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    lblIssuerOrganization.Location = new Point(62, 76);
                    lblIssuerOrganization.Margin = new Padding(3, 0, 3, 0);
                    // The Name is lblCertificateIssuingCompany, not the variable name; any lookup
                    // by name must use this string.
                    lblIssuerOrganization.Name = "lblCertificateIssuingCompany";
                    lblIssuerOrganization.Size = new Size(128, 16);
                    lblIssuerOrganization.TabIndex = 58;
                    lblIssuerOrganization.Text = renbeLixEnroll.DisplayProperties[0].LblIssuerOrganization;
                    //
                    // lblCertificateSerialNumber
                    //
                    lblCertificateSerialNumber.AutoSize = true;
                    lblCertificateSerialNumber.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    lblCertificateSerialNumber.Location = new Point(91, 156);
                    lblCertificateSerialNumber.Margin = new Padding(3, 0, 3, 0);
                    lblCertificateSerialNumber.Name = "lblCertificateSerialNumber";
                    lblCertificateSerialNumber.Size = new Size(103, 16);
                    lblCertificateSerialNumber.TabIndex = 59;
                    lblCertificateSerialNumber.Text = renbeLixEnroll.DisplayProperties[0].LblSerialNo;
                    //
                    // lblCertificateIssuedTo
                    //
                    lblCertificateIssuedTo.AutoSize = true;
                    lblCertificateIssuedTo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                    lblCertificateIssuedTo.Location = new Point(90, 200);
                    lblCertificateIssuedTo.Margin = new Padding(3, 0, 3, 0);
                    lblCertificateIssuedTo.Name = "lblCertificateIssuedTo";
                    lblCertificateIssuedTo.Size = new Size(99, 16);
                    lblCertificateIssuedTo.TabIndex = 56;
                    lblCertificateIssuedTo.Text = renbeLixEnroll.DisplayProperties[0].LblOwnerName;
                    //
                    // tabPage3
                    //
                    tabPage3.BackColor = Color.FromArgb(242, 244, 235);
                    // Attaching the group box here makes the enrollment screen visible on
                    // tabPage3; the page is 952 x 429, which fits inside the 960 x 475 tab control
                    // set below with room for the tab headers.
                    tabPage3.Controls.Add(groupBox2);
                    tabPage3.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
                    tabPage3.Padding = new Padding(2);
                    tabPage3.Size = new Size(952, 429);
                    tabPage3.Text = renbeLixEnroll.DisplayProperties[0].TabPageName;
                    // 
                    // tabDigitalFileInfo
                    // 
                    tabDigitalFileInfo.Font = new Font("Calibri", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
                    // The tab control spans y 94 to 569 and x 10 to 970, so textBox1 at y 574 sits
                    // 5 pixels below it.
                    tabDigitalFileInfo.Location = new Point(10, 94);
                    tabDigitalFileInfo.Padding = new Point(10, 10);
                    tabDigitalFileInfo.Size = new Size(960, 475);
                    tabDigitalFileInfo.TabIndex = 0;
                    // 
                    // textBox1
                    // 
                    textBox1.Size = new Size(952, 16);
                    // textBox1 runs from x 10 to 962, and the form is set to 993 x 634 so that
                    // both it and the 970-pixel-wide span of the tab control are shown in full.
                    textBox1.Location = new Point(10, 574);
                    // 
                    // DigitalSignMaster
                    // 
                    Size = new Size(993, 634);

                    #endregion

                    // Bindings run only after every control exists and is styled; the purpose list
                    // also gets the hidden progress label and the display data, while the
                    // certificate list gets only the combo box. An exception in either goes to the
                    // catch below like a layout error.
                    BindEnrollPurposeDropdownList(ddlPurpose, lblProcessing1, renbeLixEnroll);
                    BindCertificateDropdown(comboBox1);
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user first, then logged; the type text comes from
                // DisplayProperties[0] only when the argument is non-null and the list has an
                // entry, otherwise a fixed type text is used so building the log line never reads
                // a missing entry.
                MessageBox.Show("Error :" + ex.Message);
                if(renbeLixEnroll!=null && renbeLixEnroll.DisplayProperties.Count > 0)
                   EventLogs.Logger("Error while constructor Renbelix Enrollment form. Msg: " + ex.Message + " StackTrace: " + ex.StackTrace + " RENBELIXType: " + renbeLixEnroll.DisplayProperties[0].RENBELIXType + " Function: ConstructorRENBELIXEnrollment",EnumList.EventKeys.E_UI);
                else
                   EventLogs.Logger("Error while constructor Renbelix Enrollment form. Msg: " + ex.Message + " StackTrace: " + ex.StackTrace + " RENBELIXType: SupplierImpärojectRENBELIX" + " Function: ConstructorRENBELIXEnrollment",EnumList.EventKeys.E_UI);
            }
        }

        /// <summary>
        /// It ignores index 0 and no selection, extracts a serial number from the item text, then
        /// scans the current user's personal store. A certificate matches when that serial matches,
        /// its RSA private key is in a removable key container and its key usage allows digital
        /// signatures. A match is recorded in useSelectedCertificate and its details are shown;
        /// with no match this handler changes neither the field nor the text boxes.
        /// </summary>
        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stays false unless every check below passes for one certificate; it both stops the
            // scan and gates the text box update.
            bool bCertificateFound = false;
            try
            {
                // Index 0 is never treated as a certificate, and -1 (nothing selected) is skipped
                // as well.
                if ((((System.Windows.Forms.ComboBox)sender).SelectedIndex) > 0)
                {
                    // Items must be strings: any other item type gives null here, the Replace
                    // below throws, and the outer catch reports it in a message box.
                    string selectedCertificate = ((System.Windows.Forms.ComboBox)sender).SelectedItem as string;
                    // The serial is taken as the second colon-separated token after turning '['
                    // into ':' and dropping ']'. Example: "Signer[0A1B2C]" becomes
                    // "Signer:0A1B2C", the split gives {"Signer", "0A1B2C"} and tokens[1] is
                    // "0A1B2C". The text before the bracket must contain no colon, or tokens[1]
                    // picks the wrong piece.
                    string modifyDescription = selectedCertificate.Replace("[", ":");
                    string cleanedDescription = modifyDescription.Replace("]", "");

                    // An item with neither a colon nor a bracket yields a single token; tokens[1]
                    // then throws inside the innermost try for each certificate that reaches the
                    // comparison, the empty catch swallows it and nothing is found.
                    string[] tokens = cleanedDescription.Split(':');

                    // The current user's personal ("My") store; OpenExistingOnly does not create a
                    // missing store, so opening one that does not exist throws and the outer catch
                    // reports it.
                    X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.OpenExistingOnly);
                    X509Certificate2Collection certificates = store.Certificates;
                    X509Certificate2 selectedCert = new X509Certificate2();

                    // Certificates are checked in store order and the first one passing every
                    // check wins, so if two certificates share the serial, the earlier one is
                    // used.
                    for (int i = 0; i < certificates.Count; i++)
                    {
                        selectedCert = certificates[i];

                        #region Additional checks can be added into this code region to meet more user validations

                        // Key usage extensions are collected before the private-key checks; a
                        // certificate without one gives an empty list and can never match, even
                        // when its serial does.
                        var ext = selectedCert.Extensions.OfType<X509KeyUsageExtension>().ToList();
                        try
                        {
                            // PrivateKey is null when the certificate has no private key; for a
                            // key that is not an RSACryptoServiceProvider the cast throws, the
                            // outer empty catch takes it and the certificate is skipped.
                            if ((RSACryptoServiceProvider)certificates[i].PrivateKey != null)
                            {
                                if (certificates[i].HasPrivateKey)
                                {
                                    try
                                    {
                                        // Removable is true when the CSP key container is on
                                        // removable media, so only certificates whose keys are
                                        // held on such a device are accepted; if reading the
                                        // container info throws, the empty catch skips this
                                        // certificate.
                                        if (((RSACryptoServiceProvider)certificates[i].PrivateKey).CspKeyContainerInfo.Removable)
                                        {
                                            // The comparison ignores case and trims only the
                                            // parsed token, so "0a1b2c " from the item matches a
                                            // store serial of "0A1B2C"; the store's SerialNumber
                                            // is compared as returned.
                                            if (string.Compare(selectedCert.SerialNumber.ToLower(), tokens[1].ToString().Trim().ToLower(),
                                                      StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                #region

                                                // A certificate passes if any of its key usage
                                                // extensions has the DigitalSignature flag; the
                                                // first such extension ends this loop.
                                                for (int j = 0; j < ext.Count; j++)// going through all the key usage extensions of the current certificate
                                                {
                                                    if (ext[j].KeyUsages.HasFlag(X509KeyUsageFlags.DigitalSignature))
                                                    {
                                                        // useSelectedCertificate is a form field shared with
                                                        // the rest of the class, and this handler assigns it
                                                        // only on a full match.
                                                        useSelectedCertificate = certificates[i];
                                                        j = ext.Count + 1;
                                                        bCertificateFound = true;
                                                        break;
                                                    }
                                                }
                                                #endregion
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion
                        // Stops the scan after the first match so later certificates in the store
                        // cannot replace the choice.
                        if (bCertificateFound)
                            break;
                    }
                }

                if (bCertificateFound)
                {
                    // Controls are fetched by Name from tabDigitalFileInfo because the constructor
                    // kept them only as locals; a name that is not found gives null after the as
                    // TextBox cast.
                    Control OwnerOrganizationUnit = FindControlRecursive(tabDigitalFileInfo, "txtOwnerOrganizationUnit");
                    TextBox OwnerOrganizationUnitText = OwnerOrganizationUnit as TextBox;

                    Control CertIssuingCompany = FindControlRecursive(tabDigitalFileInfo, "txtCertificateIssuingCompany");
                    TextBox CertIssuingCompanyText = CertIssuingCompany as TextBox;

                    Control OwnerOrganization = FindControlRecursive(tabDigitalFileInfo, "txtOwnerOrganization");
                    TextBox OwnerOrganizationText = OwnerOrganization as TextBox;

                    Control FromDate = FindControlRecursive(tabDigitalFileInfo, "txtFromDate");
                    TextBox FromDateText = FromDate as TextBox;

                    Control ToDate = FindControlRecursive(tabDigitalFileInfo, "txtToDate");
                    TextBox ToDateText = ToDate as TextBox;

                    Control CertIssuedTo = FindControlRecursive(tabDigitalFileInfo, "txtCertificateIssuedTo");
                    TextBox CertIssuedToText = CertIssuedTo as TextBox;

                    Control CertSerialNumber = FindControlRecursive(tabDigitalFileInfo, "txtCertificateSerialNumber");
                    TextBox CertSerialNumberText = CertSerialNumber as TextBox;

                    // The boxes are passed in a fixed order: unit, issuing company, organization,
                    // from, to, issued to, serial. This order must match the overload's parameter
                    // list, since swapping two arguments would show values in the wrong boxes with
                    // no error.
                    SetIssuerDetails(useSelectedCertificate,
                        OwnerOrganizationUnitText, //OwnerOrganizationUnit
                        CertIssuingCompanyText, //Certificate Issuing Company
                                       OwnerOrganizationText, //OwnerOrganization
                                       FromDateText, //FromDate
                        ToDateText, //ToDate
                                    CertIssuedToText, //CertIssuedTo
                        CertSerialNumberText); //CertSerialNo

                    // The single-argument overload runs afterwards with the same certificate.
                    SetIssuerDetails(useSelectedCertificate);
                }   
            }
            catch (Exception ex)
            {
                // Any exception outside the per-certificate catches, such as a non-string item or
                // a store that cannot be opened, is shown in a message box and logged here.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK);
                EventLogs.Logger("Error while drop down select change. Msg: " + ex.Message + " StackTrace: " + ex.StackTrace + " RENBELIXType: SupplierImpärojectRENBELIX" + " Function: comboBox1_SelectedIndexChanged", EnumList.EventKeys.E_UI);
            }
        }
    }
}
