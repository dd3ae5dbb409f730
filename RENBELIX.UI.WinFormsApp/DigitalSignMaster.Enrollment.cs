/*
 * Lets a user pick a signing certificate, choose one or more purposes, and enroll that certificate
 * by posting a signed user-info package to a server. BindCertificateDropdown lists current-user
 * certificates whose private key is on a removable container and that carry DigitalSignature
 * usage. SetIssuerDetails copies a certificate's validity, serial, subject and issuer into text
 * boxes and stores the subject and issuer in the owner and issuer fields. The purpose buttons and
 * grid keep objSelectedPurposes and the dgPurpose grid in the same order. The enroll handler reads
 * those text boxes, the grid, owner, issuer and useSelectedCertificate, then signs the user-info
 * XML twice (as an XML signature and as a raw hash signature), posts the result as JSON and closes
 * the form.
 */
using RENBELIX.Application.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml.Linq;
using System.Net.Http;
using System.Net;
using System.Web.Script.Serialization;


namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Fills the seven detail text boxes from certificateData and sets the owner and issuer
        /// fields that the enroll handler later passes to Certificatesubjectdetails and sends as
        /// the distinguished names. Subject parts named CN, O and OU, and parts whose text before a
        /// dash is CID or ECID, are shown; any other subject part is ignored. From the issuer, only
        /// the first O part is used.
        /// </summary>
        private void SetIssuerDetails(X509Certificate2 certificateData, TextBox txtOwnerOrganizationUnit,
         TextBox txtCertificateIssuingCompany, TextBox txtOwnerOrganization, TextBox txtFromDate,
         TextBox txtToDate, TextBox txtCertificateIssuedTo, TextBox txtCertificateSerialNumber)
        {
            // populate RENBELIX public key

            objRenbelix.renbelixPublicKey = Convert.ToBase64String(certificateData.GetPublicKey());




            // The cast throws InvalidCastException when the certificate's public key is not an RSA
            // CSP key. The exception is not caught here, so it reaches the caller before any text
            // box is cleared.
            RSACryptoServiceProvider publicKeyData = (RSACryptoServiceProvider)certificateData.PublicKey.Key;
            RSACryptoServiceProvider publicKey1 = new RSACryptoServiceProvider();
            // All boxes are emptied first, so a field the new certificate lacks does not keep the
            // previous certificate's value. The OU box also has to start empty, because the loop
            // below appends to it.
            txtOwnerOrganizationUnit.Text = string.Empty;
            txtCertificateIssuingCompany.Text = string.Empty;
            txtOwnerOrganization.Text = string.Empty;
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
            txtCertificateIssuedTo.Text = string.Empty;
            txtCertificateSerialNumber.Text = string.Empty;
            // Stored in fields because the enroll handler reads owner and issuer long after this
            // method returns.
            owner = certificateData.Subject;
            issuer = certificateData.Issuer;





            // Each comma-separated piece is one name=value part with its leading space, for
            // example " O=Example Org". The Trim calls below strip that space before comparing.
            string[] issuerParts = issuer.Split(',');
            string[] ownerParts = owner.Split(',');

            // The dates are formatted with the current culture, and the enroll handler parses them
            // back with Convert.ToDateTime in the same culture.
            txtFromDate.Text = certificateData.NotBefore.ToString();
            txtToDate.Text = certificateData.NotAfter.ToString();
            txtCertificateSerialNumber.Text = certificateData.SerialNumber.ToString();





            // A part is first tested as a dash pair. For " CID-12345" the split gives " CID" and
            // "12345", which yields " CID, 12345" in an empty OU box, or ",&nbsp;CID - 12345"
            // appended when the box already has text. A part like "OU=Finance-Dept" also contains
            // a dash, but its left side is "OU=Finance", so it falls through to the name=value
            // branch.
            foreach (string value in ownerParts)
            {
                string[] ownerNameValue = value.Split('=');
                string[] ownerDashParts = value.Split('-');
                if (ownerDashParts.Length > 1 && (ownerDashParts[0].ToString().Trim().ToLower() == "cid" || ownerDashParts[0].ToString().Trim().ToLower() == "ecid"))
                {
                    if (txtOwnerOrganizationUnit.Text != string.Empty)
                        txtOwnerOrganizationUnit.Text = txtOwnerOrganizationUnit.Text + "," + ownerDashParts[0].ToString() + " - " + ownerDashParts[1].ToString();
                    else
                        txtOwnerOrganizationUnit.Text = ownerDashParts[0].ToString() + ", " + ownerDashParts[1].ToString();
                }
                else
                {
                    // The name is compared case-insensitively, so "CN", "cn" and "Cn" all match.
                    // The value is the text after the first '=' and is not trimmed.
                    if (ownerNameValue[0].ToUpper().Trim().ToLower() == "cn")
                    {
                        txtCertificateIssuedTo.Text = ownerNameValue[1].ToString();
                    }
                    else if (ownerNameValue[0].Trim().ToUpper() == "O")
                    {
                        txtOwnerOrganization.Text = ownerNameValue[1].ToString();
                    }
                    else if (ownerNameValue[0].Trim().ToUpper() == "OU")
                    {
                        // Several OU parts are joined with " - ". For example, OU=A followed by
                        // OU=B gives "A - B". CID/ECID text added earlier in the loop stays in
                        // front.
                        if (txtOwnerOrganizationUnit.Text != string.Empty)
                        {
                            txtOwnerOrganizationUnit.Text = txtOwnerOrganizationUnit.Text + " - " + ownerNameValue[1].ToString();
                        }
                        else
                        {
                            txtOwnerOrganizationUnit.Text = ownerNameValue[1].ToString();
                        }
                    }
                }
            }
            // The issuer's O value fills the issuing-company box. The break keeps the first O part
            // when the issuer has more than one.
            foreach (string value in issuerParts)
            {
                string[] issuerNameValue = value.Split('=');

                if (issuerNameValue[0].Trim().ToUpper() == "O")
                {
                    txtCertificateIssuingCompany.Text = issuerNameValue[1].ToString();
                    break;
                }
            }
        }


        /// <summary>
        /// Rebuilds cmbBox as a list of plain strings with a "Select certificate" placeholder at
        /// index 0. Each certificate's text is its CN plus the serial in brackets, followed by " -
        /// value" for each CID/ECID part. Any failure while opening the store is swallowed, which
        /// leaves the box as it was at that point.
        /// </summary>
        private void BindCertificateDropdown(ComboBox cmbBox)
        {
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificates = store.Certificates;
                // A single item object is reused, and only its Text is added to the combo. The ID
                // is therefore not carried into the list. List positions follow the filtered order
                // and are offset by the placeholder, so they do not match store indexes.
                ComboboxItem objItem = new ComboboxItem();
                cmbBox.Items.Clear();
                for (int i = 0; i < certificates.Count; i++)
                {
                    try
                    {
                        // Reading PrivateKey for a certificate without a private key, or casting a
                        // non-CSP key, throws. The empty catch below then skips that certificate.
                        // As a result, only RSA CSP keys held in removable containers, such as
                        // tokens or smart cards, reach the list.
                        if (((RSACryptoServiceProvider)certificates[i].PrivateKey).CspKeyContainerInfo.Removable)
                        {
                            string subject = certificates[i].Subject;
                            string[] subjectParts = subject.Split(',');
                            var itemText = string.Empty;
                            if (HasKeyUsage(certificates[i], X509KeyUsageFlags.DigitalSignature))
                            {
                                foreach (string value in subjectParts)
                                {
                                    string[] nameValue = value.Split('=');
                                    if (nameValue[0].Trim().ToLower() == "cn")
                                    {
                                        // For a subject containing CN=Jane and serial 0A1B, this
                                        // gives "Jane [ 0A1B ]". A later CID=42 part turns it into
                                        // "Jane [ 0A1B ] - 42". If the CID part comes before CN in
                                        // the subject, this assignment overwrites the CID text.
                                        itemText = nameValue[1].ToString() + " [ " + certificates[i].SerialNumber+ " ]";
                                        objItem.ID = i;
                                        objItem.Text = itemText;
                                    }
                                    else if (nameValue[0].Trim().ToLower() == "cid" || nameValue[0].Trim().ToLower() == "ecid")
                                    {
                                        itemText = itemText + " - " + nameValue[1].ToString();
                                        objItem.ID = i;
                                        objItem.Text = itemText;
                                    }
                                }
                                objItem.ID = i;
                                objItem.Text = itemText;
                                cmbBox.Items.Add(objItem.Text);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // The placeholder is inserted after the loop and then selected, so the real
                // certificates occupy positions 1 to n.
                cmbBox.Items.Insert(0, "Select certificate");
                cmbBox.SelectedIndex = 0;
            }
            catch
            {
            }
        }



        /// <summary>
        /// Adds the purpose currently shown in ddlPurpose to objSelectedPurposes and redraws
        /// dgPurpose from that list. Both controls are looked up by name on each click. Any
        /// exception, such as a non-numeric SelectedValue, is shown in a message box.
        /// </summary>
        private void BtnAddPurpose_Click(object sender, EventArgs e)
        {
            try
            {
                Control cmbPurpose = FindControlRecursive(tabDigitalFileInfo, "ddlPurpose");
                ComboBox cmbAllPurpose = cmbPurpose as ComboBox;
                if (cmbAllPurpose != null)
                {
                    string PurposeName = cmbAllPurpose.Text;
                    // Convert.ToInt32 turns a null SelectedValue into 0, so an unselected value is
                    // stored with ID 0.
                    int PurposeID = Convert.ToInt32(cmbAllPurpose.SelectedValue);
                    bool isdataExist = false;
                    // Duplicates are detected by trimmed, case-insensitive text rather than by ID.
                    // Two purposes with the same name but different IDs cannot both be added.
                    foreach (var item in objSelectedPurposes) { if (PurposeName.Trim().ToLower() == item.Text.Trim().ToLower()) { isdataExist = true; } }
                    if (!isdataExist) objSelectedPurposes.Add(new clsPurpose() { Text = PurposeName, Value = PurposeID }); else { MessageBox.Show("Selected purpose '" + PurposeName + "'  already added. Please add another purpose."); return; }
                    Control dataGrid = FindControlRecursive(tabDigitalFileInfo, "dgPurpose");
                    DataGridView dgPurpose = dataGrid as DataGridView;
                    if (dgPurpose != null)
                    {
                        BindPurposeGrid(objSelectedPurposes, dgPurpose);
                    }
                }
            }
            catch(Exception ex ) { MessageBox.Show("Error :" + ex.Message); }
        }


        /// <summary>
        /// Column 2 is the delete column, and RowIndex &gt;= 0 excludes clicks on the header row. A
        /// deletion asks for confirmation, removes the purpose from the list and redraws the grid.
        /// </summary>
        private void DgPurpose_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.RowIndex >= 0)
            {
                if (MessageBox.Show("Do you want to Delete the Record?", "Deletion Confimation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Removing by grid row index is only valid because BindPurposeGrid rebuilds
                    // the rows from objSelectedPurposes in list order, keeping grid row i and list
                    // item i the same purpose.
                    objSelectedPurposes.RemoveAt(e.RowIndex);
                    Control dataGrid = FindControlRecursive(tabDigitalFileInfo, "dgPurpose");
                    DataGridView dgPurpose = dataGrid as DataGridView;
                    if (dgPurpose != null)
                    {
                        BindPurposeGrid(objSelectedPurposes, dgPurpose);
                    }
                }
            }
        }

        /// <summary>
        /// Digital Signature Enrollment function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRENBELIXEnroll_Click(object sender, EventArgs e)
        {
            // lblProcessing1 serves both as the progress/error label and as the place where the
            // server's status text is shown.
            Control lblProcessing = FindControlRecursive(tabDigitalFileInfo, "lblProcessing1");

            Label lblProcessingError = lblProcessing as Label;
            #region enrolment code
            // Enrollment needs renbeLixEnroll, because every configured message comes from its
            // first DisplayProperties entry.
            if (renbeLixEnroll != null)
            {


                try
                {
                    //Get the user name
                    Control ctrlCertificateIssuedTo = FindControlRecursive(tabDigitalFileInfo, "txtCertificateIssuedTo");

                    TextBox txtCertificateIssuedTo = ctrlCertificateIssuedTo as TextBox;
                    byte[] signedHash = null;
                    XmlDocument xmlPurpose = new XmlDocument();


                    // When GetCertificateX509 returns null, the handler ends without any message.
                    var dcSigner = GetCertificateX509();
                    if (dcSigner != null)
                    {
                        string strVal = string.Empty;
                        bool IsPfmsssu = false;
                        // Enrollment continues only when the out flag is true and the out message
                        // is empty. Otherwise that message is shown and the form stays open.
                        IsValidRootCertificate(dcSigner, out strVal, out IsPfmsssu, renbeLixEnroll);
                        if (IsPfmsssu && strVal == "")
                        {
                            // If ValidateUtility fails, a warning is shown and the form closes.
                            var validUtility = ValidateUtility();
                            if (validUtility)
                            {
                                // Each required-field check runs only when its text box is found.
                                // A missing control skips the check instead of blocking
                                // enrollment.
                                Control ctrlFromDate = FindControlRecursive(tabDigitalFileInfo, "txtFromDate");
                                TextBox txtFromDate = ctrlFromDate as TextBox;
                                if (txtFromDate != null)
                                {
                                    if (string.IsNullOrEmpty(txtFromDate.Text))
                                    {
                                        MessageBox.Show("Certificate Valid From Required.");
                                        return;
                                    }
                                }
                                Control ctrlToDate = FindControlRecursive(tabDigitalFileInfo, "txtToDate");
                                TextBox txtToDate = ctrlToDate as TextBox;
                                if (txtToDate != null)
                                {
                                    if (string.IsNullOrEmpty(txtToDate.Text))
                                    {
                                        MessageBox.Show("Certificate Valid Upto Required.");
                                        return;
                                    }
                                }

                                Control ctrltxtCertificateSerialNumber = FindControlRecursive(tabDigitalFileInfo, "txtCertificateSerialNumber");
                                TextBox txtCertificateSerialNumber = ctrltxtCertificateSerialNumber as TextBox;
                                if (txtCertificateSerialNumber != null)
                                {
                                    if (string.IsNullOrEmpty(txtCertificateSerialNumber.Text))
                                    {
                                        MessageBox.Show("Serial Number Required.");
                                        return;
                                    }
                                }





                                // Each grid row becomes one entity. Cell 0 is read as the purpose
                                // ID and cell 1 as its name, with scheme ID 1 and the fixed scheme
                                // name. The list is serialized to XML for the strPurposeXML field.
                                // An empty grid or a missing grid shows a message and stops.
                                Control dataGrid = FindControlRecursive(tabDigitalFileInfo, "dgPurpose");
                                DataGridView dgPurpose = dataGrid as DataGridView;
                                if (dgPurpose != null)
                                {

                                    if (dgPurpose.RowCount > 0)
                                    {

                                        List<DigitalSignatureEntities> objPurposeEntity = new List<DigitalSignatureEntities>();
                                        for (int i = 0; i < dgPurpose.Rows.Count; i++)
                                        {

                                            DigitalSignatureEntities purposeData = new DigitalSignatureEntities();
                                            purposeData.PurposeName = dgPurpose.Rows[i].Cells[1].Value.ToString();
                                            purposeData.PurposeId = Convert.ToInt32(dgPurpose.Rows[i].Cells[0].Value);
                                            purposeData.SchemeId = 1;
                                            purposeData.SchemeName = "PFMSSCHEME";
                                            objPurposeEntity.Add(purposeData);
                                        }
                                        xmlPurpose = XMLSerializer<List<DigitalSignatureEntities>>.ToXML(objPurposeEntity);
                                    }
                                    else
                                    {
                                        MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxPurposeMsg);
                                        return;
                                    }
                                }
                                else { MessageBox.Show("renbelix purpose not allowed to blank!"); return; }







                                // These are declared outside the signing block because the request
                                // below still needs the XML signature element and the signed hash.
                                XmlElement outElement = null;
                                byte[] hash = null;




                                var objXstore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                                objXstore.Open(OpenFlags.OpenExistingOnly);
                                X509Certificate2 certificateData = new X509Certificate2();
                                // The certificate that signs is the one in the
                                // useSelectedCertificate field.
                                certificateData = useSelectedCertificate;




                                CspParameters cspRsaProvider = null;
                                // isexception selects the final branch. When it is set, a null
                                // cspRsaProvider means the private key could not be read, which
                                // produces the certificate-not-found message. A non-null provider
                                // means signing failed, which produces the cancelled-by-user
                                // message.
                                bool isexception = false;
                                byte[] Exponent = null;
                                byte[] Modulus = null;


                                try
                                {

                                    try
                                    {
                                        // The provider name comes from the certificate's private
                                        // key. A missing key or a non-CSP key throws here, and the
                                        // catch turns that into a null provider.
                                        cspRsaProvider = new CspParameters(1, ((RSACryptoServiceProvider)certificateData.PrivateKey).CspKeyContainerInfo.ProviderName);

                                    }
                                    catch

                                    {
                                        cspRsaProvider = null;
                                    }
                                    if (cspRsaProvider != null)
                                    {
                                        cspRsaProvider.Flags = CspProviderFlags.UseDefaultKeyContainer;
                                        cspRsaProvider.KeyNumber = (int)KeyNumber.Exchange;


                                        // The tuple is unpacked as Item1 = client IP, Item2 = VPN
                                        // IP and Item3 = MAC address. The values go into
                                        // _appParameters so that both the user info and the
                                        // request carry them.
                                        var localAddresses = GetLocalIPAddress();
                                        _appParameters.MACAddress = localAddresses.Item3;
                                        _appParameters.ClientIP = localAddresses.Item1;
                                        _appParameters.VPNIP = localAddresses.Item2;




                                        // Each entry is written as "Name ^ value" on its own line,
                                        // followed by a line holding only "#". For example,
                                        // "UserType ^ Admin\r\n#\r\n". UserName, UserFullName,
                                        // MachineName and the Windows user name pass through
                                        // CustomClass.Encrypt; the remaining values are written as
                                        // they are.
                                        StringBuilder sb = new StringBuilder();
                                        sb.AppendLine("UserName" + " ^ " + CustomClass.Encrypt(_appParameters.UserName));
                                        sb.AppendLine("#");
                                        sb.AppendLine("UserFullName" + " ^ " + CustomClass.Encrypt(_appParameters.UserFullName));
                                        sb.AppendLine("#");
                                        sb.AppendLine("MachineName" + " ^ " + CustomClass.Encrypt(Environment.MachineName));
                                        sb.AppendLine("#");
                                        sb.AppendLine("WindowLoggedInUserName" + " ^ " + CustomClass.Encrypt(Environment.UserName));
                                        sb.AppendLine("#");
                                        sb.AppendLine("UserType" + " ^ " + _appParameters.UserType);
                                        sb.AppendLine("#");
                                        // This format puts the year and the hour next to each
                                        // other with no separator and includes both a 24-hour
                                        // clock and an AM/PM marker.
                                        sb.AppendLine("EnrollmentDate" + " ^ " + DateTime.Now.ToString("dd/MM/yyyyHH:mm tt"));
                                        sb.AppendLine("#");
                                        sb.AppendLine("MacAddress" + " ^ " + _appParameters.MACAddress);
                                        sb.AppendLine("#");
                                        sb.AppendLine("IPAddress" + " ^ " + _appParameters.ClientIP);
                                        sb.AppendLine("#");
                                        sb.AppendLine("VPNIP" + " ^ " + _appParameters.VPNIP);
                                        sb.AppendLine("#");
                                        sb.AppendLine("ValidFrom" + " ^ " + txtFromDate.Text);
                                        sb.AppendLine("#");
                                        sb.AppendLine("ValidTo" + " ^ " + txtToDate.Text);
                                        sb.AppendLine("#");
                                        sb.AppendLine("PublicKey" + " ^ " + Convert.ToBase64String(certificateData.GetPublicKey()));
                                        sb.AppendLine("#");

                                        objRenbelix.StrUserInfo = sb.ToString();
                                        // Twelve entries, each ending with "#", split into 13
                                        // pieces. The last piece is only the trailing newline, so
                                        // copying the first Length - 1 pieces drops it. Every
                                        // piece after the first starts with a newline, which Trim
                                        // removes. For example, "\r\nUserFullName ^ xyz\r\n"
                                        // becomes the element <UserFullName>xyz</UserFullName>.
                                        string[] userInfoEntries = sb.ToString().Split('#');
                                        XElement Root = new XElement("Root");
                                        XElement UserInfo = new XElement("UserInfo");
                                        string[] completeEntries = new string[userInfoEntries.Length - 1];
                                        Array.Copy(userInfoEntries, 0, completeEntries, 0, completeEntries.Length);

                                        foreach (string entry in completeEntries)
                                        {
                                            if (entry != string.Empty)
                                            {
                                                // Only the text after the first '^' becomes the
                                                // value, so a value containing '^' would be cut
                                                // short. Element names come from the fixed keys
                                                // above, which are all valid XML names.
                                                string[] keyAndValue = entry.Split('^');
                                                string elementName = keyAndValue[0].ToString().Trim();
                                                string elementValue = keyAndValue[1].ToString().Trim();
                                                XElement UserInfoele = new XElement(elementName, elementValue);
                                                UserInfo.Add(UserInfoele);
                                            }
                                        }


                                        Root.Add(UserInfo);
                                        XDocument xd = new XDocument();
                                        xd.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                                        xd.Document.Add(Root);
                                        // The same private key signs both forms below; using it
                                        // may make the token or CSP prompt for a PIN.
                                        // ExportParameters(false) exports only the public exponent
                                        // and modulus, which are sent in the request.
                                        var rsa = (RSACryptoServiceProvider)certificateData.PrivateKey;
                                        RSAParameters parameters = rsa.ExportParameters(false);
                                        Exponent = parameters.Exponent;
                                        Modulus = parameters.Modulus;
                                        XmlDocument userInfoDocument = xd.ToXmlDocument();


                                        // Setting Uri to "" references the whole user-info
                                        // document. The enveloped transform leaves out any
                                        // Signature element inside it. The signature element
                                        // produced here is kept separately, in
                                        // objRenbelix.XmlSignature and in the request, rather than
                                        // being inserted into the document.
                                        SignedXml signedXml = new SignedXml(userInfoDocument);
                                        signedXml.SigningKey = rsa;
                                        Reference reference = new Reference();
                                        reference.Uri = "";
                                        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                                        reference.AddTransform(env);
                                        signedXml.AddReference(reference);
                                        signedXml.ComputeSignature();
                                        outElement = signedXml.GetXml();
                                        objRenbelix.XmlSignature = outElement.OuterXml.ToString();

                                        // A second, detached signature is made over ASCII bytes of
                                        // the text that StringData returns for the same document.
                                        byte[] userInfoBytes = Encoding.ASCII.GetBytes(RENBELIX.Application.Encryption.SHAEncrypt.StringData(xd));
                                        try
                                        {
                                            using (SHA512 shA = SHA512.Create())
                                                hash = shA.ComputeHash(userInfoBytes);
                                            // If hashing or signing with SHA-512 throws, for
                                            // example because the key's provider does not accept
                                            // that algorithm, the same bytes are hashed and signed
                                            // with SHA-256 instead. A failure in that fallback
                                            // reaches the catch below.
                                            signedHash = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA512"));
                                        }
                                        catch
                                        {
                                            using (SHA256 shA = SHA256.Create())
                                                hash = shA.ComputeHash(userInfoBytes);
                                            signedHash = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"));
                                        }
                                        objRenbelix.renbelixPublicKey = Convert.ToBase64String(certificateData.GetPublicKey());


                                        // A null signature shows the configured PIN message and
                                        // returns. A non-null signature is stored on objRenbelix
                                        // and then read back for the request.
                                        if (signedHash == null)
                                        {
                                            if (lblProcessingError != null)
                                            {
                                                lblProcessingError.Text = string.Empty;
                                                lblProcessingError.Visible = true;
                                                lblProcessingError.Text = renbeLixEnroll.DisplayProperties[0].LblProcessPinMsg;
                                                MessageBox.Show(renbeLixEnroll.DisplayProperties[0].LblProcessPinMsg);
                                                return;
                                            }
                                        }
                                        else
                                        {

                                            objRenbelix.SignedHash = signedHash;
                                        }
                                    }
                                    else
                                    {
                                        isexception = true;
                                    }
                                }
                                catch (Exception ex)

                                {
                                    // Any signing failure, including a PIN prompt the user
                                    // cancels, lands here. Because the provider is non-null at
                                    // this point, the final branch reports cancellation by the
                                    // user.
                                    isexception = true;
                                    MessageBox.Show("RENBELIX enrol Error" + ex.Message.ToString());
                                }


                                if (!isexception)
                                {

                                    // The validity dates are parsed back from the text boxes that
                                    // SetIssuerDetails filled.
                                    DateTime Fromdt = Convert.ToDateTime(txtFromDate.Text);
                                    DateTime todt = Convert.ToDateTime(txtToDate.Text);
                                    lblProcessingError.Text = "Please wait.......";
                                    lblProcessingError.Visible = true;
                                    TextBox txt = new TextBox();



                                    CertificateData objcertificate = new CertificateData();
                                    //This method is used to populate the certificate distinguished details.
                                    objcertificate = Certificatesubjectdetails(issuer, "Issuer");
                                    objcertificate = Certificatesubjectdetails(owner, "Owner");
                                    txt.Text = objcertificate.RenbelixOwnerState;
                                    string postDataUrl = string.Empty;
                                    if (_appParameters.BaseAddress.Contains("https"))
                                        postDataUrl = _appParameters.BaseAddress.Replace("https:", "http:");
                                    else
                                        postDataUrl = _appParameters.BaseAddress;
                                    // The request is posted to InputFilePath, which this line sets
                                    // to BaseAddress.
                                    _appParameters.InputFilePath = _appParameters.BaseAddress;

                                    // The request combines the two signatures, the public key
                                    // parts and thumbprint, the subject details from
                                    // Certificatesubjectdetails, the owner and issuer names, the
                                    // validity dates, the client addresses and session, and the
                                    // purpose XML.
                                    DigitalSignatureEnroll objSenderStruc = new DigitalSignatureEnroll() { signedHash = objRenbelix.SignedHash, xmlDigitalSignature = outElement, userId = _appParameters.UserID, renbelixSerialNumber = txtCertificateSerialNumber.Text, subject = certificateData.Subject.ToString(), renbelixAlgorithm = certificateData.SignatureAlgorithm.FriendlyName.ToString(), renbelixPublicKey = objcertificate.renbelixPublicKey, renbelixFriendlyName = objcertificate.RenbelixFriendlyName, renbelixOwnerName = txtCertificateIssuedTo.Text, renbelixOwnerOrganization = objcertificate.RenbelixOwnerOrganization, renbelixOwnerOrganizationUnit = objcertificate.RenbelixOwnerOrganizationUnit, renbelixOwnerEmail = objcertificate.RenbelixOwnerEmail, renbelixOwnerLocality = objcertificate.RenbelixOwnerLocality, renbelixOwnerState = objcertificate.RenbelixOwnerState, renbelixOwnerCountry = objcertificate.RenbelixOwnerCountry, renbelixOwnerAddress = objcertificate.RenbelixOwnerAddress, renbelixOwnerDistingusihedName = owner, renbelixIssuerOrganization = objcertificate.RenbelixIssuerOrganization, renbelixIssuerOrganizationUnit = objcertificate.RenbelixIssuerOrganizationUnit, renbelixIssuerCommonName = objcertificate.RenbelixIssuerCommonName, renbelixIssuerEmail = objcertificate.RenbelixIssuerEmail, renbelixIssuerLocality = objcertificate.RenbelixIssuerLocality, renbelixIssuerState = objcertificate.RenbelixIssuerState, renbelixIssuerAddress = objcertificate.RenbelixIssuerAddress, username = _appParameters.UserName, renbelixIssuerDistingusihedName = issuer, renbelixValidFrom = Fromdt, renbelixValidUpto = todt, renbelixRegistrationValidFrom = Fromdt, renbelixRegistrationValidUpto = todt, enrolledBy = _appParameters.UserName, clientIP = _appParameters.ClientIP, fileId = objcertificate.FileId, mACAddress = _appParameters.MACAddress, vPNIP = _appParameters.VPNIP, purposeType = _appParameters.PurposeType, userClientIP = _appParameters.WinClientIP, validFromDate = Convert.ToDateTime(txtFromDate.Text), validToDate = Convert.ToDateTime(txtToDate.Text), sessionID = _appParameters.SessionId, strUserInfo = objcertificate.StrUserInfo, filePath = _appParameters.OutputFilePath, exponent = Exponent, modulus = Modulus, fileName = "", strSignature = outElement.OuterXml.ToString(), strPurposeXML = xmlPurpose.OuterXml.ToString(), Thumbprint=certificateData.Thumbprint.ToString() };


                                    try
                                    {
                                        HttpClient client = new HttpClient();
                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                        string dataOut = js.Serialize(objSenderStruc);
                                        HttpContent payload = new StringContent(dataOut, Encoding.UTF8, "application/json");
                                        try
                                        {

                                            // .Result waits synchronously for the POST, so the
                                            // form does not respond until the server replies or
                                            // the call throws.
                                            HttpResponseMessage response = client.PostAsync(_appParameters.InputFilePath, payload).Result;


                                            // On a success status, the body is deserialized and
                                            // its ResponseStatus is shown in the label and in a
                                            // message box. On any other status, or if the POST
                                            // throws, the server-not-responding message is shown
                                            // and the form closes.
                                            if (response.IsSuccessStatusCode)
                                            {

                                                SignatureApiResponse RespObj = js.Deserialize<SignatureApiResponse>(response.Content.ReadAsStringAsync().Result);
                                                try
                                                {
                                                    if (RespObj.ResponseStatus != string.Empty)
                                                    {
                                                        lblProcessing.Visible = true;
                                                        lblProcessing.Text = RespObj.ResponseStatus;
                                                        MessageBox.Show(RespObj.ResponseStatus);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    MessageBox.Show(ex.Message.ToString());
                                                }
                                            }
                                            else
                                            {
                                                ShowMessage(lblProcessingError, renbeLixEnroll.DisplayProperties[0].LblServerNotRespondingMsg);
                                                Close();
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            ShowMessage(lblProcessingError, renbeLixEnroll.DisplayProperties[0].LblServerNotRespondingMsg);
                                            Close();
                                        }

                                        // Reaching this point, whether after success or after a
                                        // reported server failure, clears _appParameters and
                                        // closes the form. Enrollment therefore runs at most once
                                        // per form instance.
                                        _appParameters = null;
                                        Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        // This catch handles failures while building or
                                        // serializing the request. It also clears _appParameters
                                        // and closes the form.
                                        _appParameters = null;
                                        MessageBox.Show(ex.Message.ToString());
                                        MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxConnectMivivoTeam);
                                        Close();
                                    }

                                }
                                else
                                {

                                    // A null provider means the private key could not be read, so
                                    // the certificate-not-found message is shown. Any other
                                    // failure is reported as cancellation by the user.
                                    if (cspRsaProvider == null)
                                    {

                                        MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxCrtNotFound);
                                    }
                                    else
                                    {

                                        MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxEnrolmntCancelbyUser);
                                    }
                                    Close();
                                }
                            }
                            else
                            {
                                MessageBox.Show("the utility is not valid please download the latest utility!.", "Warning", MessageBoxButtons.OK);
                                Close();
                            }
                        }
                        else
                        {
                            MessageBox.Show(strVal, "Warning", MessageBoxButtons.OK);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // For any unexpected failure, the message and stack trace are shown, followed
                    // by the configured contact message, and the form closes.
                    MessageBox.Show("enrollment Error :" + ex.Message.ToString() + ex.StackTrace.ToString());

                    MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxConnectMivivoTeam);
                    Close();
                }
            }
            else { MessageBox.Show("Error occured. Please contact with MIVIVO Team."); }
            #endregion
        }

        /// <summary>
        /// Clears the grid and adds one row per purpose in list order, which keeps row indexes
        /// aligned with objSelectedPurposes. The enroll handler reads cells 0 and 1 by position,
        /// and the delete handler treats column 2 as the delete button. The ID and Purpose columns
        /// must therefore stay first and second.
        /// </summary>
        private void BindPurposeGrid(List<clsPurpose> objSelectedPurposes, DataGridView dgPurpose)
        {
            dgPurpose.Rows.Clear();
            foreach (clsPurpose objPurpose in objSelectedPurposes)
            {
                int rowNumber = dgPurpose.Rows.Add();
                DataGridViewRow row = dgPurpose.Rows[rowNumber];
                row.Cells["ID"].Value = objPurpose.Value.ToString();
                row.Cells["Purpose"].Value = objPurpose.Text.ToString();
            }
        }

        /// <summary>
        /// Depth-first search that returns the first control named name, testing container itself
        /// before its children. It returns null when nothing matches, and also when an exception is
        /// thrown during the walk.
        /// </summary>
        public Control FindControlRecursive(Control container, string name)
        {
            try
            {
                if (container.Name == name)
                    return container;
                foreach (Control ctrl in container.Controls)
                {
                    Control foundCtrl = FindControlRecursive(ctrl, name);
                    if (foundCtrl != null)
                        return foundCtrl;
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Shows the user type, financial year, full name, login and version in the header labels
        /// and sets their colours and fonts.
        /// </summary>
        private void SetUserDetails(AppParameters appParameters)
        {
            // Labels may only be changed on the thread that created them. A call from another
            // thread, for example an observer notification, is re-sent through Invoke, and that
            // re-sent call does the work.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SetUserDetails(appParameters)));
                return;
            }
            try
            {
                // A null appParameters leaves the labels unchanged.
                if (appParameters != null)
                {
                    try
                    {
                        lblUserType.Text = appParameters.UserType;
                        lblUserType.ForeColor = Color.FromArgb(45, 62, 81);
                        lblUserType.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        // A four-character year N is shown as the range (N-1)-N. For example, 1000
                        // becomes "999-1000"; any other length is shown as it is. A non-numeric
                        // four-character value throws FormatException, which is rethrown and
                        // reported by the outer catch.
                        if (appParameters.FinancialYear.Length == 4)
                            lblFY.Text = (Convert.ToInt32(appParameters.FinancialYear) - 1).ToString() + "-" + appParameters.FinancialYear;
                        else
                            lblFY.Text = appParameters.FinancialYear;
                        lblFY.ForeColor = Color.FromArgb(45, 62, 81);
                        lblFY.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        lblWelcome.Text = appParameters.UserFullName;
                        lblWelcome.ForeColor = Color.FromArgb(45, 62, 81);
                        lblWelcome.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        label10.ForeColor = Color.FromArgb(45, 62, 81);

                        label10.ForeColor = Color.FromArgb(45, 62, 81);
                        label10.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        lblLoginId.Text = appParameters.UserName;
                        lblLoginId.ForeColor = Color.FromArgb(45, 62, 81);
                        lblLoginId.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        // The entry assembly's version string is formatted by GetAssemblyVersion
                        // before it is displayed.
                        lblVersionNumber.Text = GetAssemblyVersion(
                             System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                        lblVersionNumber.ForeColor = Color.FromArgb(45, 62, 81);
                        lblVersionNumber.Font = new Font("Times New roman", 10F, FontStyle.Bold);

                        label10.ForeColor = Color.FromArgb(45, 62, 81);
                        label11.ForeColor = Color.FromArgb(45, 62, 81);
                        label12.ForeColor = Color.FromArgb(45, 62, 81);
                        label13.ForeColor = Color.FromArgb(45, 62, 81);
                        label14.ForeColor = Color.FromArgb(45, 62, 81);
                    }
                    catch (Exception)
                    {
                        // Rethrowing hands the error to the outer catch, which reports it as a
                        // binding issue without closing the form.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("User Details Binding issue : " + ex.Message);
            }
        }
    }
}
