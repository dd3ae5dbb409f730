using RENBELIX.Application.Encryption;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Itext = iTextSharp.text;
using iTextpdf = iTextSharp.text.pdf;
using iTextsigpdf = iTextSharp.text.pdf.security;

namespace RENBELIX.UI.WinFormsApp
{
    /// <summary>
    /// Helpers shared by every signing screen: the encoding of the values exchanged with the web
    /// portal, the check of a fetched file against the portal's hash, and the visible PDF signature.
    /// </summary>
    public static class CustomClass
    {
        // Key of the AES encoding shared with the web portal for launch arguments and encrypted fields.
        private static readonly byte[] SharedKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("RENBELIX Digital Signature Utility"));

        /// <summary>AES-256 of the text with a new IV, as URL-safe base64 (no '^', '+', '/' or '=').</summary>
        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SharedKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        public static string Decrypt(string cipherText)
        {
            string base64 = cipherText.Trim().Replace('-', '+').Replace('_', '/');
            byte[] data = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
            using (Aes aes = Aes.Create())
            {
                aes.Key = SharedKey;
                aes.IV = data.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        /// <summary>True when the fetched XML is the file the portal hashed (base64 SHA-512 of its text).</summary>
        public static bool IsHashVerify(XmlDocument xmlDocument, string hash5)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                return Convert.ToBase64String(sha512.ComputeHash(Encoding.UTF8.GetBytes(xmlDocument.OuterXml))) == hash5;
            }
        }

        /// <summary>As IsHashVerify for a file to be signed again: the signatures it already carries are left out.</summary>
        public static bool IsSignHashVerify(XmlDocument xmlDocument, string hash5)
        {
            XmlDocument unsigned = (XmlDocument)xmlDocument.Clone();
            foreach (XmlNode signature in unsigned.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlNode>().ToList())
            {
                signature.ParentNode.RemoveChild(signature);
            }
            return IsHashVerify(unsigned, hash5);
        }

        /// <summary>Signs the PDF with the certificate, the signature shown on page pageNo at placeholder 1, 2 or 3.</summary>
        public static byte[] GetPDFSignedData(X509Certificate2 userCertificate, byte[] pdfBytes, string position, int pageNo)
        {
            iTextsigpdf.IExternalSignature pks = new iTextsigpdf.X509Certificate2Signature(userCertificate, "SHA-256");
            IList<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
            chain.Add(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(userCertificate));

            using (iTextpdf.PdfReader reader = new iTextpdf.PdfReader(pdfBytes))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                iTextpdf.PdfStamper stamp = iTextpdf.PdfStamper.CreateSignature(reader, memoryStream, '\0', null, true);
                SignatureAppearance placeHolder = new SignatureAppearance();
                if (position == "2")
                    placeHolder.AppearanceRectangle = new Itext.Rectangle(100, 105, 156, 10);
                else if (position == "3")
                    placeHolder.AppearanceRectangle = new Itext.Rectangle(150, 105, 223, 10);
                else
                    placeHolder.AppearanceRectangle = new Itext.Rectangle(50, 105, 102, 10);

                int page = pageNo > 0 && pageNo <= reader.NumberOfPages ? pageNo : reader.NumberOfPages;
                iTextpdf.PdfSignatureAppearance appearance = stamp.SignatureAppearance;
                appearance.SetVisibleSignature(placeHolder.AppearanceRectangle, page, "Signature" + position);
                appearance.Render = iTextpdf.PdfSignatureAppearance.SignatureRender.Description;
                iTextsigpdf.MakeSignature.SignDetached(appearance, pks, chain, null, null, null, 0, iTextsigpdf.CryptoStandard.Cms);
                stamp.Close();
                return memoryStream.ToArray();
            }
        }

        /// <summary>The pension order's PDF signature, placed as for the e-bill.</summary>
        public static byte[] GetPPOPDFSignedData(X509Certificate2 userCertificate, byte[] pdfBytes, string position, int pageNo)
        {
            return GetPDFSignedData(userCertificate, pdfBytes, position, pageNo);
        }
    }
}
