/*
 * Wraps an enrollment response: error codes, status text, the request API address, and lists of
 * user details and display settings, both created empty so callers can add to them directly.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    public class RENBELIXEnroll
    {
        public string ErrorCodes { get; set; }
        public string ResponseStatus { get; set; }
        public string RenbelixEnrollmentRequestApi { get; set; }
        public List<EnrollUserDetails> UserDetails { get; set; } = new List<EnrollUserDetails>();
        public List<EnrollDisplayDetails> DisplayProperties { get; set; } = new List<EnrollDisplayDetails>();
    }
}
