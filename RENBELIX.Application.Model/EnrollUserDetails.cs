/*
 * Describes the user taking part in enrollment and the setup they run under: identity and type,
 * financial year, version, product and display names, session, the API base addresses to call, and
 * the signed-XML path.
 */
using System;

namespace RENBELIX.Application.Model
{
    public class EnrollUserDetails
    {
        /// <summary>
        /// UserId and UserTypeId are strings here, while CommonData and clsWinRENBELIX hold them as
        /// ints.
        /// </summary>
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
        public string PurposeApiBaseAdress { get; set; }
        public string EnrollmentApiBaseAdress { get; set; }
        public string SignedXmlPath { get; set; }
        public DateTime ValidDateTime { get; set; }
        public string InternalRootNameAPIAdr { get; set; }
    }
}
