/*
 * Carries a pension order reply from the server: status and error text, the PDF and XML as base64
 * strings, token values, a page number, and byte arrays that stay null until filled.
 */
namespace RENBELIX.Application.Model.Pension
{
    public class EPPOGetByteList
    {
        public string ErrorCodes { get; set; } = string.Empty;
        public string ResponseStatus { get; set; } = string.Empty;
        public string base64PDFbyte { get; set; } = string.Empty;
        public string base64XMLbyte { get; set; } = string.Empty;
        public string AcsessTokenValue { get; set; } = string.Empty;
        public string RefreshTokenValue { get; set; } = string.Empty;
        public int PageNo { get; set; } = 0;
        public byte[] GetPDFbyteData { get; set; } = null;
        public byte[] GetXMLbyteData { get; set; } = null;
    }
}
