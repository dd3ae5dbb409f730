// Stand-in for the web portal and its APIs (a server that can't be had here). It answers every
// call the utility makes (by the last segment of the path) from portal-data.json and from the
// documents it makes (payment XML, bill/order PDFs, pension XML, their hashes); it checks for real
// what comes back (XML signatures, PDF signatures, RSA signatures over hashes, the enrollment),
// stores it under stubs/.out/portal-store/<job>/ and answers what it found. It also plays the
// web page: `url <job>` prints the DSCSETUP: launch URL, `send <job>` posts AppParameters to the
// utility's local listener. Usage: mono Portal.exe serve | url <job> | send <job>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENBELIX.Application.Model;
using RENBELIX.Application.Model.Ebill;
using RENBELIX.Application.Model.Pension;
using RENBELIX.Application.Model.RENBELIXUtility;
using RENBELIX.UI.WinFormsApp;

namespace RENBELIX.Portal
{
    public static class Portal
    {
        public const string Api = "http://localhost/RenbelixWinApi/api/";
        static readonly string Root = FindRoot();
        static readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "Portal", "portal-data.json")));
        public static readonly string Store = Path.Combine(Root, "stubs", ".out", "portal-store");
        static readonly JavaScriptSerializer Js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        static readonly Dictionary<string, Docs> Made = new Dictionary<string, Docs>();
        static string enrolledSerial = (string)Data["enrolledSerial"];
        static string enrolledOwner = (string)Data["enrolledOwner"];
        static byte[] enrolledModulus;
        static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

        class Docs { public string Xml, Served, Hash5; public byte[] XmlBytes; public List<byte[]> Pdfs = new List<byte[]>(); public List<int> Pages = new List<int>(); }
        class Refused : Exception { public readonly int Code; public Refused(int code, string m) : base(m) { Code = code; } }

        static int Main(string[] args)
        {
            string cmd = args.FirstOrDefault();
            if (cmd == "serve") { Start(); Thread.Sleep(Timeout.Infinite); }
            else if (cmd == "url" && args.Length == 2) Console.WriteLine(LaunchUrl(args[1]));
            else if (cmd == "send" && args.Length == 2) Console.WriteLine(Send(args[1]));
            else
            {
                Console.Error.WriteLine("usage: Portal.exe serve | url <job> | send <job>\njobs: " + string.Join(" ", JobNames()));
                return 2;
            }
            return 0;
        }

        static string FindRoot()
        {
            foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
                for (string d = Path.GetFullPath(start); d != null; d = Path.GetDirectoryName(d))
                    if (File.Exists(Path.Combine(d, "stubs", "Portal", "portal-data.json"))) return d;
            throw new FileNotFoundException("stubs/Portal/portal-data.json not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        public static IEnumerable<string> JobNames() => ((JObject)Data["jobs"]).Properties().Select(p => p.Name);

        static JObject Job(string name)
        {
            JObject own = (JObject)Data["jobs"][name] ?? throw new ArgumentException("no job named " + name);
            JObject job = own["base"] != null ? Job((string)own["base"]) : new JObject();
            job.Merge(own.DeepClone(), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            job["name"] = name;
            return job;
        }

        static JObject User(JObject job) => (JObject)Data["users"][(string)job["user"]];
        static string S(JToken t, string key) => (string)t[key] ?? "";
        static string Version(JObject job) => (string)(job["version"] ?? Data["version"]);
        static string Enc(string s) => CustomClass.Encrypt(s);
        static string B64(byte[] b) => Convert.ToBase64String(b);
        static byte[] Sha512(byte[] b) { using (var h = SHA512.Create()) return h.ComputeHash(b); }
        static byte[] Sha256(byte[] b) { using (var h = SHA256.Create()) return h.ComputeHash(b); }
        static List<ClsInfo> Items(JObject job) => (job["items"] ?? new JArray()).Select((t, i) => new ClsInfo { DisplayName = S(t, "DisplayName"), DisplayValue = S(t, "DisplayValue"), SrNumber = i + 1 }).ToList();

        static string ModuleName(JObject job)
        {
            switch (S(job, "kind"))
            {
                case "batch": return "dscdigitalsignaturesignatory";
                case "enroll": return "enroll digital signature";
                case "pension": return "pension digital sign";
                case "ebill": return S(job, "mode") == "single" ? "ebill pdf sign" : "multiple pdf sign";
                default: return S(job, "moduleName");
            }
        }

        static string DetailsPath(JObject job)
        {
            switch (S(job, "kind"))
            {
                case "batch": return "RENBELIXBatch/GetBatchDetails";
                case "enroll": return "RENBELIXEnroll/GetEnrollDetails";
                case "ebill": return "Ebill/GetEbillDetails";
                case "pension": return "Pension/GetPPODetails";
                default: return "";
            }
        }

        // ---- the web page: launch URL and the POST to the utility's local listener ----

        public static string LaunchUrl(string name)
        {
            JObject job = Job(name);
            string sid = S(job, "sessionId"), rid = S(job, "requestId");
            string[] parts;
            if (S(job, "kind") == "enroll")
                parts = new[] { ModuleName(job), sid + ":" + rid, Api + DetailsPath(job) };
            else if (S(job, "kind") == "common")
                parts = new[] { ModuleName(job), sid, rid, Api };
            else
                parts = new[] { ModuleName(job), sid + ":" + rid + ":" + Api + DetailsPath(job) };
            return "DSCSETUP:launch%5Eportal%5E" + string.Join("%5E", parts.Select(Enc));
        }

        public static string Send(string name, string listener = "http://localhost:8080/api/AppParameters")
        {
            JObject job = Job(name);
            string sid = S(job, "sessionId"), rid = S(job, "requestId"), kind = S(job, "kind");
            var body = new Dictionary<string, string> { ["ModuleName"] = Enc(ModuleName(job)) };
            if (kind == "batch")
                body["UserDetails"] = Enc(sid + ":" + rid + ":" + Api.Replace("//localhost/", "//localhost:80/") + DetailsPath(job));
            else if (kind == "enroll")
            {
                body["UserDetails"] = Enc(sid + ":" + rid);
                body["BaseAddress"] = Enc(Api + DetailsPath(job));
            }
            else if (kind == "common")
            {
                body["SessionId"] = Enc(sid);
                body["RequestID"] = Enc(rid);
                body["BaseAddress"] = Enc(Api);
            }
            else throw new ArgumentException(name + " is started by its launch URL only (the listener takes batch, enrollment and common requests)");
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
            {
                HttpResponseMessage r = client.PostAsync(listener, new StringContent(Js.Serialize(body), Encoding.UTF8, "application/json")).Result;
                return (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().Result;
            }
        }

        // ---- the server ----

        public static HttpListener Start(string prefix = "http://*:80/")
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("portal: listening on " + prefix + ", store " + Store);
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch (Exception) { break; }
                    lock (Made) Serve(c);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(HttpListenerContext c)
        {
            string endpoint = c.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
            string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int code = 200;
            string json, note;
            try
            {
                (json, note) = Answer(endpoint, body, c.Request.Url.AbsolutePath);
            }
            catch (Exception e)
            {
                code = e is Refused r ? r.Code : 500;
                note = e is Refused ? e.Message : e.GetType().Name + ": " + e.Message;
                json = Js.Serialize(new SignatureApiResponse { ErrorCodes = code.ToString(), ResponseStatus = note });
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + c.Request.HttpMethod + " " + c.Request.Url.Host + c.Request.Url.AbsolutePath + " -> " + code + " " + note);
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            c.Response.StatusCode = code;
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.ContentLength64 = bytes.Length;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        static (string, string) Answer(string endpoint, string body, string path)
        {
            switch (endpoint)
            {
                case "GetBatchDetails": { JObject job = ByRequest(body, "batch"); return (Js.Serialize(BatchDetails(job)), Tag(job) + "batch details"); }
                case "GetXMLbyte":
                case "GetSignXMLbyte": return BatchFile(endpoint, Js.Deserialize<DigitalData>(body));
                case "SaveSignedXML": return Reply(CheckBatch(Js.Deserialize<DigitalData>(body), body));
                case "GetEnrollDetails": { JObject job = ByRequest(body, "enroll"); return (Js.Serialize(EnrollDetails(job)), Tag(job) + "enrollment details"); }
                case "GetPurpose":
                {
                    JObject job = BySession(HttpUtility.ParseQueryString(body)["SessionID"]);
                    string list = Js.Serialize(job["purposes"].Select(p => new clsPurpose { Value = (int)p["Value"], Text = S(p, "Text") }).ToList());
                    return (JsonConvert.SerializeObject(new { PurposeList = "Items=" + list + ";" }), Tag(job) + job["purposes"].Count() + " purposes");
                }
                case "ValidRootName":
                {
                    // a job with its own "api" (another portal application) answers its own root list
                    JToken roots = JobNames().Select(Job).FirstOrDefault(j => j["api"] != null && path.StartsWith(new Uri((string)j["api"]).AbsolutePath))?["rootList"] ?? Data["rootList"];
                    return (JsonConvert.SerializeObject(new RootValidDateData { IsActive = true, ValidateDate = (DateTime)roots["validateDate"], RootData = S(roots, "rootData") }), "root list " + S(roots, "rootData"));
                }
                case "DigitalSignatureEnroll": return Reply(CheckEnroll(body));
                case "GetEbillDetails": { JObject job = ByRequest(body, "ebill"); return (Js.Serialize(EbillDetails(job)), Tag(job) + "e-bill details"); }
                case "GetPDFbyte": return EbillFiles(Js.Deserialize<EbillData>(body));
                case "SaveSignedPDF": return Reply(CheckEbill(Js.Deserialize<EbillData>(body), body));
                case "GetPPODetails": { JObject job = ByRequest(body, "pension"); return (Js.Serialize(PensionDetails(job)), Tag(job) + "pension order details"); }
                case "GetPPObyte": return PensionFiles(Js.Deserialize<PPOData>(body));
                case "SavePPOSigned": return Reply(CheckPension(Js.Deserialize<PPOData>(body), body));
                case "GetRenbelixRequestDetails": { JObject job = ByRequest(body, "common"); return (Js.Serialize(CommonDetails(job)), Tag(job) + "request details"); }
                case "ApplyCommonRENBELIX": return Reply(CheckCommon(Js.Deserialize<CommonData>(body), body));
                default: throw new Refused(404, "no API " + endpoint);
            }
        }

        static string Tag(JObject job) => "[" + job["name"] + "] ";

        static (string, string) Reply((JObject job, List<string> bad, List<string> good) r)
        {
            bool ok = r.bad.Count == 0;
            string text = ok ? "Verified: " + string.Join("; ", r.good) : "Not accepted: " + string.Join("; ", r.bad);
            if (S(r.job, "moduleName") == "Monthly Account Consolidation")
                text = (ok ? "1~" : "0~") + text;
            File.AppendAllText(Path.Combine(JobStore(r.job), "results.txt"), DateTime.Now.ToString("s") + " " + text + Environment.NewLine);
            return (Js.Serialize(new SignatureApiResponse { ErrorCodes = ok ? "" : "Rejected. ", ResponseStatus = text }), Tag(r.job) + text);
        }

        static JObject ByRequest(string body, string kind)
        {
            clsGetRequestData req = Js.Deserialize<clsGetRequestData>(body);
            JObject job = JobNames().Select(Job).FirstOrDefault(j => (int)j["requestId"] == req.RequestID && S(j, "sessionId") == req.SessionID && S(j, "kind") == kind);
            if ((bool?)job?["withdrawn"] == true) throw new Refused(410, Tag(job) + kind + " request " + req.RequestID + " was withdrawn");
            return job ?? throw new Refused(404, "no " + kind + " request " + req.RequestID + " in session " + req.SessionID);
        }

        static JObject BySession(string sessionId) =>
            JobNames().Select(Job).FirstOrDefault(j => S(j, "sessionId") == sessionId) ?? throw new Refused(404, "unknown session " + sessionId);

        static string JobStore(JObject job)
        {
            string dir = Path.Combine(Store, S(job, "name"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void Keep(JObject job, string file, byte[] bytes) => File.WriteAllBytes(Path.Combine(JobStore(job), file), bytes);

        // ---- documents the portal makes ----

        static Docs DocsOf(JObject job)
        {
            string name = S(job, "name");
            if (Made.TryGetValue(name, out Docs d)) return d;
            d = new Docs();
            switch (S(job, "kind"))
            {
                case "batch":
                    d.Xml = BatchXml(job, false);
                    d.Hash5 = Hash5(d.Xml);
                    d.Served = (bool?)job["alterAfterHash"] == true ? BatchXml(job, true) : (bool?)job["truncated"] == true ? d.Xml.Substring(0, d.Xml.Length / 2) : d.Xml;
                    Keep(job, "served-" + S(job, "file"), Utf8.GetBytes(d.Served));
                    break;
                case "ebill":
                    foreach (JToken bill in job["bills"])
                    {
                        d.Pdfs.Add(BillPdf(bill, ScanBytes(job), out int page));
                        d.Pages.Add(page);
                        Keep(job, "served-" + S(bill, "file"), d.Pdfs.Last());
                    }
                    break;
                case "pension":
                    d.Pdfs.Add(PensionPdf(job, out int ppoPage));
                    d.Pages.Add(ppoPage);
                    d.XmlBytes = Utf8.GetBytes(PensionXml(job));
                    Keep(job, "served-" + S(job, "pdfFile"), d.Pdfs[0]);
                    Keep(job, "served-" + S(job, "xmlFile"), d.XmlBytes);
                    break;
                case "common":
                    if (S(job, "file").EndsWith(".pdf"))
                    {
                        var pages = new List<(string, IEnumerable<string>)> { (S(job, "group"), job["lines"].Select(t => (string)t)) };
                        if (job["annexure"] != null) pages.Add(("Annexure", job["annexure"].Select(t => (string)t)));
                        pages.Add(("Approval", new[] { "Approved for release as above.", "Signature of the approving authority (digital signature below)." }));
                        d.Pdfs.Add(Pdf(S(job, "moduleName"), pages, ScanBytes(job)));
                        d.Hash5 = B64(Sha512(d.Pdfs[0]));
                        Keep(job, "served-" + S(job, "file"), d.Pdfs[0]);
                    }
                    else
                    {
                        var root = new XElement("MonthlyAccountConsolidation", new XAttribute("Office", S(User(job), "userName")), new XAttribute("FileId", S(job, "fileId")),
                            job["lines"].Select(t => new XElement("Head", new XAttribute("Name", ((string)t).Split(':')[0]), ((string)t).Split(':')[1].Trim())));
                        d.XmlBytes = Utf8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting));
                        d.Hash5 = B64(Sha512(d.XmlBytes));
                        Keep(job, "served-" + S(job, "file"), d.XmlBytes);
                    }
                    break;
            }
            Made[name] = d;
            return d;
        }

        // Hash5 of a payment XML: base64 SHA-512 of the OuterXml of the loaded document, signatures left out.
        static string Hash5(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode sig in doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlNode>().ToList())
                sig.ParentNode.RemoveChild(sig);
            return B64(Sha512(Encoding.UTF8.GetBytes(doc.OuterXml)));
        }

        static string BatchXml(JObject job, bool altered)
        {
            JToken[] bills = job["bills"].ToArray();
            decimal total = bills.Sum(b => (decimal)b["amount"]);
            var root = new XElement("PaymentBatch", new XAttribute("BatchNo", S(job, "batchNo")), new XAttribute("BatchDate", S(job, "batchDate")),
                new XAttribute("DDO", S(User(job), "userName")), new XAttribute("NumberOfBills", bills.Length), new XAttribute("TotalNetAmount", total.ToString("0.00")),
                bills.Select((b, i) => new XElement("Bill", new XAttribute("SrNo", i + 1), new XAttribute("BillNo", S(b, "billNo")),
                    new XElement("Payee", S(b, "payee")), new XElement("Account", S(b, "account")), new XElement("IFSC", S(b, "ifsc")),
                    new XElement("NetAmount", altered && i == 0 ? ((decimal)b["amount"] + 1000).ToString("0.00") : S(b, "amount")))));
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting);
            if (job["signedBefore"] == null) return xml;
            // a file to be signed again: it carries the signature of the earlier signatory (a key of the portal's own)
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            using (RSA earlier = RSA.Create())
            {
                earlier.KeySize = 2048;
                var signed = new SignedXml(doc) { SigningKey = earlier };
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.KeyInfo.AddClause(new RSAKeyValue(earlier));
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }
            return doc.OuterXml;
        }

        // A job's "scanBytes" adds a last page with a scanned annexure of about that many bytes (random pixels, which do not compress).
        static int ScanBytes(JObject job) => (int?)job["scanBytes"] ?? 0;

        static byte[] Pdf(string title, IEnumerable<(string head, IEnumerable<string> lines)> pages, int scanBytes = 0)
        {
            using (var ms = new MemoryStream())
            {
                var doc = new Document(PageSize.A4);
                PdfWriter.GetInstance(doc, ms);
                doc.Open();
                int n = 0;
                foreach (var page in pages)
                {
                    if (n++ > 0) doc.NewPage();
                    doc.Add(new Paragraph(title, FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 14)));
                    doc.Add(new Paragraph("Page " + n + ": " + page.head, FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 12)));
                    foreach (string line in page.lines) doc.Add(new Paragraph(line));
                }
                if (scanBytes > 0)
                {
                    var pixels = new byte[scanBytes / 3000 * 3000];
                    new Random(scanBytes).NextBytes(pixels);
                    Image scan = Image.GetInstance(1000, pixels.Length / 3000, 3, 8, pixels);
                    scan.ScaleToFit(500, 700);
                    doc.NewPage();
                    doc.Add(new Paragraph("Scanned annexure"));
                    doc.Add(scan);
                }
                doc.Close();
                return ms.ToArray();
            }
        }

        // An e-bill: summary, details (when it has lines), the certificate page named for the signature, annexure.
        static byte[] BillPdf(JToken bill, int scanBytes, out int signPage)
        {
            var pages = new List<(string, IEnumerable<string>)> { ("Bill summary", new[] {
                "Bill number: " + S(bill, "billNo"), "Sanction number: " + S(bill, "sanctionNo") + " dated " + S(bill, "sanctionDate"),
                "Claim reference: " + S(bill, "claimRef") + " dated " + S(bill, "claimDate"), "Claim type: " + S(bill, "claimType"), "Net amount: " + S(bill, "amount") }) };
            if (bill["lines"].Any()) pages.Add(("Bill details", bill["lines"].Select(t => (string)t)));
            pages.Add(("Certificate", new[] { "Certified that the amount claimed in this bill has not been drawn before.", "Signature of the Drawing and Disbursing Officer (digital signature below)." }));
            signPage = pages.Count;
            if (bill["annexure"] != null) pages.Add(("Annexure", bill["annexure"].Select(t => (string)t)));
            return Pdf("E-Bill " + S(bill, "billNo"), pages, scanBytes);
        }

        static byte[] PensionPdf(JObject job, out int signPage)
        {
            var pages = new List<(string, IEnumerable<string>)> {
                ("Pension Payment Order", new[] { "PPO number: " + S(job, "ppoNo"), "Pensioner: " + S(job, "pensionerName"), "Pension type: " + S(job, "pensionType"), "Rules: " + S(job, "category") }),
                ("Pension computation", job["components"].Select(t => (string)t)),
                ("Authority", new[] { "Authorised for payment as above.", "Signature of the Pension Sanctioning Authority (digital signature below)." }) };
            signPage = pages.Count;
            if (job["nominees"] != null) pages.Add(("Nominees", job["nominees"].Select(t => (string)t)));
            return Pdf("Pension Payment Order " + S(job, "ppoNo"), pages, ScanBytes(job));
        }

        static string PensionXml(JObject job)
        {
            var root = new XElement("PensionPaymentOrder", new XAttribute("PPONo", S(job, "ppoNo")), new XAttribute("PensionType", S(job, "pensionType")),
                new XElement("Pensioner", S(job, "pensionerName")), new XElement("Rules", S(job, "category")),
                job["components"].Select(t => new XElement("Component", new XAttribute("Name", ((string)t).Split(':')[0]), ((string)t).Split(':')[1].Trim())),
                (job["nominees"] ?? new JArray()).Select(t => new XElement("Nominee", (string)t)));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting);
        }

        // ---- answers with the request data ----

        static RENBELIXBatchSign BatchDetails(JObject job)
        {
            JObject u = User(job);
            Docs d = DocsOf(job);
            string sid = S(job, "sessionId"), save = ((string)job["saveBase"] ?? Api) + "RENBELIXBatch/SaveSignedXML";
            JToken[] bills = job["bills"].ToArray();
            string hash2 = B64(Sha256(Utf8.GetBytes(d.Xml)));
            bool dest = job["destFile"] != null;
            var r = new RENBELIXBatchSign { ResponseStatus = "OK", ErrorCodes = "" };
            r.RenbelixBatchUserdetails.Add(new RENBELIXBatchUserDetails
            {
                UserId = S(u, "userId"), UserName = S(u, "userName"), UserFullName = S(u, "fullName"), UserTypeId = S(u, "userTypeId"), UserType = S(u, "userType"),
                FinancialYear = S(u, "financialYear"), VersionNumber = Version(job), SessionID = sid, RenbelixApiBaseAdress = save, OutputFilePath = save,
                SignedXmlPath = S(job, "destFolder"), InputFilePath_renbelix = S(job, "folder") + "/" + S(job, "file"),
                CertSerialNumber_renbelix = Enc(enrolledSerial + ":" + ((string)job["certOwner"] ?? enrolledOwner) + ":" + sid), SampleXml_renbelix = Enc(S(job, "sampleXml")),
                BatchID_renbelix = Enc(S(job, "batchId")), FileID_renbelix = Enc(S(job, "fileId")), Status_renbelix = Enc("2/Pending for digital signature"),
                ClientIP_renbelix = Enc("127.0.0.1"), UserType_renbelix = Enc(S(u, "userType") + ":" + S(job, "batchNo") + ":" + S(job, "signatoryLevel") + ":" + S(job, "batchDate")),
                StrHashData = Enc(hash2), StrHash2 = Enc(hash2), StrHash5 = Enc(d.Hash5), Hash5 = d.Hash5, EnrollFileName = enrolledSerial + ".xml",
                RenbelixSerialNumber = enrolledSerial, RenbelixOwnerName = enrolledOwner, WebClientIP = "127.0.0.1", IsStatusID = 2,
                Numberbills = bills.Length.ToString(), TotalNetAmnt = bills.Sum(b => (decimal)b["amount"]).ToString("0.00"),
                RenbelixSignedDistinationFolder = S(job, "destFolder"), RenbelixSignedDestinationFileName = S(job, "destFile"),
                InternalApiBaseAdd = Api + "RENBELIXBatch/GetXMLbyte",
                GetbytexmlApi = dest && (bool?)job["noGetbytexmlApi"] != true ? Api + ((bool?)job["viaTSASign"] == true ? "TSASign/GetXMLbyte" : "RENBELIXBatch/GetXMLbyte") : null,
            });
            r.RenbelixBatchDisplaydata.Add(new RenbelixBatchDisplay
            {
                GrpBoxDigitalSignName = "Digital Signature of Payment Batch", TabPageName = "Payment Batch Signing", LblRENBELIXOwner = "Certificate Owner",
                LblProcessing2 = "Please wait...", LblSignatoryLevel = "Signatory Level", LblNumberbills = "Number of Bills", LblRenbelixSerialNo = "Certificate Serial No.",
                LblBatchNumber = "Batch Number", lblTotalnetAmt = "Total Net Amount", LblBatchDate = "Batch Date", BtnNameDigital = "Digital Sign", BtnDigitalText = "Digital Sign",
                MsgServerNotResponse = "Server not responding. Please try after some time.", MsgInvalidRenbelix = "Invalid RENBELIX token.",
                MsgCertifcateNotFound = "No certificate found.", ModuleName = "Payment Batch", FolderName = S(job, "folder"), FileName = S(job, "file"),
                ProcedureName = "usp_SavePaymentBatchSignature", RenbelixSignedDistinationFolder = S(job, "destFolder"), RenbelixSignedDestinationFileName = S(job, "destFile"),
                BaseAddress = Api, RENBELIXSerialNumber = enrolledSerial, RenbelixOwnerName = enrolledOwner,
            });
            return r;
        }

        static (string, string) BatchFile(string endpoint, DigitalData req)
        {
            JObject job = BySession(req.sessionID);
            if (req.folderName != S(job, "folder") || req.fileName != S(job, "file"))
                throw new Refused(404, "no file " + req.folderName + "/" + req.fileName + " in session " + req.sessionID);
            string b64 = B64(Utf8.GetBytes(DocsOf(job).Served));
            string note = Tag(job) + "payment file " + req.fileName + ((bool?)job["alterAfterHash"] == true ? " (altered after hashing)" : "");
            if (endpoint == "GetSignXMLbyte")
                return (Js.Serialize(new GetSignXMLbyteData { ResponseStatus = "OK", base64XMLbyte = b64 }), note);
            return (Js.Serialize(new GetXMLbyteData { ResponseStatus = "OK", base64XMLbyte = b64 }), note);
        }

        static RENBELIXEnroll EnrollDetails(JObject job)
        {
            JObject u = User(job);
            string api = (string)job["api"] ?? Api;
            var r = new RENBELIXEnroll { ResponseStatus = "OK", ErrorCodes = "", RenbelixEnrollmentRequestApi = api + "RENBELIXEnroll/DigitalSignatureEnroll" };
            r.UserDetails.Add(new EnrollUserDetails
            {
                UserId = S(u, "userId"), UserName = S(u, "userName"), UserFullName = S(u, "fullName"), UserTypeId = S(u, "userTypeId"), UserType = S(u, "userType"),
                FinancialYear = S(u, "financialYear"), VersionNumber = Version(job), SessionID = S(job, "sessionId"), ValidDateTime = DateTime.Today,
                PurposeApiBaseAdress = api + "RENBELIXEnroll/GetPurpose", EnrollmentApiBaseAdress = api + "RENBELIXEnroll/DigitalSignatureEnroll",
                InternalRootNameAPIAdr = api + "RENBELIXEnroll/ValidRootName", SignedXmlPath = "Enrollments/" + S(u, "userName"),
            });
            r.DisplayProperties.Add(new EnrollDisplayDetails
            {
                GrpDisplayName = "Enroll Digital Signature Certificate", LblIssuedCertificate = "Certificate", LblIssuerOrganization = "Issuer Organization",
                LblCertificateForm = "Valid From", LblCertificateUpto = "Valid Upto", LblSerialNo = "Serial Number", LblPurpose = "Purpose", LblOwnerName = "Owner Name",
                LblOwnOrganizationUnit = "Organization Unit", LblOwnerOrganization = "Organization", LblProgressDisplayMsg = "Please wait...", BtnEnrollEmnet = "Enroll",
                TabPageName = "Enrollment", MsgboxPurposeMsg = "Please add at least one purpose.", LblProcessPinMsg = "The token PIN was not verified.",
                LblServerNotRespondingMsg = "Server not responding. Please try after some time.", MsgboxConnectMivivoTeam = "Please contact the MIVIVO team.",
                MsgboxCrtNotFound = "Certificate not found on the token.", MsgboxEnrolmntCancelbyUser = "Enrollment cancelled by the user.", RENBELIXType = "Class 3 Signing",
            });
            return r;
        }

        static EbillSign EbillDetails(JObject job)
        {
            JObject u = User(job);
            Docs d = DocsOf(job);
            JToken b = job["bills"][0];
            string mode = S(job, "mode"), fy = S(u, "financialYear");
            var r = new EbillSign { ResponseStatus = "OK", ErrorCodes = "", EbillRequestApi = Api + "Ebill/GetEbillDetails" };
            r.EbillUserDetails.Add(new EbillUserDetail
            {
                UserId = S(u, "userId"), UserName = S(u, "userName"), UserFullName = S(u, "fullName"), UserTypeId = S(u, "userTypeId"), UserType = S(u, "userType"),
                FinancialYear = int.Parse(fy.Split('-')[1]), FinancialYearDesc = fy, VersionNumber = Version(job), SessionID = S(job, "sessionId"),
                EsignInputLocation = S(b, "folder"), InternalApiBaseAdd = Api + "Ebill/SaveSignedPDF", InternalAPIPDF = Api + "Ebill/GetPDFbyte",
                EbillApiRequestDetails = Api + "Ebill/GetEbillDetails", StrHashData = Enc(B64(Sha256(d.Pdfs[0]))), ProcedureName = "usp_SaveEbillSignature",
                IsMultiplePDForXML = mode == "hash",
            });
            r.DisplayProperties.Add(new EbillDisplay
            {
                GrpDisplayName = S(job, "group"), TabName = S(job, "tab"), ActionName = S(job, "action"), lblSanction = "Sanction Number", SanctionNumber = S(b, "sanctionNo"),
                lblFileName = "File", FileName = S(b, "file"), FolderName = S(b, "folder"), lblRENBELIXSerialNumber = "Certificate Serial No.", RENBELIXSerialNumber = enrolledSerial,
                lblSanctionAmnt = "Amount", SanctionAmnt = S(b, "amount"), EbillDigitalSignbtnName = "btnEbillSign", EbillbtnText = S(job, "action"),
                lblSanctionDate = "Sanction Date", SanctionDate = S(b, "sanctionDate"), SanctionId = S(b, "sanctionId"), Status = S(b, "status"),
                lblNetAmount = "Net Amount", NetAmount = S(b, "amount"), lblBillNumber = "Bill Number", BillNumber = S(b, "billNo"),
                lblClaimReferenceNumber = "Claim Reference", ClaimReferenceNumber = S(b, "claimRef"), lblClaimDate = "Claim Date", ClaimDate = S(b, "claimDate"),
                lblClaimAmnt = "Claim Amount", ClaimAmnt = S(b, "amount"), lblClaimType = "Claim Type", ClaimType = S(b, "claimType"), clsInfo = Items(job),
            });
            JToken[] bills = job["bills"].ToArray();
            for (int i = 0; i < bills.Length; i++)
            {
                if (mode == "hash")
                    r._ddoDscdocumentList.Add(new ddoDSCdocumnetlst { SanctionId = (int)bills[i]["sanctionId"], FolderName = S(bills[i], "folder"), FileName = S(bills[i], "file"),
                        RENBELIXFileId = (int)bills[i]["fileId"], Base64HashList1 = B64(Sha512(d.Pdfs[i])) });
                else if (mode == "pdf")
                    r._EAdvicedocumnetlst.Add(new EAdvicedocumnetlst { SanctioneDocumentsId = (int)bills[i]["fileId"], FolderName = S(bills[i], "folder"), FileName = S(bills[i], "file") });
            }
            return r;
        }

        static (string, string) EbillFiles(EbillData req)
        {
            JObject job = BySession(req.sessionID);
            Docs d = DocsOf(job);
            JToken b = job["bills"][0];
            if ((bool?)job["pdfCallFails"] == true) return ("null", Tag(job) + "PDF call failed: answered null, no PDF given");
            if (job["pdfCallStatus"] != null) throw new Refused((int)job["pdfCallStatus"], Tag(job) + "PDF store unavailable");
            if (req.fileName != S(b, "file") || req.folderName != S(b, "folder") || req.SanctionId != (int)b["sanctionId"])
                throw new Refused(404, "no e-bill " + req.folderName + "/" + req.fileName + " of sanction " + req.SanctionId);
            var r = new EbillGetPDFbyteData { ResponseStatus = "OK", PageNo = d.Pages[0] };
            if (S(job, "mode") == "single")
                r.base64PDFbyte = B64(d.Pdfs[0]);
            else
            {
                r.GetMultiplePDFbyte = d.Pdfs.Select(B64).ToList();
                r.GetMultiplePageNo = d.Pages.ToList();
            }
            return (Js.Serialize(r), Tag(job) + d.Pdfs.Count + " PDF(s), signature page(s) " + string.Join(",", d.Pages));
        }

        static PPOSign PensionDetails(JObject job)
        {
            JObject u = User(job);
            Docs d = DocsOf(job);
            string fy = S(u, "financialYear");
            var r = new PPOSign { ResponseStatus = "OK", ErrorCodes = "", PensionRequestApi = Api + "Pension/GetPPODetails" };
            r.PensionUserDetails.Add(new PensionUserDetail
            {
                UserId = S(u, "userId"), UserName = S(u, "userName"), UserFullName = S(u, "fullName"), UserTypeId = S(u, "userTypeId"), UserType = S(u, "userType"),
                FinancialYear = int.Parse(fy.Split('-')[1]), FinancialYearDesc = fy, VersionNumber = Version(job), SessionID = S(job, "sessionId"),
                PPOsignInputLocation = S(job, "folder"), InternalApiBaseAdd = Api + "Pension/SavePPOSigned", InternalAPIPDF = Api + "Pension/GetPPObyte",
                InternalAPIXML = Api + "Pension/GetPPObyte", PensionApiRequestDetails = Api + "Pension/GetPPODetails",
                StrPDFHashData = Enc(B64(Sha256(d.Pdfs[0]))), StrXMLHashData = Enc(B64(Sha256(d.XmlBytes))), strXMLhash2 = B64(Sha256(d.XmlBytes)),
                strXMLhash5 = B64(Sha512(d.XmlBytes)), ProcedureName = "usp_SavePPOSignature", FileToSign = S(job, "pdfFile"), UTBytesData = "",
            });
            r.DisplayProperties.Add(new PPODisplay
            {
                GrpDisplayName = "Pension Payment Order", TabName = "PPO Signing", ActionName = "Digitally Sign PPO", lblFileName = "File",
                lblRENBELIXSerialNumber = "Certificate Serial No.", RENBELIXSerialNumber = enrolledSerial, PPODigitalSignbtnName = "btnePPoSign", PPObtnText = "Digitally Sign PPO",
                XMLfolderName = S(job, "folder"), XMLfileName = S(job, "xmlFile"), PDFfolderName = S(job, "folder"), PDFfileName = S(job, "pdfFile"),
                lblPPONumber = "PPO Number", PPONumber = S(job, "ppoNo"), lblPensionType = "Pension Type", PensionType = S(job, "pensionType"),
                lblPensionerName = "Pensioner", PensionerName = S(job, "pensionerName"), lblRetirementCategoryForCalculation = "Rules", RetirementCategoryForCalculation = S(job, "category"),
                lstCtrlInfo = Items(job),
            });
            return r;
        }

        static (string, string) PensionFiles(PPOData req)
        {
            JObject job = BySession(req.sessionID);
            if (req.PPONum != S(job, "ppoNo") || req.PDFfileName != S(job, "pdfFile") || req.XMLfileName != S(job, "xmlFile"))
                throw new Refused(404, "no pension order " + req.PPONum + " (" + req.PDFfileName + ", " + req.XMLfileName + ")");
            Docs d = DocsOf(job);
            var r = new EPPOGetByteList { ResponseStatus = "OK", base64PDFbyte = B64(d.Pdfs[0]), base64XMLbyte = B64(d.XmlBytes), PageNo = d.Pages[0] };
            return (Js.Serialize(r), Tag(job) + "PPO PDF (signature page " + d.Pages[0] + ") and XML");
        }

        static clsWinRENBELIX CommonDetails(JObject job)
        {
            JObject u = User(job);
            Docs d = DocsOf(job);
            var r = new clsWinRENBELIX
            {
                UserId = int.Parse(S(u, "userId")), UserName = S(u, "userName"), UserFullName = S(u, "fullName"), UserType = S(u, "userType"), UserTypeId = int.Parse(S(u, "userTypeId")),
                Status = "Pending for digital signature", StatusID = 2, FinancialYear = S(u, "financialYear"), BaseAddress = Api, ModuleName = S(job, "moduleName"),
                TabName = S(job, "tab"), VersionNumber = Version(job), Hash5 = d.Hash5, FileName = S(job, "file"), FolderName = S(job, "folder"), ActionName = S(job, "action"),
                GroupName = S(job, "group"), ProcedureName = "usp_ApplyCommonSignature", RenbelixSerialNumber = enrolledSerial, RenbelixOwnerName = enrolledOwner,
                SessionID = S(job, "sessionId"), FileID = (int)job["fileId"], IsRENBELIXFileExists = true, WebClientIP = "127.0.0.1", UserEnrollmentFileName = enrolledSerial + ".xml",
                clsInfo = Items(job),
            };
            if (d.Pdfs.Count > 0)
            {
                r.PDFFileBytes = B64(d.Pdfs[0]);
                r.PDFFileActualName = S(job, "file");
            }
            return r;
        }

        // ---- checks of what comes back ----

        static byte[] EnrolledModulus()
        {
            if (enrolledModulus != null) return enrolledModulus;
            string dir = Path.Combine(Root, "stubs", ".out");
            foreach (string f in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.crt") : new string[0])
            {
                var c = new X509Certificate2(f);
                if (c.SerialNumber == enrolledSerial) return c.GetRSAPublicKey().ExportParameters(false).Modulus;
            }
            return null;
        }

        static string KeyNote(byte[] modulus)
        {
            byte[] enrolled = EnrolledModulus();
            if (enrolled == null) return " (no public key on file for " + enrolledSerial + ")";
            return modulus != null && modulus.SkipWhile(x => x == 0).SequenceEqual(enrolled.SkipWhile(x => x == 0)) ? " (key of the enrolled certificate)" : " (posted key is not the enrolled certificate's key)";
        }

        static string Signer(X509Certificate2 cert, List<string> bad)
        {
            if (cert == null) { bad.Add("no signer certificate"); return "?"; }
            if (cert.SerialNumber != enrolledSerial) bad.Add("signer certificate " + cert.SerialNumber + " (" + cert.GetNameInfo(X509NameType.SimpleName, false) + ") is not the enrolled " + enrolledSerial);
            return cert.GetNameInfo(X509NameType.SimpleName, false) + ", serial " + cert.SerialNumber;
        }

        // The signature element (inside doc) verifies; returns the certificate of its KeyInfo.
        static X509Certificate2 CheckXmlSignature(XmlDocument doc, XmlElement sig, string what, List<string> bad, List<string> good)
        {
            var signed = new SignedXml(doc);
            signed.LoadXml(sig);
            X509Certificate2 cert = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(k => k.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
            bool ok = cert != null ? signed.CheckSignature(cert, true) : signed.CheckSignature();
            string by = Signer(cert, bad);
            (ok ? good : bad).Add(what + (ok ? " signature verified (" : " signature does not verify (") + by + ")");
            return cert;
        }

        static void CheckPdf(byte[] signedPdf, byte[] served, int page, string what, List<string> bad, List<string> good)
        {
            if (signedPdf == null || signedPdf.Length == 0) { bad.Add(what + ": no signed PDF received"); return; }
            if (signedPdf.Length <= served.Length || !signedPdf.Take(served.Length).SequenceEqual(served)) { bad.Add(what + ": not the PDF served plus a signature"); return; }
            try
            {
                var reader = new PdfReader(signedPdf);
                AcroFields fields = reader.AcroFields;
                string name = fields.GetSignatureNames().LastOrDefault();
                if (name == null) { bad.Add(what + ": no signature in the PDF"); return; }
                PdfPkcs7 pk = fields.VerifySignature(name);
                X509Certificate2 cert = pk.SigningCertificate == null ? null : new X509Certificate2(pk.SigningCertificate.GetEncoded());
                string by = Signer(cert, bad);
                int onPage = (int)fields.GetFieldPositions(name)[0];
                if (!fields.SignatureCoversWholeDocument(name)) bad.Add(what + ": signature " + name + " does not cover the whole document");
                else if (!pk.Verify()) bad.Add(what + ": signature " + name + " does not verify (" + by + ")");
                else if (page > 0 && onPage != page) bad.Add(what + ": signature on page " + onPage + ", the portal named page " + page);
                else good.Add(what + " PDF signature " + name + " on page " + onPage + "/" + reader.NumberOfPages + " verified (" + by + ")");
            }
            catch (Exception e) { bad.Add(what + ": unreadable signed PDF (" + e.Message + ")"); }
        }

        static void CheckHashSignature(byte[] signedHash, byte[] modulus, byte[] exponent, byte[] data, string what, List<string> bad, List<string> good)
        {
            bool ok = false;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
                    ok = signedHash != null && rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA512"), signedHash);
                }
            }
            catch (Exception e) { bad.Add(what + ": " + e.Message); return; }
            (ok ? good : bad).Add(what + (ok ? ": RSA signature of its SHA-512 hash verified with the posted key" + KeyNote(modulus) : ": RSA signature of its hash does not verify with the posted key"));
        }

        // The dummy document the utility signs beside a hash signature: its XML signature names the token certificate.
        static void CheckTokenSignature(string strDigitalSignature, string what, List<string> bad, List<string> good)
        {
            if (string.IsNullOrEmpty(strDigitalSignature)) { bad.Add(what + ": no XML signature"); return; }
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<users><user age=\"35\">MIVIVO</user></users>");
            var sig = new XmlDocument { PreserveWhitespace = true };
            sig.LoadXml(strDigitalSignature);
            CheckXmlSignature(doc, (XmlElement)doc.DocumentElement.AppendChild(doc.ImportNode(sig.DocumentElement, true)), what + " token", bad, good);
        }

        static (JObject, List<string>, List<string>) CheckBatch(DigitalData data, string body)
        {
            JObject job = BySession(data.sessionID);
            Keep(job, "received-SaveSignedXML.json", Utf8.GetBytes(body));
            var bad = new List<string>();
            var good = new List<string>();
            if (string.IsNullOrEmpty(data.strBase64XML)) { bad.Add("no signed payment file received"); return (job, bad, good); }
            string xml = Utf8.GetString(Convert.FromBase64String(data.strBase64XML));
            Keep(job, string.IsNullOrEmpty(data.RenbelixSignedDestinationFileName) ? "signed-" + S(job, "file") : data.RenbelixSignedDestinationFileName, Utf8.GetBytes(xml));
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            var sigs = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().ToList();
            if (sigs.Count == 0) bad.Add("the payment file carries no signature");
            else CheckXmlSignature(doc, sigs.Last(), "payment file " + S(job, "file") + " (" + sigs.Count + " signature(s))", bad, good);
            if (Hash5(xml) != DocsOf(job).Hash5) bad.Add("signed content is not the payment file served (SHA-512 differs)");
            if (data.folderName != S(job, "folder") || data.fileName != S(job, "file")) bad.Add("file named " + data.folderName + "/" + data.fileName + ", expected " + S(job, "folder") + "/" + S(job, "file"));
            if (data.batchID != (int)job["batchId"] || data.fileID != (int)job["fileId"]) bad.Add("batch/file id " + data.batchID + "/" + data.fileID + " do not match the batch");
            if (bad.Count == 0) good.Add("batch " + S(job, "batchNo") + " (" + job["bills"].Count() + " bills) signed at level " + S(job, "signatoryLevel"));
            return (job, bad, good);
        }

        static (JObject, List<string>, List<string>) CheckEbill(EbillData data, string body)
        {
            JObject job = BySession(data.sessionID);
            Keep(job, "received-SaveSignedPDF.json", Utf8.GetBytes(body));
            Docs d = DocsOf(job);
            JToken[] bills = job["bills"].ToArray();
            var bad = new List<string>();
            var good = new List<string>();
            string mode = S(job, "mode");
            if (data.RenbelixSerialNumber != enrolledSerial) bad.Add("serial named " + data.RenbelixSerialNumber + " is not the enrolled " + enrolledSerial);
            if (mode == "single")
            {
                byte[] pdf = string.IsNullOrEmpty(data.strBase64Data) ? null : Convert.FromBase64String(data.strBase64Data);
                if (pdf != null) Keep(job, "signed-" + S(bills[0], "file"), pdf);
                CheckPdf(pdf, d.Pdfs[0], d.Pages[0], "e-bill " + S(bills[0], "billNo"), bad, good);
            }
            else if (mode == "pdf")
            {
                if (data.strMultipleBase64Data.Count != bills.Length) bad.Add(data.strMultipleBase64Data.Count + " signed PDFs received for " + bills.Length + " e-bills");
                for (int i = 0; i < Math.Min(bills.Length, data.strMultipleBase64Data.Count); i++)
                {
                    byte[] pdf = Convert.FromBase64String(data.strMultipleBase64Data[i]);
                    Keep(job, "signed-" + S(bills[i], "file"), pdf);
                    CheckPdf(pdf, d.Pdfs[i], d.Pages[i], "e-bill " + S(bills[i], "billNo"), bad, good);
                }
            }
            else
            {
                var sanctionsSigned = new HashSet<int>();
                List<string> hashes = d.Pdfs.Select(p => B64(Sha512(p))).ToList();
                foreach (SignMultipleXML s in data._lstMultipleXmlSign)
                {
                    int i = hashes.IndexOf(s.Base64HashList1);
                    if (i < 0) { bad.Add("a signature over a hash the portal never issued (" + s.strFileName + ")"); continue; }
                    string what = S(bills[i], "file") + " (sanction " + bills[i]["sanctionId"] + ")";
                    if (string.IsNullOrEmpty(s.Base64expHashClient)) { bad.Add(what + ": no signature"); continue; }
                    int before = bad.Count;
                    CheckHashSignature(Convert.FromBase64String(s.Base64expHashClient), Convert.FromBase64String(s.Base64expmodules), Convert.FromBase64String(s.Base64exp),
                        Convert.FromBase64String(s.Base64HashList1), what, bad, good);
                    CheckTokenSignature(s.strDigitalSignature, what, bad, good);
                    if (bad.Count == before) sanctionsSigned.Add((int)bills[i]["sanctionId"]);
                }
                Keep(job, "signed-hashes.json", Utf8.GetBytes(Js.Serialize(data._lstMultipleXmlSign)));
                foreach (var g in bills.Select((b, i) => (b, i)).GroupBy(x => (int)x.b["sanctionId"]))
                {
                    if (!sanctionsSigned.Contains(g.Key)) bad.Add("sanction " + g.Key + " has no verified signature");
                    foreach (var x in g.Where(x => !data._lstMultipleXmlSign.Any(s => s.Base64HashList1 == hashes[x.i])))
                        good.Add(S(x.b, "file") + " not signed (the utility signs one document per sanction)");
                }
            }
            return (job, bad, good);
        }

        static (JObject, List<string>, List<string>) CheckPension(PPOData data, string body)
        {
            JObject job = BySession(data.sessionID);
            Keep(job, "received-SavePPOSigned.json", Utf8.GetBytes(body));
            Docs d = DocsOf(job);
            var bad = new List<string>();
            var good = new List<string>();
            byte[] pdf = string.IsNullOrEmpty(data.base64PDFbyte) ? null : Convert.FromBase64String(data.base64PDFbyte);
            if (pdf != null) Keep(job, "signed-" + S(job, "pdfFile"), pdf);
            CheckPdf(pdf, d.Pdfs[0], d.Pages[0], "PPO " + S(job, "ppoNo"), bad, good);
            if (string.IsNullOrEmpty(data.strXmlSignNode)) bad.Add("no XML signature of the PPO");
            else
            {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml(Utf8.GetString(d.XmlBytes));
                var sig = new XmlDocument { PreserveWhitespace = true };
                sig.LoadXml(data.strXmlSignNode);
                var el = (XmlElement)doc.DocumentElement.AppendChild(doc.ImportNode(sig.DocumentElement, true));
                Keep(job, "signed-" + S(job, "xmlFile"), Utf8.GetBytes(doc.OuterXml));
                X509Certificate2 cert = CheckXmlSignature(doc, el, "PPO XML " + S(job, "xmlFile"), bad, good);
                CheckHashSignature(data.SignedHash, data.Modulus, data.Exponent, d.XmlBytes, "PPO XML " + S(job, "xmlFile"), bad, good);
                if (cert != null && data.Modulus != null && !cert.GetRSAPublicKey().ExportParameters(false).Modulus.SequenceEqual(data.Modulus))
                    bad.Add("the posted key of the XML hash signature is not the signer certificate's key");
            }
            if (data.RenbelixSerialNumber != enrolledSerial) bad.Add("serial named " + data.RenbelixSerialNumber + " is not the enrolled " + enrolledSerial);
            return (job, bad, good);
        }

        static (JObject, List<string>, List<string>) CheckCommon(CommonData data, string body)
        {
            JObject job = BySession(data.SessionID);
            Keep(job, "received-ApplyCommonRENBELIX.json", Utf8.GetBytes(body));
            Docs d = DocsOf(job);
            var bad = new List<string>();
            var good = new List<string>();
            if (data.fileName != S(job, "file") || data.FileID != (int)job["fileId"]) bad.Add("file " + data.fileName + " (id " + data.FileID + ") is not the request's " + S(job, "file"));
            string what = S(job, "moduleName") + " " + S(job, "file");
            if (d.Pdfs.Count > 0)
            {
                if (data.FileBytes != null) Keep(job, "signed-" + S(job, "file"), data.FileBytes);
                CheckPdf(data.FileBytes, d.Pdfs[0], 0, what, bad, good);
            }
            else
            {
                Keep(job, "signed-hash.json", Utf8.GetBytes(Js.Serialize(new { data.signedHash, data.exponent, data.modulus, data.strDigitalSignature })));
                CheckTokenSignature(data.strDigitalSignature, what, bad, good);
            }
            CheckHashSignature(data.signedHash, data.modulus, data.exponent, Convert.FromBase64String(d.Hash5), what, bad, good);
            return (job, bad, good);
        }

        // The user-info XML the utility signs at enrollment, rebuilt from the posted strUserInfo as the utility builds it.
        static XDocument UserInfo(string strUserInfo)
        {
            string[] parts = strUserInfo.Split('#');
            var info = new XElement("UserInfo");
            foreach (string part in parts.Take(parts.Length - 1).Where(p => p != string.Empty))
            {
                string[] pair = part.Split('^');
                info.Add(new XElement(pair[0].Trim(), pair[1].Trim()));
            }
            var xd = new XDocument { Declaration = new XDeclaration("1.0", "utf-8", "yes") };
            xd.Add(new XElement("Root", info));
            return xd;
        }

        static (JObject, List<string>, List<string>) CheckEnroll(string body)
        {
            JObject posted = JObject.Parse(body);
            posted.Remove("xmlDigitalSignature"); // an XmlElement, which JavaScriptSerializer writes as nested arrays
            DigitalSignatureEnroll e = Js.Deserialize<DigitalSignatureEnroll>(posted.ToString(Newtonsoft.Json.Formatting.None));
            JObject job = BySession(e.sessionID);
            Keep(job, "received-DigitalSignatureEnroll.json", Utf8.GetBytes(body));
            var bad = new List<string>();
            var good = new List<string>();
            if (e.modulus == null || e.exponent == null || string.IsNullOrEmpty(e.strSignature) || string.IsNullOrEmpty(e.strUserInfo))
            {
                bad.Add("key, signature or user info missing");
                return (job, bad, good);
            }
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = e.modulus, Exponent = e.exponent });
                XDocument xd = UserInfo(e.strUserInfo);
                XmlDocument info = xd.ToXmlDocument();
                var sig = new XmlDocument { PreserveWhitespace = true };
                sig.LoadXml(e.strSignature);
                var signed = new SignedXml(info);
                signed.LoadXml((XmlElement)info.DocumentElement.AppendChild(info.ImportNode(sig.DocumentElement, true)));
                Keep(job, "signed-userinfo-" + e.renbelixSerialNumber + ".xml", Utf8.GetBytes(info.OuterXml));
                bool xmlOk = signed.CheckSignature(rsa);
                (xmlOk ? good : bad).Add("XML signature of the user info " + (xmlOk ? "verified" : "does not verify") + " with the posted key");
                byte[] text = Encoding.ASCII.GetBytes(RENBELIX.Application.Encryption.SHAEncrypt.StringData(xd));
                bool hashOk = e.signedHash != null && (rsa.VerifyHash(Sha512(text), CryptoConfig.MapNameToOID("SHA512"), e.signedHash) || rsa.VerifyHash(Sha256(text), CryptoConfig.MapNameToOID("SHA256"), e.signedHash));
                (hashOk ? good : bad).Add("signed hash of the user info " + (hashOk ? "verified" : "does not verify"));
                string infoKey = info.GetElementsByTagName("PublicKey").Cast<XmlNode>().FirstOrDefault()?.InnerText;
                if (infoKey != e.renbelixPublicKey) bad.Add("the public key in the user info is not the certificate's");
            }
            byte[] certModulus = null;
            try
            {
                var key = Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(Convert.FromBase64String(e.renbelixPublicKey)));
                certModulus = key.Modulus.ToByteArrayUnsigned();
            }
            catch (Exception) { bad.Add("renbelixPublicKey is not an RSA public key"); }
            if (certModulus != null && !certModulus.SequenceEqual(e.modulus.SkipWhile(x => x == 0)))
                bad.Add("the signing key is not the key of certificate " + e.renbelixSerialNumber + " (the utility signed with another key container)");
            string issuerCn = (e.renbelixIssuerDistingusihedName ?? "").Split(',').Select(p => p.Trim()).Where(p => p.StartsWith("CN=")).Select(p => p.Substring(3)).FirstOrDefault();
            if (!S(job["rootList"] ?? Data["rootList"], "rootData").Split(';').Contains(issuerCn)) bad.Add("issuer " + issuerCn + " is not in the root list");
            if (e.renbelixValidUpto < DateTime.Now) bad.Add("certificate expired " + e.renbelixValidUpto);
            List<DigitalSignatureEntities> purposes;
            try { purposes = XMLSerializer<List<DigitalSignatureEntities>>.ToObject(e.strPurposeXML); }
            catch (Exception) { purposes = new List<DigitalSignatureEntities>(); }
            var offered = job["purposes"].Select(p => (int)p["Value"]).ToList();
            if (purposes.Count == 0) bad.Add("no purpose chosen");
            if (purposes.Select(p => p.PurposeId).Distinct().Count() != purposes.Count) bad.Add("a purpose chosen twice");
            if (purposes.Any(p => !offered.Contains(p.PurposeId))) bad.Add("a purpose the portal did not offer");
            if (bad.Count == 0)
            {
                enrolledSerial = e.renbelixSerialNumber;
                enrolledOwner = e.renbelixOwnerName;
                enrolledModulus = certModulus;
                Keep(job, "enrolled.json", Utf8.GetBytes(Js.Serialize(new { serial = e.renbelixSerialNumber, owner = e.renbelixOwnerName, subject = e.subject, publicKey = e.renbelixPublicKey, purposes = purposes.Select(p => p.PurposeName), user = e.username, at = DateTime.Now.ToString("s") })));
                good.Add("certificate " + e.renbelixSerialNumber + " (" + e.renbelixOwnerName + ", issued by " + issuerCn + ") enrolled for " + e.username + " with purposes " + string.Join(", ", purposes.Select(p => p.PurposeName)));
            }
            return (job, bad, good);
        }
    }
}
