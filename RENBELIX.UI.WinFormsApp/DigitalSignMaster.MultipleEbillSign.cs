/*
 * Signs several e-bill documents with the officer's USB token certificate and posts the results to
 * internal web services. The click handler first makes sure the removable token holds a
 * certificate whose serial equals the enrolled one, using GetCertificateDetailsRunTime. It then
 * loads that certificate and checks its PIN. Next it fills an EbillData request from the form's
 * ebillSign data and _appParameters. In PDF mode it fetches the PDFs from the server, signs each
 * page-stamped PDF and posts them back. In hash mode it signs one stored hash per sanction and
 * posts the signature parts, and every outcome ends in a message box, with success closing the
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using RENBELIX.Application.Model.Ebill;
using RENBELIX.Application.Model;
using RENBELIX.Application.Encryption;
using System.Data;
using System.Net.Http;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace RENBELIX.UI.WinFormsApp
{
    public partial class DigitalSignMaster : Form, IObserver<AppParameters>
    {
        /// <summary>
        /// Digital Signature for eBilling Multiple
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMultipleEsign_Click(object sender, EventArgs e)
        {
            try
            {

                // One client serves every POST in this click, so the fetch and the upload in PDF
                // mode go through the same instance.
                HttpClient client = new HttpClient();
                string strReturnValue = string.Empty;
                string strErrorValue = string.Empty;
                // This placeholder is replaced by the certificate that LoadCertificate returns,
                // and it is used only after that load reports success.
                X509Certificate2 DSCcertificate = new X509Certificate2();
                // With no ebillSign data the click does nothing at all. The whole flow reads only
                // index 0 of DisplayProperties and EbillUserDetails, so both lists must hold at
                // least one entry.
                if (this.ebillSign != null)
                {

                    this.lblProcessing3.Text = "Please wait.......";
                    this.lblProcessing3.Visible = true;
                    // Nothing further happens unless ValidateUtility returns true, and the "Please
                    // wait" label then stays visible.
                    if (this.ValidateUtility())
                    {

                        // The result is the enrolled serial when a matching removable certificate
                        // is present, an empty string when none matches, or text beginning with
                        // "Error:" when the store cannot be read. The out value holds a removable
                        // certificate serial that did not match, and it feeds the mismatch message
                        // further down.
                        strReturnValue =
                            this.GetCertificateDetailsRunTime(this.ebillSign.DisplayProperties[0].RENBELIXSerialNumber,
                                out var strUsbTokenSerialNo);

                        // Rejects both the empty result and the "Error:" result, so only a real
                        // serial match goes on to loading the certificate.
                        if (strReturnValue != string.Empty &&
                            strReturnValue != "" && strReturnValue.Contains("Error") == false)
                        {
                            // Checks again that the returned serial equals the enrolled serial
                            // before the certificate is loaded by that same serial.
                            if (this.ebillSign.DisplayProperties[0].RENBELIXSerialNumber.Trim() == strReturnValue)
                            {
                                (bool isLoadSuccess, string strLoadCertificateError, X509Certificate2 cert) =
                                    this.LoadCertificate(this.ebillSign.DisplayProperties[0].RENBELIXSerialNumber);
                                DSCcertificate = cert;
                                if (isLoadSuccess)
                                {

                                    (bool isPinVerified, string strPinMessage) = this.VerifyPin(DSCcertificate);
                                    // Signing starts only after the token PIN has been checked
                                    // against the loaded certificate. A failure falls through to
                                    // the message branch below.
                                    if (isPinVerified)
                                    {
                                        // Disabled before any network call so a second click
                                        // cannot start a parallel signing run. Nothing in this
                                        // handler enables it again.
                                        btnMultipleEsign.Enabled = false;

                                        EbillData ebill = new EbillData();


                                        ebill.fileName = ebillSign.DisplayProperties[0].FileName;
                                        // Keeps the text after the first hyphen of the financial
                                        // year description and converts it to an integer. A
                                        // description with no hyphen, or a non-numeric second
                                        // part, throws, and the outer catch reports it.
                                        ebill.financialYear = Convert.ToInt32(ebillSign
                                            .EbillUserDetails[0]
                                            .FinancialYearDesc.Split('-')[1].ToString());
                                        ebill.folderName = ebillSign.DisplayProperties[0].FolderName;
                                        ebill.sessionID = ebillSign.EbillUserDetails[0].SessionID;
                                        ebill.userName = ebillSign.EbillUserDetails[0].UserName;
                                        ebill.modifiedBy = ebillSign.EbillUserDetails[0].UserName;
                                        ebill.mACAddress = _appParameters.MACAddress;
                                        ebill.clientIP = _appParameters.ClientIP;
                                        ebill.vPNIP = _appParameters.VPNIP;
                                        ebill.SanctionNo = ebillSign.DisplayProperties[0].SanctionNumber;
                                        ebill.SanctionAmt = ebillSign.DisplayProperties[0].SanctionAmnt;
                                        ebill.InternalApiBaseAdd = ebillSign.EbillUserDetails[0].InternalApiBaseAdd;
                                        // Only the PDF mode carries the decrypted hash data. In
                                        // hash mode the per-document hashes travel in
                                        // _ddoDscdocumentList instead.
                                        if (!ebillSign.EbillUserDetails[0].IsMultiplePDForXML)
                                        {
                                            ebill.StrHashData =
                                                CustomClass.Decrypt(
                                                    ebillSign.EbillUserDetails[0].StrHashData);
                                        }

                                        ebill.BucketName = ebillSign.DisplayProperties[0].BucketName;
                                        ebill.IsObjectStorage =
                                            ebillSign.DisplayProperties[0].IsObjectStorage;
                                        // Records the Windows account running the tool alongside
                                        // the e-bill user name from the server data.
                                        ebill.WindowUserID = WindowsIdentity.GetCurrent().Name;
                                        ebill.UtilityVersion = ebillSign.EbillUserDetails[0].VersionNumber;
                                        ebill.RenbelixSerialNumber = ebillSign.DisplayProperties[0].RENBELIXSerialNumber;
                                        ebill.ClaimReferenceId =
                                            ebillSign.DisplayProperties[0].ClaimReferenceNumber;
                                        // SanctionId and Status arrive as values that must convert
                                        // to integers. Non-numeric input throws here, before any
                                        // request is sent.
                                        ebill.SanctionId =
                                            Convert.ToInt32(ebillSign.DisplayProperties[0].SanctionId);
                                        ebill.StatusId = Convert.ToInt32(ebillSign.DisplayProperties[0].Status);




                                        // IsMultiplePDForXML picks the signing mode: false means
                                        // the server returns PDFs to sign, and true means stored
                                        // document hashes are signed directly.
                                        if (!ebillSign.EbillUserDetails[0].IsMultiplePDForXML)
                                        {

                                            ebill._EAdviceHashlst = ebillSign._EAdviceHashlst;
                                            ebill._EAdvicedocumnetlst = ebillSign._EAdvicedocumnetlst;
                                        }
                                        else
                                        {
                                            // Starts the request from an empty document list, so
                                            // only the entries copied below are sent.
                                            ebill._ddoDscdocumentList.Clear();
                                            // Keeps one document per sanction. OrderBy is stable,
                                            // so the first document in the original order wins
                                            // within each sanction. For example, entries with
                                            // SanctionIds 7, 3, 7 become the first 3 and the first
                                            // 7, which is two entries.
                                            var filteredList = this.ebillSign._ddoDscdocumentList
                                                .OrderBy(c => c.SanctionId)
                                                .GroupBy(g => g.SanctionId)
                                                .Select(x => x.FirstOrDefault());
                                            foreach (var item in filteredList)
                                            {
                                                ebill._ddoDscdocumentList.Add(new ddoDSCdocumnetlst
                                                {
                                                    SanctionId = item.SanctionId,
                                                    FileName = item.FileName,
                                                    RENBELIXFileId = item.RENBELIXFileId,
                                                    FolderName = item.FolderName,
                                                    Base64HashList1 = item.Base64HashList1,
                                                    ObjectStorageFlag = item.ObjectStorageFlag
                                                });
                                            }
                                            
                                            // The mode flag, procedure name and parameters are set
                                            // only when at least one document survived. With an
                                            // empty list the hash branch below skips signing and
                                            // sends nothing.
                                            if (ebill._ddoDscdocumentList != null &&
                                                ebill._ddoDscdocumentList.ToList().Count > 0)
                                            {
                                                ebill.IsMultiplePDForXML = ebillSign.EbillUserDetails[0].IsMultiplePDForXML;
                                                ebill.ProcedureName = ebillSign.EbillUserDetails[0].ProcedureName;
                                                ebill.procedureParam = ebillSign.procedureParam;
                                            }
                                        }
                                        try
                                        {
                                            if (!ebillSign.EbillUserDetails[0].IsMultiplePDForXML)
                                            {
                                                // set a limit on the JSON length
                                                JavaScriptSerializer js = new JavaScriptSerializer();
                                                // Base64 PDF and hash payloads easily exceed the
                                                // serializer's much smaller default limit. Without
                                                // this, Serialize would throw.
                                                js.MaxJsonLength = 999999999;
                                                string apiUrlPDF = ebillSign.EbillUserDetails[0].InternalAPIPDF;
                                                // The first request sends the whole ebill
                                                // description, and the server answers with the PDFs
                                                // to sign and their page numbers.
                                                string json = js.Serialize(ebill);
                                                HttpContent httpContentPDF = new StringContent(json, Encoding.UTF8,
                                                    "application/json");
                                                // Waits synchronously for the response, so the form
                                                // stays blocked until the server answers or the call
                                                // throws.
                                                var responsePDF =
                                                    client.PostAsync(apiUrlPDF, httpContentPDF).Result;
                                                if (responsePDF.IsSuccessStatusCode)
                                                {
                                                    //get the file name and bytes data
                                                    string strGetPDFbyteResp =
                                                        responsePDF.Content.ReadAsStringAsync().Result;
                                                    EbillGetPDFbyteData multiplePdfData =
                                                        JsonConvert
                                                            .DeserializeObject<EbillGetPDFbyteData>(
                                                                strGetPDFbyteResp);

                                                    js.MaxJsonLength = 999999999;
                                                    // Both lists must be non-empty. The loop below reads
                                                    // GetMultiplePageNo at the same index as each PDF,
                                                    // so the page list must be at least as long as the
                                                    // PDF list.
                                                    if (multiplePdfData != null &&
                                                        multiplePdfData.GetMultiplePDFbyte.Count > 0
                                                        && multiplePdfData.GetMultiplePageNo.Count > 0)
                                                    {
                                                        for (int i = 0;
                                                             i < multiplePdfData.GetMultiplePDFbyte.Count;
                                                             i++)
                                                        {
                                                            // A string that is not valid base64 throws
                                                            // FormatException here, and the catch below reports
                                                            // it as a server error.
                                                            byte[]
                                                                PdfBytes =
                                                                    Convert.FromBase64String(
                                                                        multiplePdfData
                                                                            .GetMultiplePDFbyte[i]); //file convert to byte-- from server
                                                            if (PdfBytes.Length != 0)
                                                            {
                                                                // Signs the PDF with the token certificate and
                                                                // places the signature on the page number given at
                                                                // the same index.
                                                                byte[] signedPdfBytes =
                                                                    CustomClass.GetPDFSignedData(DSCcertificate,
                                                                        PdfBytes, "1",
                                                                        multiplePdfData
                                                                            .GetMultiplePageNo[i]); //set image in selected pdf page no
                                                                // Empty inputs or signing results are skipped, so
                                                                // strMultipleBase64Data can end up shorter than the
                                                                // list of PDFs received. For example, three PDFs
                                                                // with one empty give two signed entries.
                                                                if (signedPdfBytes.Length != 0)
                                                                {
                                                                    ebill.strMultipleBase64Data.Add(Convert
                                                                        .ToBase64String(
                                                                            signedPdfBytes));
                                                                }
                                                            }
                                                        }

                                                        // Uploads only when at least one PDF was signed.
                                                        // Otherwise the user sees the failure message.
                                                        if (ebill.strMultipleBase64Data.Count > 0)
                                                        {
                                                            ebill.ProcedureName = ebillSign.EbillUserDetails[0].ProcedureName;
                                                            ebill.procedureParam = ebillSign.procedureParam;
                                                            // The same ebill object now also carries the signed
                                                            // PDFs and the procedure details, and it goes to
                                                            // InternalApiBaseAdd rather than to the PDF
                                                            // endpoint.
                                                            string jsonebill =
                                                                js.Serialize(ebill);
                                                            HttpContent httpContent = new StringContent(
                                                                jsonebill,
                                                                Encoding.UTF8, "application/json");
                                                            var responseMessage = client.PostAsync(
                                                                    ebillSign.EbillUserDetails[0].InternalApiBaseAdd,
                                                                    httpContent)
                                                                .Result;
                                                            if (responseMessage.IsSuccessStatusCode)
                                                            {
                                                                // The server's ResponseStatus text is shown as is,
                                                                // in both the label and a message box.
                                                                SignatureApiResponse
                                                                    apiResponse =
                                                                        new JavaScriptSerializer().Deserialize<
                                                                            SignatureApiResponse>(
                                                                            responseMessage.Content
                                                                                .ReadAsStringAsync().Result);
                                                                this.lblProcessing3.Visible = true;
                                                                this.lblProcessing3.Text = apiResponse.ResponseStatus;
                                                                MessageBox.Show(apiResponse.ResponseStatus,
                                                                    "Caption",
                                                                    MessageBoxButtons.OK);
                                                                // The form closes after the upload attempt, whether
                                                                // the server accepted the upload or rejected it.
                                                                this.Close();
                                                            }
                                                            else
                                                            {
                                                                MessageBox.Show(
                                                                    "RENBELIX has not been applied in Multiple file.Please try again after sometime.",
                                                                    "Caption",
                                                                    MessageBoxButtons.OK);
                                                                this.Close();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(
                                                                "RENBELIX has not been applied in Multiple file.Please try again after sometime.",
                                                                "Caption",
                                                                MessageBoxButtons.OK);
                                                            this.Close();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Here the form stays open, but the button stays
                                                        // disabled.
                                                        MessageBox.Show(
                                                            "File not found for Multiple digital Sign",
                                                            "Caption",
                                                            MessageBoxButtons.OK);
                                                    }

                                                }
                                                else
                                                {
                                                    this.ShowMessage(this.lblProcessing3,
                                                        "Server not responding. Please try after some time.");
                                                }

                                                // Cleared after every completed PDF-mode exchange,
                                                // whatever the server answered. The catch below
                                                // clears it as well, while a hash-mode run leaves it
                                                // set unless an exception occurs.
                                                this._appParameters = null;
                                            }
                                            else
                                            {
                                                // One clsWinRENBELIX instance is reused for all
                                                // documents. Only its Hash512 is replaced on each
                                                // pass before signing.
                                                ICommonRENBELIXData objCommonRENBELIXData = new SHAEncrypt();
                                                clsWinRENBELIX signParameters = new clsWinRENBELIX();
                                                if (ebill._ddoDscdocumentList.Count > 0)
                                                {

                                                    //for Multiple(signer event--arraylist loop)
                                                    foreach (var ddoDscDocument
                                                             in ebill._ddoDscdocumentList)

                                                    {
                                                        SignMultipleXML MultipleRenbelixDoc =
                                                            new SignMultipleXML();
                                                        // The stored hash is decoded from base64 and signed
                                                        // directly, so no document content is fetched in
                                                        // this mode.
                                                        signParameters.Hash512 =
                                                            Convert.FromBase64String(
                                                                ddoDscDocument.Base64HashList1);

                                                        // The SHAEncrypt implementation signs the hash with
                                                        // the token certificate. It returns the public key
                                                        // parts, the signed hash and a signature string.
                                                        List<RENBELIXCommonData>
                                                            lstcommonData =
                                                                objCommonRENBELIXData.GetCommonSignedData(
                                                                    DSCcertificate, signParameters);

                                                        // When signing returns null, the entry is still
                                                        // added below but carries no signature parts and no
                                                        // file or folder name.
                                                        if (lstcommonData != null)
                                                        {
                                                            // Each item overwrites the same fields, so if
                                                            // several are returned only the last one's values
                                                            // are sent.
                                                            foreach (RENBELIXCommonData commonDataitem in
                                                                     lstcommonData)
                                                            {
                                                                MultipleRenbelixDoc.Base64exp =
                                                                    Convert.ToBase64String(
                                                                        commonDataitem.exponent);
                                                                MultipleRenbelixDoc.Base64expmodules =
                                                                    Convert.ToBase64String(
                                                                        commonDataitem.modulus);
                                                                MultipleRenbelixDoc.Base64expHashClient =
                                                                    Convert.ToBase64String(
                                                                        commonDataitem.signedHash);
                                                                MultipleRenbelixDoc.Base64exppubKeyByteData =
                                                                    Convert.ToBase64String(
                                                                        commonDataitem.pubKeyBytesData);
                                                                MultipleRenbelixDoc.strDigitalSignature =
                                                                    commonDataitem
                                                                        .strDigitalSignature;
                                                            }

                                                            MultipleRenbelixDoc.strFileName =
                                                                ddoDscDocument.FileName;
                                                            MultipleRenbelixDoc.strFolderName =
                                                                ddoDscDocument.FolderName;
                                                            MultipleRenbelixDoc.Base64HashList1 =
                                                                ddoDscDocument.Base64HashList1;

                                                        }


                                                        // One entry per sanction is added, in the
                                                        // deduplicated order, including entries whose
                                                        // signing returned nothing.
                                                        ebill._lstMultipleXmlSign.Add(MultipleRenbelixDoc);
                                                    }

                                                    // One POST carries all the signed hashes together
                                                    // with the procedure name and parameters set
                                                    // earlier.
                                                    string jsonsignparam =
                                                        new JavaScriptSerializer().Serialize(ebill);
                                                    HttpContent httpcontentsignparam = new StringContent(
                                                        jsonsignparam,
                                                        Encoding.UTF8, "application/json");

                                                    HttpResponseMessage httpsignparamresponse =
                                                        client
                                                            .PostAsync(
                                                                ebillSign.EbillUserDetails[0]
                                                                    .InternalApiBaseAdd,
                                                                httpcontentsignparam)
                                                            .Result;
                                                    // A non-success status is reported as in PDF mode.
                                                    if (httpsignparamresponse.IsSuccessStatusCode)
                                                    {
                                                        SignatureApiResponse apiResponse =
                                                            new JavaScriptSerializer()
                                                                .Deserialize<SignatureApiResponse>(
                                                                    httpsignparamresponse.Content
                                                                        .ReadAsStringAsync().Result);
                                                        this.lblProcessing3.Visible = true;
                                                        this.lblProcessing3.Text = apiResponse.ResponseStatus;
                                                        MessageBox.Show(apiResponse.ResponseStatus,
                                                            "Caption",
                                                            MessageBoxButtons.OK);
                                                        this.Close();
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show(
                                                            "RENBELIX has not been applied in Multiple file.Please try again after sometime.",
                                                            "Caption",
                                                            MessageBoxButtons.OK);
                                                        this.Close();
                                                    }
                                                }

                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                            // Any failure during the requests, decoding or signing
                                            // lands here. The exception text is added to the
                                            // generic message, and the form stays open.
                                            this._appParameters = null;
                                            MessageBox.Show(
                                                "Server not responding. Please try after some time." +
                                                ex.Message.ToString(),
                                                "Caption",
                                                MessageBoxButtons.OK);
                                        }
                                    }
                                    else
                                    {
                                        // This particular PIN-check message is shown as a serial
                                        // mismatch quoting _appParameters.CertSerialNumber. Any
                                        // other message is shown as received.
                                        if (strPinMessage.Contains(
                                                "m_safeCertContext is an invalid handle."))
                                            this.ShowMessage(this.lblProcessing3,
                                                "Invalid RENBELIX Found. Serial Number (" +
                                                this._appParameters.CertSerialNumber +
                                                ") mismatch.");
                                        else
                                            this.ShowMessage(this.lblProcessing3,
                                                strPinMessage);
                                    }
                                }
                                else
                                {
                                    // Reached when the certificate with the enrolled serial could
                                    // not be loaded from the token.
                                    this.ShowMessage(this.lblProcessing3,
                                        "No Certificate Found. Please Connect Correct Digital Signature USB.");

                                }
                            }
                        }
                        else
                        {


                            // A non-empty out value means a removable certificate was found but
                            // with a different serial. The user sees both serials and must insert
                            // the right token.
                            if (!string.IsNullOrEmpty(strUsbTokenSerialNo))
                            {
                                strErrorValue =
                                    "Inserted digital token device serial number :(" + strUsbTokenSerialNo +
                                    ") and enrolled serial number(" +
                                    this.ebillSign.DisplayProperties[0].RENBELIXSerialNumber +
                                    ") Is Mismatch,Please connect correct Digital Signature USB Device..!";

                                MessageBox.Show(strErrorValue, "Warning");
                                btnMultipleEsign.Enabled = false;
                            }
                            else
                            {
                                // With no other token serial found, the failure is treated as a
                                // token initialization problem. Any "Error:" text from the store
                                // lookup is appended to the message.
                                strErrorValue = "Error occurred during initialization of token device. Please contact to administrator..! " +
                                                        strReturnValue;
                                MessageBox.Show(strErrorValue, "Warning");
                                btnMultipleEsign.Enabled = false;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches everything else in the handler, including the index, conversion and
                // parsing failures noted above. The button keeps whatever state it had.
                System.Windows.Forms.MessageBox.Show("Error :" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Searches the current user's personal certificate store for removable certificates and
        /// returns the serial that equals the trimmed back-end serial, or an empty string when none
        /// matches. UsbTokenSerialNo gets the serial of a non-matching removable certificate, the
        /// last one seen when there are several. A failure to open or read the store returns
        /// "Error:" followed by the exception message. The serial match is a case-sensitive string
        /// comparison, so a back-end value of " 1A2B " matches a certificate serial of 1A2B, but
        /// "1a2b" does not.
        /// </summary>
        private string GetCertificateDetailsRunTime(string strBackEndSerialNo, out string UsbTokenSerialNo)
        {
            string strSerialNo = string.Empty;
            UsbTokenSerialNo = string.Empty;
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly throws if the store does not exist, and the outer catch turns
                // that into the "Error:" result.
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificates = store.Certificates;
                try
                {
                    for (int i = 0; i < certificates.Count; i++)
                    {
                        // Each certificate is checked on its own, so one unreadable certificate
                        // does not stop the search.
                        try
                        {
                            // Only RSA keys held by a CSP whose key container is marked removable,
                            // as on a USB token, are considered. Certificates with no private key,
                            // or with keys of another provider type, throw here and are skipped by
                            // the empty catch.
                            if (((RSACryptoServiceProvider)certificates[i].PrivateKey).CspKeyContainerInfo.Removable)
                            {
                                if (HasKeyUsage(certificates[i], X509KeyUsageFlags.DigitalSignature))
                                {
                                    // When several certificates match, the result is the same
                                    // serial anyway, so the order of the store does not matter for
                                    // a match.
                                    if (certificates[i].SerialNumber == strBackEndSerialNo.Trim())
                                    {
                                        strSerialNo = certificates[i].SerialNumber;
                                    }
                                    else
                                    {
                                        // This can also be set when a matching certificate exists.
                                        // The caller uses it only when no match was found.
                                        UsbTokenSerialNo = certificates[i].SerialNumber;
                                    }
                                }
                                else
                                {
                                    if (certificates[i].SerialNumber == strBackEndSerialNo.Trim())
                                    {
                                        strSerialNo = certificates[i].SerialNumber;
                                    }
                                    else
                                    {
                                        UsbTokenSerialNo = certificates[i].SerialNumber;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    strSerialNo = "Error:" + ex.Message.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure opening or enumerating the store yields text starting with "Error:".
                // The caller rejects that text through its Contains("Error") check.
                strSerialNo = "Error:" + ex.Message.ToString();
            }
            return strSerialNo;
        }

        /// <summary>
        /// Releases the designer's component container only on an explicit dispose, then lets the
        /// base Form release the window and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
