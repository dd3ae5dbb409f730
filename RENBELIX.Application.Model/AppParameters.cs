/*
 * Gathers the settings of one signing run into a single mutable object and adds two extension
 * methods that convert an XDocument to an XmlDocument and back. AppParameters holds user and
 * session identity, machine details, batch figures, hash outputs and file paths. It also starts
 * with four nested objects for enrollment, batch, bill and pension signing, so callers can set
 * their members without creating them first. Each conversion builds a new document by reading the
 * source through a reader, so the two documents share no nodes.
 */
using RENBELIX.Application.Model.Ebill;
using RENBELIX.Application.Model.Pension;
using System.IO;

namespace RENBELIX.Application.Model
{
    public class AppParameters
    {
        public string InputFilePath { get; set; }

        public string CertSerialNumber { get; set; }

        public string SampleXML { get; set; }

        public string ModuleName { get; set; }

        public string BatchID { get; set; }

        public string FinancialYear { get; set; }

        public string FileID { get; set; }

        public string Status { get; set; }

        public string UserName { get; set; }

        public string ClientIP { get; set; }

        public string UserType { get; set; }

        public string OutputFilePath { get; set; }
        public string Path { get; set; }

        public int UserID { get; set; }

        public string EnrollmentApiURL { get; set; }

        public int UserTypeID { get; set; }

        /// <summary>
        /// StatusID is a string here, but CommonData and clsWinRENBELIX hold it as an int, so the
        /// value must be converted when it is copied between them.
        /// </summary>
        public string StatusID { get; set; }

        public string Details { get; set; }

        public string BatchNumber { get; set; }

        public string BatchDate { get; set; }

        public string SignatoryLevel { get; set; }

        public string Numberbills { get; set; }

        public string NetTotalAmnt { get; set; }

        public string BaseAddress { get; set; }

        public byte[] HashData { get; set; }

        public string UserDetails { get; set; }

        public string UserFullName { get; set; }

        public string VersionNumber { get; set; }

        public string RENBELIXOwnerName { get; set; }

        public string SessionId { get; set; }


        public string MACAddress { get; set; }

        public string WindowUserID { get; set; }

        public string UtilityVersion { get; set; }

        public string VPNIP { get; set; }

        public string PurposeType { get; set; }

        public string EnrollFileName { get; set; }

        public string xmlDigitalSignature { get; set; }

        public string RenbelixSignedDestinationFileName { get; set; }
        /// <summary>
        /// Hash256 and Hash512 carry raw bytes, while Hash2 and Hash5 below are strings; nothing in
        /// this class derives one form from the other.
        /// </summary>
        public byte[] Hash256 { get; set; }
        public byte[] Hash512 { get; set; }
        public string Hash2 { get; set; }
        public string Hash5 { get; set; }
        public string RequestID { get; set; }
        public string WinClientIP { get; set; }
        public string CommonRENBELIXDetails { get; set; }

        /// <summary>
        /// These initializers run on construction, so the four nested objects are never null unless
        /// a caller assigns null.
        /// </summary>
        public RENBELIXEnroll renbelixEnrollData { get; set; } = new RENBELIXEnroll();
        public RENBELIXBatchSign renbelixBatchData { get; set; } = new RENBELIXBatchSign();

        public EbillSign ebillSign { get; set; } = new EbillSign();
        public PPOSign eppoSign { get; set; } = new PPOSign();
    }
    public static class DocumentExtensions
    {
        /// <summary>
        /// Loads a fresh XmlDocument from a reader over the XDocument, so later edits to either
        /// document do not show in the other.
        /// </summary>
        public static System.Xml.XmlDocument ToXmlDocument(
                          this System.Xml.Linq.XDocument xDocument)
        {
            var xmlDocument = new System.Xml.XmlDocument();
            // The using block disposes the reader only after Load has consumed the whole tree.
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static System.Xml.Linq.XDocument ToXDocument(
          this System.Xml.XmlDocument xmlDocument)
        {
            using (var nodeReader = new System.Xml.XmlNodeReader(xmlDocument))
            {
                // MoveToContent moves past any leading declaration, comments, processing
                // instructions and whitespace to the root element, so those leading nodes are not
                // loaded into the returned XDocument.
                nodeReader.MoveToContent();
                return System.Xml.Linq.XDocument.Load(nodeReader);
            }
        }
    }

}
