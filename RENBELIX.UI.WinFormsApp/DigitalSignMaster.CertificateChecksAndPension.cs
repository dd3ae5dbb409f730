/*
 * Signs a pension (PPO) record with the user's certificate token and checks certificates
 * beforehand. Both certificate checks fetch a validity cutoff and a list of allowed root names
 * from the enrollment API, and report through out parameters instead of return values.
 * ConstructorEPPOSign fills a tab with read-only label and value pairs taken from the first
 * DisplayProperties entry. The sign button then confirms the token serial and the PIN, and fetches
 * the PDF and XML bytes from one endpoint. It signs both locally and posts the signatures to a
 * second endpoint. Errors are either sent to an error-log endpoint by GetExceptionLog or shown in
 * message boxes.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using RENBELIX.Application.Model;
using System.Security.Principal;
using RENBELIX.Application.Encryption;
using RENBELIX.Application.Encryption.PensionXMLSign;
using RENBELIX.Application.Model.Pension;
#endregion
namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// IsValidRootCertificate
        /// </summary>
        private void IsValidRootCertificate(X509Certificate2 UserCertificate, out string UserMessage, out bool IsValid, RENBELIXEnroll renbeLixEnroll)
        {
            // Builds the chain of the user certificate and holds its top element (the root, when
            // the chain is complete) in UsercertChain. That root is checked against the server's
            // cutoff date and allowed names, then the leaf and each intermediate are checked
            // against the cutoff and the root's expiry. IsValid ends true only when every check
            // passes and no message text has been gathered; callers read the reasons from
            // UserMessage.
            var UsercertChain = new X509Certificate2();
            UserMessage = string.Empty;
            IsValid = false;

            string APIUrl = string.Empty;
            string[] ApiDomain = renbeLixEnroll.UserDetails[0].EnrollmentApiBaseAdress.Split('/');
            if (ApiDomain[0].Length > 0 && ApiDomain[2].Length > 0 && ApiDomain[3].Length > 0 && ApiDomain[4].Length > 0)
            {
                APIUrl = ApiDomain[0] + "//" + ApiDomain[2] + "/" + ApiDomain[3] + "/" + ApiDomain[4] + "/";
            }
            // If any checked segment was empty, APIUrl is only this relative path, so the request
            // cannot be sent and the catch at the end records the exception text.
            APIUrl += "RENBELIXEnroll/ValidRootName";
            string rootDate = string.Empty;
            RootValidDateData rootdate = new RootValidDateData();

            try
            {

                HttpClient httpClient = new HttpClient();
                // The call blocks on .Result. A non-success status leaves rootdate as the freshly
                // created object rather than server data.
                HttpResponseMessage response = httpClient.GetAsync(APIUrl).Result;
                if (response.IsSuccessStatusCode)
                {
                    var data = response.Content.ReadAsStringAsync().Result;
                    if (data != null)
                    {
                        // If the body is the JSON literal null, rdata is null. The date comparison
                        // below then throws, and the outer catch reports it.
                        RootValidDateData rdata = JsonConvert.DeserializeObject<RootValidDateData>(data);
                        rootdate = rdata;
                    }

                }


                // Revocation is checked online, so building the chain may need network access to
                // revocation lists. Only the user certificate is added to the extra store, so
                // intermediates and the root must be found in the machine's stores.
                X509Chain certChain = new X509Chain();
                certChain.ChainPolicy = new X509ChainPolicy();
                certChain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                certChain.ChainPolicy.ExtraStore.Add(UserCertificate);

                bool UsercertChainBool = default(Boolean);
                X509Certificate2 Usercertfile = UserCertificate;

                // Build fills ChainElements even when it returns false, so the date and name
                // checks below still run. The false result is handled last, at the
                // !UsercertChainBool check, so its message follows any others.
                UsercertChainBool = certChain.Build(Usercertfile);


                if (certChain.ChainElements.Count > 0)
                {
                    X509ChainElementCollection _chainElements = certChain.ChainElements;
                    int count = _chainElements.Count;
                    Console.WriteLine("Cert Count :" + count.ToString());
                    // The last element is the top of the chain. For leaf, intermediate and root
                    // the count is 3 and index 2 is the root.
                    UsercertChain = _chainElements[count - 1].Certificate;
                    if (UsercertChain != null)
                    {
                        // A negative result means the server's cutoff date is earlier than the
                        // root's expiry, which is the passing case. An equal or later cutoff goes
                        // to the else branch with the expired message.
                        int certruleresult = DateTime.Compare(rootdate.ValidateDate, UsercertChain.NotAfter);

                        if (certruleresult < 0)
                        {
                            IsValid = false;
                            if (rootdate != null)
                            {

                                var rootdata = rootdate.RootData;
                                // The subject is split on '='. For "CN=Root X, O=Org, C=IN" this
                                // gives "CN", "Root X, O", "Org, C", "IN". Element 1 split on ','
                                // gives "Root X", the name that is then looked up.
                                var ENRoot = UsercertChain.Subject.ToString().Trim().Split('=');
                                if (ENRoot.Length > 2)
                                {
                                    var EnrollRroot = ENRoot[1].Split(',');
                                    if (EnrollRroot.Length > 1)
                                    {
                                        // The trimmed first attribute value of the root subject
                                        // must appear in the server's RootData for the root to be
                                        // accepted.
                                        if (rootdata.Contains(EnrollRroot[0].ToString().Trim()))
                                        {

                                            IsValid = true;
                                        }
                                        else
                                        {
                                            IsValid = false;
                                            UserMessage = UserMessage + " the root certificate is not found CCA India : ";
                                        }
                                    }
                                    else
                                    {
                                        IsValid = false;
                                        UserMessage = UserMessage + " the root certificate is not valid : ";

                                    }
                                }
                                else
                                {
                                    IsValid = false;
                                    UserMessage = UserMessage + " the root certificate is not valid : ";

                                }

                            }


                            // The leaf passes only if the cutoff is before its expiry and it
                            // expires before the root. IsValid is taken from the message being
                            // empty, so a failed root-name check above keeps it false even when
                            // the dates pass.
                            if (UserCertificate != null)
                            {

                                int userCAdate = DateTime.Compare(rootdate.ValidateDate, UserCertificate.NotAfter);
                                int userCArootdate = DateTime.Compare(UserCertificate.NotAfter, UsercertChain.NotAfter);
                                if (userCAdate < 0 && userCArootdate < 0)
                                {

                                    IsValid = UserMessage == string.Empty;
                                }
                                else
                                {
                                    IsValid = false;
                                    UserMessage = UserMessage + " Enrollment User Root / RENBELIX Valid Upto date,for the RENBELIX has expired : ";

                                }

                            }
                            // Every element whose serial matches neither the root nor the leaf is
                            // treated as an intermediate and held to the same two date rules.
                            // IsValid is recomputed for each one, and the loop stops at the first
                            // intermediate that fails.
                            if (_chainElements.Count > 0)
                            {
                                try
                                {
                                    var enumerator = _chainElements.GetEnumerator();
                                    while (enumerator.MoveNext())
                                    {
                                        var certchain = enumerator.Current;
                                        if (certchain.Certificate.SerialNumber != UsercertChain.SerialNumber
                                            && certchain.Certificate.SerialNumber != UserCertificate.SerialNumber)
                                        {
                                            int userCAdate = DateTime.Compare(rootdate.ValidateDate, certchain.Certificate.NotAfter);
                                            int userCArootdate = DateTime.Compare(certchain.Certificate.NotAfter, UsercertChain.NotAfter);
                                            if (userCArootdate < 0 && userCAdate < 0)
                                            {

                                                IsValid = UserMessage == string.Empty;
                                            }
                                            else
                                            {
                                                IsValid = false;
                                                UserMessage = UserMessage + " Validity of CA / SubCA has expired :";
                                                break;

                                            }
                                        }


                                    }
                                }
                                catch
                                {
                                    // Any exception while walking the chain marks the result
                                    // invalid but lets the chain-build check below still run.
                                    IsValid = false;
                                    UserMessage = UserMessage + " Validity of CA / SubCA could not be verified :";
                                }


                            }



                        }
                        else
                        {
                            IsValid = false;
                            UserMessage = UserMessage + " Enrollment Root RENBELIX Valid Upto date,for the RENBELIX has expired : ";
                        }

                        // A failed chain build overrides any earlier true result. Each status text
                        // is appended, separated by a space.
                        if (!UsercertChainBool)
                        {
                            IsValid = false;
                            UserMessage = UserMessage + " the certificate chain is not valid : ";
                            foreach (X509ChainStatus chainStatus in certChain.ChainStatus)
                            {
                                UserMessage = UserMessage + chainStatus.StatusInformation.Trim() + " ";
                            }
                        }
                    }
                }
                else
                {
                    // With no chain elements only the message is set; IsValid keeps the false
                    // assigned at the start.
                    UserMessage = UserMessage + " Root Chain not found : ";
                }
            }
            catch (Exception chainex)
            {

                // Catches every failure inside the try, including the web call, deserialization
                // and chain building. IsValid keeps whatever value it held when the exception was
                // raised.
                UserMessage = UserMessage + " Error in Root Certificate validation : " + chainex.Message.ToString();

            }

        }

        private void IsValidCertificate(X509Certificate2 UserCertificate, out string UserMessage, out bool IsValid)
        {
            // A lighter check without chain building: it reads the cutoff from a fixed endpoint
            // and tests only the leaf's dates. There is no try block, so network or JSON errors
            // reach the caller.
            UserMessage = string.Empty;
            IsValid = false;
            string APIUrl = "https://training.portal.example/RenbelixWinApi/api/RENBELIXEnroll/ValidRootName";
            string rootDate = string.Empty;
            RootValidDateData rootdate = new RootValidDateData();

            HttpClient httpClient = new HttpClient();
            HttpResponseMessage response = httpClient.GetAsync(APIUrl).Result;
            if (response.IsSuccessStatusCode)
            {
                var data = response.Content.ReadAsStringAsync().Result;
                if (data != null)
                {
                    RootValidDateData rdata = JsonConvert.DeserializeObject<RootValidDateData>(data);
                    rootdate = rdata;
                }

            }

            // A null rootdate or a null certificate leaves IsValid false with an empty message.
            if (rootdate != null)
            {

                if (UserCertificate != null)
                {

                    // Both comparisons must be negative: the cutoff is before the leaf's expiry,
                    // and the current local time is before it. For example, a certificate that
                    // expires tomorrow under a cutoff from last month passes.
                    int userCAdate = DateTime.Compare(rootdate.ValidateDate, UserCertificate.NotAfter);
                    int userCArootdate = DateTime.Compare(DateTime.Now, UserCertificate.NotAfter);
                    if (userCAdate < 0 && userCArootdate < 0)
                    {

                        IsValid = true;
                    }
                    else
                    {
                        IsValid = false;
                        UserMessage = UserMessage + " Enrollment User Root / RENBELIX Valid Upto date,for the RENBELIX has expired : ";

                    }

                }
            }



        }

        /// <summary>
        /// Collects details of an exception and posts them as JSON to the error-log endpoint built
        /// from ApiBaseAdress. Every failure, including a failed post, is swallowed, so logging
        /// never interrupts the caller and nothing is returned.
        /// </summary>
        private void GetExceptionLog(Exception ex, string ApiBaseAdress, string strModuleName, string UserName, string strConnectionString)
        {
            try
            {
                // Frame 0 of an exception's trace is the method where it was thrown.
                // GetFileLineNumber returns 0 when no debug symbols are available. An exception
                // that was never thrown has no frames, so GetFrame(0) gives null and the outer
                // catch ends the method without logging.
                StackTrace st = new StackTrace(ex, true);
                StackFrame frame = st.GetFrame(0);
                int line = frame.GetFileLineNumber();
                string name = st.GetFrame(0).GetMethod().Name;
                string message = ex.Message;
                // The type name, message and stack trace are joined with no separator between
                // them.
                string completemsg = ex.GetType().FullName + ex.Message + ex.StackTrace;

                RENBELIXErrorLogData renbeLixErrorLogData = new RENBELIXErrorLogData();
                renbeLixErrorLogData.ModuleName = strModuleName;
                renbeLixErrorLogData.line = line;
                renbeLixErrorLogData.MethodName = name.ToString();
                renbeLixErrorLogData.ErrorMessage = message.ToString();
                renbeLixErrorLogData.CompleteMsg = completemsg.ToString();
                renbeLixErrorLogData.CreatedDate = DateTime.Now;
                renbeLixErrorLogData.UserName = UserName;
                // The Windows account running the process is recorded, separately from the
                // application user name passed in.
                renbeLixErrorLogData.WindowUser = WindowsIdentity.GetCurrent().Name;

                var clientIp = GetLocalIPAddress();
                // Only the first item of the tuple from GetLocalIPAddress is stored as the client
                // IP.
                renbeLixErrorLogData.CreatedClientIP = clientIp.Item1.ToString();
                string APIUrl = string.Empty;
                // Uses the same rebuild as the root check: scheme, host and two path segments,
                // then the error-log path is appended. Too few segments throw into the outer
                // catch, so nothing is sent.
                string[] ApiDomain = ApiBaseAdress.Split('/');
                if (ApiDomain[0].Length > 0 && ApiDomain[2].Length > 0 && ApiDomain[3].Length > 0 && ApiDomain[4].Length > 0)
                {
                    APIUrl = ApiDomain[0] + "//" + ApiDomain[2] + "/" + ApiDomain[3] + "/" + ApiDomain[4] + "/";
                }
                APIUrl += "RENBELIXErrorLog/WinErrorLog";
                HttpClient httpClient = new HttpClient();
                var JSONData = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(renbeLixErrorLogData);
                var content = new StringContent(JSONData, Encoding.UTF8, "application/json");
                try
                {
                    // The response is not inspected; success and failure are treated alike.
                    HttpResponseMessage response = httpClient.PostAsync(APIUrl, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                    }

                }
                catch
                {
                }
            }
            catch
            {
            }
        }


        #region DigiPOST Version 2.2.0.0
        /// <summary>
        /// Removes the two characters at index 4 and 5. For example "a.b.c.d" becomes "a.b.d". A
        /// string shorter than six characters throws ArgumentOutOfRangeException, and an empty
        /// string is returned instead.
        /// </summary>
        private string GetAssemblyVersion(string strVersion)
        {
            string strfinalversion = string.Empty;
            try
            {
                strfinalversion = strVersion.Remove(4, 2);
            }
            catch (Exception)
            {
                strfinalversion = string.Empty;
            }
            return strfinalversion;
        }

        /// <summary>
        /// Prepares the PPO tab from the first DisplayProperties entry: it loads the enrolled
        /// certificate, sizes the sign button and lays out one read-only label and value pair per
        /// lstCtrlInfo item. A null eppoSign does nothing. An empty DisplayProperties or a null
        /// control list throws, and the error is shown in a message box.
        /// </summary>
        private void ConstructorEPPOSign(PPOSign eppoSign)
        {
            PPODisplay ppoDisplay;
            try
            {
                ppoDisplay = new PPODisplay();
                if (eppoSign != null)
                {
                    ppoDisplay.ActionName = eppoSign.DisplayProperties[0].ActionName;
                    ppoDisplay.PPObtnText = eppoSign.DisplayProperties[0].PPObtnText;
                    ppoDisplay.PPODigitalSignbtnName = eppoSign.DisplayProperties[0].PPODigitalSignbtnName;
                    ppoDisplay.GrpDisplayName = eppoSign.DisplayProperties[0].GrpDisplayName;
                    ppoDisplay.lblPensionType = eppoSign.DisplayProperties[0].lblPensionType;
                    ppoDisplay.lblPPONumber = eppoSign.DisplayProperties[0].lblPPONumber;
                    ppoDisplay.TabName = eppoSign.DisplayProperties[0].TabName;
                    ppoDisplay.lstCtrlInfo = eppoSign.DisplayProperties[0].lstCtrlInfo;
                    try
                    {
                        // Certificate loading is optional for building the tab. Any exception here
                        // is ignored by the empty catch, so the layout still runs.
                        if (eppoSign.DisplayProperties[0].RENBELIXSerialNumber != "")
                        {
                            var UserCertificate = new X509Certificate2();

                            var certloadres = LoadCertificate(eppoSign.DisplayProperties[0].RENBELIXSerialNumber);
                            if (certloadres.IsCertLoad)
                            {
                                UserCertificate = certloadres.certificate;
                                // The issuer details are shown only when the certificate loaded
                                // from the enrolled serial number.
                                SetIssuerDetails(UserCertificate);
                            }
                            else
                            {
                                tabDigitalFileInfo.SelectedTab = tabPage3;
                                MessageBox.Show("Invalid/Missing RENBELIX Token.");
                            }
                        }
                    }
                    catch { }
                    // Adds the tab only if it is not already present, so repeated calls do not add
                    // it twice.
                    if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                    {
                        tabDigitalFileInfo.TabPages.Add(tabPage3);
                    }

                    // Setting TopMost and then clearing it brings the form in front of other
                    // windows without keeping it on top.
                    this.ShowInTaskbar = true;
                    this.TopMost = true;
                    this.Focus();
                    this.BringToFront();
                    this.TopMost = false;
                    tabPage3.Text = eppoSign.DisplayProperties[0].GrpDisplayName;
                    // Display Common Property
                    int txtlength = ppoDisplay.ActionName.Length;
                    // The button width grows with the caption length: 9 pixels per character plus
                    // 30. For example, an 8-character caption gives 102, and the button is placed
                    // 162 pixels from the form's right edge.
                    int btnWidth = (txtlength * 9) + 30;

                    btnePPoSign.Text = ppoDisplay.ActionName;
                    btnePPoSign.Location = new Point(this.Width - (btnWidth + 60), btnEbillSign.Location.Y);
                    btnePPoSign.Size = new Size(btnWidth, 33);
                    btnePPoSign.Visible = true;
                    btnAction.Visible = false;

                    // Layout cursors: panelX is the column position, panelY the row's y
                    // coordinate, iDisplayCount the 1-based row number, and iSetCount the pair's
                    // place in the row (1 or 3 when a short label is placed). divW is the column
                    // step and divH the row unit.
                    List<ClsInfo> clist = ppoDisplay.lstCtrlInfo;
                    int grpXLocation = 10;
                    int grpYLocation = 10;
                    int panelX = 20;
                    int panelY = 30;
                    int iDisplayCount = 1;
                    int iSetCount = 1;
                    int divW = 180;
                    int divH = 30;
                    Control ctrlgrp = null;
                    Control ctrlpnl = null;
                    bool isDisplayPropLoad = false;
                    int panelcount = 1;
                    int lblids = 0;
                    bool isDisplayFinishedPanel = false;
                    foreach (var item in clist)
                    {
                        // The group box and scrolling panel are created on the first item only,
                        // and every later control goes into that same panel. An empty list creates
                        // no group box.
                        if (!isDisplayPropLoad)
                        {
                            GroupBox g1 = new GroupBox();
                            g1.Name = "grp" + ppoDisplay.GrpDisplayName;
                            Panel p1 = new Panel();
                            p1.Name = "pnl" + ppoDisplay.GrpDisplayName;
                            g1.Location = new Point(grpXLocation, grpYLocation);
                            g1.Size = new Size(tabPage3.Width - 30, tabPage3.Height - 45);
                            p1.Location = new Point(grpXLocation, grpYLocation + 10);
                            p1.Size = new Size(tabPage3.Width - 50, tabPage3.Height - 80);
                            g1.Text = ppoDisplay.GrpDisplayName;
                            g1.Font = new Font("Calibri", (float)11.25, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                            g1.ForeColor = Color.FromArgb(64, 64, 64);
                            p1.AutoScroll = true;
                            g1.Controls.Add(p1);
                            tabPage3.Controls.Add(g1);
                            ctrlgrp = g1;
                            ctrlpnl = p1;
                            isDisplayPropLoad = true;
                        }
                        Panel pnl = (Panel)ctrlpnl;
                        // A value longer than 30 characters needs a full-width row. If a short
                        // pair already started the current row, the row number advances first.
                        if (item.DisplayValue.Length > 30)
                        {
                            if (iSetCount != 1)
                                iDisplayCount++;
                            iSetCount = 1;
                        }
                        // At the start of a row, y = divH × (2 × row − 1), so rows 1, 2 and 3 sit
                        // at 30, 90 and 150.
                        if (iSetCount == 1)
                            panelY = divH * (iDisplayCount + (iDisplayCount - 1));
                        int controlX = panelX;
                        int tboxwidth = 0;
                        // Long values get a 669-pixel text box, and the label goes at x = 10.
                        if (item.DisplayValue.Length > 30)
                        {
                            panelY = divH * (iDisplayCount + (iDisplayCount - 1));
                            if (iSetCount > 1)
                            {
                                iSetCount = 1;
                                panelcount++;
                                tboxwidth = 669;
                                controlX = 10;
                            }
                            else
                            {
                                tboxwidth = 669;
                                panelX = 20;
                                controlX = panelX - 10;
                            }
                        }
                        else
                        {
                            // For short values the first pair's label goes at x = 10. The second
                            // pair's label goes at panelX + 70, which is 450 once the cursor has
                            // moved to 380.
                            if (iSetCount == 1)
                            {
                                controlX = panelX - 10;
                            }
                            else
                            {
                                if (iSetCount % 2 != 0)
                                {
                                    controlX = panelX + 70;
                                }
                                else
                                {
                                    if (panelcount % 2 != 0)
                                        controlX = panelX - 10;
                                    else
                                        controlX = panelX + 70;
                                }
                            }
                        }


                        Label lblKey = new Label();
                        lblKey.AutoSize = true;
                        lblKey.Font = new Font("Microsoft Sans Serif", (float)9.75, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        lblKey.Location = new Point(controlX, panelY);
                        lblKey.Name = "lbl" + lblids.ToString();
                        lblKey.Size = new Size(230, 23);

                        lblKey.Text = item.DisplayName;
                        pnl.Controls.Add(lblKey);
                        lblids++;
                        // Moves the cursor to where the value box goes. After the first label
                        // panelX becomes 200, so the box is at x = 200. After the second label
                        // iSetCount reaches 4, panelX becomes 560 and the box goes at x = 640.
                        if (iSetCount == 1)
                        {
                            iSetCount++;
                            panelX = panelX + divW;
                            controlX = panelX;
                        }
                        else
                        {
                            iSetCount++;
                            if (iSetCount == 4)
                            {
                                if (iSetCount > 1)
                                    panelX = panelX + divW;
                                controlX = panelX + 80;
                            }
                            else
                            {
                                if (iSetCount > 1)
                                    panelX = panelX + divW;
                                controlX = panelX;
                                if (panelcount % 2 == 0)
                                    controlX = panelX + 80;
                            }
                        }

                        // The value box is disabled and read-only, so the values are display only.
                        TextBox txtValue = new TextBox();
                        txtValue.Enabled = false;
                        txtValue.Font = new Font("Microsoft Sans Serif", (float)9.75, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                        txtValue.Location = new Point(controlX, panelY);
                        txtValue.Multiline = true;
                        txtValue.Name = "lbl" + lblids.ToString();
                        txtValue.ReadOnly = true;
                        txtValue.Text = item.DisplayValue;
                        if (tboxwidth > 0)
                            txtValue.Size = new Size(tboxwidth, 24);
                        else
                            txtValue.Size = new Size(230, 24);
                        pnl.Controls.Add(txtValue);
                        // A long value fills its row by itself. The counters reset so the next
                        // item starts on a new row with the first-pair positions.
                        if (tboxwidth > 0)
                        {
                            iSetCount = 1;
                            lblids = 1;
                            panelcount++;
                            if (iSetCount > 1)
                                panelX = panelX + divW;
                            iDisplayCount++;
                            panelX = 20;
                            panelY = 30;

                        }
                        else
                        {
                            // After a short pair the cursor moves one more column. After the
                            // second pair iSetCount exceeds 4 and the next row starts, so each row
                            // holds at most two short pairs.
                            iSetCount++;
                            lblids++;
                            panelcount++;
                            if (iSetCount > 1)
                                panelX = panelX + divW;
                            if (iSetCount > 4)
                            {
                                iSetCount = 1;
                                iDisplayCount++;
                                panelX = 20;
                                panelY = 30;
                            }
                        }

                    }
                }
            }
            catch (Exception epefmsex)
            {
                // Any layout or data exception is shown to the user; controls added before the
                // failure stay on the tab.
                MessageBox.Show("Error :" + epefmsex.Message);
            }
        }

        /// <summary>
        /// Runs the signing flow. It confirms the token serial against the enrolled one, loads the
        /// certificate and verifies its PIN. It then fetches the PDF and XML bytes from
        /// InternalAPIPDF, signs both, and posts the result to InternalApiBaseAdd. The form closes
        /// once that second post returns, whether or not it succeeded.
        /// </summary>
        private void btnePPoSign_Click(object sender, EventArgs e)
        {
            try
            {

                string RenbelixSerialNumber = string.Empty;
                string strMessage = string.Empty;
                HttpClient httpClient = new HttpClient();
                var UserCertificate = new X509Certificate2();

                // Without a ppoSign loaded the click does nothing, and the processing label is not
                // shown.
                if (ppoSign != null)
                {
                    lblProcessing3.Text = "Please wait.......";
                    lblProcessing3.Visible = true;
                    if (ValidateUtility())
                    {
                        // Reads the serial number of the inserted token at click time; tokenSno
                        // receives the device's own serial for the mismatch message.
                        RenbelixSerialNumber = GetCertificateDetailsRunTime(ppoSign.DisplayProperties[0].RENBELIXSerialNumber, out string tokenSno);
                        // An empty result, or one containing "Error", counts as a token failure
                        // and goes to the else branch below.
                        if (RenbelixSerialNumber != string.Empty && RenbelixSerialNumber != "" && !RenbelixSerialNumber.Contains("Error"))
                        {

                            // The trimmed enrolled serial must equal the token serial exactly. If
                            // they differ, no branch below runs and the click ends without a
                            // message.
                            if (ppoSign.DisplayProperties[0].RENBELIXSerialNumber.Trim() == RenbelixSerialNumber)
                            {
                                var certload = LoadCertificate(ppoSign.DisplayProperties[0].RENBELIXSerialNumber);
                                UserCertificate = certload.certificate;
                                if (certload.IsCertLoad)
                                {
                                    // The PIN is checked before any data is requested, so a wrong
                                    // PIN makes no server calls.
                                    var verifypin = VerifyPin(UserCertificate);
                                    if (verifypin.IsVerifyPin)
                                    {
                                        // The button is disabled before the requests so the
                                        // signing cannot be started twice.
                                        btnePPoSign.Enabled = false;
                                        PPOData data = new PPOData();
                                        data.XMLfileName = ppoSign.DisplayProperties[0].XMLfileName;
                                        data.XMLfolderName = ppoSign.DisplayProperties[0].XMLfolderName;
                                        data.PDFfileName = ppoSign.DisplayProperties[0].PDFfileName;
                                        data.PDFfolderName = ppoSign.DisplayProperties[0].PDFfolderName;
                                        // Takes the part after the first hyphen of the financial
                                        // year text as an integer; for example, "x-24" gives 24.
                                        // Text without a hyphen or with a non-numeric part throws
                                        // into the outer catch.
                                        data.financialYear = Convert.ToInt32(ppoSign.PensionUserDetails[0].FinancialYearDesc.Split('-')[1].ToString());
                                        data.sessionID = ppoSign.PensionUserDetails[0].SessionID;
                                        data.userName = ppoSign.PensionUserDetails[0].UserName;
                                        data.modifiedBy = ppoSign.PensionUserDetails[0].UserName;
                                        data.mACAddress = _appParameters.MACAddress;
                                        data.clientIP = _appParameters.ClientIP;
                                        data.vPNIP = _appParameters.VPNIP;
                                        data.InternalApiBaseAdd = ppoSign.PensionUserDetails[0].InternalApiBaseAdd;
                                        data.StrHashData = CustomClass.Decrypt(ppoSign.PensionUserDetails[0].StrPDFHashData);
                                        data.BucketName = ppoSign.DisplayProperties[0].BucketName;
                                        data.IsObjectStorage = ppoSign.DisplayProperties[0].IsObjectStorage;
                                        //DigiPOST Version 2.2.0.0
                                        data.WindowUserID = _appParameters.WindowUserID;
                                        data.UtilityVersion = _appParameters.UtilityVersion;
                                        data.RenbelixSerialNumber = ppoSign.DisplayProperties[0].RENBELIXSerialNumber;
                                        data.UTBytesData = ppoSign.PensionUserDetails[0].UTBytesData;
                                        data.PPONum = ppoSign.DisplayProperties[0].PPONumber;
                                        data.strXMLhash2 = ppoSign.PensionUserDetails[0].strXMLhash2;

                                        try
                                        {
                                            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                                            // The limit is raised because the serialized object
                                            // later carries the base64 PDF and signature bytes,
                                            // which can exceed the serializer's default length
                                            // limit.
                                            js.MaxJsonLength = 999999999;

                                            string strAPIUrl = ppoSign.PensionUserDetails[0].InternalAPIPDF;
                                            var JSONPPOData = js.Serialize(data);
                                            var DataContent = new StringContent(JSONPPOData, Encoding.UTF8, "application/json");
                                            // The first post sends the request data and receives
                                            // the files to sign. A non-success status skips to
                                            // clearing _appParameters with no message shown.
                                            var httpPPOResponse = httpClient.PostAsync(strAPIUrl, DataContent).Result;
                                            if (httpPPOResponse.IsSuccessStatusCode)
                                            {
                                                var strGetByte = httpPPOResponse.Content.ReadAsStringAsync().Result;
                                                // Both files arrive as base64 strings. Invalid
                                                // base64 throws, and the catch below reports it as
                                                // the server not responding.
                                                var EPPOGetByte = Newtonsoft.Json.JsonConvert.DeserializeObject<EPPOGetByteList>(strGetByte);

                                                //Convert Base64String To Byte Array
                                                byte[] FinalPDFData = Convert.FromBase64String(EPPOGetByte.base64PDFbyte);
                                                byte[] FinalXMLData = Convert.FromBase64String(EPPOGetByte.base64XMLbyte);

                                                //Sign the Acknowledgment Copy with Pension User RENBELIX
                                                if (FinalPDFData.Length != 0 && FinalXMLData.Length != 0)
                                                {
                                                    // Signs the PDF with the user certificate at the
                                                    // page number returned by the server. An empty
                                                    // result leaves base64PDFbyte unset, but the XML is
                                                    // still signed and posted.
                                                    byte[] signData = CustomClass.GetPPOPDFSignedData(UserCertificate, FinalPDFData, "1", EPPOGetByte.PageNo);
                                                    if (signData.Length != 0)
                                                    {
                                                        data.base64PDFbyte = Convert.ToBase64String(signData);
                                                    }

                                                    byte[] Exponent = null;
                                                    byte[] Modulus = null;
                                                    byte[] SignedHash = null;
                                                    //Get Public Key
                                                    byte[] pubKeyBytesData = null;
                                                    string strDigitalSignature = string.Empty;
                                                    string strXmlSignNode = string.Empty;
                                                    //calling into its own XML Sign Encryption Class
                                                    XMLSignData xMLSignData = new XMLSignData();
                                                    // Produces the XML signature parts. If several
                                                    // entries come back, only the last one's values are
                                                    // kept; if none come back, all fields are posted as
                                                    // null or empty.
                                                    var commonRENBELIXData = xMLSignData.CommonRENBELIXDetails(UserCertificate, FinalXMLData);
                                                    foreach (var item in commonRENBELIXData)
                                                    {
                                                        SignedHash = item.signedHash;
                                                        Exponent = item.exponent;
                                                        Modulus = item.modulus;
                                                        pubKeyBytesData = item.pubKeyBytesData;
                                                        strDigitalSignature = item.strDigitalSignature;
                                                        // Both signature fields receive the same
                                                        // strDigitalSignature value.
                                                        strXmlSignNode = item.strDigitalSignature;
                                                    }
                                                    data.SignedHash = SignedHash;
                                                    data.Exponent = Exponent;
                                                    data.Modulus = Modulus;
                                                    data.PubKeyBytesData = pubKeyBytesData;
                                                    data.strDigitalSignature = strDigitalSignature;
                                                    data.strXmlSignNode = strXmlSignNode;
                                                    data.ProcedureName = ppoSign.PensionUserDetails[0].ProcedureName;
                                                    data.procedureParam = ppoSign.procedureParam;
                                                    // The same data object is posted again, now also
                                                    // carrying the signed PDF, the XML signature parts
                                                    // and the procedure details.
                                                    var JSONDataCommon = js.Serialize(data);
                                                    var ContentCommon = new StringContent(JSONDataCommon, Encoding.UTF8, "application/json");
                                                    var httpCommonResponse = httpClient.PostAsync(ppoSign.PensionUserDetails[0].InternalApiBaseAdd, ContentCommon).Result;
                                                    if (httpCommonResponse.IsSuccessStatusCode)
                                                    {
                                                        SignatureApiResponse mivivoResponse = new SignatureApiResponse();
                                                        var jsonData = httpCommonResponse.Content.ReadAsStringAsync().Result;
                                                        mivivoResponse = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<SignatureApiResponse>(jsonData);
                                                        lblProcessing3.Visible = true;
                                                        lblProcessing3.Text = mivivoResponse.ResponseStatus;
                                                        System.Windows.Forms.MessageBox.Show(mivivoResponse.ResponseStatus, "Caption", System.Windows.Forms.MessageBoxButtons.OK);
                                                        // The form closes after the server's status text is
                                                        // shown.
                                                        Close();
                                                    }
                                                    else
                                                    {
                                                        System.Windows.Forms.MessageBox.Show("Server not responding. Please try after some time.", "Caption", System.Windows.Forms.MessageBoxButtons.OK);
                                                        Close();
                                                    }

                                                }
                                                else
                                                {
                                                    System.Windows.Forms.MessageBox.Show("File not found for digital Sign", "Caption", System.Windows.Forms.MessageBoxButtons.OK);
                                                }
                                            }
                                            // _appParameters is cleared after each attempt that
                                            // reaches this point, and in the catch below, whether
                                            // or not signing succeeded.
                                            _appParameters = null;
                                        }
                                        catch (Exception ex)
                                        {
                                            _appParameters = null;
                                            System.Windows.Forms.MessageBox.Show("Server not responding. Please try after some time." + ex.Message.ToString(), "Caption", System.Windows.Forms.MessageBoxButtons.OK);
                                        }
                                    }
                                    else
                                    {
                                        // This handle error text from the PIN check is shown as a
                                        // serial-number mismatch message that quotes the
                                        // certificate serial from _appParameters.
                                        if (verifypin.ErrorMsg.Contains("m_safeCertContext is an invalid handle."))
                                            ShowMessage(lblProcessing3, "Invalid RENBELIX Found. Serial Number (" + _appParameters.CertSerialNumber + ") mismatch.");
                                        else
                                            ShowMessage(lblProcessing3, verifypin.ErrorMsg);
                                    }
                                }
                                else
                                {
                                    ShowMessage(lblProcessing3, "No Certificate Found. Please Connect Digital Signature USB.");
                                }

                            }
                        }
                        else
                        {
                            // A device serial that was read means a different token is inserted.
                            // An empty one means the token could not be read, and then the
                            // returned error text is appended. Both cases disable the sign button.
                            if (!string.IsNullOrEmpty(tokenSno))
                            {
                                strMessage = "Inserted digital token device serial number :(" + tokenSno + ") and enrolled serial number(" + ppoSign.DisplayProperties[0].RENBELIXSerialNumber + ") Is Mismatch,Please connect correct Digital Signature USB Device..!";
                                MessageBox.Show(strMessage, "Warning");
                                btnePPoSign.Enabled = false;
                            }
                            else
                            {
                                strMessage = "Error occurred during initialization of token device. Please contact to administrator..! " + RenbelixSerialNumber;
                                MessageBox.Show(strMessage, "Warning");
                                btnePPoSign.Enabled = false;
                            }


                        }

                    }
                }
            }
            catch (Exception epfmssex)
            {
                // Catches failures outside the inner request block, such as index or parsing
                // errors, and shows them in a message box.
                MessageBox.Show("Error :" + epfmssex.Message.ToString());
            }
        }

        #endregion
    }
}
