/*
 * Carries an XML document reply: status, error text, base64 XML, token values, and raw bytes that
 * stay null until set.
 */
namespace RENBELIX.Application.Model.RENBELIXUtility
{
    public class GetXMLbyteData
    {
        public string ErrorCodes { get; set; } = string.Empty;
        public string ResponseStatus { get; set; } = string.Empty;
        public string base64XMLbyte { get; set; } = string.Empty;
        public string AcsessTokenValue { get; set; } = string.Empty;
        public string RefreshTokenValue { get; set; } = string.Empty;
        public byte[] XMLbyteData { get; set; } = null;
    }
}
