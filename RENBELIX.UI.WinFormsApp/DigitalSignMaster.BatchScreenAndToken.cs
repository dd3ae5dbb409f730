/*
 * Holds the form's observer callbacks, its message display, the token checks used before batch
 * signing, and the code that builds the batch and request screens at run time.
 * ControlInitializeDigitalSign and ControlInitializeRENBELIXEnrollment hand their work to the UI
 * thread. There, ConstructorDigitalSign lays out the batch group on tabPage3 and names the
 * controls that the batch click handler later fetches by name. The click then runs
 * ValidateUtility, LoadCertificate and VerifyPin in that order, reading the shared _appParameters
 * field. Certificatesubjectdetails writes into the shared objRenbelix field and returns that same
 * object, so each call overwrites what earlier calls set for the same side.
 */
using RENBELIX.Application.Model;
using System;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Errors from the observed source take the same path as processing messages; ShowMessage
        /// accepts a null lblProcessing3 and still shows the box.
        /// </summary>
        public void OnError(Exception error)
        {
            ShowMessage(lblProcessing3, error.Message);
        }

        /// <summary>
        /// Nothing is done when the source completes; the open screen and _appParameters stay as
        /// they are.
        /// </summary>
        public void OnCompleted()
        {
        }

        /// <summary>Shows the text in the screen's processing label and to the user.</summary>
        private void ShowMessage(Label lblProcessing, string message)
        {
            // Callers may run on another thread; Invoke re-runs this method on the UI thread and
            // blocks until it finishes, and the return keeps the calling thread from touching the
            // controls itself.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowMessage(lblProcessing, message)));
                return;
            }
            // A null label is allowed; the text then appears only in the message box.
            if (lblProcessing != null)
            {
                lblProcessing.Text = message;
                lblProcessing.Visible = true;
            }
            // The box is modal, so the calling code waits here until the user closes it.
            MessageBox.Show(message, "RENBELIX", MessageBoxButtons.OK);
        }

        /// <summary>The running utility must be the version the server names.</summary>
        private bool ValidateUtility()
        {
            // GetAssemblyVersion reshapes the entry assembly's version string, and the result must
            // equal VersionNumber exactly, as an ordinal string comparison. A null _appParameters,
            // as left after a finished or failed batch job, always fails this check.
            string runningVersion = GetAssemblyVersion(Assembly.GetEntryAssembly().GetName().Version.ToString());
            if (_appParameters != null && runningVersion == _appParameters.VersionNumber)
                return true;
            // The warning is shown here, so callers only need to stop on false.
            MessageBox.Show("the utility is not valid please download the latest utility!", "Warning", MessageBoxButtons.OK);
            return false;
        }

        /// <summary>The certificate with this serial in the current user's store, with its private key.</summary>
        private (bool IsCertLoad, string ErrorMsg, X509Certificate2 certificate) LoadCertificate(string serialNumber)
        {
            try
            {
                // Only the current user's personal store is searched, opened read-only; a
                // certificate kept elsewhere, such as in the machine store, is not found.
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    // The given serial is trimmed and compared with each certificate's serial,
                    // ignoring case, so " 0a1b " matches a certificate reporting 0A1B. Matches
                    // without a private key are passed over, and the first qualifying certificate
                    // is returned.
                    if (string.Compare(certificate.SerialNumber, serialNumber.Trim(), StringComparison.InvariantCultureIgnoreCase) == 0 && certificate.HasPrivateKey)
                    {
                        return (true, string.Empty, certificate);
                    }
                }
                // Reaching here means no certificate matched with a private key; callers show this
                // text.
                return (false, "No Certificate Found. Please Connect Digital Signature USB.", null);
            }
            catch (Exception ex)
            {
                // Any failure, including a null serialNumber, comes back as (false, message, null)
                // instead of an exception.
                return (false, ex.Message, null);
            }
        }

        /// <summary>Uses the private key once, so the token asks for its PIN, and checks the result with the public key.</summary>
        private (bool IsVerifyPin, string ErrorMsg) VerifyPin(X509Certificate2 certificate)
        {
            try
            {
                // The signed bytes are fixed for a given certificate; what matters is that the key
                // is used, not the data.
                byte[] data = Encoding.UTF8.GetBytes("RENBELIX PIN " + certificate.SerialNumber);
                // A cancelled or refused PIN prompt, or a non-RSA key for which GetRSAPrivateKey
                // gives null, throws here and is reported through the catch.
                byte[] signature = certificate.GetRSAPrivateKey().SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Checking with the public key confirms that the private key just used belongs to
                // this certificate.
                if (certificate.GetRSAPublicKey().VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    return (true, string.Empty);
                return (false, "RENBELIX PIN verification failed.");
            }
            catch (Exception ex)
            {
                // The exception text is returned unchanged; BtnDigitalSign_Click looks in it for
                // an invalid-handle message to report a serial mismatch.
                return (false, ex.Message);
            }
        }

        private void ControlInitializeDigitalSign(AppParameters appParameters)
        {
            // Invoke blocks the calling thread until the screen has been built on the UI thread.
            Invoke(new MethodInvoker(() => ConstructorDigitalSign(appParameters)));
        }

        private void ControlInitializeRENBELIXEnrollment(RENBELIXEnroll renbeLixEnroll)
        {
            // The same hand-off is used for the enrollment screen, whose builder runs on the UI
            // thread.
            Invoke(new MethodInvoker(() => ConstructorRENBELIXEnrollment(renbeLixEnroll)));
        }

        /// <summary>The batch signing screen: the batch, its signatory and the token certificate.</summary>
        private void ConstructorDigitalSign(AppParameters appParameters)
        {
            // Only the first display record is used; an empty RenbelixBatchDisplaydata throws
            // here.
            RenbelixBatchDisplay display = appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0];
            // Removing the old group by name lets a new job replace the screen instead of stacking
            // a second group.
            tabPage3.Controls.RemoveByKey("grpDigitalSign");
            GroupBox grpDigitalSign = new GroupBox();
            grpDigitalSign.Name = "grpDigitalSign";
            grpDigitalSign.Text = display.GrpBoxDigitalSignName;
            grpDigitalSign.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            grpDigitalSign.ForeColor = Color.FromArgb(64, 64, 64);
            grpDigitalSign.Location = new Point(34, 29);
            grpDigitalSign.Size = new Size(881, 384);

            // Each row holds a control name, a caption and a value. BtnDigitalSign_Click finds
            // txtSrNo, txtRENBELIXOwnerName and txtBatchNo by these names and skips its check when
            // a box is not found.
            string[,] fields =
            {
                { "txtRENBELIXOwnerName", display.LblRENBELIXOwner, appParameters.RENBELIXOwnerName },
                { "txtSrNo", display.LblRenbelixSerialNo, appParameters.CertSerialNumber },
                { "txtBatchNo", display.LblBatchNumber, appParameters.BatchNumber },
                { "txtSignatoryLevel", display.LblSignatoryLevel, appParameters.SignatoryLevel },
                { "txtBatchDate", display.LblBatchDate, appParameters.BatchDate },
                { "txtNumberbills", display.LblNumberbills, appParameters.Numberbills },
                { "txtTotalNetAmnt", display.lblTotalnetAmt, appParameters.NetTotalAmnt },
            };
            // Each row sits 38 pixels below the one before. With seven rows, the last box starts
            // at y 265 and ends near 289, above lblProcessing2 at 300.
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                Label caption = new Label();
                caption.AutoSize = true;
                caption.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                caption.Location = new Point(90, 40 + i * 38);
                caption.Text = fields[i, 1];
                TextBox value = new TextBox();
                value.Name = fields[i, 0];
                value.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                value.Location = new Point(300, 37 + i * 38);
                value.Size = new Size(420, 24);
                value.ReadOnly = true;
                value.Text = fields[i, 2];
                grpDigitalSign.Controls.Add(caption);
                grpDigitalSign.Controls.Add(value);
            }

            // The label stays hidden until the click shows progress or a result; the click looks
            // it up by this name.
            Label lblProcessing2 = new Label();
            lblProcessing2.Name = "lblProcessing2";
            lblProcessing2.AutoSize = true;
            lblProcessing2.Font = new Font("Calibri", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProcessing2.ForeColor = Color.Red;
            lblProcessing2.Location = new Point(20, 300);
            lblProcessing2.Text = display.LblProcessing2;
            lblProcessing2.Visible = false;
            grpDigitalSign.Controls.Add(lblProcessing2);

            Button btnDigitalSign = new Button();
            btnDigitalSign.Name = "btnDigitalSign";
            btnDigitalSign.BackColor = Color.FromArgb(36, 71, 111);
            btnDigitalSign.FlatAppearance.BorderSize = 0;
            btnDigitalSign.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDigitalSign.ForeColor = Color.WhiteSmoke;
            btnDigitalSign.Location = new Point(638, 336);
            btnDigitalSign.Size = new Size(219, 34);
            btnDigitalSign.Text = display.BtnNameDigital;
            btnDigitalSign.UseVisualStyleBackColor = false;
            // A new button is made on every call, so each button gets the handler once.
            btnDigitalSign.Click += new EventHandler(BtnDigitalSign_Click);
            grpDigitalSign.Controls.Add(btnDigitalSign);

            tabPage3.Controls.Add(grpDigitalSign);
            tabPage3.Text = display.TabPageName;
            // The tab is added only the first time and is selected every time.
            if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                tabDigitalFileInfo.TabPages.Add(tabPage3);
            tabDigitalFileInfo.SelectedTab = tabPage3;

            // The token is checked as the screen opens; on failure the screen still shows, and the
            // click checks again.
            var certificateData = LoadCertificate(appParameters.CertSerialNumber);
            if (certificateData.IsCertLoad)
            {
                SetIssuerDetails(certificateData.certificate);
            }
            else
            {
                MessageBox.Show("Invalid/Missing RENBELIX Token.");
            }
        }

        /// <summary>The request's details (clsInfo) on tabPage3 under the request's group name, two to a row.</summary>
        private void DisplayInformation(clsWinRENBELIX clsWinRENBELIX)
        {
            // Uses the same thread hand-off as ShowMessage.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => DisplayInformation(clsWinRENBELIX)));
                return;
            }
            // A group with the same request group name is replaced.
            tabPage3.Controls.RemoveByKey("grp" + clsWinRENBELIX.GroupName);
            GroupBox grp = new GroupBox();
            grp.Name = "grp" + clsWinRENBELIX.GroupName;
            grp.Text = clsWinRENBELIX.GroupName;
            grp.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            grp.ForeColor = Color.FromArgb(64, 64, 64);
            grp.Location = new Point(10, 10);
            // The group is sized from tabPage3, and the panel inside scrolls when the rows
            // overflow it.
            grp.Size = new Size(tabPage3.Width - 30, tabPage3.Height - 45);
            Panel pnl = new Panel();
            pnl.AutoScroll = true;
            pnl.Location = new Point(10, 20);
            pnl.Size = new Size(grp.Width - 20, grp.Height - 60);
            grp.Controls.Add(pnl);

            int row = 0, col = 0;
            foreach (ClsInfo clsinfo in clsWinRENBELIX.clsInfo)
            {
                // A value longer than 30 characters is wide and takes a whole row with a 669-pixel
                // box; a null value counts as narrow.
                bool wide = clsinfo.DisplayValue != null && clsinfo.DisplayValue.Length > 30;
                // A wide value never starts in the right column. For lengths 10, 40, 5 and 8, the
                // first goes to row 0 on the left, the second moves to row 1 and fills it, and the
                // third and fourth share row 2.
                if (wide && col == 1)
                {
                    row++;
                    col = 0;
                }
                Label lblKey = new Label();
                lblKey.AutoSize = true;
                lblKey.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
                // Columns are 440 pixels apart and rows are 40 pixels apart.
                lblKey.Location = new Point(10 + col * 440, 10 + row * 40);
                lblKey.Text = clsinfo.DisplayName;
                TextBox txtbx = new TextBox();
                txtbx.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
                txtbx.Location = new Point(190 + col * 440, 8 + row * 40);
                txtbx.Size = new Size(wide ? 669 : 230, 24);
                txtbx.ReadOnly = true;
                txtbx.Text = clsinfo.DisplayValue;
                pnl.Controls.Add(lblKey);
                pnl.Controls.Add(txtbx);
                if (wide || col == 1)
                {
                    row++;
                    col = 0;
                }
                else
                {
                    col = 1;
                }
            }
            tabPage3.Controls.Add(grp);
        }

        /// <summary>Fills objRenbelix's issuer or owner fields from a distinguished name such as "CN=x, O=y, C=IN".</summary>
        private CertificateData Certificatesubjectdetails(string distinguishedName, string type)
        {
            // Only the exact text "Owner" selects the owner fields; any other type, including
            // null, fills the issuer fields.
            bool isOwner = type == "Owner";
            if (isOwner)
                objRenbelix.RenbelixOwnerDistinguishedName = distinguishedName;
            else
                objRenbelix.RenbelixIssuerDistinguishedName = distinguishedName;

            // The name is split at commas and each part at its first '=', so "CN=A B, O=Org, C=IN"
            // gives CN "A B", O "Org" and C "IN".
            foreach (string part in distinguishedName.Split(','))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                // A part with no '=' is skipped.
                if (pair.Length < 2)
                    continue;
                string value = pair[1].Trim();
                // Keys are trimmed and upper-cased, so "cn" and " CN" both match. Unlisted keys
                // are ignored, and fields this name does not contain keep their earlier values.
                switch (pair[0].Trim().ToUpper())
                {
                    case "CN":
                        if (isOwner) objRenbelix.RenbelixOwnerName = value; else objRenbelix.RenbelixIssuerCommonName = value;
                        break;
                    case "O":
                        if (isOwner) objRenbelix.RenbelixOwnerOrganization = value; else objRenbelix.RenbelixIssuerOrganization = value;
                        break;
                    case "OU":
                        if (isOwner) objRenbelix.RenbelixOwnerOrganizationUnit = value; else objRenbelix.RenbelixIssuerOrganizationUnit = value;
                        break;
                    case "E":
                        if (isOwner) objRenbelix.RenbelixOwnerEmail = value; else objRenbelix.RenbelixIssuerEmail = value;
                        break;
                    case "L":
                        if (isOwner) objRenbelix.RenbelixOwnerLocality = value; else objRenbelix.RenbelixIssuerLocality = value;
                        break;
                    case "S":
                    case "ST":
                        if (isOwner) objRenbelix.RenbelixOwnerState = value; else objRenbelix.RenbelixIssuerState = value;
                        break;
                    case "STREET":
                        if (isOwner) objRenbelix.RenbelixOwnerAddress = value; else objRenbelix.RenbelixIssuerAddress = value;
                        break;
                    // The country is stored only for the owner.
                    case "C":
                        if (isOwner) objRenbelix.RenbelixOwnerCountry = value;
                        break;
                }
            }
            // The shared objRenbelix itself is returned, not a copy.
            return objRenbelix;
        }
    }
}
