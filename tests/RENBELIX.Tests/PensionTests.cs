/*
 * Signs pension payment orders end to end and checks the XML signing directly. The theory signs by
 * launch URL and expects the portal to verify both the PDF signature on page 3/4 and the XML
 * signature by officer 1. The fact signs a small order with XMLSignData and checks that both the
 * XML signature and the SHA-512 RSA hash signature fail once one amount changes.
 */
using RENBELIX.Application.Encryption.PensionXMLSign;
using RENBELIX.Application.Model.Pension;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Xunit;

namespace RENBELIX.Tests
{
    public class PensionTests
    {
        // pensionscan: a scanned annexure makes the signed PDF's base64 longer than the serializer's default limit.
        [Theory]
        [InlineData("pension2", "Lakshmi Menon", "PPO-2024-000744")]
        [InlineData("pensionscan", "Ramesh Kulkarni", "PPO-2024-000731")]
        public void PensionOrderSignedByLaunchUrlIsVerifiedAtThePortal(string job, string pensioner, string ppo)
        {
            string results = UtilityRun.PortalResults(job);
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1, Portal.Portal.LaunchUrl(job)))
            {
                Assert.True(run.Window.WaitForWindow());
                // The pensioner's name must appear among tabPage3's controls, showing the order
                // was loaded before signing.
                Assert.Contains(pensioner, run.Window.Texts("tabPage3"));
                run.Window.Click("btnePPoSign");

                // the PDF signed on the page the portal named (3 of 4), the XML signed, all by the enrolled certificate
                string result = File.ReadAllText(results);
                Assert.Contains(" Verified: PPO " + ppo + " PDF signature Signature1 on page 3/4 verified (Officer One, serial 5A1E0001); PPO XML " + ppo + ".xml signature verified", result);
                Assert.Contains(run.Window.Messages, m => m.StartsWith("Verified: PPO " + ppo));
            }
        }

        [Fact]
        public void XmlSignatureOfThePensionOrderFailsOnAChangedOrder()
        {
            // Officer 1's pfx opened with its password gives a certificate with the private key
            // for signing.
            X509Certificate2 certificate = new X509Certificate2(UtilityRun.Token1, "1234");
            byte[] order = Encoding.UTF8.GetBytes("<PensionPaymentOrder PPONo=\"PPO-2024-000731\"><Component Name=\"Net monthly pension\">45375</Component></PensionPaymentOrder>");
            // Only one digit changes (45375 to 95375), so any failure comes from the altered
            // content.
            byte[] changed = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(order).Replace("45375", "95375"));
            // Single requires exactly one signed entry for the one order and throws otherwise.
            PensionRENBELIXCommonData signed = new XMLSignData().CommonRENBELIXDetails(certificate, order).Single();
            RSA key = certificate.GetRSAPublicKey();

            Assert.True(Verifies(order, signed.strDigitalSignature, certificate));
            Assert.True(key.VerifyData(order, signed.signedHash, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1));
            Assert.False(Verifies(changed, signed.strDigitalSignature, certificate));
            Assert.False(key.VerifyData(changed, signed.signedHash, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1));
        }

        /// <summary>
        /// Verifies a detached XML signature string against the order bytes.
        /// </summary>
        private static bool Verifies(byte[] xml, string signature, X509Certificate2 certificate)
        {
            // Whitespace is kept so the digest is computed over the order exactly as it was
            // signed.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(xml));
            XmlDocument sig = new XmlDocument();
            sig.LoadXml(signature);
            SignedXml signedXml = new SignedXml(doc);
            // The Signature element belongs to another XmlDocument, so it is imported, appended
            // under the order's root and then loaded as the signature to check.
            signedXml.LoadXml((XmlElement)doc.DocumentElement.AppendChild(doc.ImportNode(sig.DocumentElement, true)));
            // Passing true checks only the signature against the certificate's key and does not
            // validate its chain.
            return signedXml.CheckSignature(certificate, true);
        }
    }
}
