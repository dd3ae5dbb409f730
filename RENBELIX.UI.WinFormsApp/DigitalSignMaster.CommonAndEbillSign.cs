/*
 * Runs two certificate-signing flows from a Windows form, both starting with ValidateUtility, then
 * GetCertificateDetailsRunTime to match the inserted token's serial number against the expected
 * one, then LoadCertificate. The common flow signs through SHAEncrypt and posts one JSON
 * CommonData record to an endpoint built from BaseAddress; it calls VerifyPin only for files that
 * are not PDFs. The ebill flow calls VerifyPin, fetches a base64 PDF from one endpoint, signs it
 * locally with CustomClass.GetPDFSignedData and posts the signed bytes to a second endpoint. Both
 * flows set _appParameters to null after every request attempt and report through lblProcessing3
 * or message boxes. The remaining helpers gather network identifiers, describe a certificate and
 * its chain, and pick a removable signing certificate from the user store.
 */
using System;
using System.Net.Http;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Net;
using System.Web.Script.Serialization;
using RENBELIX.Application.Model;
using RENBELIX.Application.Encryption;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using RENBELIX.Application.Model.Ebill;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Principal;

namespace RENBELIX.UI.WinFormsApp
{
  public partial class DigitalSignMaster : Form, IObserver<AppParameters>
  {

