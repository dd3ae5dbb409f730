/*
 * Wraps the server's pension signing setup: status, user details, display settings, the request
 * API and procedure parameters.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Pension
{
    public class PPOSign
    {
        public string ErrorCodes { get; set; }
        public string ResponseStatus { get; set; }
        public List<PensionUserDetail> PensionUserDetails { get; set; } = new List<PensionUserDetail>();
        public List<PPODisplay> DisplayProperties { get; set; } = new List<PPODisplay>();
        public string PensionRequestApi { get; set; }
        /// <summary>
        /// This is a field rather than a property, and starts empty like the two lists above.
        /// </summary>
        public List<ProcedureParam> procedureParam = new List<ProcedureParam>();
    }
}
