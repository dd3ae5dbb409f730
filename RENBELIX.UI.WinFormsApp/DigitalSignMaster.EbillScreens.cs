/*
 * Builds the e-bill signing view on the tab page tabPage3 from an EbillSign whose first display
 * property supplies the button caption, the group title, an optional certificate serial number and
 * the list of name/value pairs to show. ConstructorEbillSign shows btnEbillSign and
 * ConstructorMultipleEbillSign shows btnMultipleEsign; otherwise the two methods run the same
 * steps. Each one copies the first display property into an EbillDisplay, tries to load the
 * signing certificate through LoadCertificate and passes it to SetIssuerDetails, brings the form
 * to the front, and sizes the action button to its caption. It then lays out one label and one
 * read-only text box per ClsInfo entry inside a single scrolling panel, two pairs per line, or one
 * wide pair for long values.
 */
using RENBELIX.Application.Model;
using RENBELIX.Application.Model.Ebill;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Fills tabPage3 for a single e-bill signature and shows btnEbillSign with the caption
        /// from ActionName. Any exception outside the certificate block ends the build and is
        /// reported in a message box, so a partly built page can remain.
        /// </summary>
        private void ConstructorEbillSign(EbillSign ebillSign)
        {
            EbillDisplay ebillDisplay;

            try
            {
                ebillDisplay = new EbillDisplay();

                // A null ebillSign skips all work and shows nothing, including no error message.
                if (ebillSign != null)
                {
                    // Only the first entry of DisplayProperties is read. An empty list throws
                    // here, and the outer catch reports it.
                    ebillDisplay.ActionName = ebillSign.DisplayProperties[0].ActionName;
                    ebillDisplay.EbillbtnText = ebillSign.DisplayProperties[0].EbillbtnText;
                    ebillDisplay.EbillDigitalSignbtnName = ebillSign.DisplayProperties[0].EbillDigitalSignbtnName;
                    ebillDisplay.GrpDisplayName = ebillSign.DisplayProperties[0].GrpDisplayName;
                    ebillDisplay.lblFileName = ebillSign.DisplayProperties[0].lblFileName;
                    ebillDisplay.lblSanction = ebillSign.DisplayProperties[0].lblSanction;
                    ebillDisplay.lblSanctionAmnt = ebillSign.DisplayProperties[0].lblSanctionAmnt;
                    ebillDisplay.SanctionAmnt = ebillSign.DisplayProperties[0].SanctionAmnt;
                    ebillDisplay.TabName = ebillSign.DisplayProperties[0].TabName;
                    ebillDisplay.clsInfo = ebillSign.DisplayProperties[0].clsInfo;

                    // This inner catch swallows any exception from the certificate lookup, so the
                    // layout below still runs when the token cannot be read.
                    try
                    {

                        // An empty serial number skips the certificate step entirely, and no token
                        // message appears.
                        if (ebillSign.DisplayProperties[0].RENBELIXSerialNumber != "")
                        {
                            X509Certificate2 cert = new X509Certificate2();
                            (bool status, string errormsg, X509Certificate2 SigningCertificate) = LoadCertificate(ebillSign.DisplayProperties[0].RENBELIXSerialNumber);

                            // On success the issuer details are filled from the certificate. On
                            // failure the RENBELIX tab is selected and a message is shown, but the
                            // method goes on to build the fields.
                            if (status)
                            {
                                cert = SigningCertificate;
                                SetIssuerDetails(cert);
                            }
                            else
                            {
                                tabDigitalFileInfo.SelectedTab = tabPage3;
                                MessageBox.Show("Invalid/Missing RENBELIX Token.");
                            }
                        }

                    }
                    catch { }

                    // The page is added back to the tab control if it is missing, so the controls
                    // built below can be seen.
                    if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                        tabDigitalFileInfo.TabPages.Add(tabPage3);

                    ShowInTaskbar = true;
                    // Turning TopMost on and then off lifts the window above other windows once
                    // without keeping it pinned on top.
                    TopMost = true;
                    this.Focus();
                    this.BringToFront();
                    TopMost = false;

                    tabPage3.Text = ebillSign.DisplayProperties[0].GrpDisplayName;


                    //UI

                    int actionChars = ebillDisplay.ActionName.Length;
                    // The width grows by 9 pixels per caption character plus 30. For example, a
                    // 10-character ActionName gives 10*9+30 = 120.
                    int BtnWidth = (actionChars * 9) + 30;

                    btnEbillSign.Text = ebillDisplay.ActionName;
                    // The button is right-aligned against the form width. With that 120-pixel
                    // button its X is this.Width - 180, and its Y stays where the designer placed
                    // it.
                    btnEbillSign.Location = new Point(this.Width - (BtnWidth + 60), btnEbillSign.Location.Y);
                    btnEbillSign.Size = new Size(BtnWidth, 33);
                    btnEbillSign.Visible = true;


                    List<ClsInfo> clsInfo = ebillDisplay.clsInfo;
                    // row and col are the fixed origin of the group box. x and y are the running
                    // position of the next control. colct counts visual lines from 1, rowct
                    // increases once or twice per entry, and newline is the 180-pixel horizontal
                    // step.
                    int row = 10, col = 10;
                    int x = 20;         //Row
                    int y = 30;         //Col
                    int rowct = 1;
                    int colct = 1;
                    int newline = 180;
                    int height = 30;
                    Control grpbox = null, panel = null;
                    bool grpinit = false;
                    // rioCntr tracks the slot on the current line. Each short entry advances it
                    // twice, so it reads 1 for the first pair and 3 for the second pair. lblCntr
                    // supplies the numeric suffix of the control names.
                    int rioCntr = 1; int lblCntr = 0;

                    foreach (ClsInfo clsinfo in clsInfo)
                    {
                        // The group box and its panel are created on the first entry only. An
                        // empty clsInfo list therefore adds no group box and no fields.
                        if (grpinit == false)
                        {
                            // Creating a group box
                            GroupBox grp = new GroupBox();
                            grp.Name = "grp" + ebillDisplay.GrpDisplayName;
                            Panel pnl = new Panel();
                            pnl.Name = "pnl" + ebillDisplay.GrpDisplayName;

                            // Assigning location to the group box
                            grp.Location = new Point(row, col);
                            // The group box and panel are sized from tabPage3. With the designer
                            // size of 952x429, the group box is 922x384 and the panel is 902x349,
                            // and the panel scrolls when fields overflow.
                            grp.Size = new Size(tabPage3.Width - 30, tabPage3.Height - 45);
                            pnl.Location = new Point(row, col + 10);
                            pnl.Size = new Size(tabPage3.Width - 50, tabPage3.Height - 80);

                            // Assigning text to the group box
                            grp.Text = ebillDisplay.GrpDisplayName;
                            grp.Font = new Font("Calibri", (float)11.25, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                            grp.ForeColor = Color.FromArgb(64, 64, 64);
                            pnl.AutoScroll = true;
                            // Adding the group box to the form
                            grp.Controls.Add(pnl);
                            tabPage3.Controls.Add(grp);
                            grpbox = grp;
                            panel = pnl;
                            grpinit = true;
                        }

                        // All labels and text boxes go into this one panel, not directly into the
                        // group box.
                        Panel panel1 = (Panel)panel;

                        // A value longer than 30 characters needs its own line. If one short pair
                        // already sits on the current line (rioCntr is 3), colct moves to the next
                        // line first.
                        if (clsinfo.DisplayValue.Length > 30)
                        {
                            if (rioCntr != 1)
                                colct++;
                            rioCntr = 1;
                        }

                        // Lines are 60 pixels apart: y = 30*colct + 30*(colct-1), so colct 1, 2
                        // and 3 give y = 30, 90 and 150.
                        if (rioCntr == 1)
                            y = (height * colct) + ((colct - 1) * height);

                        int xPosLbl;
                        int xPosTxt, yPosTxt;
                        int txtBxWdth = 0;

                        xPosLbl = x;

                        // For a wide value rioCntr is already 1 at this point, so the label goes
                        // at X 10, x is reset to 20, and the text box will be 669 pixels wide.
                        if (clsinfo.DisplayValue.Length > 30)
                        {
                            y = (height * colct) + ((colct - 1) * height);
                            if (rioCntr > 1)
                            {
                                rioCntr = 1;
                                rowct++;
                                txtBxWdth = 669;
                                xPosLbl = 10;
                            }
                            else
                            {
                                txtBxWdth = 669;
                                x = 20;
                                xPosLbl = x - 10;
                            }
                        }
                        else
                        {
                            // The first pair on a line gets its label at x-10 = 10. The second
                            // pair arrives with x = 380 and rioCntr = 3, so its label lands at
                            // 380+70 = 450.
                            if (rioCntr == 1)
                            {
                                xPosLbl = x - 10;
                            }
                            else
                            {
                                if ((rioCntr % 2) != 0)
                                {
                                    xPosLbl = x + 70;
                                }
                                else
                                {
                                    if ((rowct % 2) != 0)
                                        xPosLbl = x - 10;
                                    else
                                        xPosLbl = x + 70;
                                }
                            }
                        }

                        // The label shows DisplayName at the computed position, and its name is
                        // "lbl" followed by the current lblCntr.
                        Label lblKey = new Label();
                        lblKey.AutoSize = true;
                        lblKey.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        lblKey.Location = new Point(xPosLbl, y);
                        lblKey.Name = "lbl" + lblCntr.ToString();
                        lblKey.Size = new Size(230, 23);
                        lblKey.Text = clsinfo.DisplayName;
                        panel1.Controls.Add(lblKey);
                        lblCntr++;

                        // The text box sits on the same Y as its label. Only its X is worked out
                        // below.
                        xPosTxt = xPosLbl;
                        yPosTxt = y;

                        // Textbox values: DisplayValue
                        if (rioCntr == 1)
                        {
                            // First slot: x moves 180 to the right, from 20 to 200, so the text
                            // box starts at X 200, right of the label at 10.
                            rioCntr++;
                            x = x + newline;
                            xPosTxt = x;
                        }
                        else
                        {
                            rioCntr++;
                            // rioCntr becomes 4 only for the second pair on a line. x goes from
                            // 380 to 560, and the text box is placed at 560+80 = 640, right of the
                            // label at 450.
                            if (rioCntr == 4)
                            {
                                if (rioCntr > 1)
                                    x = x + newline;
                                xPosTxt = x + 80;
                            }
                            else
                            {
                                if (rioCntr > 1)
                                    x = x + newline;
                                xPosTxt = x;
                                // On this path an even rowct shifts the text box a further 80
                                // pixels to the right.
                                if ((rowct % 2) == 0)
                                    xPosTxt = x + 80;
                            }
                        }


                        // The text box is disabled and read-only, so values can be shown but not
                        // edited. Multiline lets long text wrap inside the 24-pixel height.
                        TextBox txtbx = new TextBox();
                        txtbx.Enabled = false;
                        txtbx.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        txtbx.Location = new Point(xPosTxt, yPosTxt);
                        txtbx.Multiline = true;
                        txtbx.Name = "lbl" + lblCntr.ToString();
                        txtbx.ReadOnly = true;
                        txtbx.Text = clsinfo.DisplayValue;
                        // A wide value spans 669 pixels from X 200, ending at 869. A short one is
                        // 230 wide: 200 to 430 for the first slot and 640 to 870 for the second.
                        if (txtBxWdth > 0)
                            txtbx.Size = new Size(txtBxWdth, 24);
                        else
                            txtbx.Size = new Size(230, 24);
                        panel1.Controls.Add(txtbx);

                        // After a wide pair the line is full, so the counters reset, colct moves
                        // to the next line, and x returns to 20. lblCntr restarts at 1 here.
                        if (txtBxWdth > 0)
                        {
                            rioCntr = 1;
                            lblCntr = 1;
                            rowct++;
                            if (rioCntr > 1)
                                x = x + newline;
                            colct++;
                            x = 20; y = 30;
                        }
                        else
                        {
                            // After a short pair rioCntr is advanced again. It goes 2 to 3 after
                            // the first pair, so the second pair shares the line, and 4 to 5 after
                            // the second pair.
                            rioCntr++;
                            lblCntr++;
                            rowct++;
                            if (rioCntr > 1)
                                x = x + newline;
                            // When rioCntr passes 4 the line holds two pairs, so the next entry
                            // starts a new line at x = 20 with the next colct.
                            if (rioCntr > 4)
                            {
                                rioCntr = 1;
                                colct++;
                                x = 20; y = 30;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a null clsInfo list, a null ActionName or a missing DisplayValue
                // end the build here with the exception text.
                MessageBox.Show("Error :" + ex.Message);
            }
        }

        /// <summary>
        /// Fills tabPage3 for signing several e-bills at once. It follows the same steps and layout
        /// as ConstructorEbillSign, but sizes and shows btnMultipleEsign instead of btnEbillSign.
        /// </summary>
        private void ConstructorMultipleEbillSign(EbillSign ebillSign)
        {
            EbillDisplay ebillDisplay;
            try
            {
                ebillDisplay = new EbillDisplay();

                // A null ebillSign leaves the page untouched, and no message appears.
                if (ebillSign != null)
                {
                    // Only DisplayProperties[0] is used. An empty list throws, and the outer catch
                    // reports it.
                    ebillDisplay.ActionName = ebillSign.DisplayProperties[0].ActionName;
                    ebillDisplay.EbillbtnText = ebillSign.DisplayProperties[0].EbillbtnText;
                    ebillDisplay.EbillDigitalSignbtnName = ebillSign.DisplayProperties[0].EbillDigitalSignbtnName;
                    ebillDisplay.GrpDisplayName = ebillSign.DisplayProperties[0].GrpDisplayName;
                    ebillDisplay.lblFileName = ebillSign.DisplayProperties[0].lblFileName;
                    ebillDisplay.lblSanction = ebillSign.DisplayProperties[0].lblSanction;
                    ebillDisplay.lblSanctionAmnt = ebillSign.DisplayProperties[0].lblSanctionAmnt;
                    ebillDisplay.SanctionAmnt = ebillSign.DisplayProperties[0].SanctionAmnt;
                    ebillDisplay.TabName = ebillSign.DisplayProperties[0].TabName;
                    ebillDisplay.clsInfo = ebillSign.DisplayProperties[0].clsInfo;

                    try
                    {
                        // An empty serial number skips the certificate lookup. Exceptions from the
                        // lookup are swallowed by the empty catch below.
                        if (ebillSign.DisplayProperties[0].RENBELIXSerialNumber != "")
                        {
                            X509Certificate2 cert = new X509Certificate2();
                            (bool status, string errormsg, X509Certificate2 SigningCertificate) = LoadCertificate(ebillSign.DisplayProperties[0].RENBELIXSerialNumber);

                            // A failed lookup selects the RENBELIX tab and shows the token
                            // message, yet the fields are still built afterwards.
                            if (status)
                            {
                                cert = SigningCertificate;
                                SetIssuerDetails(cert);
                            }
                            else
                            {
                                tabDigitalFileInfo.SelectedTab = tabPage3;
                                MessageBox.Show("Invalid/Missing RENBELIX Token.");
                            }
                        }
                    }
                    catch
                    {
                    }

                    // tabPage3 is restored to the tab control if it is missing, before any field
                    // is laid out on it.
                    if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                        tabDigitalFileInfo.TabPages.Add(tabPage3);

                    ShowInTaskbar = true;
                    // Setting TopMost on and off brings the window forward once without leaving it
                    // always on top.
                    TopMost = true;
                    this.Focus();
                    this.BringToFront();
                    TopMost = false;

                    tabPage3.Text = ebillSign.DisplayProperties[0].GrpDisplayName;


                    //UI

                    int actionChars = ebillDisplay.ActionName.Length;
                    // Caption-based width: 9 pixels per character plus 30. For example, a
                    // 15-character name gives 165.
                    int BtnWidth = (actionChars * 9) + 30;

                    btnMultipleEsign.Text = ebillDisplay.ActionName;
                    // The Y position is taken from btnEbillSign. The designer places every action
                    // button at Y 390, so both buttons share one baseline.
                    btnMultipleEsign.Location = new Point(this.Width - (BtnWidth + 60), btnEbillSign.Location.Y);
                    btnMultipleEsign.Size = new Size(BtnWidth, 33);
                    btnMultipleEsign.Visible = true;

                    List<ClsInfo> clsInfo = ebillDisplay.clsInfo;
                    int row = 10, col = 10;
                    int x = 20;         //Row
                    int y = 30;         //Col
                    int rowct = 1;
                    int colct = 1;
                    int newline = 180;
                    int height = 30;
                    Control grpbox = null, panel = null;

                    bool grpinit = false;
                    int rioCntr = 1; int lblCntr = 0;
                    // Each ClsInfo entry yields one label and one text box, placed with the same
                    // slot counters as the single-sign layout.
                    foreach (ClsInfo clsinfo in clsInfo)
                    {
                        // The group box and scrolling panel are made once, on the first entry.
                        // They are sized 30/45 and 50/80 pixels smaller than tabPage3.
                        if (grpinit == false)
                        {
                            // Creating a group box
                            GroupBox grp = new GroupBox();
                            grp.Name = "grp" + ebillDisplay.GrpDisplayName;
                            Panel pnl = new Panel();
                            pnl.Name = "pnl" + ebillDisplay.GrpDisplayName;

                            // Assigning location to the group box
                            grp.Location = new Point(row, col);
                            grp.Size = new Size(tabPage3.Width - 30, tabPage3.Height - 45);
                            pnl.Location = new Point(row, col + 10);
                            pnl.Size = new Size(tabPage3.Width - 50, tabPage3.Height - 80);

                            // Assigning text to the group box
                            grp.Text = ebillDisplay.GrpDisplayName;
                            grp.Font = new Font("Calibri", (float)11.25, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                            grp.ForeColor = Color.FromArgb(64, 64, 64);
                            pnl.AutoScroll = true;
                            // Adding the group box to the form
                            grp.Controls.Add(pnl);
                            tabPage3.Controls.Add(grp);
                            grpbox = grp;
                            panel = pnl;
                            grpinit = true;
                        }

                        Panel panel1 = (Panel)panel;

                        // Values longer than 30 characters take a full line, and a half-filled
                        // line is closed first by advancing colct.
                        if (clsinfo.DisplayValue.Length > 30)
                        {
                            if (rioCntr != 1)
                                colct++;
                            rioCntr = 1;
                        }

                        if (rioCntr == 1)
                            y = (height * colct) + ((colct - 1) * height);

                        int xPosLbl;
                        int xPosTxt, yPosTxt;
                        int txtBxWdth = 0;

                        xPosLbl = x;

                        // The wide case always starts at the left: label at X 10, text box at X
                        // 200 and 669 pixels wide.
                        if (clsinfo.DisplayValue.Length > 30)
                        {
                            y = (height * colct) + ((colct - 1) * height);
                            if (rioCntr > 1)
                            {
                                rioCntr = 1;
                                rowct++;
                                txtBxWdth = 669;
                                xPosLbl = 10;
                            }
                            else
                            {
                                txtBxWdth = 669;
                                x = 20;
                                xPosLbl = x - 10;
                            }
                        }
                        else
                        {
                            // Short pairs: the first on a line has its label at 10, the second at
                            // 450, because x is 380 and 70 is added.
                            if (rioCntr == 1)
                            {
                                xPosLbl = x - 10;
                            }
                            else
                            {
                                if ((rioCntr % 2) != 0)
                                {
                                    xPosLbl = x + 70;
                                }
                                else
                                {
                                    if ((rowct % 2) != 0)
                                        xPosLbl = x - 10;
                                    else
                                        xPosLbl = x + 70;
                                }
                            }
                        }

                        // Label and text box names share the counter, so pairs come out as
                        // lbl0/lbl1, lbl2/lbl3, and so on.
                        Label lblKey = new Label();
                        lblKey.AutoSize = true;
                        lblKey.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        lblKey.Location = new Point(xPosLbl, y);
                        lblKey.Name = "lbl" + lblCntr.ToString();
                        lblKey.Size = new Size(230, 23);
                        lblKey.Text = clsinfo.DisplayName;
                        panel1.Controls.Add(lblKey);
                        lblCntr++;

                        xPosTxt = xPosLbl;
                        yPosTxt = y;

                        // Textbox values: DisplayValue
                        if (rioCntr == 1)
                        {
                            // x steps from 20 to 200 for the first slot's text box.
                            rioCntr++;
                            x = x + newline;
                            xPosTxt = x;
                        }
                        else
                        {
                            rioCntr++;
                            // The second pair's text box lands at 560+80 = 640.
                            if (rioCntr == 4)
                            {
                                if (rioCntr > 1)
                                    x = x + newline;
                                xPosTxt = x + 80;
                            }
                            else
                            {
                                if (rioCntr > 1)
                                    x = x + newline;
                                xPosTxt = x;
                                if ((rowct % 2) == 0)
                                    xPosTxt = x + 80;
                            }
                        }


                        // The value box is disabled and read-only, 24 pixels high, and multiline
                        // so text can wrap.
                        TextBox txtbx = new TextBox();
                        txtbx.Enabled = false;
                        txtbx.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        txtbx.Location = new Point(xPosTxt, yPosTxt);
                        txtbx.Multiline = true;
                        txtbx.Name = "lbl" + lblCntr.ToString();
                        txtbx.ReadOnly = true;
                        txtbx.Text = clsinfo.DisplayValue;
                        // The width is 669 for a wide value and 230 otherwise.
                        if (txtBxWdth > 0)
                            txtbx.Size = new Size(txtBxWdth, 24);
                        else
                            txtbx.Size = new Size(230, 24);
                        panel1.Controls.Add(txtbx);

                        // A wide pair ends its line: the counters reset, the next entry starts at
                        // x = 20 on the following line, and lblCntr returns to 1.
                        if (txtBxWdth > 0)
                        {
                            rioCntr = 1;
                            lblCntr = 1;
                            rowct++;
                            if (rioCntr > 1)
                                x = x + newline;
                            colct++;
                            x = 20; y = 30;
                        }
                        else
                        {
                            // The second increment here moves rioCntr to 3 after the first pair,
                            // or to 5 after the second pair.
                            rioCntr++;
                            lblCntr++;
                            rowct++;
                            if (rioCntr > 1)
                                x = x + newline;
                            // Reaching 5 means two pairs are on the line, so layout continues on
                            // the next line at x = 20.
                            if (rioCntr > 4)
                            {
                                rioCntr = 1;
                                colct++;
                                x = 20; y = 30;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the certificate block stops the build and shows the
                // exception text.
                MessageBox.Show("Error :" + ex.Message);
            }
        }
    }
}
