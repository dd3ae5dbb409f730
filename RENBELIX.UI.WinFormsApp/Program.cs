/*
 * Starts the desktop signing utility either from a custom-protocol launch string or as a local
 * HTTP host. Main first takes a named mutex so that only one instance runs, and a second launch
 * shows a native message box and exits. With an argument, it splits the launch string into
 * encrypted segments and decrypts the first to pick a module. It then posts the session and
 * request id to a server URL carried in the arguments and copies the JSON reply into an
 * AppParameters object, alongside the machine's IPv4 addresses, MAC and Windows user from
 * GetLocalIPAddress. Without arguments, it opens a Web API self-host on port 8080 for as long as
 * the main form runs. Either way DigitalSignMaster receives the AppParameters, and any field that
 * a failed request or a missing value did not fill keeps its default.
 */
using RENBELIX.Application.Model;
using RENBELIX.Application.Model.Ebill;
using RENBELIX.Application.Model.Pension;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web.Http;
using System.Web.Http.SelfHost;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Web.Http.Cors;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Remoting.Metadata;
using System.Diagnostics;


namespace RENBELIX.UI.WinFormsApp
{
    using Application = System.Windows.Forms.Application;

    static class Program
    {
        /// <summary>
        /// Held in a static field so the named mutex object stays reachable for the whole run. The
        /// process that creates it owns it until that process ends, which is why later launches see
        /// isNew as false.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Native Win32 MessageBox, called with a zero owner handle so it can appear before any
        /// form exists. Callers pass 0 as uType, which gives the plain box with only an OK button.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MessageBox", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int MessageBox(IntPtr hwnd, string lpText, string lpCaption, uint uType);

        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded apartment for forms, the
        /// clipboard and COM-based dialogs to work.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool isNew;
            // Requests initial ownership of a machine-wide mutex named "Digital Signature". isNew
            // is true only for the first process to create it, so every later launch falls into
            // one of the early-exit branches below.
            mutex = new Mutex(true, "Digital Signature", out isNew);

            // Filled in step by step below and handed to the main form at the end. Any field that
            // a branch does not reach keeps its default value.
            AppParameters objAppParameters = new AppParameters();
            // Read only for its ModuleName, in the already-running message for module names not
            // matched below.
            clsWinRENBELIX objwin = new clsWinRENBELIX();
            // Stays null when there are no arguments, and only the argument path reads it.
            string[] launchArgs = null;

            if (args.Length != 0)
            {
                // Strips the launch prefix, in which %5E is the URL-encoded caret. If the argument
                // lacks the prefix, the string passes through unchanged.
                string startInfo = args[0].Replace("DSCSETUP:launch%5E","").ToString();
                // Any remaining encoded carets become real separators so the split can cut on
                // them.
                string url = startInfo.Replace("%5E", "^");
                string[] arrsplit = url.Split('^');
                // launchArgs keeps every caret-separated segment except the first. Example:
                // "DSCSETUP:launch%5Ex%5EP%5EQ" becomes "x^P^Q", which splits into [x, P, Q], so
                // launchArgs is [P, Q].
                launchArgs = new string[arrsplit.Length - 1];
                Array.Copy(arrsplit, 1, launchArgs, 0, launchArgs.Length);

                string Message= string.Empty;
                // The first launch segment is decrypted, lower-cased and trimmed before
                // comparison, so the module match ignores case and surrounding spaces. The same
                // comparison is repeated in each else-if and again in the dispatch further down.
                if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "dscdigitalsignaturesignatory")
                {
                    string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                    Message = "RENBELIX utility already running. You can not proceed RENBELIX Batch";
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "enroll digital signature")
                {
                    string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                    Message = "RENBELIX utility already running. You can not proceed RENBELIX Enrollment";
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "ebill pdf sign")
                {
                    string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                    Message = "RENBELIX utility already running. You can not proceed Ebill Sign";
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "pension digital sign")
                {
                    string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                    Message = "RENBELIX utility already running. You can not proceed Pension Digital Sign";
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "multiple pdf sign")
                {
                    string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                    Message = "RENBELIX utility already running. You can not proceed Ebill Sign!";
                }
                else
                {
                    // Fallback text for any module name not matched above. It takes ModuleName
                    // from the clsWinRENBELIX instance, not from the launch string.
                    Message = "Window RENBELIX utility already running. You can not proceed for the Module : '" + objwin.ModuleName + "'.";
                }

                // The message is built for every launch with arguments but shown only when another
                // instance already holds the mutex. The first instance carries on to the module
                // handling.
                if (!isNew)
                {
                    MessageBox(IntPtr.Zero, Message, "Attention!", 0);
                    return;
                }
            }
            else if (!isNew)
            {
                // A second launch without arguments gets a generic notice and exits, leaving the
                // first instance and its self-hosted API running.
                MessageBox(IntPtr.Zero, "RENBELIX utility already running.", "Attention!", 0);
                return;
            }

