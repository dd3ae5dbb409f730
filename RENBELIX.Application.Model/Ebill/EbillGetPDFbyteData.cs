/*
 * Carries a payment bill PDF reply: status, base64 PDF text, token values, a page number, optional
 * raw bytes, and two lists for replies that hold several PDFs and page numbers.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Ebill
{
    public class EbillGetPDFbyteData
    {
        public string ErrorCodes { get; set; } = string.Empty;
        public string ResponseStatus { get; set; } = string.Empty;
        public string base64PDFbyte { get; set; } = string.Empty;
        public string AcsessTokenValue { get; set; } = string.Empty;
        public string RefreshTokenValue { get; set; } = string.Empty;
        public int PageNo { get; set; } = 0;
        public byte[] GetbyteData { get; set; } = null;
        public List<string> GetMultiplePDFbyte = new List<string>();
        public List<int> GetMultiplePageNo = new List<int>();
    }
}
