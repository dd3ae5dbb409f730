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
        private void SetIssuerDetails(X509Certificate2 certtificateData, TextBox txtOwnerOrganizationUnit,
         TextBox txtCertificateIssuingCompany, TextBox txtOwnerOrganization, TextBox txtFromDate,
         TextBox txtToDate, TextBox txtCertificateIssuedTo, TextBox txtCertificateSerialNumber)
        {
            string sKey = Convert.ToBase64String(certtificateData.GetPublicKey());
            string publickeystr = certtificateData.GetPublicKeyString();
            // populate RENBELIX public key

            objRenbelix.renbelixPublicKey = Convert.ToBase64String(certtificateData.GetPublicKey());




            RSACryptoServiceProvider publicKeyData = (RSACryptoServiceProvider)certtificateData.PublicKey.Key;
            RSACryptoServiceProvider publicKey1 = new RSACryptoServiceProvider();
            RSACryptoServiceProvider RSAKEY = (RSACryptoServiceProvider)certtificateData.PublicKey.Key;
            txtOwnerOrganizationUnit.Text = string.Empty;
            txtCertificateIssuingCompany.Text = string.Empty;
            txtOwnerOrganization.Text = string.Empty;
            txtFromDate.Text = string.Empty;
            txtToDate.Text = string.Empty;
            txtCertificateIssuedTo.Text = string.Empty;
            txtCertificateSerialNumber.Text = string.Empty;
            owner = certtificateData.Subject;
            issuer = certtificateData.Issuer;





            string[] array1Issuer = issuer.Split(',');
            string[] array1Owner = owner.Split(',');

            txtFromDate.Text = certtificateData.NotBefore.ToString();
            txtToDate.Text = certtificateData.NotAfter.ToString();
            txtCertificateSerialNumber.Text = certtificateData.SerialNumber.ToString();





            foreach (string value in array1Owner)
            {
                string[] array2Owner = value.Split('=');
                string[] array3Owner = value.Split('-');
                if (array3Owner.Length > 1 && (array3Owner[0].ToString().Trim().ToLower() == "cid" || array3Owner[0].ToString().Trim().ToLower() == "ecid"))
                {
                    if (txtOwnerOrganizationUnit.Text != string.Empty)
                        txtOwnerOrganizationUnit.Text = txtOwnerOrganizationUnit.Text + "," + array3Owner[0].ToString() + " - " + array3Owner[1].ToString();
                    else
                        txtOwnerOrganizationUnit.Text = array3Owner[0].ToString() + ", " + array3Owner[1].ToString();
                }
                else
                {
                    if (array2Owner[0].ToUpper().Trim().ToLower() == "cn")
                    {
                        txtCertificateIssuedTo.Text = array2Owner[1].ToString();
                    }
                    else if (array2Owner[0].Trim().ToUpper() == "O")
                    {
                        txtOwnerOrganization.Text = array2Owner[1].ToString();
                    }
                    else if (array2Owner[0].Trim().ToUpper() == "OU")
                    {
                        if (txtOwnerOrganizationUnit.Text != string.Empty)
                        {
                            txtOwnerOrganizationUnit.Text = txtOwnerOrganizationUnit.Text + " - " + array2Owner[1].ToString();
                        }
                        else
                        {
                            txtOwnerOrganizationUnit.Text = array2Owner[1].ToString();
                        }
                    }
                }
            }
            foreach (string value in array1Issuer)
            {
                string[] array2Issuer = value.Split('=');

                if (array2Issuer[0].Trim().ToUpper() == "O")
                {
                    txtCertificateIssuingCompany.Text = array2Issuer[1].ToString();
                    break;
                }
            }
        }


        private void BindCertificateDropdown(ComboBox cmbBox)
        {
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificates = store.Certificates;
                ComboboxItem objItem = new ComboboxItem();
                cmbBox.Items.Clear();
                for (int i = 0; i < certificates.Count; i++)
                {
                    try
                    {
                        if (((RSACryptoServiceProvider)certificates[i].PrivateKey).CspKeyContainerInfo.Removable)
                        {
                            string subject = certificates[i].Subject;
                            string[] array1 = subject.Split(',');
                            var array1Str = string.Empty;
                            if (HasKeyUsage(certificates[i], X509KeyUsageFlags.DigitalSignature))
                            {
                                foreach (string value in array1)
                                {
                                    string[] array2 = value.Split('=');
                                    if (array2[0].Trim().ToLower() == "cn")
                                    {
                                        array1Str = array2[1].ToString() + " [ " + certificates[i].SerialNumber+ " ]";
                                        objItem.ID = i;
                                        objItem.Text = array1Str;
                                    }
                                    else if (array2[0].Trim().ToLower() == "cid" || array2[0].Trim().ToLower() == "ecid")
                                    {
                                        array1Str = array1Str + " - " + array2[1].ToString();
                                        objItem.ID = i;
                                        objItem.Text = array1Str;
                                    }
                                }
                                objItem.ID = i;
                                objItem.Text = array1Str;
                                cmbBox.Items.Add(objItem.Text);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                cmbBox.Items.Insert(0, "Select certificate");
                cmbBox.SelectedIndex = 0;
            }
            catch
            {
            }
        }



        private void BtnAddPurpose_Click(object sender, EventArgs e)
        {
            try
            {
                Control cmbPurpose = FindControlRecursive(tabDigitalFileInfo, "ddlPurpose");
                ComboBox cmbAllPurpose = cmbPurpose as ComboBox;
                if (cmbAllPurpose != null)
                {
                    string PurposeName = cmbAllPurpose.Text;
                    int PurposeID = Convert.ToInt32(cmbAllPurpose.SelectedValue);
                    bool isdataExist = false;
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


        private void DgPurpose_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.RowIndex >= 0)
            {
                if (MessageBox.Show("Do you want to Delete the Record?", "Deletion Confimation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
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
            Control lblProcessing = FindControlRecursive(tabDigitalFileInfo, "lblProcessing1");

            Label lblProcessingError = lblProcessing as Label;
            #region enrolment code
            if (renbeLixEnroll != null)
            {


                try
                {
                    //Get the user name
                    Control cmbCtrl = FindControlRecursive(tabDigitalFileInfo, "txtCertificateIssuedTo");

                    TextBox txtCertificateIssuedTo = cmbCtrl as TextBox;
                    byte[] signedHash = null;
                    XmlDocument xmlPurpose = new XmlDocument();


                    var dcSigner = GetCertificateX509();
                    if (dcSigner != null)
                    {
                        string strVal = string.Empty;
                        bool IsPfmsssu = false;
                        IsValidRootCertificate(dcSigner, out strVal, out IsPfmsssu, renbeLixEnroll);
                        if (IsPfmsssu && strVal == "")
                        {
                            var validUtility = ValidateUtility();
                            if (validUtility)
                            {
                                Control ctrlFromDate = FindControlRecursive(tabDigitalFileInfo, "txtFromDate");
                                TextBox textTMLFrom = ctrlFromDate as TextBox;
                                if (textTMLFrom != null)
                                {
                                    if (string.IsNullOrEmpty(textTMLFrom.Text))
                                    {
                                        MessageBox.Show("Certificate Valid From Required.");
                                        return;
                                    }
                                }
                                Control ctrlToDate = FindControlRecursive(tabDigitalFileInfo, "txtToDate");
                                TextBox textTMLTo = ctrlToDate as TextBox;
                                if (textTMLTo != null)
                                {
                                    if (string.IsNullOrEmpty(textTMLTo.Text))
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







                                XmlElement outElement = null;
                                byte[] hash = null;




                                var objXstore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                                objXstore.Open(OpenFlags.OpenExistingOnly);
                                var objcolections = objXstore.Certificates;
                                X509Certificate2 certtificateData = new X509Certificate2();
                                X509Certificate2 scerttificateData = new X509Certificate2();
                                X509Certificate2 useSelectedCertificate = this.useSelectedCertificate;
                                certtificateData = useSelectedCertificate;




                                string snormalize_X509_NAME_get_text_by_NID = certtificateData.Subject;
                                List<X509KeyUsageExtension> Usages = certtificateData.Extensions.OfType<X509KeyUsageExtension>().ToList();
                                CspParameters cspRsaProvider = null;
                                bool isexception = false;
                                byte[] Exponent = null;
                                byte[] Modulus = null;


                                try
                                {

                                    try
                                    {
                                        cspRsaProvider = new CspParameters(1, ((RSACryptoServiceProvider)certtificateData.PrivateKey).CspKeyContainerInfo.ProviderName);

                                    }
                                    catch

                                    {
                                        cspRsaProvider = null;
                                    }
                                    if (cspRsaProvider != null)
                                    {
                                        cspRsaProvider.Flags = CspProviderFlags.UseDefaultKeyContainer;
                                        cspRsaProvider.KeyNumber = (int)KeyNumber.Exchange;


                                        var macAdress = GetLocalIPAddress();
                                        _appParameters.MACAddress = macAdress.Item3;
                                        _appParameters.ClientIP = macAdress.Item1;
                                        _appParameters.VPNIP = macAdress.Item2;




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
                                        sb.AppendLine("EnrollmentDate" + " ^ " + DateTime.Now.ToString("dd/MM/yyyyHH:mm tt"));
                                        sb.AppendLine("#");
                                        sb.AppendLine("MacAddress" + " ^ " + _appParameters.MACAddress);
                                        sb.AppendLine("#");
                                        sb.AppendLine("IPAddress" + " ^ " + _appParameters.ClientIP);
                                        sb.AppendLine("#");
                                        sb.AppendLine("VPNIP" + " ^ " + _appParameters.VPNIP);
                                        sb.AppendLine("#");
                                        sb.AppendLine("ValidFrom" + " ^ " + textTMLFrom.Text);
                                        sb.AppendLine("#");
                                        sb.AppendLine("ValidTo" + " ^ " + textTMLTo.Text);
                                        sb.AppendLine("#");
                                        sb.AppendLine("PublicKey" + " ^ " + Convert.ToBase64String(certtificateData.GetPublicKey()));
                                        sb.AppendLine("#");

                                        objRenbelix.StrUserInfo = sb.ToString();
                                        string[] strarray = sb.ToString().Split('#');
                                        XElement Root = new XElement("Root");
                                        XElement UserInfo = new XElement("UserInfo");
                                        string[] strNewArray = new string[strarray.Length - 1];
                                        Array.Copy(strarray, 0, strNewArray, 0, strNewArray.Length);

                                        foreach (string str in strNewArray)
                                        {
                                            if (str != string.Empty)
                                            {
                                                string[] str1 = str.Split('^');
                                                string elevalue = str1[0].ToString().Trim();
                                                string elevalue1 = str1[1].ToString().Trim();
                                                XElement UserInfoele = new XElement(elevalue, elevalue1);
                                                UserInfo.Add(UserInfoele);
                                            }
                                        }


                                        Root.Add(UserInfo);
                                        XDocument xd = new XDocument();
                                        xd.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                                        xd.Document.Add(Root);
                                        var rsa = (RSACryptoServiceProvider)certtificateData.PrivateKey;
                                        RSAParameters parameters = rsa.ExportParameters(false);
                                        Exponent = parameters.Exponent;
                                        Modulus = parameters.Modulus;
                                        XmlDocument xdcment = new XmlDocument();
                                        XmlDocument xd1 = xd.ToXmlDocument();


                                        SignedXml signedXml = new SignedXml(xd1);
                                        signedXml.SigningKey = rsa;
                                        Reference reference = new Reference();
                                        reference.Uri = "";
                                        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                                        reference.AddTransform(env);
                                        signedXml.AddReference(reference);
                                        signedXml.ComputeSignature();
                                        XmlElement xmlDigitalSignature = signedXml.GetXml();
                                        XmlNodeList nl = xmlDigitalSignature.GetElementsByTagName("Signature");
                                        outElement = signedXml.GetXml();
                                        objRenbelix.XmlSignature = outElement.OuterXml.ToString();

                                        byte[] data3 = Encoding.ASCII.GetBytes(RENBELIX.Application.Encryption.SHAEncrypt.StringData(xd));
                                        try
                                        {
                                            using (SHA512 shA = SHA512.Create())
                                                hash = shA.ComputeHash(data3);
                                            signedHash = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA512"));
                                        }
                                        catch
                                        {
                                            using (SHA256 shA = SHA256.Create())
                                                hash = shA.ComputeHash(data3);
                                            signedHash = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"));
                                        }
                                        objRenbelix.renbelixPublicKey = Convert.ToBase64String(certtificateData.GetPublicKey());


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
                                    isexception = true;
                                    MessageBox.Show("RENBELIX enrol Error" + ex.Message.ToString());
                                }


                                if (!isexception)
                                {

                                    DateTime Fromdt = Convert.ToDateTime(textTMLFrom.Text);
                                    DateTime todt = Convert.ToDateTime(textTMLTo.Text);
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
                                    _appParameters.InputFilePath = _appParameters.BaseAddress;

                                    DigitalSignatureEnroll objSenderStruc = new DigitalSignatureEnroll() { signedHash = objRenbelix.SignedHash, xmlDigitalSignature = outElement, userId = _appParameters.UserID, renbelixSerialNumber = txtCertificateSerialNumber.Text, subject = certtificateData.Subject.ToString(), renbelixAlgorithm = certtificateData.SignatureAlgorithm.FriendlyName.ToString(), renbelixPublicKey = objcertificate.renbelixPublicKey, renbelixFriendlyName = objcertificate.RenbelixFriendlyName, renbelixOwnerName = txtCertificateIssuedTo.Text, renbelixOwnerOrganization = objcertificate.RenbelixOwnerOrganization, renbelixOwnerOrganizationUnit = objcertificate.RenbelixOwnerOrganizationUnit, renbelixOwnerEmail = objcertificate.RenbelixOwnerEmail, renbelixOwnerLocality = objcertificate.RenbelixOwnerLocality, renbelixOwnerState = objcertificate.RenbelixOwnerState, renbelixOwnerCountry = objcertificate.RenbelixOwnerCountry, renbelixOwnerAddress = objcertificate.RenbelixOwnerAddress, renbelixOwnerDistingusihedName = owner, renbelixIssuerOrganization = objcertificate.RenbelixIssuerOrganization, renbelixIssuerOrganizationUnit = objcertificate.RenbelixIssuerOrganizationUnit, renbelixIssuerCommonName = objcertificate.RenbelixIssuerCommonName, renbelixIssuerEmail = objcertificate.RenbelixIssuerEmail, renbelixIssuerLocality = objcertificate.RenbelixIssuerLocality, renbelixIssuerState = objcertificate.RenbelixIssuerState, renbelixIssuerAddress = objcertificate.RenbelixIssuerAddress, username = _appParameters.UserName, renbelixIssuerDistingusihedName = issuer, renbelixValidFrom = Fromdt, renbelixValidUpto = todt, renbelixRegistrationValidFrom = Fromdt, renbelixRegistrationValidUpto = todt, enrolledBy = _appParameters.UserName, clientIP = _appParameters.ClientIP, fileId = objcertificate.FileId, mACAddress = _appParameters.MACAddress, vPNIP = _appParameters.VPNIP, purposeType = _appParameters.PurposeType, userClientIP = _appParameters.WinClientIP, validFromDate = Convert.ToDateTime(textTMLFrom.Text), validToDate = Convert.ToDateTime(textTMLTo.Text), sessionID = _appParameters.SessionId, strUserInfo = objcertificate.StrUserInfo, filePath = _appParameters.OutputFilePath, exponent = Exponent, modulus = Modulus, fileName = "", strSignature = outElement.OuterXml.ToString(), strPurposeXML = xmlPurpose.OuterXml.ToString(), Thumbprint=certtificateData.Thumbprint.ToString() };


                                    try
                                    {
                                        HttpClient client = new HttpClient();
                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                        string dataOut = js.Serialize(objSenderStruc);
                                        HttpContent payload = new StringContent(dataOut, Encoding.UTF8, "application/json");
                                        try
                                        {

                                            HttpResponseMessage response1 = client.PostAsync(_appParameters.InputFilePath, payload).Result;


                                            if (response1.IsSuccessStatusCode)
                                            {

                                                SignatureApiResponse RespObj = js.Deserialize<SignatureApiResponse>(response1.Content.ReadAsStringAsync().Result);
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

                                        _appParameters = null;
                                        Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        _appParameters = null;
                                        MessageBox.Show(ex.Message.ToString());
                                        MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxConnectMivivoTeam);
                                        Close();
                                    }

                                }
                                else
                                {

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
                    MessageBox.Show("enrollment Error :" + ex.Message.ToString() + ex.StackTrace.ToString());

                    MessageBox.Show(renbeLixEnroll.DisplayProperties[0].MsgboxConnectMivivoTeam);
                    Close();
                }
            }
            else { MessageBox.Show("Error occured. Please contact with MIVIVO Team."); }
            #endregion
        }

        private void BindPurposeGrid(List<clsPurpose> objSelectedPurposes, DataGridView dgPurpose)
        {
            dgPurpose.Rows.Clear();
            foreach (clsPurpose objPurpose in objSelectedPurposes)
            {
                int rowNumber = dgPurpose.Rows.Add();
                DataGridViewRow data = dgPurpose.Rows[rowNumber];
                data.Cells["ID"].Value = objPurpose.Value.ToString();
                data.Cells["Purpose"].Value = objPurpose.Text.ToString();
            }
        }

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

        private void SetUserDetails(AppParameters odata)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SetUserDetails(odata)));
                return;
            }
            try
            {
                if (odata != null)
                {
                    try
                    {
                        lblUserType.Text = odata.UserType;
                        lblUserType.ForeColor = Color.FromArgb(45, 62, 81);
                        lblUserType.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        if (odata.FinancialYear.Length == 4)
                            lblFY.Text = (Convert.ToInt32(odata.FinancialYear) - 1).ToString() + "-" + odata.FinancialYear;
                        else
                            lblFY.Text = odata.FinancialYear;
                        lblFY.ForeColor = Color.FromArgb(45, 62, 81);
                        lblFY.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        lblWelcome.Text = odata.UserFullName;
                        lblWelcome.ForeColor = Color.FromArgb(45, 62, 81);
                        lblWelcome.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        label10.ForeColor = Color.FromArgb(45, 62, 81);

                        label10.ForeColor = Color.FromArgb(45, 62, 81);
                        label10.Font = new Font("Times New roman", 10F, FontStyle.Bold);
                        lblLoginId.Text = odata.UserName;
                        lblLoginId.ForeColor = Color.FromArgb(45, 62, 81);
                        lblLoginId.Font = new Font("Times New roman", 10F, FontStyle.Bold);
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
                        throw;
                    }
                }
            }
            catch (Exception ex1)
            {
                MessageBox.Show("User Details Binding issue : " + ex1.Message);
            }
        }
    }
}
