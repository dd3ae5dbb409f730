/*
 * Describes the logged-in pension user and the settings returned with them: identity, financial
 * year, session, API addresses, procedure name, the file to sign, and the hash strings of the PDF
 * and XML. It is a plain holder with no defaults, so every string is null until the server reply
 * or the caller fills it.
 */
namespace RENBELIX.Application.Model.Pension
{
    public class PensionUserDetail
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserTypeId { get; set; }
        public string UserType { get; set; }
        /// <summary>
        /// This is the only numeric field; when not supplied it stays 0, while its description is
        /// text.
        /// </summary>
        public int FinancialYear { get; set; }
        public string FinancialYearDesc { get; set; }
        public string VersionNumber { get; set; }
        public string ProductCode { get; set; }
        public string SessionID { get; set; }
        public string PPOsignInputLocation { get; set; }
        public string InternalApiBaseAdd { get; set; }
        public string PensionApiRequestDetails { get; set; }
        public string SetUpName { get; set; }
        public string DisplayName { get; set; }
        public string StrPDFHashData { get; set; }
        public string StrXMLHashData { get; set; }
        public string strXMLhash2 { get; set; }
        public string strXMLhash5 { get; set; }
        public string BatchID_renbelix { get; set; }
        public string Status_renbelix { get; set; }
        public string InternalAPIPDF { get; set; }
        public string InternalAPIXML { get; set; }
        public string ProcedureName { get; set; }
        public string FileToSign { get; set; }
        public string UTBytesData { get; set; }
    }
}
