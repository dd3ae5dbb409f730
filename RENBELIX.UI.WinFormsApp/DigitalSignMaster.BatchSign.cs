/*
 * Runs the batch signing job when the user clicks the button on the batch screen. It checks the
 * utility version, the screen fields and the token, then fetches the file to sign from the server
 * and checks it against the hash sent with the job. It then signs the file with the token's
 * certificate and posts the signed XML, with the job's details, to the job's OutputFilePath. There
 * are two routes. When the signed destination folder and file name are both set,
 * SHAEncrypt.CommonXMLSignedFile signs the whole file after an exact hash match. Otherwise
 * GetSignData appends a signature after a hash match that leaves existing signatures out. Both
 * routes and the upload read the shared _appParameters field, which the upload and the outer
 * handler clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;
using RENBELIX.Application.Encryption;
using RENBELIX.Application.Model;
using RENBELIXUtility = RENBELIX.Application.Model.RENBELIXUtility;
using Newtonsoft.Json;
using WebBrowser = System.Windows.Forms.WebBrowser;
using Label = System.Windows.Forms.Label;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;

namespace RENBELIX.UI.WinFormsApp
{ 
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Each gate shows its own message and ends the click. The gates run in this order: the
        /// version, the serial, owner and batch boxes, the serial reported by
        /// GetCertificateDetailsRunTime, then LoadCertificate and VerifyPin. After that the button
        /// is disabled and the network work begins. Fatal results close the form. A thrown
        /// exception inside the fetch, the serialization or the upload shows a message and leaves
        /// the form open with the button disabled. The outer catch re-enables the button but then
        /// closes the form.
        /// </summary>
        private void BtnDigitalSign_Click(object sender, EventArgs e)
        {

            // strPreMessage holds what GetCertificateDetailsRunTime returns and is also appended
            // to the initialization error text.
            string strPreMessage = string.Empty;
            string strMessage = string.Empty;
            // These names come from ConstructorDigitalSign. Later steps use lblProcessing and
            // btnDigitalSign without a null check, so the click relies on that screen existing.
            Label lblProcessing = FindControlRecursive(tabDigitalFileInfo, "lblProcessing2") as Label;
            Button btnDigitalSign = FindControlRecursive(tabDigitalFileInfo, "btnDigitalSign") as Button;
            try
            {
                // A false result has already shown its warning, and nothing more happens. After a
                // finished job _appParameters is null, so a second click stops here.
                if (ValidateUtility())
                {
                    TextBox txtSrNo = FindControlRecursive(tabDigitalFileInfo, "txtSrNo") as TextBox;
                    // A missing box skips its check; only an empty box stops the click.
                    if (txtSrNo != null)
                    {
                        if (string.IsNullOrEmpty(txtSrNo.Text))
                        { 
                            ShowMessage(lblProcessing, "RENBELIX Serial Number Required.");
                            return;
                        } 
                    }
                    TextBox txtOwnerName = FindControlRecursive(tabDigitalFileInfo, "txtRENBELIXOwnerName") as TextBox;
                    if (txtOwnerName != null)
                    {
                        if (string.IsNullOrEmpty(txtOwnerName.Text))
                        { 
                            ShowMessage(lblProcessing, "RENBELIX Owner Name Required.");
                            return;
                        } 
                    }
                    // The batch box is required only when the job itself carries a batch number.
                    if(_appParameters.BatchNumber != "" && _appParameters.BatchNumber != null)
                    {
                        TextBox txtBatchNO = FindControlRecursive(tabDigitalFileInfo, "txtBatchNo") as TextBox;
                        if (txtBatchNO != null)
                        {
                            if (string.IsNullOrEmpty(txtBatchNO.Text))
                            {
                                ShowMessage(lblProcessing, "Batch Number Required.");
                                return;
                            }
                        }
                    }
                    // The label is shown before the token steps, which can block while the PIN
                    // prompt is open.
                    lblProcessing.Text = "Please wait.......";
                    lblProcessing.Visible = true;  
                    // This placeholder certificate is replaced by LoadCertificate's result before
                    // any use.
                    var certificate = new X509Certificate2();
                    string insertedRENBELIXSerialNumber;
                    // The returned text is treated as the serial reported for the inserted token.
                    // Empty text, or text containing "Error", goes to the else branch below, where
                    // insertedRENBELIXSerialNumber chooses the message.
                    strPreMessage = GetCertificateDetailsRunTime(_appParameters.CertSerialNumber, out insertedRENBELIXSerialNumber);
                    if (strPreMessage != string.Empty && strPreMessage != "" && !(strPreMessage.Contains("Error")))
                    {
                        // The expected serial is trimmed and must equal the returned text exactly,
                        // case included, whereas LoadCertificate below ignores case.
                        if (_appParameters.CertSerialNumber.Trim() == strPreMessage)
                        {
                            var certResult = LoadCertificate(_appParameters.CertSerialNumber);
                            // Item1 is IsCertLoad and Item3 is the certificate.
                            if (certResult.Item1)
                            {
                                try
                                {
                                    certificate = certResult.Item3;
                                    // Item1 is IsVerifyPin and Item2 is the error text.
                                    var pinResult = VerifyPin(certificate);
                                    try
                                    {
                                        if (pinResult.Item1)
                                        {
                                            // The button is disabled before any network call, so a
                                            // second click cannot start a second upload; only the
                                            // outer catch enables it again.
                                            btnDigitalSign.Enabled = false;
                                            byte[] xmlBytes = null;
                                            string content = string.Empty;
                                            string fileData = string.Empty;
                                            // One client serves both the fetch and the upload, and
                                            // each call blocks the UI thread through .Result.
                                            HttpClient httpClient = new HttpClient();

                                            string[] splitString = null;
                                            #region "RENBELIX Sign Variable Digital India"
                                            byte[] exponent = null;
                                            byte[] modulus = null;
                                            byte[] pubKeyBytes = null;
                                            byte[] Hash = null;
                                            byte[] BitSignedData = null;
                                            string strDigitalSignature = string.Empty;
                                            string StrXmlSignNode = string.Empty;
                                            #endregion

                                            string _signedPdfName = string.Empty;

                                            string _signedPdfFolder = string.Empty;

                                            string _specialSanction = string.Empty;

                                            int BatchID = 0;
                                            int StatusID = 0;
                                            int _FileID = 0;

                                            int _FinancialYear = 0;
                                            bool _bIsESanction = false;
                                            bool _bIsObjectStorage = false;
                                            string _ObjectFileName = string.Empty;

                                            string _ObjectFolderName = string.Empty;

                                            string _ProcedureName = string.Empty;
                                            List<ProcedureParam> _procedureParam = null;

                                            // A supplied SampleXML is split on '/' and read as
                                            // folder first, file second.
                                            if (null != _appParameters.SampleXML && _appParameters.SampleXML != "")
                                            {
                                                splitString = _appParameters.SampleXML.Split('/');
                                            }
                                            else
                                            {
                                                splitString = new string[2];
                                                // Otherwise the path is built as FileName/FolderName
                                                // and written back to SampleXML. For FileName
                                                // "bill.xml" and FolderName "Bills/B7", the split
                                                // gives three parts, so the folder becomes
                                                // "Bills\B7" and the file "bill.xml". With a
                                                // single-part folder, the two parts are simply
                                                // swapped. Any parts after the third are dropped.
                                                _appParameters.SampleXML = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].FileName + "/" + _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].FolderName;
                                                string[] split = _appParameters.SampleXML.Split('/');
                                                if(split!= null && split.Length>0)
                                                {
                                                    if (split.Count() > 2)
                                                    {
                                                        splitString[0] = split[1] + "\\" + split[2];
                                                        splitString[1] = split[0];
                                                    }
                                                    else
                                                    {
                                                        splitString[0] = split[1];
                                                        splitString[1] = split[0];
                                                    }

                                                    // A folder name containing PDDSCFiles replaces the
                                                    // built folder with FolderName as given, slashes
                                                    // included.
                                                    if(Convert.ToString(_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].FolderName).Contains("PDDSCFiles"))
                                                    {
                                                        splitString[0] = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].FolderName;
                                                    }
                                                }

                                            }
                                            #region "Digital Signature"
                                            _FinancialYear = 0;
                                            // Only the number after the first dash is kept, so
                                            // "7-8" gives 8; a value without a dash must be a
                                            // whole number. A non-numeric or null value throws
                                            // into the catch that follows the PIN branch, which
                                            // leaves the form open.
                                            if (_appParameters.FinancialYear.Contains("-"))
                                            {
                                                _FinancialYear = Convert.ToInt32(_appParameters.FinancialYear.Split('-')[1].ToString());
                                            }
                                            else
                                            {
                                                _FinancialYear = Convert.ToInt32(_appParameters.FinancialYear);
                                            }
                                            _bIsESanction = false;
                                            _bIsObjectStorage = false;
                                            _ObjectFileName = string.Empty;
                                            _ObjectFolderName = string.Empty;


                                            _ProcedureName = string.Empty;

                                            // These flags and names come only from the first
                                            // display record and the first user-detail record.
                                            _ProcedureName = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].ProcedureName;
                                            _bIsESanction = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].IsESanction;

                                            _bIsObjectStorage = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].IsObjectStorage;

                                            // The object storage names stay empty unless the user
                                            // details carry non-empty values.
                                            if (_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFileName != "" && _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFileName != null)
                                            {
                                                _ObjectFileName = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFileName;
                                            }

                                            if (_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFolderName != "" && _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFolderName != null)
                                            {
                                                _ObjectFolderName = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].ObjectFolderName;
                                            }

                                            // When both signed-destination fields are set, this
                                            // route fetches a file and signs it whole. If either
                                            // field is missing, the route below fetches a file
                                            // that may already carry signatures and appends one
                                            // more.
                                            if (_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != null && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != null)
                                            {
                                                try
                                                {
                                                    string GetSignedXMLApi = string.Empty;
                                                    JavaScriptSerializer js = new JavaScriptSerializer();
                                                    // The limit is raised so that large base64 payloads
                                                    // can be serialized.
                                                    js.MaxJsonLength = 999999999;

                                                    // GetbytexmlApi is used when present, otherwise
                                                    // InternalApiBaseAdd; if the chosen one contains
                                                    // "TSASign", a fixed endpoint is used instead. A
                                                    // null InternalApiBaseAdd in the fallback throws
                                                    // into the catch below.
                                                    if (_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].GetbytexmlApi != null)
                                                    {
                                                        if (_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].GetbytexmlApi.ToString().Contains("TSASign"))
                                                        {
                                                            GetSignedXMLApi = "https://portal.example/RenbelixWinApi/api/TSASign/GetXMLbyte";
                                                        }
                                                        else
                                                        {
                                                            GetSignedXMLApi = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].GetbytexmlApi.ToString();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].InternalApiBaseAdd.ToString().Contains("TSASign"))
                                                        {
                                                            GetSignedXMLApi = "https://portal.example/RenbelixWinApi/api/TSASign/GetXMLbyte";
                                                        }
                                                        else
                                                        {
                                                            GetSignedXMLApi = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].InternalApiBaseAdd.ToString();
                                                        }
                                                    }

                                                    // The fetch names the file by folder, file and the
                                                    // user details' session ID.
                                                    DigitalData values = new DigitalData
                                                    {
                                                        folderName = splitString[0],
                                                        fileName = splitString[1],
                                                        sessionID = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].SessionID
                                                    };
                                                    string inputJson = js.Serialize(values);
                                                    HttpContent inputContent = new StringContent(inputJson, Encoding.UTF8, "application/json");
                                                    // A failed status skips the signing and leaves
                                                    // xmlBytes null; the check further down turns that
                                                    // into a message and a closed form.
                                                    HttpResponseMessage xmlResponse = httpClient.PostAsync(GetSignedXMLApi, inputContent).Result;

                                                    if (xmlResponse.IsSuccessStatusCode)
                                                    {
                                                        string responseStringSigned = xmlResponse.Content.ReadAsStringAsync().Result;

                                                        // Here the reply is read with Json.NET into
                                                        // GetXMLbyteData.
                                                        RENBELIXUtility.GetXMLbyteData GetSignedXML = JsonConvert.DeserializeObject<RENBELIXUtility.GetXMLbyteData>(responseStringSigned);
                                                        js.MaxJsonLength = 999999999;

                                                        // Invalid base64 throws into the catch below.
                                                        xmlBytes = Convert.FromBase64String(GetSignedXML.base64XMLbyte);
                                                        string strDatasigned = Encoding.UTF8.GetString(xmlBytes);
                                                        // Empty content is not signed; xmlBytes is then
                                                        // empty, and the later length check closes the form.
                                                        if (strDatasigned != string.Empty && strDatasigned.Length > 0)
                                                        {
                                                            XmlDocument xmlDoc = new XmlDocument();
                                                            xmlDoc.LoadXml(strDatasigned);
                                                            // The hash is taken over the reparsed document's
                                                            // OuterXml, so the check passes only if XmlDocument
                                                            // writes the text back exactly as it was when Hash5
                                                            // was computed.
                                                            if (CustomClass.IsHashVerify(xmlDoc, _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].Hash5))
                                                            {
                                                                // content carries the signed XML as base64 of its
                                                                // UTF-8 bytes, and this is how the signed file
                                                                // reaches the upload.
                                                                string strSignedXml = SHAEncrypt.CommonXMLSignedFile(certificate, strDatasigned);
                                                                content = Convert.ToBase64String(Encoding.UTF8.GetBytes(strSignedXml));

                                                            }
                                                            else
                                                            {
                                                                MessageBox.Show("Payment File Modified. Can Not Apply Digital Signature.", "warning!", MessageBoxButtons.OK);

                                                                // A mismatch closes the form before anything is
                                                                // uploaded.
                                                                this.Close();
                                                                return;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    MessageBox.Show("Error :" + ex.Message.ToString() + "Inner Exception :" + ex.Message.ToString());
                                                    return;
                                                }
                                            }
                                            else
                                            {

                                                try
                                                {
                                                    JavaScriptSerializer js = new JavaScriptSerializer();
                                                    js.MaxJsonLength = 999999999;
                                                    string GetXMLForSignApi = string.Empty;
                                                    // The fetch endpoint depends on whether the user
                                                    // details' OutputFilePath contains the main portal's
                                                    // address; any other value, including null, selects
                                                    // the training endpoint.
                                                    if (Convert.ToString(_appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].OutputFilePath).Contains("https://portal.example"))
                                                    {
                                                        GetXMLForSignApi = "https://portal.example/RenbelixWinApi/api/RENBELIXEnroll/GetSignXMLbyte";
                                                    }
                                                    else
                                                    {
                                                        GetXMLForSignApi = "https://training.portal.example/DSCWINAPI/api/RENBELIXEnroll/GetSignXMLbyte";
                                                    }
                                                    // The request has the same shape as in the other
                                                    // route.
                                                    DigitalData values = new DigitalData
                                                    {
                                                        folderName = splitString[0],
                                                        fileName = splitString[1],
                                                        sessionID = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].SessionID
                                                    };
                                                    string inputJson = js.Serialize(values);
                                                    HttpContent inputContent = new StringContent(inputJson, Encoding.UTF8, "application/json");
                                                    HttpResponseMessage xmlResponse = httpClient.PostAsync(GetXMLForSignApi, inputContent).Result;
                                                    // Unlike the other route, a failed status closes the
                                                    // form straight away.
                                                    if (xmlResponse.IsSuccessStatusCode)
                                                    {
                                                        string responseString = xmlResponse.Content.ReadAsStringAsync().Result;

                                                        // The reply is read into GetSignXMLbyteData, a
                                                        // different type from the other route's.
                                                        RENBELIXUtility.GetSignXMLbyteData GetSignedXMLData = JsonConvert.DeserializeObject<RENBELIXUtility.GetSignXMLbyteData>(responseString);
                                                        xmlBytes = Convert.FromBase64String(GetSignedXMLData.base64XMLbyte);
                                                        string strDatasigned = Encoding.UTF8.GetString(xmlBytes);
                                                        if (strDatasigned != string.Empty && strDatasigned.Length > 0)
                                                        {
                                                            XmlDocument xmlDoc = new XmlDocument();
                                                            xmlDoc.LoadXml(strDatasigned);
                                                            // Existing signatures are left out of the hash, so
                                                            // Hash5 must be the hash of the file without them.
                                                            if (CustomClass.IsSignHashVerify(xmlDoc, _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].Hash5))
                                                            {
                                                                // GetSignData returns the document with the new
                                                                // signature as text; content holds its UTF-8 bytes
                                                                // as base64.
                                                                string strSignData = GetSignData(certificate, strDatasigned);
                                                                content = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strSignData));

                                                            }
                                                            else
                                                            {
                                                                MessageBox.Show("File Modified. Can Not Apply Digital Signature.", "warning!", MessageBoxButtons.OK);

                                                                this.Close();
                                                                return;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Empty content ends the job here, since this route
                                                            // has no later length check.
                                                            MessageBox.Show("File is not available for digital signature.", "warning!", MessageBoxButtons.OK);

                                                            this.Close();
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show("File is not available or API not get file path.", "warning!", MessageBoxButtons.OK);

                                                        this.Close();
                                                        return;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Errors that GetSignData rethrows arrive here after
                                                    // its own message box, so the user sees two
                                                    // messages.
                                                    MessageBox.Show("Error :" + ex.Message.ToString() + "Inner Exception :" + ex.InnerException?.ToString());
                                                    return;
                                                }
                                            }
                                            #endregion

                                            #region "Digital Signature details"
                                            // The IDs default to 0 when absent; a non-numeric
                                            // value throws into the catch that follows the PIN
                                            // branch.
                                            BatchID = 0;
                                            StatusID = 0;
                                            _FileID = 0;
                                            if (_appParameters.BatchID != null && _appParameters.BatchID != "")
                                            {
                                                BatchID = Convert.ToInt32(_appParameters.BatchID);
                                            }
                                            if (_appParameters.StatusID != null && _appParameters.StatusID != "")
                                            {
                                                StatusID = Convert.ToInt32(_appParameters.StatusID);
                                            }
                                            if (_appParameters.FileID != null && _appParameters.FileID != "")
                                            {
                                                _FileID = Convert.ToInt32(_appParameters.FileID);
                                            }

                                            // The parameters are passed on only when the list has
                                            // entries, otherwise null is sent; a null list throws
                                            // into that same catch.
                                            if (_appParameters.renbelixBatchData.procedureParam.Count > 0)
                                            {
                                                _procedureParam = _appParameters.renbelixBatchData.procedureParam;
                                            }

                                            // The destination folder, file name and sanction type
                                            // are forwarded as given, or as empty strings when
                                            // missing.
                                            if (_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != null)
                                            {
                                                _signedPdfFolder = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder;

                                            }
                                            if (_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != null)
                                            {
                                                _signedPdfName = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName;

                                            }
                                            if (_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].strSanctiontype != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].strSanctiontype != null)
                                            {
                                                _specialSanction = _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].strSanctiontype;
                                            }

                                            // Only the whole-file route needs this check, because
                                            // its fetch failures and empty replies fall through
                                            // without returning.
                                            if (_appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != null && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != "" && _appParameters.renbelixBatchData.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != null)
                                            {
                                                if (xmlBytes == null)
                                                {
                                                    MessageBox.Show("RENBELIX file for digital signature not available", "warning!", MessageBoxButtons.OK);

                                                    this.Close();
                                                    return;
                                                }
                                                if (xmlBytes.Length == 0)
                                                {
                                                    MessageBox.Show("RENBELIX file for digital signature not available", "warning!", MessageBoxButtons.OK);

                                                    this.Close();
                                                    return;
                                                }

                                            }
                                            try
                                            {
                                                string strFormData = string.Empty;
                                                HttpContent formContent;
                                                HttpResponseMessage response;

                                                try
                                                {
                                                    // The signed file travels in strBase64XML, and the
                                                    // IDs, year and flags come from the parsing above.
                                                    // The session here is _appParameters.SessionId,
                                                    // whereas the fetch used the user details'
                                                    // SessionID.
                                                    DigitalData values = new DigitalData
                                                    {
                                                        digitalSignatue = BitSignedData,
                                                        hash = Hash,
                                                        xmlData = fileData,
                                                        exponent = exponent,
                                                        modulus = modulus,
                                                        pubKeyBytesData = pubKeyBytes,
                                                        folderName = splitString[0],
                                                        fileName = splitString[1],
                                                        batchID = BatchID,
                                                        statusId = StatusID,
                                                        financialYear = _FinancialYear,
                                                        modifiedBy = _appParameters.UserName,
                                                        clientIP = _appParameters.ClientIP,
                                                        fileID = _FileID,
                                                        mACAddress = _appParameters.MACAddress,
                                                        vPNIP = _appParameters.VPNIP,
                                                        purposeType = _appParameters.PurposeType,
                                                        sessionID = _appParameters.SessionId,
                                                        strDigitalSignature = strDigitalSignature,
                                                        IsESanction = _bIsESanction,
                                                        IsObjectStorage = _bIsObjectStorage,
                                                        ObjectFileName = _ObjectFileName,
                                                        ObjectFolderName = _ObjectFolderName,
                                                        ProcedureName = _ProcedureName,
                                                        procedureParam = _procedureParam,
                                                        strXmlSignNode = StrXmlSignNode,
                                                        RenbelixSignedDistinationFolder = _signedPdfFolder,
                                                        strSanctiontype = _specialSanction,
                                                        RenbelixSignedDestinationFileName = _signedPdfName,
                                                        lstEmail = _appParameters.renbelixBatchData.lstEmail,
                                                        IsStatusID = _appParameters.renbelixBatchData.RenbelixBatchUserdetails[0].IsStatusID,
                                                        strBase64XML = content
                                                    };
                                                    JavaScriptSerializer js = new JavaScriptSerializer();
                                                    js.MaxJsonLength = 999999999;
                                                    strFormData = js.Serialize(values);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strErr = ex.Message + "inner :" + ex.InnerException?.Message;
                                                    MessageBox.Show(strErr, "Error", MessageBoxButtons.OK);
                                                    return;
                                                }
                                                formContent = new StringContent(strFormData, Encoding.UTF8, "application/json");
                                                // The upload goes to the top-level OutputFilePath,
                                                // not the one in the user details that chose the
                                                // fetch endpoint.
                                                response = httpClient.PostAsync(_appParameters.OutputFilePath, formContent).Result;

                                                if (response.IsSuccessStatusCode)
                                                {
                                                    string responseContent = response.Content.ReadAsStringAsync().Result;
                                                    JavaScriptSerializer _objJson = new JavaScriptSerializer();
                                                    // The reply's status is shown in the label and,
                                                    // together with its error codes, in a message box.
                                                    SignatureApiResponse signatureApiResponse = _objJson.Deserialize<SignatureApiResponse>(responseContent);
                                                    lblProcessing.Visible = true;
                                                    lblProcessing.Text = signatureApiResponse.ResponseStatus;

                                                    string responseMessage = "Response Message :" + signatureApiResponse.ErrorCodes + signatureApiResponse.ResponseStatus;
                                                    MessageBox.Show(responseMessage, "Caption", MessageBoxButtons.OK);

                                                    // Clearing _appParameters ends this job: a further
                                                    // click fails ValidateUtility until new parameters
                                                    // are set.
                                                    _appParameters = null;
                                                }
                                                else
                                                {
                                                    // A failed upload status closes the form after the
                                                    // message.
                                                    ShowMessage(lblProcessing, "Server not responding. Please try after some time.");

                                                    this.Close();
                                                }

                                            }
                                            catch(Exception ex)
                                            {
                                                _appParameters = null;
                                                ShowMessage(lblProcessing, "Server not responding. Please try after some time."+ex.Message.ToString()+ "Inner exception :"+ex.InnerException?.ToString());
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // VerifyPin returns the raw exception text; an invalid
                                            // certificate handle is reported as a serial mismatch,
                                            // and any other text is shown as it is.
                                            if (pinResult.Item2.Contains("m_safeCertContext is an invalid handle."))
                                                ShowMessage(lblProcessing, "Invalid RENBELIX Found. Serial Number (" + _appParameters.CertSerialNumber + ") mismatch.");
                                            else
                                                ShowMessage(lblProcessing, pinResult.Item2);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Anything thrown in the signing steps outside their own
                                        // handlers, such as a bad year, a bad ID or a null
                                        // parameter list, lands here: a message is shown, the form
                                        // stays open and the button stays disabled.
                                        MessageBox.Show("verified Error :" + ex.Message.ToString() + "verified Inner Exception :" + ex.InnerException?.ToString());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show("Error :" + ex.Message.ToString() + "Inner Exception :" + ex.InnerException?.ToString());
                                }
                            }
                            else
                            {
                                // LoadCertificate found no matching certificate with a private
                                // key.
                                ShowMessage(lblProcessing, "No Certificate Found. Please Connect Correct Digital Signature USB.");
                            }
                        }
                    }
                    else
                    {
                        // This branch handles empty or error text from
                        // GetCertificateDetailsRunTime. A returned inserted serial gives the
                        // mismatch message; without one, the initialization message is shown with
                        // strPreMessage appended.
                        if (!string.IsNullOrEmpty(insertedRENBELIXSerialNumber))
                        {
                            strMessage = "Inserted digital token device serial number :(" + insertedRENBELIXSerialNumber +
                                             ") and enrolled serial number(" + _appParameters.CertSerialNumber + ") Is Mismatch,Please connect correct Digital Signature USB Device..!";
                            MessageBox.Show(strMessage, "Warning");
                            // The button stays disabled until a new screen is built, since
                            // ConstructorDigitalSign creates a fresh, enabled one.
                            btnDigitalSign.Enabled = false;
                        }
                        else
                        {
                            strMessage = "Error occurred during initialization of token device. Please contact to administrator..! " + strPreMessage;
                            MessageBox.Show(strMessage, "Warning");
                            btnDigitalSign.Enabled = false;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside every inner handler end here, such as those in the version or
                // field checks or in GetCertificateDetailsRunTime.
                lblProcessing.Visible = false;
                btnDigitalSign.Enabled = true;
                // The serial is read before _appParameters is cleared, so the message can still
                // show it.
                string certSerialNumber = _appParameters?.CertSerialNumber;
                _appParameters = null;
                if (ex.Message == "m_safeCertContext is an invalid handle.")
                    ShowMessage(lblProcessing, "Invalid RENBELIX Inserted. Serial Number(" + certSerialNumber + ") mismatch.");
                else
                    ShowMessage(lblProcessing, "Error occured. Please contact with MIVIVO Team.");

                // The form closes after the message, ending the job.
                this.Close();
            }
        }
        /// <summary>
        /// Returns the document with an enveloped RSA-SHA256 signature appended to its root, as
        /// text in which every "utf-16" is rewritten to "utf-8". A null certificate returns an
        /// empty string and nothing is signed. Errors show a message and are rethrown to the
        /// caller's handler.
        /// </summary>
        private string GetSignData(X509Certificate2 useCertificate, string strxmlDoc)
        {
            byte[] exponent = null;
            byte[] modulus = null;
            byte[] Pkcs1 = null;
            XmlElement signatureElement = null;
            string strXmlSignNode = string.Empty;
            if (useCertificate != null)
            {
                try
                {
                    #region "RENBELIX Sign Modules Part"

                    try
                    {
                        using (RSA rsa = RSA.Create())
                        {
                            RSAParameters parameters = rsa.ExportParameters(false);
                            exponent = parameters.Exponent;
                            modulus = parameters.Modulus;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("RSA Error" + ex.Message + "Inner exception" + ex.InnerException?.ToString(), "warning!", MessageBoxButtons.OK);
                    }
                    #endregion
                    #region "RENBELIX Sign Only"
                    // The document is loaded without PreserveWhitespace, so whitespace-only text
                    // between elements is dropped before signing and is absent from the returned
                    // text.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(strxmlDoc);
                    // A non-RSA certificate leaves SigningKey null, and ComputeSignature then
                    // throws.
                    SignedXml signedXml = new SignedXml(doc.DocumentElement)
                        { SigningKey = useCertificate.GetRSAPrivateKey() };
                    // These settings match XMLSignData: RSA-SHA256 over an exclusively
                    // canonicalized SignedInfo.
                    signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                    signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

                    Reference reference = new Reference();
                    // An empty URI references the whole document; the enveloped transform keeps
                    // the signature element out of its own digest.
                    reference.Uri = string.Empty;
                    var digestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                    reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                    reference.AddTransform(new XmlDsigExcC14NTransform());
                    reference.DigestMethod = digestMethod;

                    signedXml.AddReference(reference);

                    KeyInfo keyInfo = new KeyInfo();
                    // The certificate is placed in KeyInfo so a verifier can take the key from the
                    // signature itself.
                    keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
                    signedXml.KeyInfo = keyInfo;
                    signedXml.ComputeSignature();

                    // The signature is appended as the root's last child only after it has been
                    // computed, which is why the enveloped transform is needed for it to verify.
                    doc.DocumentElement?.AppendChild(doc.ImportNode(signedXml.GetXml(), true));

                    signatureElement = signedXml.GetXml();
                    Pkcs1 = useCertificate.GetPublicKey();

                    var xDoc = doc.ToXDocument();
                    // doc.LastChild is taken as the root, and its name gives the closing tag used
                    // below.
                    string closingTag = doc.LastChild.Name;
                    closingTag = "</" + closingTag + ">";
                    // SHAEncrypt.StringData writes the XDocument out as text.
                    string strData = SHAEncrypt.StringData(xDoc);
                    string xmlFirstString = "utf-16";
                    string xmlReplaceString = "utf-8";
                    // Every "utf-16" in the text becomes "utf-8", so the declaration matches the
                    // UTF-8 bytes the caller base64-encodes.
                    strData = strData.Replace(xmlFirstString, xmlReplaceString);

                    string tempSignedNode = signatureElement.OuterXml.ToString();
                    // The root's closing tag is cut from the text wherever it occurs, and one copy
                    // is appended at the end; for "<Bill>...</Bill>" the text reads as before.
                    tempSignedNode = strData.Replace(closingTag, "");
                    strXmlSignNode = tempSignedNode.Replace(xmlFirstString, "") + closingTag;
                    #endregion
                }

                catch (Exception ex)
                {
                    MessageBox.Show("Digital Sign Error" + ex.Message + "Inner exception" + ex.InnerException?.ToString(), "warning!", MessageBoxButtons.OK);
                    // The caller's catch then shows a second message and ends the click.
                    throw;
                }
            }
            return strXmlSignNode;
        }
        /// <summary>
        /// Signs with SHA-512 under PKCS#1 v1.5 padding using the imported parameters, which must
        /// include the private parts. A CryptographicException gives null; other exceptions
        /// propagate.
        /// </summary>
        public static byte[] HashAndSignBytes(byte[] DataToSign, RSAParameters Key)
        {
            byte[] signedBytes;
            try
            {
                var RSAalg = new RSACryptoServiceProvider();
                RSAalg.ImportParameters(Key);
                signedBytes = RSAalg.SignData(DataToSign, new SHA512CryptoServiceProvider());
            }
            catch (CryptographicException)
            {
                return null;
            }
            return signedBytes;
        }
    }

}