    /// <summary>
    /// Click handler for the common signing flow: it confirms the token matches the enrolled serial
    /// number, loads the certificate, produces signature data and posts it synchronously, closing
    /// the form on most failures.
    /// </summary>
    private void btnAction_Click(object sender, EventArgs e)
    {
      string certDetails = string.Empty;
      string errorDetails = string.Empty;
      try
      {
        if (!this.ValidateUtility())
            return;                
        string insertedRENBELIXSerialNumber;

        // The out parameter receives the serial number of the token actually inserted; the error
        // branch below reads it to choose between a mismatch message and an initialization error.
        certDetails = GetCertificateDetailsRunTime(this._clsWinRENBELIXParameters.RenbelixSerialNumber, out insertedRENBELIXSerialNumber);

        // A result counts as valid only when it is non-empty and does not contain the text
        // "Error"; anything else is reported by the else branch at the end of this method.
        if (certDetails != string.Empty && certDetails != "" && !certDetails.Contains("Error"))
        {
          // The enrolled serial is trimmed before comparison, but the returned value is not, so
          // the returned value must already be free of surrounding spaces to match.
          if (!string.IsNullOrEmpty(certDetails) && this._clsWinRENBELIXParameters.RenbelixSerialNumber.Trim() == certDetails)
          {
            this.lblProcessing3.Text = "Please wait.......";
            this.lblProcessing3.Visible = true;
            // Replaced by the loaded certificate once LoadCertificate reports success; the tuple's
            // message part is not used here.
            X509Certificate2 certificate = new X509Certificate2();
  
            (bool certificate_Status, string certificate_Message, X509Certificate2 certTempData) = this.LoadCertificate(this._clsWinRENBELIXParameters.RenbelixSerialNumber);
            if (certificate_Status)
            {
              // Disabled once a certificate is available and before signing and posting begin;
              // nothing in this method enables it again.
              this.btnAction.Enabled = false;
              certificate = certTempData;
              HttpClient httpClient = new HttpClient();
              byte[] exponent = null;
              byte[] modulus = null;
              byte[] pubKeyBytes = null;
              byte[] signedHash = null;
              string digitalSignature = string.Empty;
              // BaseAddress is concatenated as is, so it must end with its own separator for the
              // path to join correctly.
              this._appParameters.OutputFilePath = this._clsWinRENBELIXParameters.BaseAddress + "RENBELIXEnroll/ApplyCommonRENBELIX//";
              // The extension is trimmed and lower-cased, so ".PDF" and ".pdf" both take the PDF
              // branch; a name without an extension takes the other branch.
              if (Path.GetExtension(this._clsWinRENBELIXParameters.FileName).Trim().ToLower() == ".pdf")
              {           
                
                // The PDF branch signs without calling VerifyPin, unlike the branch for other file
                // types.
                ICommonRENBELIXData commonRenbelixData = new SHAEncrypt();
                List<RENBELIXCommonData> pdfSignedData = commonRenbelixData.GetPDFSignedData(certificate, this._clsWinRENBELIXParameters);

                // Each pass overwrites the locals, so only the last list element's values are
                // kept; an empty list leaves all four values null and they are still sent.
                foreach (RENBELIXCommonData renbelixCommonData in pdfSignedData)
                {
                  signedHash = renbelixCommonData.signedHash;
                  exponent = renbelixCommonData.exponent;
                  modulus = renbelixCommonData.modulus;
                  pubKeyBytes = renbelixCommonData.pubKeyBytesData;
                }

                // Only the hash, exponent and modulus are copied back here; digitalSignature stays
                // empty in this branch because strDigitalSignature from the PDF result is not
                // read.
                this._clsWinRENBELIXParameters.SignedHash = signedHash;
                this._clsWinRENBELIXParameters.Exponent = exponent;
                this._clsWinRENBELIXParameters.Modulus = modulus;
                CommonData commonData = new CommonData();
                commonData.signedHash = signedHash;
                commonData.exponent = exponent;
                commonData.modulus = modulus;
                commonData.strDigitalSignature = digitalSignature;
                commonData.SessionID = this._clsWinRENBELIXParameters.SessionID;
                commonData.ProcedureName = this._clsWinRENBELIXParameters.ProcedureName;
                commonData.procedureParam = this._clsWinRENBELIXParameters.procedureParam;
                commonData.WebClientIP = this._clsWinRENBELIXParameters.WebClientIP;
                commonData.WinClientIP = this._clsWinRENBELIXParameters.WinClientIP;
                commonData.MACAddress = this._clsWinRENBELIXParameters.MACAddress;
                commonData.VPNIP = this._clsWinRENBELIXParameters.VPNIP;
                commonData.FileID = this._clsWinRENBELIXParameters.FileID;
                commonData.IsRENBELIXFileExists = this._clsWinRENBELIXParameters.IsRENBELIXFileExists;
                commonData.fileName = this._clsWinRENBELIXParameters.FileName;
                commonData.FolderName = this._clsWinRENBELIXParameters.FolderName;
                commonData.UserId = this._clsWinRENBELIXParameters.UserId;
                commonData.UserName = this._clsWinRENBELIXParameters.UserName;
                commonData.ModuleName = this._clsWinRENBELIXParameters.ModuleName;
                commonData.StatusID = this._clsWinRENBELIXParameters.StatusID;
                // FileBytes carries the public key bytes returned by the signer, not bytes read
                // from the file.
                commonData.FileBytes = pubKeyBytes;
                commonData.MachineName = Environment.MachineName;
                commonData.WindowLoggedInUserName = Environment.UserName;
                try
                {
                  // The raised MaxJsonLength stops JavaScriptSerializer from throwing on a large
                  // payload; byte arrays serialize as JSON number arrays, so the text grows
                  // quickly with array size.
                  string jsonRequest = new JavaScriptSerializer { MaxJsonLength = 999999999 }.Serialize(commonData);
                  HttpContent content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                  // Blocking on .Result keeps the UI thread waiting for the whole request; a
                  // network failure surfaces as an AggregateException, so the catch below shows
                  // that wrapper's message.
                  HttpResponseMessage result = httpClient.PostAsync(this._appParameters.OutputFilePath, content).Result;
                  if (result.IsSuccessStatusCode)
                  {
                     SignatureApiResponse response = new JavaScriptSerializer().Deserialize<SignatureApiResponse>(result.Content.ReadAsStringAsync().Result);
                      // For this module ResponseStatus is read as "code~text": "1~Done" shows only
                      // "Done", while any other code shows the whole string.
                      if (commonData.ModuleName == "Monthly Account Consolidation")
                      {
                        // A bare "1" has no second part, so indexing [1] throws and the inner
                        // catch shows its "Server not responding" message instead.
                        if (!string.IsNullOrEmpty(response.ResponseStatus) && response.ResponseStatus.Split(new char[1] { '~' })[0] == "1")
                          this.ShowMessage(this.lblProcessing3, response.ResponseStatus.Split(new char[1] { '~' })[1].ToString());
                        else
                          this.ShowMessage(this.lblProcessing3, response.ResponseStatus); 
                      }
                      else
                      {
                        this.ShowMessage(this.lblProcessing3, response.ResponseStatus);
                      }
                  }
                  else
                  {
                    // Any non-success status code is shown and the form closes; _appParameters is
                    // still set to null on the next line because Close does not leave this method.
                    MessageBox.Show("Server not responding. Please try after some time : " + result.StatusCode.ToString(), "Warning", MessageBoxButtons.OK);
                    this.Close();
                  }

                  this._appParameters = null;
                }
                catch (Exception ex)
                {
                  // This catch leaves the form open, whereas the matching catch in the non-PDF
                  // branch also closes it.
                  this._appParameters = null;
                  MessageBox.Show("Server not responding. Please try after some time : " + ex.Message, "Warning", MessageBoxButtons.OK);
                }
              }
              else
              {
                ICommonRENBELIXData commonRenbelixData = new SHAEncrypt();
                // Signing data is computed before VerifyPin runs, so it is produced even when the
                // PIN check fails and is used only when it passes.
                List<RENBELIXCommonData> commonSignedData = commonRenbelixData.GetCommonSignedData(certificate, this._clsWinRENBELIXParameters);
                (bool pin_Status, string pin_Message) = this.VerifyPin(certificate);
                if (pin_Status)
                {                  
                  // As in the PDF branch, only the last element's values survive the loop; here
                  // the signature string is also taken.
                  foreach (RENBELIXCommonData renbelixCommonData in commonSignedData)
                  {
                    signedHash = renbelixCommonData.signedHash;
                    exponent = renbelixCommonData.exponent;
                    modulus = renbelixCommonData.modulus;
                    pubKeyBytes = renbelixCommonData.pubKeyBytesData;
                    digitalSignature = renbelixCommonData.strDigitalSignature;
                  }

                  // Unlike the PDF branch, the public key bytes and signature string are also
                  // stored back on the shared parameters object.
                  this._clsWinRENBELIXParameters.SignedHash = signedHash;
                  this._clsWinRENBELIXParameters.Exponent = exponent;
                  this._clsWinRENBELIXParameters.Modulus = modulus;
                  this._clsWinRENBELIXParameters.PubKeyBytesData = pubKeyBytes;
                  this._clsWinRENBELIXParameters.strDigitalSignature = digitalSignature;
                  CommonData commonData = new CommonData();
                  commonData.signedHash = signedHash;
                  commonData.exponent = exponent;
                  commonData.modulus = modulus;
                  commonData.strDigitalSignature = digitalSignature;
                  commonData.SessionID = this._clsWinRENBELIXParameters.SessionID;
                  commonData.ProcedureName = this._clsWinRENBELIXParameters.ProcedureName;
                  commonData.procedureParam = this._clsWinRENBELIXParameters.procedureParam;
                  commonData.WebClientIP = this._clsWinRENBELIXParameters.WebClientIP;
                  commonData.WinClientIP = this._clsWinRENBELIXParameters.WinClientIP;
                  commonData.MACAddress = this._clsWinRENBELIXParameters.MACAddress;
                  commonData.VPNIP = this._clsWinRENBELIXParameters.VPNIP;
                  commonData.FileID = this._clsWinRENBELIXParameters.FileID;
                  commonData.IsRENBELIXFileExists = this._clsWinRENBELIXParameters.IsRENBELIXFileExists;
                  commonData.fileName = this._clsWinRENBELIXParameters.FileName;
                  commonData.FolderName = this._clsWinRENBELIXParameters.FolderName;
                  commonData.UserId = this._clsWinRENBELIXParameters.UserId;
                  commonData.UserName = this._clsWinRENBELIXParameters.UserName;
                  commonData.ModuleName = this._clsWinRENBELIXParameters.ModuleName;
                  commonData.StatusID = this._clsWinRENBELIXParameters.StatusID;
                  commonData.FileBytes = pubKeyBytes;
                  commonData.MachineName = Environment.MachineName;
                  commonData.WindowLoggedInUserName = Environment.UserName;

                  try
                  {
                    // This serializer keeps the default MaxJsonLength, so a payload over that
                    // limit throws InvalidOperationException, which the catch below reports as a
                    // server message and then closes the form.
                    string jsonRequest = new JavaScriptSerializer().Serialize(commonData);
                    HttpContent content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                    HttpResponseMessage result = httpClient.PostAsync(this._appParameters.OutputFilePath, content).Result;
                    if (result.IsSuccessStatusCode)
                    {
                      SignatureApiResponse response = new JavaScriptSerializer().Deserialize<SignatureApiResponse>(result.Content.ReadAsStringAsync().Result);
                      // The null check is redundant with == on strings but harmless; the
                      // "code~text" handling matches the PDF branch.
                      if (commonData.ModuleName != null && commonData.ModuleName == "Monthly Account Consolidation")
                      {
                        if (!string.IsNullOrEmpty(response.ResponseStatus) && response.ResponseStatus.Split(new char[1] { '~' })[0] == "1")
                          this.ShowMessage(this.lblProcessing3, response.ResponseStatus.Split(new char[1] { '~' })[1].ToString());
                        else
                          this.ShowMessage(this.lblProcessing3, response.ResponseStatus);
                      }
                      else
                      {

                        this.ShowMessage(this.lblProcessing3, response.ResponseStatus);
                      }
                    }
                    else
                    {
                      MessageBox.Show("Server not responding. Please try after some time : " + result.StatusCode.ToString(), "Warning", MessageBoxButtons.OK);
                      this.Close();
                    }
                    this._appParameters = null;
                  }
                  catch (Exception ex)
                  {
                    this._appParameters = null;
                    MessageBox.Show("Server not responding. Please try after some time : " + ex.Message, "Warning", MessageBoxButtons.OK);
                    this.Close();
                  }
                }
                else
                  this.ShowMessage(this.lblProcessing3, pin_Message);
              }
            }
            else
            {
              // Reached when LoadCertificate reports failure for the enrolled serial number.
              this.ShowMessage(this.lblProcessing3, "No Certificate Found. Please Connect Correct Digital Signature USB.");
            }
          }
        }
        else
        {
          // A known inserted serial number means a different token is plugged in; an empty one
          // means the lookup itself failed, and certDetails, which may carry the error text, is
          // appended to the message.
          if (!string.IsNullOrEmpty(insertedRENBELIXSerialNumber))
          {
            errorDetails = "Inserted digital token device serial number :(" + insertedRENBELIXSerialNumber + ") and enrolled serial number(" + this._clsWinRENBELIXParameters.RenbelixSerialNumber + ") Is Mismatch,Please connect correct Digital Signature USB Device..!";
            MessageBox.Show(errorDetails, "Warning");
            this.btnAction.Enabled = false;
          }
          else
          {
            errorDetails = "Error occurred during initialization of token device. Please contact to administrator..! " + certDetails;
            MessageBox.Show(errorDetails, "Warning");
            this.btnAction.Enabled = false;
          }
        }            
      }
      catch (Exception ex)
      {
        this._appParameters = null;
        // The exception message is compared exactly and case-sensitively; any other exception gets
        // the generic message, and both paths close the form.
        if (ex.Message == "m_safeCertContext is an invalid handle.")
        {
          MessageBox.Show("Invalid RENBELIX Inserted. Serial Number(" + this._clsWinRENBELIXParameters.RenbelixSerialNumber + ") mismatch.", "Warning", MessageBoxButtons.OK);
          this.Close();
        }
        else
        {
          MessageBox.Show("Error occured. Please Try Again....", "Warning", MessageBoxButtons.OK);
          this.Close();
        }
      }
    }

    
    /// <summary>
    /// Returns the constant 1 and has no side effects.
    /// </summary>
    private int SaveFileDetails() => 1;

