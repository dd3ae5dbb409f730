/*
 * Carries twenty display strings as plain settable properties, with no defaults, checks or logic,
 * so any of them may be null. Whatever creates an instance supplies every text. Nothing here
 * formats or validates the values, and no property depends on another.
 */
namespace RENBELIX.Application.Model
{    
    public class EnrollDisplayDetails
    {
        public string GrpDisplayName { get; set; }
        public string LblIssuedCertificate { get; set; }
        public string LblIssuerOrganization { get; set; }
        public string LblCertificateForm { get; set; }
        public string LblCertificateUpto { get; set; }
        public string LblSerialNo { get; set; }
        public string LblPurpose { get; set; }
        public string LblOwnerName { get; set; }
        public string LblOwnOrganizationUnit { get; set; }
        public string LblOwnerOrganization { get; set; }
        public string LblProgressDisplayMsg { get; set; }
        public string BtnEnrollEmnet { get; set; }
        public string TabPageName { get; set; }
        public string MsgboxPurposeMsg { get; set; }
        public string LblProcessPinMsg { get; set; }
        public string LblServerNotRespondingMsg { get; set; }
        public string MsgboxConnectMivivoTeam { get; set; }
        public string MsgboxCrtNotFound { get; set; }
        public string MsgboxEnrolmntCancelbyUser { get; set; }
        public string RENBELIXType { get; set; }
    }
}
