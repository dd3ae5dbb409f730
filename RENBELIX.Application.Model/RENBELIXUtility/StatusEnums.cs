/*
 * Lists agency kinds as a numbered enum nested in StatusEnums, so code refers to it as
 * StatusEnums.AgencyType.
 */
using System.Runtime.Serialization;
using System.Web;

namespace RENBELIX.Application.Model.RENBELIXUtility
{
    public class StatusEnums
    {
        /// <summary>
        /// Values run from 0 to 17 with no gaps. None is 0, which is also what an unset AgencyType
        /// field holds, so stored numbers must keep these exact assignments.
        /// </summary>
        public enum AgencyType
        {
            /// <summary>
            /// EnumMember marks each value for data contract serialization, where the value is
            /// written by name.
            /// </summary>
            [EnumMember]
            None = 0,
            [EnumMember]
            CentralGovernmentPSUs = 1,
            [EnumMember]
            StateGovernmentPSUs = 2,
            [EnumMember]
            RegisteredSocieties_GovtAutonomousBodies = 3,
            [EnumMember]
            LocalBodies = 4,
            [EnumMember]
            CentralGovernment = 5,
            [EnumMember]
            StateGovernment = 6,
            [EnumMember]
            RegisteredSocieties_NGOs = 7,
            [EnumMember]
            PrivateSectorCompanies = 8,
            [EnumMember]
            StatutoryBodies = 9,
            [EnumMember]
            Trusts = 10,
            [EnumMember]
            Individuals = 11,
            [EnumMember]
            InternationalOrganizations = 12,
            [EnumMember]
            StateGovernmentInstitutions = 13,
            [EnumMember]
            StateGovtDDO = 14,
            [EnumMember]
            OtherRegisteredSocieties = 15,
            [EnumMember]
            AcademicInstitutionsGovernment = 16,
            [EnumMember]
            AcademicInstitutionsPrivate = 17,
        }
    }

}