    /// <summary>
    /// Returns comma-joined IPv4 addresses of this host, a hyphen-separated MAC address and, when a
    /// matching tunnel interface is up, its IPv4 address removed from the local list.
    /// </summary>
    private (string IPAddress, string VPNIP, string MACAddress) GetLocalIPAddress()
    {
      string LocalIpAddress = string.Empty;
      string VpnIpAddress = string.Empty;
      string MacAddresses = string.Empty;
      // DNS resolution runs outside the try block, so a failure here propagates to the caller,
      // while failures in the MAC and tunnel steps below are swallowed.
      foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
      {
        // Only IPv4 entries are kept; IPv6 addresses from the host entry are ignored.
        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
          if (string.IsNullOrEmpty(LocalIpAddress))
            LocalIpAddress = address.ToString();
          else
            LocalIpAddress = LocalIpAddress + "," + address.ToString();
        }
      }
      // Any exception from here on is swallowed, so the method returns whatever was gathered until
      // then, for example local addresses with an empty MAC.
      try
      {
        string mac = "";

        foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
          // The description filter is case-sensitive, so an adapter described with lower-case
          // "virtual" is not excluded.
          if (networkInterface.OperationalStatus == OperationalStatus.Up && (!networkInterface.Description.Contains("Virtual") && !networkInterface.Description.Contains("Pseudo")))
          {
            // Interfaces with no hardware address, such as loopback, return an empty string here
            // and are skipped.
            if (networkInterface.GetPhysicalAddress().ToString() != "")
            {
              // Each later match overwrites the earlier one, so the MAC of the last qualifying
              // interface is returned.
              mac = networkInterface.GetPhysicalAddress().ToString();
            }
          }
        }

