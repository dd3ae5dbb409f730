/*
 * Wraps a single string so that it can travel as one object.
 */
namespace RENBELIX.Application.Model
{
    public class ClsCommonRENBELIX
    {
        public string CommonRENBELIXDetails { get; set; }
    }
}
