/*
 * Holds one user's side of a batch signing run. It covers user and session identity, product and
 * setup names, API addresses, the paths to read from and write to, hash strings, certificate
 * serial and owner, and the batch totals. A group of members ending in _renbelix repeats inputs
 * that AppParameters also carries under unsuffixed names, so copying between the two means pairing
 * names by hand.
 */
namespace RENBELIX.Application.Model
{
    public class RENBELIXBatchUserDetails
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserTypeId { get; set; }
        public string UserType { get; set; }
        public string FinancialYear { get; set; }
        public string VersionNumber { get; set; }
        public string ProductCode { get; set; }
        public string SetUpName { get; set; }
        public string DisplayName { get; set; }
        public string SessionID { get; set; }
        public string RenbelixApiBaseAdress { get; set; }
        public string SignedXmlPath { get; set; }
        public string InputFilePath_renbelix { get; set; }
        /// <summary>
        /// CertSerialNumber_renbelix and RenbelixSerialNumber below are separate strings; neither
        /// is filled from the other here.
        /// </summary>
        public string CertSerialNumber_renbelix { get; set; }
        public string SampleXml_renbelix { get; set; }
        /// <summary>
        /// The batch and file ids are strings here, while DigitalData holds them as ints, so
        /// conversion is needed when moving between the two.
        /// </summary>
        public string BatchID_renbelix { get; set; }
        public string FileID_renbelix { get; set; }
        public string Status_renbelix { get; set; }
        public string ClientIP_renbelix { get; set; }
        public string UserType_renbelix { get; set; }
        /// <summary>
        /// StrHash5 and Hash5 further down are two independent strings.
        /// </summary>
        public string StrHashData { get; set; }
        public string StrHash2 { get; set; }
        public string StrHash5 { get; set; }
        public string EnrollFileName { get; set; }
        public bool IsESanction { get; set; }
        /// <summary>
        /// IsObjectStorage sits beside ObjectFileName and ObjectFolderName, mirroring the same trio
        /// in DigitalData.
        /// </summary>
        public bool IsObjectStorage { get; set; }
        public string ObjectFileName { get; set; }
        public string ObjectFolderName { get; set; }
        public string Hash5 { get; set; }
        public string RenbelixSerialNumber { get; set; }
        public string RenbelixOwnerName { get; set; }
        public string ProductCodeRENBELIXApp { get; set; }
        public string SetUpNameRENBELIXApp { get; set; }
        public string DisplayNameRENBELIXApp { get; set; }
        public string DbConnectionModule { get; set; }
        public string RenbelixSignedDistinationFolder { get; set; }
        public string RenbelixSignedDestinationFileName { get; set; }
        public string WebClientIP { get; set; }
        public string InternalApiBaseAdd { get; set; }
        public string OutputFilePath { get; set; }
        /// <summary>
        /// The totals are text. AppParameters names the amount NetTotalAmnt where this class uses
        /// TotalNetAmnt, so the two cannot be matched by name.
        /// </summary>
        public string Numberbills { get; set; }
        public string TotalNetAmnt { get; set; }
        /// <summary>
        /// IsStatusID is an int despite its Is prefix, as it is in DigitalData.
        /// </summary>
        public int IsStatusID { get; set; }
        public string GetbytexmlApi { get; set; }



    }
}