            if (args.Length != 0)
            {
                //IP AND MAC

                var (ClientIP, VPNIP, MACAddress) = GetLocalIPAddress();
                // These values come from the local network stack. The batch flow below may later
                // replace ClientIP with a value sent by the server.
                objAppParameters.ClientIP = ClientIP;
                objAppParameters.MACAddress = MACAddress;
                objAppParameters.VPNIP = VPNIP;
                // Domain-qualified name of the Windows account running the process.
                objAppParameters.WindowUserID = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

                // If the launch string has no segment after the first, launchArgs is empty. This
                // check then skips all module handling, so the form opens with only the machine
                // details set.
                if (launchArgs.Length != 0)
                {
                // Batch signing flow: the second segment carries the session, the request id and
                // the server URL, and the reply holds user details and display data for the batch.
                if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "dscdigitalsignaturesignatory")
                {

                    if (!string.IsNullOrEmpty(launchArgs[0]) && !string.IsNullOrEmpty(launchArgs[1]))
                    {
                        RENBELIXBatchSign obj = null;

                            // Unlike the enrollment and PDF flows, ModuleName is set here before
                            // the request, so it survives a failed call.
                            objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                            // The decrypted second segment is colon-separated: field 0 is the
                            // session id, field 1 the numeric request id, and fields 2 and 3 are
                            // rejoined below to rebuild the URL. Example: "S:7:a:b" gives
                            // SessionID "S", RequestID 7 and baseUrl "a:b".
                            string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                            clsGetRequestData getapidata = new clsGetRequestData();
                            // Field 1 must parse as an Int32, or Convert.ToInt32 throws here. That
                            // happens before the request is sent and outside the try blocks below.
                            getapidata.RequestID = Convert.ToInt32(requestDetails[1]);
                            getapidata.SessionID = requestDetails[0];

                            // Splitting on ':' also cut the URL at its scheme colon, so the next
                            // two fields are joined back with ':'. Any fields after the fourth are
                            // not included.
                            string baseUrl = string.Join(":", requestDetails.Skip(2).Take(2));

                        HttpClient client = new HttpClient();
                            // The request body is just the session id and request id, serialised
                            // as JSON.
                            var json = new JavaScriptSerializer().Serialize(getapidata);
                            HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");


                            try
                            {
                                // .Result blocks the thread until the reply arrives, and no form
                                // exists yet, so nothing else runs meanwhile. A network failure
                                // surfaces as an AggregateException, which the catch below
                                // reports.
                                HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                                // A non-success status leaves obj null without any message, so the
                                // form still opens with only the machine details filled.
                                if (response.IsSuccessStatusCode)
                                {
                                    // The whole body is read synchronously, and
                                    // JavaScriptSerializer then maps the JSON onto
                                    // RENBELIXBatchSign by property name.
                                    obj = new JavaScriptSerializer().Deserialize<RENBELIXBatchSign>(response.Content.ReadAsStringAsync().Result);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                            }

                            if (obj != null)
                            {
                                try
                                {
                                    // Every value is read from element 0 of the user-details list.
                                    // An empty list or a non-numeric id throws into the catch
                                    // below, and the fields assigned before that point stay in
                                    // place.
                                    objAppParameters.UserID = Convert.ToInt32(obj.RenbelixBatchUserdetails[0].UserId);
                                    objAppParameters.UserName = obj.RenbelixBatchUserdetails[0].UserName;
                                    objAppParameters.UserFullName = obj.RenbelixBatchUserdetails[0].UserFullName;
                                    objAppParameters.UserTypeID = Convert.ToInt32(obj.RenbelixBatchUserdetails[0].UserTypeId);
                                    objAppParameters.UserType = obj.RenbelixBatchUserdetails[0].UserType;
                                    objAppParameters.FinancialYear = obj.RenbelixBatchUserdetails[0].FinancialYear;
                                    objAppParameters.VersionNumber = obj.RenbelixBatchUserdetails[0].VersionNumber;
                                    objAppParameters.EnrollFileName = obj.RenbelixBatchUserdetails[0].EnrollFileName;

                                    // When both the signed destination folder and the file name
                                    // are present, Hash5 is kept as the raw string. Otherwise the
                                    // same string is decoded from Base64 into Hash512 bytes, which
                                    // throws FormatException if the text is not valid Base64.
                                    if (obj.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != "" && obj.RenbelixBatchDisplaydata[0].RenbelixSignedDistinationFolder != null
                                        && obj.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != "" && obj.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != null)
                                    {
                                        objAppParameters.Hash5 = obj.RenbelixBatchUserdetails[0].Hash5;

                                    }
                                    else
                                    {
                                        // This Hash512 value is replaced further down whenever
                                        // StrHash5 is present.
                                        objAppParameters.Hash512 = Convert.FromBase64String(obj.RenbelixBatchUserdetails[0].Hash5);
                                    }

                                // The decrypted certificate field is colon-separated: serial
                                // number, owner name and an optional session id. "S1:Owner" sets
                                // only the first two, "S1:Owner:X" also sets SessionId to "X", and
                                // "S1:Owner:" leaves SessionId unset because its third part is
                                // empty.
                                string[] strSplitCertSerialNumber_renbelix = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].CertSerialNumber_renbelix).Split(':');

                                objAppParameters.CertSerialNumber = strSplitCertSerialNumber_renbelix[0].ToString();
                                objAppParameters.RENBELIXOwnerName = strSplitCertSerialNumber_renbelix[1].ToString();
                                if (strSplitCertSerialNumber_renbelix.Length > 2)
                                {
                                    if (strSplitCertSerialNumber_renbelix[2].Length > 0)
                                    {
                                        objAppParameters.SessionId = strSplitCertSerialNumber_renbelix[2].ToString();
                                    }
                                }
                                // Copied as sent, without decryption, unlike most of the suffixed
                                // fields around it.
                                objAppParameters.InputFilePath = obj.RenbelixBatchUserdetails[0].InputFilePath_renbelix;

                                //Sample XML
                                if (obj.RenbelixBatchUserdetails[0].SampleXml_renbelix != "" && obj.RenbelixBatchUserdetails[0].SampleXml_renbelix != null)
                                {
                                    // Each optional field below is decrypted only when it is
                                    // non-empty, so a missing value leaves the AppParameters
                                    // default in place.
                                    objAppParameters.SampleXML = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].SampleXml_renbelix);
                                }
                                //Batch ID
                                if (obj.RenbelixBatchUserdetails[0].BatchID_renbelix != "" && obj.RenbelixBatchUserdetails[0].BatchID_renbelix != null)
                                {
                                    objAppParameters.BatchID = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].BatchID_renbelix);
                                }
                                //File ID
                                if (obj.RenbelixBatchUserdetails[0].FileID_renbelix != "" && obj.RenbelixBatchUserdetails[0].FileID_renbelix != null)
                                {
                                    objAppParameters.FileID = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].FileID_renbelix);
                                }
                                //StrHashData
                                if (obj.RenbelixBatchUserdetails[0].StrHashData != "" && obj.RenbelixBatchUserdetails[0].StrHashData != null)
                                {
                                    // Decryption runs before Base64 decoding, so the decrypted
                                    // text must be valid Base64 or FormatException is thrown and
                                    // caught below.
                                    objAppParameters.HashData = Convert.FromBase64String(CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].StrHashData));
                                }

                                //Status

                                if (obj.RenbelixBatchUserdetails[0].Status_renbelix != "" && obj.RenbelixBatchUserdetails[0].Status_renbelix != null)
                                {
                                    // Status travels as "id/text". Example: "3/Signed" sets
                                    // StatusID "3" and Status "Signed". A value without '/' throws
                                    // on index 1 and ends the copying.
                                    string[] strSplitArray_status_renbelix = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].Status_renbelix).Split('/');
                                    objAppParameters.StatusID = strSplitArray_status_renbelix[0];
                                    objAppParameters.Status = strSplitArray_status_renbelix[1];

                                }

                                //UserType

                                if (obj.RenbelixBatchUserdetails[0].UserType_renbelix != "" && obj.RenbelixBatchUserdetails[0].UserType_renbelix != null)
                                {
                                    // Four colon-separated parts in order: user type, batch
                                    // number, signatory level and batch date. This user type
                                    // overrides the one copied earlier, and fewer than four parts
                                    // throws into the catch below.
                                    string[] strSplitArray_UserType_renbelix = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].UserType_renbelix).Split(':');
                                    objAppParameters.UserType = strSplitArray_UserType_renbelix[0];
                                    objAppParameters.BatchNumber = strSplitArray_UserType_renbelix[1];
                                    objAppParameters.SignatoryLevel = strSplitArray_UserType_renbelix[2];
                                    objAppParameters.BatchDate = strSplitArray_UserType_renbelix[3];

                                }
                                //ClientIP

                                if (obj.RenbelixBatchUserdetails[0].ClientIP_renbelix != "" && obj.RenbelixBatchUserdetails[0].ClientIP_renbelix != null)
                                {
                                    // Replaces the locally detected ClientIP with the server's
                                    // decrypted value when one is sent.
                                    objAppParameters.ClientIP = CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].ClientIP_renbelix);
                                }

                                objAppParameters.OutputFilePath = obj.RenbelixBatchUserdetails[0].RenbelixApiBaseAdress;

                                //StrHash2
                                if (obj.RenbelixBatchUserdetails[0].StrHash2 != "" && obj.RenbelixBatchUserdetails[0].StrHash2 != null)
                                {
                                    objAppParameters.Hash256 = Convert.FromBase64String(CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].StrHash2));
                                }
                                //StrHash5
                                if (obj.RenbelixBatchUserdetails[0].StrHash5 != "" && obj.RenbelixBatchUserdetails[0].StrHash5 != null)
                                {
                                    // Overrides any Hash512 set earlier from Hash5, so StrHash5
                                    // wins when both are present.
                                    objAppParameters.Hash512 = Convert.FromBase64String(CustomClass.Decrypt(obj.RenbelixBatchUserdetails[0].StrHash5));
                                }

                                // Assigned last, so this is the OutputFilePath the form receives
                                // in the batch flow.
                                objAppParameters.OutputFilePath = obj.RenbelixBatchUserdetails[0].OutputFilePath;
                                // Bill count and net total are copied as strings, and only when
                                // non-empty.
                                if(obj.RenbelixBatchUserdetails[0].Numberbills!=null && obj.RenbelixBatchUserdetails[0].Numberbills != "")
                                    {
                                        objAppParameters.Numberbills = obj.RenbelixBatchUserdetails[0].Numberbills;
                                }

                                if (obj.RenbelixBatchUserdetails[0].TotalNetAmnt != null && obj.RenbelixBatchUserdetails[0].TotalNetAmnt != "")
                                {
                                    objAppParameters.NetTotalAmnt = obj.RenbelixBatchUserdetails[0].TotalNetAmnt;
                                }

                                // Unlike most fields here, this comes from the display-data list
                                // rather than from user details.
                                if (obj.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != null && obj.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName != "")
                                {
                                        objAppParameters.RenbelixSignedDestinationFileName = obj.RenbelixBatchDisplaydata[0].RenbelixSignedDestinationFileName;
                                }
                                // PurposeType is a fixed label per flow: "RENBELIX Batch" here and
                                // "RENBELIX Enrollment" in the enrollment branch. The PDF and
                                // pension flows leave it unset.
                                objAppParameters.PurposeType = "RENBELIX Batch";

                                // The full deserialised reply is attached as well, so data beyond
                                // element 0 stays available through AppParameters.
                                objAppParameters.renbelixBatchData = obj;
                                }
                                catch (Exception ex)
                                {
                                    // Any failure while copying fields is shown and swallowed. The
                                    // form still opens with whatever was assigned before the
                                    // failure.
                                    MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                                }
                            }
                    }
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "enroll digital signature")
                {
                    // Enrollment needs a third segment, because its server URL is a separate
                    // encrypted segment rather than part of the request details.
                    if (!string.IsNullOrEmpty(launchArgs[0]) && !string.IsNullOrEmpty(launchArgs[1]) && !string.IsNullOrEmpty(launchArgs[2]))
                    {
                        string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                        clsGetRequestData getapidata = new clsGetRequestData();
                        getapidata.RequestID = Convert.ToInt32(requestDetails[1]);
                        getapidata.SessionID = requestDetails[0];
                        string baseUrl = CustomClass.Decrypt(launchArgs[2]); 
                        HttpClient client = new HttpClient();

                            RENBELIXEnroll obj = null;
                            var json = new JavaScriptSerializer().Serialize(getapidata);
                            HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                            try
                            {

                                // Same blocking POST as in the batch flow. A failure shows a
                                // message and leaves obj null.
                                HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                                if (response.IsSuccessStatusCode)
                                {
                                    obj = new JavaScriptSerializer().Deserialize<RENBELIX.Application.Model.RENBELIXEnroll>(response.Content.ReadAsStringAsync().Result);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                            }

                            if (obj != null)
                            {

                                try
                                {
                                    objAppParameters.UserID = Convert.ToInt32(obj.UserDetails[0].UserId);
                                    objAppParameters.UserName = obj.UserDetails[0].UserName;
                                    objAppParameters.UserFullName = obj.UserDetails[0].UserFullName;
                                    objAppParameters.UserTypeID = Convert.ToInt32(obj.UserDetails[0].UserTypeId);
                                    objAppParameters.UserType = obj.UserDetails[0].UserType;
                                    objAppParameters.FinancialYear = obj.UserDetails[0].FinancialYear;
                                    objAppParameters.VersionNumber = obj.UserDetails[0].VersionNumber;
                                    // In this flow, both the session id and the API base address
                                    // come from the server reply rather than the launch string.
                                    objAppParameters.SessionId = obj.UserDetails[0].SessionID;
                                    objAppParameters.BaseAddress = obj.UserDetails[0].EnrollmentApiBaseAdress;

                                    // The output path is the server-given location for the signed
                                    // XML.
                                    objAppParameters.OutputFilePath = obj.UserDetails[0].SignedXmlPath;
                                    objAppParameters.PurposeType = "RENBELIX Enrollment";
                                    // ModuleName is decrypted again from the first segment. It is
                                    // set only when every copy above it succeeded.
                                    objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                                    objAppParameters.renbelixEnrollData = obj;

                                }
                                catch (Exception ex)
                                {
                                    MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                                }
                            }
                    }
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "ebill pdf sign")
                {
                    if (!string.IsNullOrEmpty(launchArgs[0]) && !string.IsNullOrEmpty(launchArgs[1]))
                    {
                        // E-bill signing parses the request details the same way, but the URL
                        // always comes from those details.
                        string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                        clsGetRequestData getapidata = new clsGetRequestData();
                        getapidata.RequestID = Convert.ToInt32(requestDetails[1]);
                        getapidata.SessionID = requestDetails[0];
                            string baseUrl = string.Empty;
                            // The URL is rebuilt only when the details have exactly three or four
                            // fields. With three fields, Take(2) yields one element, so "S:7:u"
                            // gives baseUrl "u". With five or more, baseUrl stays empty.
                            if(requestDetails.Length == 3 || requestDetails.Length == 4)
                            {
                                baseUrl = string.Join(":", requestDetails.Skip(2).Take(2));
                            }                        
                            HttpClient client = new HttpClient();
                        EbillSign obj = null;
                        var json = new JavaScriptSerializer().Serialize(getapidata);
                        HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                        try
                        {
                            HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                            if (response.IsSuccessStatusCode)
                            {
                                obj = new JavaScriptSerializer().Deserialize<RENBELIX.Application.Model.Ebill.EbillSign>(response.Content.ReadAsStringAsync().Result);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                        }

                        if (obj != null)
                        {
                            try
                            {
                                    // An empty user-details list is reported as a server failure
                                    // instead of throwing on element 0.
                                    if(obj.EbillUserDetails.Count > 0)
                                    {
                                        objAppParameters.UserID = Convert.ToInt32(obj.EbillUserDetails[0].UserId);
                                        objAppParameters.UserName = obj.EbillUserDetails[0].UserName;
                                        objAppParameters.UserFullName = obj.EbillUserDetails[0].UserFullName;

                                        objAppParameters.UserTypeID = Convert.ToInt32(obj.EbillUserDetails[0].UserTypeId);
                                        objAppParameters.UserType = obj.EbillUserDetails[0].UserType;
                                        objAppParameters.FinancialYear = obj.EbillUserDetails[0].FinancialYearDesc;
                                        objAppParameters.VersionNumber = obj.EbillUserDetails[0].VersionNumber;
                                        // UtilityVersion receives the same value as VersionNumber
                                        // in this flow.
                                        objAppParameters.UtilityVersion = obj.EbillUserDetails[0].VersionNumber;

                                        objAppParameters.SessionId = obj.EbillUserDetails[0].SessionID;
                                        // OutputFilePath here is the e-sign input location from
                                        // the reply.
                                        objAppParameters.OutputFilePath = obj.EbillUserDetails[0].EsignInputLocation;
                                        objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                                        // Stores the whole reply on ebillSign. The multiple-PDF
                                        // flow below stores into the same property.
                                        objAppParameters.ebillSign = obj;
                                    }
                                    else
                                    {
                                        MessageBox(IntPtr.Zero, "the server is not responding.Please try again!.", "Attention!", 0);
                                    }
                               }
                            catch (Exception ex)
                            {
                                MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                            }
                        }
                    }
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "pension digital sign")
                {
                    if (!string.IsNullOrEmpty(launchArgs[0]) && !string.IsNullOrEmpty(launchArgs[1]))
                    {
                        // Pension signing repeats the e-bill request steps, but deserialises a
                        // PPOSign reply and reads PensionUserDetails.
                        string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                        clsGetRequestData getapidata = new clsGetRequestData();
                        getapidata.RequestID = Convert.ToInt32(requestDetails[1]);
                        getapidata.SessionID = requestDetails[0];
                            string baseUrl = string.Empty;
                            if (requestDetails.Length == 3 || requestDetails.Length == 4)
                            {
                                baseUrl = string.Join(":", requestDetails.Skip(2).Take(2));
                            }
                            HttpClient client = new HttpClient();
                            PPOSign obj = null;
                            var json = new JavaScriptSerializer().Serialize(getapidata);
                            HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                            try
                            {

                                HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                                if (response.IsSuccessStatusCode)
                                {
                                    obj = new JavaScriptSerializer().Deserialize<RENBELIX.Application.Model.Pension.PPOSign>(response.Content.ReadAsStringAsync().Result); 
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0); 
                            }

                            if (obj != null)
                            {
                                try
                                {
                                    if (obj.PensionUserDetails.Count > 0)
                                    {
                                        objAppParameters.UserID = Convert.ToInt32(obj.PensionUserDetails[0].UserId);
                                        objAppParameters.UserName = obj.PensionUserDetails[0].UserName;
                                        objAppParameters.UserFullName = obj.PensionUserDetails[0].UserFullName;

                                        objAppParameters.UserTypeID = Convert.ToInt32(obj.PensionUserDetails[0].UserTypeId);
                                        objAppParameters.UserType = obj.PensionUserDetails[0].UserType;
                                        objAppParameters.FinancialYear = obj.PensionUserDetails[0].FinancialYearDesc;
                                        objAppParameters.VersionNumber = obj.PensionUserDetails[0].VersionNumber;
                                        objAppParameters.UtilityVersion = obj.PensionUserDetails[0].VersionNumber;

                                        // No OutputFilePath is assigned in this flow, so it keeps
                                        // its default.
                                        objAppParameters.SessionId = obj.PensionUserDetails[0].SessionID;
                                        objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                                        // The whole pension reply is stored on eppoSign.
                                        objAppParameters.eppoSign = obj;
                                    }
                                    else
                                    {
                                        MessageBox(IntPtr.Zero, "the server is not responding.Please try again!.", "Attention!", 0);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0); 
                                }
                            }
                        }
                }
                else if (CustomClass.Decrypt(launchArgs[0]).ToLower().Trim() == "multiple pdf sign")
                {
                    // Multiple-PDF signing uses the same request, reply type and field copying as
                    // the e-bill flow. Only the decrypted module name differs, so ModuleName is
                    // what distinguishes the two in AppParameters.
                    if (!string.IsNullOrEmpty(launchArgs[0]) && !string.IsNullOrEmpty(launchArgs[1]))
                    {
                        string[] requestDetails = CustomClass.Decrypt(launchArgs[1]).Split(':');
                        clsGetRequestData getapidata = new clsGetRequestData();
                        getapidata.RequestID = Convert.ToInt32(requestDetails[1]);
                        getapidata.SessionID = requestDetails[0];
                            string baseUrl = string.Empty;
                            if (requestDetails.Length == 3 || requestDetails.Length == 4)
                            {
                                baseUrl = string.Join(":", requestDetails.Skip(2).Take(2));
                            }
                            HttpClient client = new HttpClient();
                            EbillSign obj = null;
                            var json = new JavaScriptSerializer().Serialize(getapidata);
                            HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                            try
                            {
                                HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                                if (response.IsSuccessStatusCode)
                                {
                                    obj = new JavaScriptSerializer().Deserialize<RENBELIX.Application.Model.Ebill.EbillSign>(response.Content.ReadAsStringAsync().Result);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                            }

                            if (obj != null)
                            {
                                try
                                {          
                                    if (obj.EbillUserDetails.Count > 0)
                                    {
                                        objAppParameters.UserID = Convert.ToInt32(obj.EbillUserDetails[0].UserId);
                                        objAppParameters.UserName = obj.EbillUserDetails[0].UserName;
                                        objAppParameters.UserFullName = obj.EbillUserDetails[0].UserFullName;

                                        objAppParameters.UserTypeID = Convert.ToInt32(obj.EbillUserDetails[0].UserTypeId);
                                        objAppParameters.UserType = obj.EbillUserDetails[0].UserType;
                                        objAppParameters.FinancialYear = obj.EbillUserDetails[0].FinancialYearDesc;
                                        objAppParameters.VersionNumber = obj.EbillUserDetails[0].VersionNumber;
                                        objAppParameters.UtilityVersion = obj.EbillUserDetails[0].VersionNumber;
                                        objAppParameters.SessionId = obj.EbillUserDetails[0].SessionID;
                                        objAppParameters.OutputFilePath = obj.EbillUserDetails[0].EsignInputLocation; 
                                        objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                                        objAppParameters.ebillSign = obj;
                                }
                                    else
                                    {
                                        MessageBox(IntPtr.Zero, "the server is not responding.Please try again!.", "Attention!", 0);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    MessageBox(IntPtr.Zero, ex.Message, "Attention!", 0);
                                }
                            }
                        }
                }
                else
                {
                    // Any other module name takes four encrypted segments directly as module,
                    // session id, request id and API base address, with no server call here. Fewer
                    // than four segments throws IndexOutOfRangeException, which nothing here
                    // catches.
                    objAppParameters.ModuleName = CustomClass.Decrypt(launchArgs[0]);
                    objAppParameters.SessionId = CustomClass.Decrypt(launchArgs[1]);
                    objAppParameters.RequestID = CustomClass.Decrypt(launchArgs[2]);
                    objAppParameters.BaseAddress = CustomClass.Decrypt(launchArgs[3]);
                }

                }

                // Visual styles and the text rendering default must be set before the first form
                // is created, so these calls come before Application.Run.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
               // Application.Run blocks until the main form closes. The form receives the filled
               // parameters and a new ApiValueObserable.
               Application.Run(new DigitalSignMaster(objAppParameters, new ApiValueObserable<AppParameters>()));
            }
            else
            {
                // Start Self Hosting API
                var config = new HttpSelfHostConfiguration("http://localhost:8080");

                // Allows cross-origin calls from the two listed origins only, with any header and
                // any method.
                config.EnableCors(new EnableCorsAttribute("https://portal.example,https://training.portal.example", "*", "*"));
                // Raises the largest accepted request body to 50,000,000 bytes.
                config.MaxReceivedMessageSize = 50000000;
                // Maps api/{controller}/{id} to Web API controllers with id optional, so both
                // api/name and api/name/5 match.
                config.Routes.MapHttpRoute(
                    "API Default", "api/{controller}/{id}",
                    new { id = RouteParameter.Optional });

                // The using block disposes the server, closing the listener, once Application.Run
                // returns after the main form closes.
                using (var server = new HttpSelfHostServer(config))
                {
                    // Waits for the listener to open before the form starts. If binding fails, the
                    // exception is thrown here and startup stops.
                    server.OpenAsync().Wait();

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // In this mode the form gets an AppParameters with no fields set, since no
                    // launch string was parsed.
                    DigitalSignMaster objfrmMain = new DigitalSignMaster(objAppParameters, new ApiValueObserable<AppParameters>());

                    Application.Run(objfrmMain);
                }
            }

        }


        /// <summary>
        /// Check Run As Administator
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Builds a principal from the current process identity and checks membership in the
            // built-in Administrators role. Under UAC, a non-elevated process gets false even for
            // an administrator account.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static void GetMACIP(out string ClientIP, out string VPNIP, out string MACAddress)
        {
            // All outputs start empty, and MACAddress stays empty if no adapter qualifies.
            ClientIP = string.Empty;
            VPNIP = string.Empty;
            MACAddress = string.Empty;

            var mac = "";

            // Scans every adapter and keeps the last one that is up, whose description contains
            // neither "Virtual" nor "Pseudo" (a case-sensitive test), and that has a non-empty
            // hardware address.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up && !nic.Description.Contains("Virtual") &&
                    !nic.Description.Contains("Pseudo"))
                {
                    if (nic.GetPhysicalAddress().ToString() != "")
                    {
                        mac = nic.GetPhysicalAddress().ToString();
                    }
                }
            }
            // Cuts the hex string into two-character groups joined by dashes: "001A2B3C4D5E"
            // becomes "00-1A-2B-3C-4D-5E". An empty string yields an empty result.
            var sections = Enumerable.Range(0, mac.Length / 2).Select(i => mac.Substring(i * 2, 2)).ToList();
            MACAddress = string.Join("-", sections);

            // Looks up the adapter named exactly "Local Area Connection". First throws
            // InvalidOperationException if no adapter has that name, and nothing here catches it.
            NetworkInterface networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                             .First(x => x.Name == "Local Area Connection");

            // Takes that adapter's first IPv4 unicast address. VPNIP stays empty in this method.
            ClientIP = networkInterface.GetIPProperties().UnicastAddresses.First(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Address.ToString();
        }

        private static (string, string, string) GetLocalIPAddress()
        {
            string ClientIP = string.Empty;
            string VPNIP = string.Empty;
            string MACAddress = string.Empty;

            //Get Actual IP
            var host = Dns.GetHostEntry(Dns.GetHostName());
            // Collects every IPv4 address that DNS returns for this host name, comma-separated in
            // resolver order, so two addresses A and B give "A,B". This lookup sits outside the
            // try block, so a resolver failure propagates to the caller.
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    if (string.IsNullOrEmpty(ClientIP))
                        ClientIP = ip.ToString();
                    else
                        ClientIP = ClientIP + "," + ip.ToString();
                }
            }

            // Everything from here on is best-effort. Any exception is swallowed, and the method
            // returns whatever was gathered before it.
            try
            {
                //Get MAC Address
                var mac = "";

                // Same adapter scan as in GetMACIP: the last qualifying adapter's hardware address
                // wins.
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus == OperationalStatus.Up && !nic.Description.Contains("Virtual") &&
                        !nic.Description.Contains("Pseudo"))
                    {
                        if (nic.GetPhysicalAddress().ToString() != "")
                        {
                            mac = nic.GetPhysicalAddress().ToString();
                        }
                    }
                }

                // Formats the hardware address as dash-separated hex pairs, as in GetMACIP.
                var sections = Enumerable.Range(0, mac.Length / 2).Select(i => mac.Substring(i * 2, 2)).ToList();
                MACAddress = string.Join("-", sections);

                //Get VPN IP
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // Picks the first adapter whose description contains a fixed vendor string,
                    // whatever its state. Only that adapter is checked, even if several match.
                    var vpnNi = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(ni => ni.Description.Contains("Cisco"));

                    if (vpnNi != null)
                    {
                        if (vpnNi.OperationalStatus == OperationalStatus.Up)
                        {
                            foreach (var ip in vpnNi.GetIPProperties().UnicastAddresses.Select(u => u.Address))
                            {
                                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    // A VPN IPv4 address counts only if it also appears in the DNS
                                    // list. It is then removed from ClientIP and reported as
                                    // VPNIP. Example: ClientIP "A,B" with VPN address A gives
                                    // ClientIP "B" and VPNIP "A".
                                    var SplitClientIPAddress = ClientIP.Split(',').Where(localIp => localIp == ip.ToString()).FirstOrDefault();
                                    if (!string.IsNullOrEmpty(SplitClientIPAddress))
                                    {
                                        ClientIP = string.Join(",", ClientIP.Split(',').Where(localIp => localIp != SplitClientIPAddress));
                                        // Drops a leading comma if the join leaves one.
                                        if (ClientIP.StartsWith(",")) ClientIP = ClientIP.Substring(1);
                                        VPNIP = ip.ToString();
                                        // Stops at the first matching address, so at most one VPN
                                        // address is reported.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Returns an unnamed tuple in the order ClientIP, VPNIP, MACAddress, and callers
            // deconstruct it by position.
            return (ClientIP, VPNIP, MACAddress);
        }



        private static void GetExceptionLog(Exception ex, string ApiBaseAdress, string strModuleName, string UserName, string strConnectionString, string strsessionID)
        {
            try
            {
                // Builds a trace from the exception with file information, where frame 0 is the
                // method that threw. The line number is 0 when no debug symbols are available.
                StackTrace st = new StackTrace(ex, true);
                StackFrame frame = st.GetFrame(0);
                int line = frame.GetFileLineNumber();
                string methodName = st.GetFrame(0).GetMethod().Name;
                string exceptionMessage = ex.Message;
                // The full message joins the type name, message and stack trace with no
                // separators.
                string fullMessage = ex.GetType().FullName + ex.Message + ex.StackTrace;


                // Collects the error, the caller's context and the machine identity into one
                // record that is posted as JSON.
                RENBELIXErrorLogData objerror = new RENBELIXErrorLogData();
                objerror.ModuleName = strModuleName;
                objerror.line = line;
                objerror.MethodName = methodName.ToString();
                objerror.ErrorMessage = exceptionMessage.ToString();
                objerror.CompleteMsg = fullMessage.ToString();
                // Local time, not UTC.
                objerror.CreatedDate = DateTime.Now;
                objerror.UserName = UserName;
                objerror.WindowUser = WindowsIdentity.GetCurrent().Name;
                // Only the client IP list is logged, and the VPN and MAC values are discarded.
                var (ClientIP, VPNIP, MACAddress) = GetLocalIPAddress();
                objerror.CreatedClientIP = ClientIP.ToString();
                objerror.ConnectionString = strConnectionString;
                objerror.sessionID = strsessionID;

                string baseUrl = string.Empty;
                string[] urlParts = ApiBaseAdress.Split('/');
                if (urlParts[0].Length > 0 && urlParts[2].Length > 0 && urlParts[3].Length > 0 && urlParts[4].Length > 0)
                {
                    baseUrl = urlParts[0] + "//" + urlParts[2] + "/" + urlParts[3] + "/" + urlParts[4] + "/";
                }

                // If any checked part was empty, baseUrl is only the relative path
                // "RENBELIXErrorLog/WinErrorLog".
                baseUrl = baseUrl + "RENBELIXErrorLog/WinErrorLog";

                HttpClient client = new HttpClient();
                var json = new JavaScriptSerializer().Serialize(objerror);
                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                try
                {
                    // The reply is not inspected beyond its status. Posting failures and every
                    // earlier failure are swallowed, so this method never throws to its caller.
                    HttpResponseMessage response = client.PostAsync(baseUrl, httpContent).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        //Do Nothing.....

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

    }
}
