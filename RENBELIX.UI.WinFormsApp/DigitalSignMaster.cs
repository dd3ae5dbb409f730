/*
 * A Windows form that walks a user through digital-signature work: enrolling a certificate,
 * signing batches, e-bills, multiple PDFs, pension orders, or any other request fetched from the
 * server. The constructor reads the module name in the AppParameters it is given. One of five
 * fixed names stamps the local IP, MAC and VPN addresses and runs that module's setup. Any other
 * non-empty name posts a request ID to the server and fills a third tab with an action button and
 * certificate issuer details. The form also subscribes to an ApiValueObserable, so each later
 * pushed value reaches OnNext. OnNext decrypts the module name and request details, fetches the
 * payload and rebuilds _appParameters. The purpose-list helpers post form-encoded data and unwrap
 * a JSON string field into clsPurpose items.
 */
using RENBELIX.Application.Encryption;
using RENBELIX.Application.Model;
using RENBELIX.Application.Model.Ebill;
using RENBELIX.Application.Model.Pension;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.SelfHost;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Set to a SHAEncrypt instance in the constructor.
        /// </summary>
        IData _iData;
        /// <summary>
        /// Current request context; reset to null at construction and then assigned by the
        /// constructor's matching branch or by OnNext. The purpose-list helpers read UserName,
        /// UserTypeID and SessionId from it, so it must be set before they run.
        /// </summary>
        AppParameters _appParameters;
        /// <summary>
        /// Details of a generic server request, stored only after DisplayInformation has shown
        /// them.
        /// </summary>
        clsWinRENBELIX _clsWinRENBELIXParameters;
        CertificateData objRenbelix = new CertificateData();
        List<clsPurpose> objclsPurposes = new List<clsPurpose>();
        X509Certificate2 useSelectedCertificate = new X509Certificate2();
        /// <summary>
        /// Observable this form subscribes to in the constructor; every value it pushes arrives in
        /// OnNext.
        /// </summary>
        ApiValueObserable<AppParameters> _startupAppParameters;
        List<clsPurpose> objSelectedPurposes = new List<clsPurpose>();

        /// <summary>
        /// Payloads for each module; only the one matching the active module name is assigned.
        /// OnNext sets the batch and enroll payloads to null before each fetch, so a failed fetch
        /// leaves them null and triggers the "not valid" message.
        /// </summary>
        RENBELIXEnroll renbeLixEnroll = null;
        RENBELIXBatchSign renbeLixBatchSign = null;
        EbillSign ebillSign = null;
        PPOSign ppoSign = null;
        string owner = string.Empty;
        string issuer = string.Empty;
        string inputParams = string.Empty;
        string ClientIPAddress = string.Empty;
        string ClientMacAddress = string.Empty;
        /// <summary>
        /// The whole body sits in a try, so any exception not handled further in, including a
        /// non-numeric RequestID, ends in a "Cons Error" message box instead of escaping the
        /// constructor.
        /// </summary>
        public DigitalSignMaster(AppParameters Data, ApiValueObserable<AppParameters> startupAppParameters)
        {
            try
            {
                _iData = new SHAEncrypt();
                _startupAppParameters = startupAppParameters;
                // From here on, values pushed by the observable are delivered to OnNext on this
                // instance.
                _startupAppParameters.Subscribe(this);
                // Both context fields start as null so that only the branch taken below decides
                // what they hold.
                _appParameters = null;
                _clsWinRENBELIXParameters = null;
                InitializeComponent();

                btnEbillSign.Enabled = true;
                // Names are compared after Trim and ToLower, so " Ebill PDF Sign " matches "ebill
                // pdf sign". A null or empty ModuleName skips this list and goes to the self-host
                // branch.
                List<string> lstModules = new List<string> { "dscdigitalsignaturesignatory", "enroll digital signature", "ebill pdf sign", "pension digital sign", "multiple pdf sign" };
                if (!string.IsNullOrEmpty(Data.ModuleName))
                {
                    if (lstModules.Contains(Data.ModuleName.Trim().ToLower()))
                    {
                        _appParameters = Data;
                        // Local IP, MAC and VPN addresses are written onto the parameters before
                        // any module setup reads them.
                        var clientIp = GetLocalIPAddress();
                        _appParameters.ClientIP = (clientIp.IPAddress);
                        _appParameters.MACAddress = clientIp.MACAddress;
                        _appParameters.VPNIP = clientIp.VPNIP;
                        // These checks are not chained with else, but the names are distinct, so
                        // at most one runs. Each calls SetUserDetails before its module setup.
                        if (Data.ModuleName.Trim().ToLower() == "enroll digital signature")
                        {
                            SetUserDetails(_appParameters);
                            ConstructorRENBELIXEnrollment(_appParameters.renbelixEnrollData);
                            // Here the payload field is stored only after
                            // ConstructorRENBELIXEnrollment returns; the other branches store
                            // their payload before calling setup.
                            renbeLixEnroll = _appParameters.renbelixEnrollData;
                        }
                        if (Data.ModuleName.Trim().ToLower() == "dscdigitalsignaturesignatory")
                        {
                            SetUserDetails(_appParameters);
                            renbeLixBatchSign = _appParameters.renbelixBatchData;
                            ConstructorDigitalSign(_appParameters);
                        }
                        if (Data.ModuleName.Trim().ToLower() == "ebill pdf sign")
                        {
                            SetUserDetails(_appParameters);
                            ebillSign = _appParameters.ebillSign;
                            ConstructorEbillSign(ebillSign);
                        }
                        if (Data.ModuleName.Trim().ToLower() == "multiple pdf sign")
                        {
                            SetUserDetails(_appParameters);
                            ebillSign = _appParameters.ebillSign;
                            ConstructorMultipleEbillSign(ebillSign);
                        }
                        if (Data.ModuleName.Trim().ToLower() == "pension digital sign")
                        {
                            SetUserDetails(_appParameters);
                            ppoSign = _appParameters.eppoSign;
                            ConstructorEPPOSign(ppoSign);
                        }
                    }
                    else
                    {
                        // Any other non-empty module name is treated as a generic request
                        // identified by RequestID and SessionId. Convert.ToInt32 runs outside the
                        // inner try, so text that is not a number reaches the outer catch.
                        clsGetRequestData getRequestData = new clsGetRequestData();
                        getRequestData.RequestID = Convert.ToInt32(Data.RequestID);
                        getRequestData.SessionID = Data.SessionId;
                        HttpClient client = new HttpClient();
                        // OutputFilePath is reused to hold the endpoint URL, built by plain
                        // concatenation. BaseAddress must therefore end with a separator: "X/"
                        // becomes "X/RENBELIXEnroll/GetRenbelixRequestDetails".
                        Data.OutputFilePath = Data.BaseAddress + "RENBELIXEnroll/GetRenbelixRequestDetails";
                        var Serializer = new JavaScriptSerializer();
                        string serializeJson = Serializer.Serialize(getRequestData);
                        HttpContent contents = new StringContent(serializeJson, System.Text.Encoding.UTF8, "application/json");

                        try
                        {
                            // Reading .Result blocks the UI thread until the server answers. A
                            // transport failure surfaces as an exception caught below and shown as
                            // "Server not responding".
                            HttpResponseMessage response = client.PostAsync(Data.OutputFilePath, contents).Result;
                            if (response.IsSuccessStatusCode)
                            {
                                // The length limit is raised because the response can carry a
                                // whole PDF as base64, which would exceed JavaScriptSerializer's
                                // default limit of about two million characters.
                                clsWinRENBELIX winRenbelixParameters = new JavaScriptSerializer { MaxJsonLength = 999999999 }.Deserialize<clsWinRENBELIX>(response.Content.ReadAsStringAsync().Result);
                                var clientIp = GetLocalIPAddress();
                                winRenbelixParameters.WinClientIP = (clientIp.IPAddress);
                                winRenbelixParameters.MACAddress = clientIp.MACAddress;
                                winRenbelixParameters.VPNIP = clientIp.VPNIP;
                                _appParameters = new AppParameters();
                                _appParameters.UserType = winRenbelixParameters.UserType;
                                _appParameters.FinancialYear = winRenbelixParameters.FinancialYear;
                                _appParameters.UserFullName = winRenbelixParameters.UserFullName;
                                _appParameters.UserName = winRenbelixParameters.UserName;
                                _appParameters.UserID = winRenbelixParameters.UserId;
                                _appParameters.VersionNumber = winRenbelixParameters.VersionNumber;
                                // Hash5 arrives as base64; malformed text throws a FormatException
                                // that the catch below reports as a server failure.
                                winRenbelixParameters.Hash512 = Convert.FromBase64String(winRenbelixParameters.Hash5);
                                // Only a ".pdf" extension gets its bytes decoded. "Report.PDF"
                                // matches because the extension is lowered. A null FileName makes
                                // GetExtension return null, and the Trim then throws into the
                                // catch.
                                if (Path.GetExtension(winRenbelixParameters.FileName).Trim().ToLower() == ".pdf")
                                {
                                    winRenbelixParameters.FileBytes = Convert.FromBase64String(winRenbelixParameters.PDFFileBytes);
                                    winRenbelixParameters.FolderName = winRenbelixParameters.FolderName;
                                    winRenbelixParameters.FileName = winRenbelixParameters.FileName;
                                    winRenbelixParameters.PDFFileActualName = winRenbelixParameters.PDFFileActualName;
                                }

                                SetUserDetails(_appParameters);
                                // The third tab is added only when missing, so repeated requests
                                // never add it twice.
                                if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                                    tabDigitalFileInfo.TabPages.Add(tabPage3);
                                // Setting TopMost true and then false pulls the window in front of
                                // other applications without leaving it pinned above them.
                                ShowInTaskbar = true;
                                TopMost = true;
                                this.Focus();
                                this.BringToFront();
                                TopMost = false;
                                tabPage3.Text = winRenbelixParameters.TabName;
                                int textLength = winRenbelixParameters.ActionName.Length;
                                // The width is estimated at 9 pixels per character plus 30
                                // padding, and the button is placed so its right edge sits 60
                                // pixels inside the form's width. For "Approve" (7 characters):
                                // width = 93 and X = Width - 153.
                                int buttonWidth = (textLength * 9) + 30;
                                btnAction.Text = textBox1.Text;
                                btnAction.Location = new Point((this.Width - (buttonWidth + 60)), btnAction.Location.Y);
                                btnAction.Size = new Size(buttonWidth, 33);
                                btnAction.Text = winRenbelixParameters.ActionName;
                                btnAction.Visible = true;

                                DisplayInformation(winRenbelixParameters);
                                this._clsWinRENBELIXParameters = winRenbelixParameters;
                                X509Certificate2 userCertificate = new X509Certificate2();
                                // The certificate is looked up by the serial number in the server
                                // payload. IsCertLoad decides whether issuer details are shown or
                                // the token error is raised.
                                var certificateData = LoadCertificate(this._clsWinRENBELIXParameters.RenbelixSerialNumber);
                                if (certificateData.IsCertLoad)
                                {
                                    userCertificate = certificateData.certificate;
                                    SetIssuerDetails(userCertificate);
                                }
                                else
                                {
                                    // The third tab is selected first so the error message appears
                                    // over the tab it concerns.
                                    tabDigitalFileInfo.SelectedTab = tabPage3;
                                    MessageBox.Show("Invalid/Missing RENBELIX Token.");
                                }
                            }
                            else
                            {
                                ShowMessage(lblProcessing3, "Server not responding. Please try after some time.");
                                // The form is still being constructed, so closing is deferred to a
                                // Load handler: the window closes as soon as it first loads.
                                this.Load += (sender, e) => this.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowMessage(lblProcessing3, "Server not responding. Please try after some time.");
                            this.Load += (sender, e) => this.Close();
                        }
                    }
                }
                else
                {
                    MessageBox.Show("call self host section");
                    // With no module name, a background task builds a self-host configuration for
                    // localhost port 8080 with CORS allowing all origins, headers and methods, and
                    // a default controller/id route where id is optional.
                    Task.Factory.StartNew(() =>
                    {
                        HttpSelfHostConfiguration config = new HttpSelfHostConfiguration("http://localhost:8080");
                        config.EnableCors(new EnableCorsAttribute("*", "*", "*"));
                        config.Routes.MapHttpRoute(
                            name: "API Default",
                            routeTemplate: "api/{controller}/{id}",
                            defaults: new { id = RouteParameter.Optional }
                        );
                    });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cons Error" + ex.Message);
            }
        }

        /// <summary>
        /// Posts the user's type, name and session to BaseAddress + "RENBELIXEnroll/GetPurpose" as
        /// form data and unwraps the PurposeList field into clsPurpose items. Nothing is sent when
        /// UserName is empty, and any failure ends in a message box.
        /// </summary>
        private void BindPurposeDropdownList()
        {
            if (!string.IsNullOrEmpty(_appParameters.UserName))
            {
                String Data = String.Format("UserTypeID={0}&UserName={1}&PurposeName={2}&SessionID={3}", _appParameters.UserTypeID, _appParameters.UserName, "Purpose", _appParameters.SessionId);
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(_appParameters.BaseAddress + "RENBELIXEnroll/GetPurpose");
                try
                {
                    Req.Method = "POST";
                    Req.ContentType = "application/x-www-form-urlencoded";
                    Req.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 7.1; Trident/5.0)";
                    Req.Accept = "/";
                    // The request authenticates with the current Windows user's default
                    // credentials, both to the server and to the proxy.
                    Req.UseDefaultCredentials = true;
                    Req.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    StreamWriter swClient = new StreamWriter(Req.GetRequestStream());
                    swClient.Write(Data);
                    // Closing the writer flushes the form body into the request stream before
                    // GetResponse sends it.
                    swClient.Close();
                    
                    StreamReader responseReader = new StreamReader(Req.GetResponse().GetResponseStream());
                    String responseText = responseReader.ReadToEnd();
                    JObject parsedResponse = JObject.Parse(responseText);
                    JObject responseJson = (JObject)JsonConvert.DeserializeObject(responseText);
                    // PurposeList is expected to be a string holding JSON. If the key is missing,
                    // the indexer yields null, Value throws, and the catch below shows the error.
                    if (!string.IsNullOrEmpty(responseJson["PurposeList"].Value<string>()))
                    {
                        string Purposes = responseJson["PurposeList"].Value<string>();
                        var PurposeSerializer = new JavaScriptSerializer();
                        // Six leading characters and one trailing character are cut away before
                        // deserializing. A 20-character value keeps 13 characters, those at
                        // positions 6 to 18. A value shorter than 7 characters makes Substring
                        // throw into the catch.
                        Purposes = Purposes.Substring(6);
                        Purposes = Purposes.Substring(0, Purposes.Length - 1);
                        List<clsPurpose> lstPurpose = (List<clsPurpose>)PurposeSerializer.Deserialize(Purposes, typeof(List<clsPurpose>));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error :" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Same purpose request as BindPurposeDropdownList, but sent to the address in the
        /// enrollment payload's first UserDetails entry, and the result is bound to the given combo
        /// box. An empty UserDetails list throws before the try, so that exception reaches the
        /// caller.
        /// </summary>
        private void BindEnrollPurposeDropdownList(ComboBox cmbBox, Label lblProcessing, RENBELIXEnroll renbeLixEnroll)
        {
            if (!string.IsNullOrEmpty(_appParameters.UserName))
            {
                String Data = String.Format("UserTypeID={0}&UserName={1}&PurposeName={2}&SessionID={3}", _appParameters.UserTypeID, _appParameters.UserName, "Purpose", _appParameters.SessionId);
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(renbeLixEnroll.UserDetails[0].PurposeApiBaseAdress);
                try
                {
                    Req.Method = "POST";
                    Req.ContentType = "application/x-www-form-urlencoded";
                    Req.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 7.1; Trident/5.0)";
                    Req.Accept = "/";
                    Req.UseDefaultCredentials = true;
                    Req.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    StreamWriter swClient = new StreamWriter(Req.GetRequestStream());
                    swClient.Write(Data);
                    swClient.Close();

                    StreamReader responseReader = new StreamReader(Req.GetResponse().GetResponseStream());
                    String responseText = responseReader.ReadToEnd();
                    JObject parsedResponse = JObject.Parse(responseText);
                    JObject responseJson = (JObject)JsonConvert.DeserializeObject(responseText);
                    if (!string.IsNullOrEmpty(responseJson["PurposeList"].Value<string>()))
                    {
                        string Purposes = responseJson["PurposeList"].Value<string>();
                        var PurposeSerializer = new JavaScriptSerializer();
                        Purposes = Purposes.Substring(6);
                        Purposes = Purposes.Substring(0, Purposes.Length - 1);
                        List<clsPurpose> lstPurpose = (List<clsPurpose>)PurposeSerializer.Deserialize(Purposes, typeof(List<clsPurpose>));

                        // Value and display members are set before DataSource, so the combo binds
                        // with them from the start. ToList hands the combo its own list instance.
                        cmbBox.ValueMember = "Value";
                        cmbBox.DisplayMember = "Text";
                        cmbBox.DataSource = lstPurpose.ToList();
                    }
                    else
                    {
                        // An empty PurposeList is read as an expired web session, not as a list
                        // with no purposes.
                        ShowMessage(lblProcessing, "You are logout from MIVIVO web site. Please login again and continue.");
                    }
                }
                catch (Exception)
                {
                    // Any exception, whether network, parse or trimming, shows the
                    // server-not-responding text carried in the enrollment payload's first
                    // DisplayProperties entry.
                    ShowMessage(lblProcessing, renbeLixEnroll.DisplayProperties[0].LblServerNotRespondingMsg);
                }
            }
        }
        /// <summary>
        /// Certificates older than version 3 pass any flag. Without a key-usage extension, every
        /// flag except CrlSign and KeyCertSign passes. Otherwise the first extension is tested
        /// bitwise: with usages DigitalSignature|NonRepudiation, DigitalSignature gives true and
        /// KeyEncipherment gives false. A combined flag passes if any one of its bits is set.
        /// </summary>
        public bool HasKeyUsage(X509Certificate2 cert, X509KeyUsageFlags flag)
        {
            if (cert.Version < 3) // Permission only checkable on version 3 or higher certs
                return true;

            List<System.Security.Cryptography.X509Certificates.X509KeyUsageExtension> extensions = cert.Extensions.OfType<System.Security.Cryptography.X509Certificates.X509KeyUsageExtension>().ToList();
            if (!extensions.Any())
                return flag != X509KeyUsageFlags.CrlSign && flag != X509KeyUsageFlags.KeyCertSign;

            return (extensions[0].KeyUsages & flag) > 0;
        }
        /// <summary>
        /// Handles each value pushed by the observable. Unlike the constructor, the module name,
        /// user details and base address arrive encrypted and are decrypted before use. A fresh
        /// AppParameters carrying the local addresses is filled and becomes _appParameters only
        /// when a fetch succeeds.
        /// </summary>
        public void OnNext(AppParameters value)
        {
            AppParameters appParameters = new AppParameters();
            var clientIp = GetLocalIPAddress();
            appParameters.WinClientIP = (clientIp.IPAddress);
            appParameters.MACAddress = clientIp.MACAddress;
            appParameters.VPNIP = clientIp.VPNIP;
            if (!string.IsNullOrEmpty(value.ModuleName))
            {
                if (CustomClass.Decrypt(value.ModuleName).ToLower().Trim() == "dscdigitalsignaturesignatory")
                {
                    if (!string.IsNullOrEmpty(value.ModuleName) && !string.IsNullOrEmpty(value.UserDetails))
                    {
                        // The decrypted details must split on ':' into at least five parts. The
                        // first is the session, the second the request ID, and the last three are
                        // joined back with ':' because the URL itself contains colons. "S:7:A:B:C"
                        // gives session S, request 7 and URL "A:B:C".
                        string[] requestDetails = CustomClass.Decrypt(value.UserDetails).Split(':');
                        clsGetRequestData getRequestData = new clsGetRequestData();
                        getRequestData.RequestID = Convert.ToInt32(requestDetails[1]);
                        getRequestData.SessionID = requestDetails[0];
                        string url = requestDetails[2] + ":" + requestDetails[3] + ":" + requestDetails[4];
                        HttpClient client = new HttpClient();
                        var Serializer = new JavaScriptSerializer();
                        string serializeJson = Serializer.Serialize(getRequestData);
                        HttpContent contents = new StringContent(serializeJson, System.Text.Encoding.UTF8, "application/json");
                        renbeLixBatchSign = null;
                        try
                        {
                            HttpResponseMessage res = client.PostAsync(url, contents).Result;
                            if (res.IsSuccessStatusCode)
                            {
                                // No length limit is raised here, so this payload must fit the
                                // serializer's default maximum.
                                renbeLixBatchSign = new JavaScriptSerializer().Deserialize<RENBELIXBatchSign>(res.Content.ReadAsStringAsync().Result);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error :" + ex.Message);

                        }
                        if (renbeLixBatchSign != null)
                        {
                            // Only the first entry of RenbelixBatchUserdetails is used. No try
                            // surrounds this block, so an empty list or a failed Convert, Decrypt
                            // or Split throws out of OnNext.
                            appParameters.UserID = Convert.ToInt32(renbeLixBatchSign.RenbelixBatchUserdetails[0].UserId);
                            appParameters.UserName = renbeLixBatchSign.RenbelixBatchUserdetails[0].UserName;
                            appParameters.UserFullName = renbeLixBatchSign.RenbelixBatchUserdetails[0].UserFullName;
                            appParameters.UserTypeID = Convert.ToInt32(renbeLixBatchSign.RenbelixBatchUserdetails[0].UserTypeId);
                            appParameters.UserType = renbeLixBatchSign.RenbelixBatchUserdetails[0].UserType;
                            appParameters.FinancialYear = renbeLixBatchSign.RenbelixBatchUserdetails[0].FinancialYear;
                            appParameters.VersionNumber = renbeLixBatchSign.RenbelixBatchUserdetails[0].VersionNumber;
                            appParameters.EnrollFileName = renbeLixBatchSign.RenbelixBatchUserdetails[0].EnrollFileName;
                            // The decrypted value must hold at least three ':'-separated parts:
                            // serial number, owner name, session ID.
                            string[] CertData = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].CertSerialNumber_renbelix).Split(':');
                            appParameters.CertSerialNumber = CertData[0].ToString();
                            appParameters.RENBELIXOwnerName = CertData[1].ToString();
                            appParameters.SessionId = CertData[2].ToString();
                            appParameters.InputFilePath = renbeLixBatchSign.RenbelixBatchUserdetails[0].InputFilePath_renbelix;
                            appParameters.ModuleName = CustomClass.Decrypt(value.ModuleName);
                            appParameters.SampleXML = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].SampleXml_renbelix);
                            appParameters.BatchID = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].BatchID_renbelix);
                            appParameters.FileID = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].FileID_renbelix);
                            appParameters.HashData = Convert.FromBase64String(CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].StrHashData));
                            // Status decrypts to "id/text", for example "3/Pending", giving
                            // StatusID "3" and Status "Pending".
                            string[] Status = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].Status_renbelix).Split('/');
                            appParameters.StatusID = Status[0];
                            appParameters.Status = Status[1];
                            // Decrypts to four ':'-separated parts (type, batch number, signatory
                            // level, batch date); the type replaces the plain UserType copied
                            // above.
                            string[] UserType = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].UserType_renbelix).Split(':');
                            appParameters.UserType = UserType[0];
                            appParameters.BatchNumber = UserType[1];
                            appParameters.SignatoryLevel = UserType[2];
                            appParameters.BatchDate = UserType[3];
                            // ClientIP takes the server-supplied decrypted address, while the
                            // locally detected one stays in WinClientIP.
                            appParameters.ClientIP = CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].ClientIP_renbelix);
                            // For batches, OutputFilePath carries the API base address rather than
                            // a file path.
                            appParameters.OutputFilePath = renbeLixBatchSign.RenbelixBatchUserdetails[0].RenbelixApiBaseAdress;
                            appParameters.Hash256 = Convert.FromBase64String(CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].StrHash2));
                            appParameters.Hash512 = Convert.FromBase64String(CustomClass.Decrypt(renbeLixBatchSign.RenbelixBatchUserdetails[0].StrHash5));
                            appParameters.Numberbills = renbeLixBatchSign.RenbelixBatchUserdetails[0].Numberbills;
                            appParameters.NetTotalAmnt = renbeLixBatchSign.RenbelixBatchUserdetails[0].TotalNetAmnt;
                            appParameters.PurposeType = "RENBELIX Batch";
                            appParameters.renbelixBatchData = renbeLixBatchSign;
                            Control.CheckForIllegalCrossThreadCalls = false;
                            this._appParameters = appParameters;
                            SetUserDetails(this._appParameters);
                            // The helper thread only marshals back through Invoke onto the thread
                            // owning tabDigitalFileInfo to raise the window.
                            // ControlInitializeDigitalSign runs right after Start without waiting
                            // for it.
                            Thread th = new Thread(() => 
                            {
                                tabDigitalFileInfo.Invoke(new MethodInvoker(delegate
                                {
                                    ShowInTaskbar = true;
                                    TopMost = true;
                                    this.Focus();
                                    this.BringToFront();
                                    TopMost = false;
                                }));
                            });
                            th.Start();
                            ControlInitializeDigitalSign(this._appParameters);
                        }
                        else
                        {
                            MessageBox.Show("MIVIVO Session and RequestID is not valid");
                        }
                    }
                }
                // This check is separate from the batch check, and the "monthly" else-if belongs
                // to it. A batch request therefore also decrypts and tests the name here and in
                // the else-if, matching neither.
                if (CustomClass.Decrypt(value.ModuleName).ToLower().Trim() == "enroll digital signature")
                {
                    // The enrollment URL comes from the decrypted BaseAddress, so only the first
                    // two parts of UserDetails are used here.
                    if (!string.IsNullOrEmpty(value.ModuleName) && !string.IsNullOrEmpty(value.UserDetails) && !string.IsNullOrEmpty(value.BaseAddress))
                    {
                        string[] requestDetails = CustomClass.Decrypt(value.UserDetails).Split(':');
                        clsGetRequestData getRequestData = new clsGetRequestData();
                        getRequestData.RequestID = Convert.ToInt32(requestDetails[1]);
                        getRequestData.SessionID = requestDetails[0];
                        string url = CustomClass.Decrypt(value.BaseAddress);
                        HttpClient client = new HttpClient();
                        var Serializer = new JavaScriptSerializer();
                        string serializeJson = Serializer.Serialize(getRequestData);
                        HttpContent contents = new StringContent(serializeJson, System.Text.Encoding.UTF8, "application/json");
                        renbeLixEnroll = null;
                        try
                        {
                            HttpResponseMessage res = client.PostAsync(url, contents).Result;
                            if (res.IsSuccessStatusCode)
                            {
                                renbeLixEnroll = new JavaScriptSerializer().Deserialize<RENBELIXEnroll>(res.Content.ReadAsStringAsync().Result);
                            }
                        }
                        catch(Exception ex)
                        {
                            MessageBox.Show("Error :" + ex.Message);
                        }
                        if (renbeLixEnroll != null)
                        {
                            // Mapping is guarded so that a missing UserDetails entry or
                            // non-numeric ID shows an error and returns before the window is
                            // touched.
                            try
                            {
                                appParameters.UserID = Convert.ToInt32(renbeLixEnroll.UserDetails[0].UserId);
                                appParameters.UserName = renbeLixEnroll.UserDetails[0].UserName;
                                appParameters.UserFullName = renbeLixEnroll.UserDetails[0].UserFullName;
                                appParameters.UserTypeID = Convert.ToInt32(renbeLixEnroll.UserDetails[0].UserTypeId);
                                appParameters.UserType = renbeLixEnroll.UserDetails[0].UserType;
                                appParameters.FinancialYear = renbeLixEnroll.UserDetails[0].FinancialYear;
                                appParameters.VersionNumber = renbeLixEnroll.UserDetails[0].VersionNumber;
                                appParameters.SessionId = renbeLixEnroll.UserDetails[0].SessionID;
                                // BaseAddress is replaced by the payload's enrollment API address,
                                // and OutputFilePath holds the signed XML path.
                                appParameters.BaseAddress = renbeLixEnroll.UserDetails[0].EnrollmentApiBaseAdress;
                                appParameters.OutputFilePath = renbeLixEnroll.UserDetails[0].SignedXmlPath;
                                appParameters.PurposeType = "RENBELIX Enrollment";
                                Control.CheckForIllegalCrossThreadCalls = false;
                                this._appParameters = appParameters;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Error :" + ex.Message);
                                return;
                            }
                            SetUserDetails(this._appParameters);
                            Thread th = new Thread(() =>
                            {
                                tabDigitalFileInfo.Invoke(new MethodInvoker(delegate
                                {
                                    // The form's ForeColor becomes red; child controls that set no
                                    // colour of their own inherit it.
                                    this.ForeColor = Color.Red;
                                    ShowInTaskbar = true;
                                    TopMost = true;
                                    this.Focus();
                                    this.BringToFront();
                                    TopMost = false;
                                }));
                            });
                            th.Start();
                            ControlInitializeRENBELIXEnrollment(renbeLixEnroll);
                        }
                        else
                        {
                            MessageBox.Show("MIVIVO Session and RequestID is not valid");
                        }
                    }
                }
                else if (CustomClass.Decrypt(value.ModuleName).ToLower().Trim() == "monthly account consolidation")
                {
                    // Request ID, session and base address arrive encrypted. Convert.ToInt32 runs
                    // outside the try, so an invalid ID throws out of OnNext.
                    clsGetRequestData getRequestData = new clsGetRequestData();
                    getRequestData.RequestID = Convert.ToInt32(CustomClass.Decrypt(value.RequestID));
                    getRequestData.SessionID = CustomClass.Decrypt(value.SessionId);
                    HttpClient client = new HttpClient();
                    value.OutputFilePath = CustomClass.Decrypt(value.BaseAddress) + "RENBELIXEnroll/GetRenbelixRequestDetails";
                    var Serializer = new JavaScriptSerializer();
                    string serializeJson = Serializer.Serialize(getRequestData);
                    HttpContent contents = new StringContent(serializeJson, System.Text.Encoding.UTF8, "application/json");

                    try
                    {
                        HttpResponseMessage response = client.PostAsync(value.OutputFilePath, contents).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            clsWinRENBELIX winRenbelixParameters = new JavaScriptSerializer { MaxJsonLength = 999999999 }.Deserialize<clsWinRENBELIX>(response.Content.ReadAsStringAsync().Result);
                            // Reuses the clientIp local from the start of OnNext, overwriting it
                            // with a fresh lookup.
                            clientIp = GetLocalIPAddress();
                            winRenbelixParameters.WinClientIP = (clientIp.IPAddress);
                            winRenbelixParameters.MACAddress = clientIp.MACAddress;
                            winRenbelixParameters.VPNIP = clientIp.VPNIP;
                            this._appParameters = new AppParameters();
                            this._appParameters.UserType = winRenbelixParameters.UserType;
                            this._appParameters.FinancialYear = winRenbelixParameters.FinancialYear;
                            this._appParameters.UserFullName = winRenbelixParameters.UserFullName;
                            this._appParameters.UserName = winRenbelixParameters.UserName;
                            this._appParameters.VersionNumber = winRenbelixParameters.VersionNumber;
                            winRenbelixParameters.Hash512 = Convert.FromBase64String(winRenbelixParameters.Hash5);
                            // Same PDF handling as the constructor's generic path: only a ".pdf"
                            // name gets its base64 bytes decoded.
                            if (Path.GetExtension(winRenbelixParameters.FileName).Trim().ToLower() == ".pdf")
                            {
                                winRenbelixParameters.FileBytes = Convert.FromBase64String(winRenbelixParameters.PDFFileBytes);
                                winRenbelixParameters.FolderName = winRenbelixParameters.FolderName;
                                winRenbelixParameters.FileName = winRenbelixParameters.FileName;
                                winRenbelixParameters.PDFFileActualName = winRenbelixParameters.PDFFileActualName;
                            }
                            // Tab, window and button updates are marshalled onto the UI thread
                            // through Invoke from a helper thread. The lines after Start run at
                            // once on the calling thread, so DisplayInformation may run before
                            // those updates.
                            Thread displayThread = new Thread(delegate ()
                            {
                                tabDigitalFileInfo.Invoke(new MethodInvoker(()=> 
                                {
                                    SetUserDetails(this._appParameters);
                                    if (!tabDigitalFileInfo.TabPages.Contains(tabPage3))
                                        tabDigitalFileInfo.TabPages.Add(tabPage3);
                                    ShowInTaskbar = true;
                                    TopMost = true;
                                    this.Focus();
                                    this.BringToFront();
                                    TopMost = false;
                                    tabPage3.Text = winRenbelixParameters.TabName;
                                    int textLength = winRenbelixParameters.ActionName.Length;
                                    // Same sizing rule as the constructor: 9 pixels per character
                                    // plus 30, with the right edge 60 pixels inside the form.
                                    int buttonWidth = (textLength * 9) + 30;
                                    btnAction.Text = textBox1.Text;
                                    btnAction.Location = new Point((this.Width - (buttonWidth + 60)), btnAction.Location.Y);
                                    btnAction.Size = new Size(buttonWidth, 33);
                                    btnAction.Text = winRenbelixParameters.ActionName;
                                    btnAction.Visible = true;
                                }));
                            });
                            displayThread.Start();

                            DisplayInformation(winRenbelixParameters);
                            this._clsWinRENBELIXParameters = winRenbelixParameters;
                        }
                        else
                        {
                            ShowMessage(lblProcessing3, "Server not responding. Please try after some time.");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowMessage(lblProcessing3, "Server not responding. Please try after some time.");
                    }
                }
            }
            else
            {
                // Reached only when the pushed value has no module name at all.
                ShowMessage(lblProcessing3, "Error occured. Submit the request after refresh the 'Requester Page from Web Site'.");
            }
        }

        
        #region Windows Form Designer generated code
        /// <summary>
        /// The control fields below are created by InitializeComponent, which the constructor calls
        /// before touching any of them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblSignatoryLevel;
        private System.Windows.Forms.Label lblBatchDate;
        private System.Windows.Forms.Label lblBatchNumber;
        private System.Windows.Forms.Label lblSerialNumber;
        /// <summary>
        /// Its text is copied into btnAction and then immediately replaced by the action name.
        /// </summary>
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lblWelcome;
        private System.Windows.Forms.Label lblUserType;
        private System.Windows.Forms.Label lblFY;
        private System.Windows.Forms.Label lblLoginId;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblVersionNumber;
        /// <summary>
        /// Added to tabDigitalFileInfo at runtime by the generic request paths, at most once, and
        /// titled from the payload's TabName.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage3;
        /// <summary>
        /// Receives the server-failure and missing-module messages for the generic request flows.
        /// </summary>
        private System.Windows.Forms.Label lblProcessing3;
        /// <summary>
        /// Hidden until a generic request arrives, then sized and placed from the length of
        /// ActionName.
        /// </summary>
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.TabControl tabDigitalFileInfo;
        private System.Windows.Forms.Button btnEbillSign;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.RichTextBox txtRENBELIXDetails;
        private System.Windows.Forms.Button btnePPoSign;
        private System.Windows.Forms.Button btnMultipleEsign;
        #endregion
    }
}
