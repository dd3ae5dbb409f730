/*
 * Pairs an integer Value with its display Text, as an option item.
 */
namespace RENBELIX.Application.Model
{
    public class clsPurpose
    {
        public int Value { get; set; }
        public string Text { get; set; }
    }
}
