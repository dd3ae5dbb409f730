/*
 * Pairs an active flag and a validation date with a string of root data.
 */
using System;

namespace RENBELIX.Application.Model
{
    public class RootValidDateData
    {
        public bool IsActive { get; set; }
        public DateTime ValidateDate { get; set; }
        public string RootData { get; set; }
    }
}
