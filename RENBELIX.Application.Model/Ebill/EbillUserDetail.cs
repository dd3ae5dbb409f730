/*
 * Describes the payment bill user and their signing settings, plus the small records used when
 * signing generated bills: advice hashes, advice documents, and documents that carry a file id and
 * hash. All members are plain auto-properties without defaults.
 */
namespace RENBELIX.Application.Model.Ebill
{
    public class EbillUserDetail
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserTypeId { get; set; }
        public string UserType { get; set; }
        public int FinancialYear { get; set; }
        public string FinancialYearDesc { get; set; }
        public string VersionNumber { get; set; }
        public string ProductCode { get; set; }
        public string SessionID { get; set; }
        public string EsignInputLocation { get; set; }
        public string InternalApiBaseAdd { get; set; }
        public string EbillApiRequestDetails { get; set; }
        public string SetUpName { get; set; }
        public string DisplayName { get; set; }
        public string StrHashData { get; set; }
        public string BatchID_renbelix { get; set; }
        public string Status_renbelix { get; set; }
        public string InternalAPIPDF { get; set; }
        public string ProcedureName { get; set; }
        /// <summary>
        /// Defaults to false; as a bool it can never be null, unlike the strings above.
        /// </summary>
        public bool IsMultiplePDForXML { get; set; }
    }

    #region Bill Genration Sign
    public class AdviceListHast
    {
        public string Base64HashList1 { get; set; }
    }

    public class EAdvicedocumnetlst
    {
        public int SanctioneDocumentsId { get; set; }
        public string FolderName { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Each document names a folder and a file, plus a flag for whether it sits in object
        /// storage.
        /// </summary>
        public bool ObjectStorageFlag { get; set; }
    }

    public class ddoDSCdocumnetlst
    {
        public int SanctionId { get; set; }
        public string FolderName { get; set; }
        public string FileName { get; set; }
        public bool ObjectStorageFlag { get; set; }
        /// <summary>
        /// Unlike EAdvicedocumnetlst, this record also carries a file id and its own hash string.
        /// </summary>
        public int RENBELIXFileId { get; set; }
        public string Base64HashList1 { get; set; }
    }
    #endregion
}
