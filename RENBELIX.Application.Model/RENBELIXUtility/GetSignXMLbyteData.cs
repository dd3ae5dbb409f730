/*
 * Has the same six members and defaults as GetXMLbyteData, so code that fills one can fill the
 * other field by field.
 */
namespace RENBELIX.Application.Model.RENBELIXUtility
{
    public class GetSignXMLbyteData
    {
        public string ErrorCodes { get; set; } = string.Empty;
        public string ResponseStatus { get; set; } = string.Empty;
        public string base64XMLbyte { get; set; } = string.Empty;
        public string AcsessTokenValue { get; set; } = string.Empty;
        public string RefreshTokenValue { get; set; } = string.Empty;
        public byte[] XMLbyteData { get; set; } = null;
    }
}
