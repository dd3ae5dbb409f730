/*
 * Produces an XML signature element for a pension order and an RSA signature of the order's raw
 * bytes, along with the certificate's public key values, as a single PensionRENBELIXCommonData
 * record. The document itself is left unchanged: the caller gets the signature and the KeyInfo as
 * separate XML text.
 */
using RENBELIX.Application.Model.Pension;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace RENBELIX.Application.Encryption.PensionXMLSign
{
	/// <summary>Signs a pension order's XML with the officer's certificate.</summary>
	public class XMLSignData
	{
		/// <summary>
		/// An enveloped XML signature (RSA-SHA256, exclusive c14n, the certificate in KeyInfo) of the
		/// whole order, and the RSA signature of its SHA-512 with the certificate's public key parts.
		/// </summary>
		public List<PensionRENBELIXCommonData> CommonRENBELIXDetails(X509Certificate2 useCertificate, byte[] xmlData)
		{
			// GetRSAPrivateKey gives null for a non-RSA certificate, and the signing below then
			// throws.
			RSA privateKey = useCertificate.GetRSAPrivateKey();
			RSAParameters publicKey = useCertificate.GetRSAPublicKey().ExportParameters(false);

			XmlDocument doc = new XmlDocument();
			// Whitespace is kept so that the digest covers the document as it was sent.
			doc.PreserveWhitespace = true;
			doc.LoadXml(Encoding.UTF8.GetString(xmlData));

			SignedXml signedXml = new SignedXml(doc.DocumentElement);
			signedXml.SigningKey = privateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
			Reference reference = new Reference();
			// An empty URI references the whole document.
			reference.Uri = "";
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			reference.AddTransform(new XmlDsigExcC14NTransform());
			reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			signedXml.AddReference(reference);
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
			signedXml.KeyInfo = keyInfo;
			signedXml.ComputeSignature();
			// GetXml returns the signature element without inserting it into doc.
			XmlElement xmlDigitalSignature = signedXml.GetXml();

			return new List<PensionRENBELIXCommonData>()
			{
				new PensionRENBELIXCommonData()
				{
					// This signature covers the raw input bytes, not the canonical form that the
					// XML signature digests.
					signedHash = privateKey.SignData(xmlData, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1),
					exponent = publicKey.Exponent,
					modulus = publicKey.Modulus,
					pubKeyBytesData = useCertificate.GetPublicKey(),
					strDigitalSignature = xmlDigitalSignature.OuterXml,
					strKeyInfoData = signedXml.KeyInfo.GetXml().OuterXml
				}
			};
		}
	}
}