        // The raw address is cut into two-character pairs: "001A2B3C4D5E" becomes six pairs joined
        // as "00-1A-2B-3C-4D-5E"; an empty string gives an empty result.
        var MacIds = (from i in Enumerable.Range(0, mac.Length / 2) select mac.Substring(i * 2, 2)).ToList();
        MacAddresses = string.Join("-", MacIds);

        // Only the first interface whose description contains the vendor string is checked for Up
        // status, and the interface list is queried again for each test.
        bool isCiscoVpnUp = NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault<NetworkInterface>(ni => ni.Description.Contains("Cisco")) != null && NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault<NetworkInterface>(ni => ni.Description.Contains("Cisco")).OperationalStatus == OperationalStatus.Up;
        
        if (isCiscoVpnUp)
        {
          // First throws only if no such interface exists, which the Up check above has already
          // ruled out.
          foreach (IPAddress ip in NetworkInterface.GetAllNetworkInterfaces().First(ni => ni.Description.Contains("Cisco")).GetIPProperties().UnicastAddresses.Select(u => u.Address))
          {
            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
              string[] LocalIps = LocalIpAddress.Split(',');
              // An IPv4 address of the tunnel interface is taken as the VPN address only if DNS
              // also reported it as a local address.
              string vpnIp = LocalIps.Where<string>(localIp => localIp == ip.ToString()).FirstOrDefault<string>();
              if (!string.IsNullOrEmpty(vpnIp))
              {
                // Removes every copy of the VPN address from the local list: with local "A,B" and
                // tunnel address A, the local list becomes "B" and VPN becomes "A".
                LocalIpAddress = string.Join(",", LocalIps.Where(localIp => localIp != vpnIp));
                // Guards against an empty leading entry so the returned list does not start with a
                // comma.
                if (LocalIpAddress.StartsWith(","))
                  LocalIpAddress = LocalIpAddress.Substring(1);
                VpnIpAddress = ip.ToString();
                // Stops at the first tunnel address that matches, so at most one VPN address is
                // reported.
                break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
      }
      
      return (LocalIpAddress, VpnIpAddress, MacAddresses);
    }

    private void DigitalSignMaster_Load(object sender, EventArgs e)
    {
      
    }

    /// <summary>
    /// Click handler for the ebill flow, which uses only the first DisplayProperties and
    /// EbillUserDetails entries; an empty list throws and the outer catch shows the exception text.
    /// </summary>
    private void btnEbillSign_Click(object sender, EventArgs e)
    {
      try
      {

        HttpClient httpClient = new HttpClient();
        string renbelixSerialNumber = string.Empty;
        string errorDetails = string.Empty;
        X509Certificate2 certificate = new X509Certificate2();
        // When ebillSign is null the click does nothing and no message is shown.
        if (ebillSign != null)
        {
          this.lblProcessing3.Text = "Please wait.......";
          this.lblProcessing3.Visible = true;

          if (!this.ValidateUtility())
            return;

          string insertedRENBELIXSerialNumber;
          // The serial number to match comes from the first display entry, not from the shared
          // parameters used by the common flow.
          renbelixSerialNumber = GetCertificateDetailsRunTime(ebillSign.DisplayProperties[0].RENBELIXSerialNumber, out insertedRENBELIXSerialNumber);
          if (renbelixSerialNumber != string.Empty && renbelixSerialNumber != "" && !renbelixSerialNumber.Contains("Error"))
          {
            if (!string.IsNullOrEmpty(renbelixSerialNumber) && ebillSign.DisplayProperties[0].RENBELIXSerialNumber.Trim() == renbelixSerialNumber)
            {
              (bool certificate_Status, string certificate_Message, X509Certificate2 certTempData) = this.LoadCertificate(ebillSign.DisplayProperties[0].RENBELIXSerialNumber);
              // Assigned before the status check, so certificate holds whatever LoadCertificate
              // returned even on failure; it is only used when the status is true.
              certificate = certTempData;


              if (certificate_Status)
              {
                (bool pin_Status, string pin_Message) = this.VerifyPin(certificate);
                if (pin_Status)
                {
                  // Disabled only after a passing PIN check; earlier failures leave the button
                  // usable for another attempt.
                  btnEbillSign.Enabled = false;

                  EbillData ebillData = new EbillData();
                  ebillData.fileName = ebillSign.DisplayProperties[0].FileName;
                  // The second part of the financial-year text is parsed: a value such as "1-2"
                  // yields 2; text without '-' or with a non-numeric second part throws into the
                  // outer catch.
                  ebillData.financialYear = Convert.ToInt32(ebillSign.EbillUserDetails[0].FinancialYearDesc.Split(new char[] { '-' })[1].ToString());
                  ebillData.folderName = ebillSign.DisplayProperties[0].FolderName;
                  ebillData.sessionID = ebillSign.EbillUserDetails[0].SessionID;
                  ebillData.userName = ebillSign.EbillUserDetails[0].UserName;
                  ebillData.modifiedBy = ebillSign.EbillUserDetails[0].UserName;
                  // These network fields are read from _appParameters, which each earlier request
                  // attempt in this form sets to null.
                  ebillData.mACAddress = this._appParameters.MACAddress;
                  ebillData.clientIP = this._appParameters.ClientIP;
                  ebillData.vPNIP = this._appParameters.VPNIP;
                  ebillData.SanctionNo = ebillSign.DisplayProperties[0].SanctionNumber;
                  ebillData.SanctionAmt = ebillSign.DisplayProperties[0].SanctionAmnt;
                  ebillData.RenbelixSerialNumber = ebillSign.DisplayProperties[0].RENBELIXSerialNumber;
                  ebillData.ClaimReferenceId = ebillSign.DisplayProperties[0].ClaimReferenceNumber;
                  ebillData.InternalApiBaseAdd = ebillSign.EbillUserDetails[0].InternalApiBaseAdd;
                  // The hash text is passed through CustomClass.Decrypt before it is placed in the
                  // request.
                  ebillData.StrHashData = CustomClass.Decrypt(ebillSign.EbillUserDetails[0].StrHashData);
                  ebillData.BucketName = ebillSign.DisplayProperties[0].BucketName;
                  ebillData.IsObjectStorage = ebillSign.DisplayProperties[0].IsObjectStorage;
                  ebillData.WindowUserID = WindowsIdentity.GetCurrent().Name;
                  ebillData.UtilityVersion = ebillSign.EbillUserDetails[0].VersionNumber;
                  // Convert.ToInt32 turns a null value into 0 and throws FormatException on
                  // non-numeric text, which the outer catch reports.
                  ebillData.SanctionId = Convert.ToInt32(ebillSign.DisplayProperties[0].SanctionId);
                  ebillData.StatusId = Convert.ToInt32(ebillSign.DisplayProperties[0].Status);
                  try
                  {
                    JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                    jsonSerializer.MaxJsonLength = 999999999;

                    // The exchange takes two requests: this endpoint returns the PDF to sign and
                    // its page number, and InternalApiBaseAdd later receives the signed result.
                    string internalAPIPDF = ebillSign.EbillUserDetails[0].InternalAPIPDF;
                    string ebillJsonRequest = jsonSerializer.Serialize(ebillData);
                    HttpContent content = new StringContent(ebillJsonRequest, Encoding.UTF8, "application/json");

                    HttpResponseMessage result = httpClient.PostAsync(internalAPIPDF, content).Result;
                    if (result.IsSuccessStatusCode)
                    {
                      string responseStr = result.Content.ReadAsStringAsync().Result;
                      // Newtonsoft.Json reads this response; it has no equivalent of
                      // JavaScriptSerializer's length limit.
                      EbillGetPDFbyteData ebillGetPDFbyteData = JsonConvert.DeserializeObject<EbillGetPDFbyteData>(responseStr);
                      JavaScriptSerializer serializer = new JavaScriptSerializer();
                      serializer.MaxJsonLength = 999999999;

                      // A null or malformed base64 field throws here and is reported by the inner
                      // catch as a server error.
                      byte[] pdfBytes = Convert.FromBase64String(ebillGetPDFbyteData.base64PDFbyte);
                      if (pdfBytes.Length != 0)
                      {
                        // The page number from the server response is passed to the signer
                        // together with the certificate and the literal "1".
                        byte[] PDFSignedData = CustomClass.GetPDFSignedData(certificate, pdfBytes, "1", ebillGetPDFbyteData.PageNo);
                        // An empty signed result leaves strBase64Data unset, yet the request below
                        // is still sent.
                        if (PDFSignedData.Length != 0)
                        {
                          ebillData.strBase64Data = Convert.ToBase64String(PDFSignedData);
                        }
                        ebillData.ProcedureName = ebillSign.EbillUserDetails[0].ProcedureName;
                        ebillData.procedureParam = ebillSign.procedureParam;
                        // The same ebillData object is sent again, now carrying the signed PDF and
                        // procedure details; the raised MaxJsonLength covers the large base64
                        // text.
                        string signedEbillJson = serializer.Serialize(ebillData);
                        HttpContent content2 = new StringContent(signedEbillJson, Encoding.UTF8, "application/json");
                        // The target is the same InternalApiBaseAdd value that was also sent
                        // inside the first request.
                        HttpResponseMessage result2 = httpClient.PostAsync(ebillSign.EbillUserDetails[0].InternalApiBaseAdd, content2).Result;
                        if (result2.IsSuccessStatusCode)
                        {
                          SignatureApiResponse response2 = new JavaScriptSerializer().Deserialize<SignatureApiResponse>(result2.Content.ReadAsStringAsync().Result);
                          this.lblProcessing3.Visible = true;

                          this.lblProcessing3.Text = response2.ResponseStatus;

                          MessageBox.Show(response2.ResponseStatus, "Caption", MessageBoxButtons.OK);
                          // The form closes after both success and failure of the final post, but
                          // stays open when the PDF is empty or the first request fails.
                          this.Close();
                        }
                        else
                        {

                          MessageBox.Show("RENBELIX has not been applied.Please try again after sometime.", "Caption", MessageBoxButtons.OK);
                          this.Close();
                        }
                      }
                      else
                        MessageBox.Show("File not found for digital Sign", "Caption", MessageBoxButtons.OK);
                    }
                    else
                      this.ShowMessage(this.lblProcessing3, "Server not responding. Please try after some time.");
                    // _appParameters is set to null after every attempt, successful or not.
                    this._appParameters = null;
                  }
                  catch (Exception ex)
                  {
                    this._appParameters = null;
                    MessageBox.Show("Server not responding. Please try after some time." + ex.Message.ToString(), "Caption", MessageBoxButtons.OK);
                  }
                }
                else
                {
                  // A PIN failure caused by an invalid certificate handle is reported as a serial
                  // mismatch, using CertSerialNumber from _appParameters.
                  if (pin_Message.Contains("m_safeCertContext is an invalid handle."))
                    this.ShowMessage(this.lblProcessing3, "Invalid RENBELIX Found. Serial Number (" + this._appParameters.CertSerialNumber + ") mismatch.");
                  else
                    this.ShowMessage(this.lblProcessing3, pin_Message);
                }
              }
              else
              {
                this.ShowMessage(this.lblProcessing3, "No Certificate Found. Please Connect Correct Digital Signature USB.");
              }
            }
          }
          else
          {
            // As in the common flow, a known inserted serial means the wrong token; otherwise the
            // returned text, possibly an error, is appended.
            if (!string.IsNullOrEmpty(insertedRENBELIXSerialNumber))
            {
              errorDetails = "Inserted digital token device serial number :(" + insertedRENBELIXSerialNumber + ") and enrolled serial number(" + ebillSign.DisplayProperties[0].RENBELIXSerialNumber + ") Is Mismatch,Please connect correct Digital Signature USB Device..!";
              MessageBox.Show(errorDetails, "Warning");
              this.btnEbillSign.Enabled = false;
            }
            else
            {
              errorDetails = "Error occurred during initialization of token device. Please contact to administrator..! " + renbelixSerialNumber;
              MessageBox.Show(errorDetails, "Warning");
              this.btnEbillSign.Enabled = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // This outer catch only shows the exception text; it neither closes the form nor resets
        // _appParameters.
        MessageBox.Show("Error :" + ex.Message.ToString());
      }
      
    }
    /// <summary>
    /// Encodes the UTF-8 bytes of the text as base64: "ab" becomes "YWI="; a null argument throws
    /// ArgumentNullException from GetBytes.
    /// </summary>
    public static string Base64Encode(string plainText)
    {
      var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
      return Convert.ToBase64String(plainTextBytes);
    }
    /// <summary>
    /// Fills the read-only details box with the certificate's names, validity, keys and chain; any
    /// exception is swallowed, leaving whatever text was built so far.
    /// </summary>
    private void SetIssuerDetails(X509Certificate2 certificateData)
    {
      try
      {
        // Cleared before the first cast, so a non-RSA key that fails the cast leaves the box
        // empty, which the tab handler below treats as a missing token.
        this.txtRENBELIXDetails.Text = string.Empty;
        RSACryptoServiceProvider publicKey = (RSACryptoServiceProvider) certificateData.PublicKey.Key;
        RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider();
        RSACryptoServiceProvider key = (RSACryptoServiceProvider)certificateData.PublicKey.Key;
        this.txtRENBELIXDetails.Text = "Name : " + certificateData.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, true) + Environment.NewLine + Environment.NewLine;
        
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Subject : " + certificateData.Subject + Environment.NewLine + Environment.NewLine;
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Issuer : " + certificateData.Issuer + Environment.NewLine + Environment.NewLine;
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "SerialNumber : " + certificateData.SerialNumber + Environment.NewLine + Environment.NewLine;
        // "hh" is a 12-hour clock paired with the "tt" AM/PM designator.
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "From Date : " + certificateData.NotBefore.ToString("yyyy-MM-dd hh:mm:ss tt") + "             To Date : " + certificateData.NotAfter.ToString("yyyy-MM-dd hh:mm:ss tt") + Environment.NewLine + Environment.NewLine;
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Thumbprint : " + certificateData.Thumbprint + Environment.NewLine + Environment.NewLine + Environment.NewLine;
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Version : " + certificateData.Version.ToString() + Environment.NewLine + Environment.NewLine;
        // ToXmlString(false) exports only the public modulus and exponent.
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Public Key (XML) : " + certificateData.PublicKey.Key.ToXmlString(false) + Environment.NewLine + Environment.NewLine;
        this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Public Key : " + certificateData.GetPublicKeyString() + Environment.NewLine + Environment.NewLine;
        // Revocation checking is turned off, so chain building needs no network access; Build's
        // return value is ignored because the elements it found are listed either way.
        X509Chain x509Chain = new X509Chain();
        x509Chain.ChainPolicy = new X509ChainPolicy();
        x509Chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
        x509Chain.ChainPolicy.ExtraStore.Add(certificateData);
        x509Chain.Build(certificateData);
        if (x509Chain.ChainElements.Count > 0)
        {
          X509ChainElementCollection chainElements = x509Chain.ChainElements;
          int count = chainElements.Count;
          this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Root Certificate Count : " + Convert.ToString(count) + Environment.NewLine + Environment.NewLine;
          // Chain elements run from the leaf to the root, so the last element is taken as the
          // root.
          X509Certificate2 rootCertificate = chainElements[count - 1].Certificate;
          // Splitting on '=' isolates the first attribute's value: "CN=Root, O=Org" gives parts
          // "CN", "Root, O" and "Org", and the text before the next comma, "Root", is shown.
          string[] subjectParts = rootCertificate.Subject.ToString().Trim().Split(new char[1]{'='});
          // A subject with a single attribute splits into only two parts, so no root name line is
          // added for it.
          if (subjectParts.Length > 2)
          {
            string[] rootNameParts = subjectParts[1].Split(new char[1]{','});
            if (rootNameParts.Count<string>() > 1)
            {
              this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Root Certificate : " + rootNameParts[0].ToString() + Environment.NewLine + Environment.NewLine;
            }
          }
          // Every chain element is listed, the leaf certificate included, under the same label.
          for (int index = 0; index < count; ++index)
          {
            X509Certificate2 chainCertificate = chainElements[index].Certificate;
            this.txtRENBELIXDetails.Text = this.txtRENBELIXDetails.Text + "Root Certificate Info : " + chainCertificate.ToString() + Environment.NewLine + Environment.NewLine;
          }
        }
        this.txtRENBELIXDetails.ReadOnly = true;
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// Keeps the user off the first tab while the details box is empty, sending them to the third
    /// tab with a warning.
    /// </summary>
    private void tabDigitalFileInfo_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        if (this.tabDigitalFileInfo.SelectedTab != this.tabPage1 || !(this.txtRENBELIXDetails.Text == string.Empty))
          return;
        // Changing the tab raises this event again, but the new selection is not tabPage1, so the
        // handler returns at once.
        this.tabDigitalFileInfo.SelectedTab = this.tabPage3;
        MessageBox.Show("Invalid/Missing RENBELIX Token.");
      }
      catch
      {
      }
    }
    /// <summary>
    /// Scans the current user's personal store and returns the last certificate whose private key
    /// sits in a removable container and whose key usage includes digital signature.
    /// </summary>
    private X509Certificate2 GetCertificateX509()
    {
      // Returned as is when nothing qualifies, so callers get an empty certificate object rather
      // than null.
      X509Certificate2 x509Certificate2 = new X509Certificate2();
      X509Store x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
      // OpenExistingOnly makes Open throw instead of creating the store when it does not exist;
      // that exception is not caught here.
      x509Store.Open(OpenFlags.OpenExistingOnly);
      X509Certificate2Collection certificates = x509Store.Certificates;
      for (int index = 0; index < certificates.Count; ++index)
      {
        try
        {
          // A certificate without a private key, or with a non-RSA key, throws here and is skipped
          // by the empty catch.
          if (((RSACryptoServiceProvider) certificates[index].PrivateKey).CspKeyContainerInfo.Removable)
          {
            // A later qualifying certificate replaces an earlier one, so store order decides which
            // one is returned.
            if (this.HasKeyUsage(certificates[index], X509KeyUsageFlags.DigitalSignature))
              x509Certificate2 = certificates[index];
          }
        }
        catch (Exception ex)
        {
        }
      }
      return x509Certificate2;
    }

     
  }
}
