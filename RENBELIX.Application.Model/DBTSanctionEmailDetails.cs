/*
 * Describes a sanction and the agencies it pays. DBTSanctionEmailDetails holds the sanction
 * header, the controller and office codes, and a contact email and mobile number. Each
 * SanctionAgencyMapping row holds one agency's account, bank codes, location, scheme, status and
 * amounts, along with the ids that link it to instruction, payment and deduction records.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    public class DBTSanctionEmailDetails
    {
        public string LoginName { get; set; }
        public string ControllerCode { get; set; }
        public string ControllerName { get; set; }
        public string SanctionStatus { get; set; }
        public string SanctionNumber { get; set; }
        public string SanctionDate { get; set; }
        public string SanctionType { get; set; }
        public string SanctionAmount { get; set; }
        public string IFDNumber { get; set; }
        public string IFDDate { get; set; }
        public string PlanScheme { get; set; }
        public string PAO { get; set; }
        public string DDO { get; set; }
        /// <summary>
        /// AgenciesCount is stored separately from Agencies, and this class does not keep it in
        /// step with the list. Agencies itself starts null.
        /// </summary>
        public int AgenciesCount { get; set; }
        public List<SanctionAgencyMapping> Agencies { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
    }

    public class SanctionAgencyMapping
    {
        public int ID { get; set; }
        public int AgencyId { get; set; }
        public string AccountNo { get; set; }
        public string AgencyName { get; set; }
        /// <summary>
        /// The agency type is held twice, as the enum AgencyType and as the string AgencyTypeId;
        /// neither is derived from the other here.
        /// </summary>
        public RENBELIXUtility.StatusEnums.AgencyType AgencyType { get; set; }


        public string AgencyTypeId { get; set; }
        /// <summary>
        /// Amount, NetAmount, DeductionAmount and GrossAmount are independent decimals, and no rule
        /// such as gross minus deduction equals net is enforced here.
        /// </summary>
        public decimal Amount { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public int DistrictId { get; set; }
        public int VendorBeneficiaryType { get; set; }
        public int StateId { get; set; }
        public int CountryId { get; set; }
        public string IFSCCode { get; set; }
        public string MICRCode { get; set; }
        public string SchemeName { get; set; }
        public int SchemeId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// VendorBeneficiaryId and VendorBeneficiaryIds are separate ints that are set
        /// independently.
        /// </summary>
        public int VendorBeneficiaryId { get; set; }
        public int VendorBeneficiaryIds { get; set; }
        public decimal NetAmount { get; set; }
        public decimal DeductionAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public string AccountHead { get; set; }
        public string PayeeRemarks { get; set; }
        public int InstructionId { get; set; }
        public int SanctionPaymentId { get; set; }
        public int SanctionBillDeductionId { get; set; }
    }
}
