/*
 * Signs data with RSA keys tied to X.509 certificates and returns XML digital signatures, raw RSA
 * signatures over caller-supplied bytes, and a PDF carrying a detached CMS signature. Most public
 * methods build CspParameters from the certificate's private key provider and open that provider's
 * default key container. They export its full key parameters and pass them to HashAndSignBytes,
 * which signs with SHA-512. Results come back as single-element lists of DigitalData or
 * RENBELIXCommonData, and some methods report failures as exception text in strBase64XML instead
 * of throwing. The static appearance field is shared by every instance and is written by
 * GetPDFSignedData during each PDF signing.
 */
using RENBELIX.Application.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Itext = iTextSharp.text;
using iTextpdf = iTextSharp.text.pdf;
using iTextsigpdf = iTextSharp.text.pdf.security;
using iTextsigxml = iTextSharp.text.xml.xmp;
using System.IO;
using System.Drawing;
using RENBELIX.Application.Encryption;

namespace RENBELIX.Application.Encryption
{
	/// <summary>
	/// Implements both IData and ICommonRENBELIXData explicitly, forwarding each interface call to
	/// a public method of the same class.
	/// </summary>
	public class SHAEncrypt : IData, ICommonRENBELIXData
	{

		/// <summary>
		/// Static, so every SHAEncrypt instance and every concurrent GetPDFSignedData call uses
		/// this one field; it holds the appearance of the stamper currently being signed until
		/// SignDetached consumes it.
		/// </summary>
		private static iTextSharp.text.pdf.PdfSignatureAppearance appearance;

		/// <summary>
		/// Takes the SHA-1 hash of data, signs it with the default-container key, and checks the
		/// signature against the public key of the matching certificate. On success it returns the
		/// 20-byte hash, not the signature; on a failed check it returns null.
		/// </summary>
		public byte[] Encrypt(string serialNumber, string data)
		{
			byte[] hashData = null;
			// Open the certificate store.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			// OpenExistingOnly makes Open throw instead of creating the CurrentUser My store when
			// it does not exist.
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 publicKeyCertificate = new X509Certificate2();

			// Get the cert with the given serial number that's intended for signing.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				// SerialNumber is a hex string, and the comparison ignores case, so a caller
				// passing "0a1b" matches a certificate whose serial is "0A1B".
				if (string.Compare(x509.SerialNumber, serialNumber, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					for (int j = 0; j < ext.Count; j++)
					{
						// The mask test passes whenever the DigitalSignature bit is among the
						// usages, so a certificate marked DigitalSignature plus KeyEncipherment is
						// still accepted.
						if ((ext[j].KeyUsages & X509KeyUsageFlags.DigitalSignature) == X509KeyUsageFlags.DigitalSignature)
						{
							// Both the j assignment and break end only the inner loop; the outer
							// loop keeps scanning, so when several certificates match, the last
							// one in store order is used.
							publicKeyCertificate = x509; j = ext.Count + 1; break;
						}
					}
				}
			}

			// The cast requires the certificate's private key to be an RSACryptoServiceProvider;
			// any other key type throws InvalidCastException here.
			CspParameters parms = new CspParameters(
				1,	//csptype
				((RSACryptoServiceProvider)publicKeyCertificate.PrivateKey).CspKeyContainerInfo.ProviderName,
				null);
			// With a null container name and UseDefaultKeyContainer, the provider's default
			// container is opened rather than one named after the certificate, which is why the
			// signature is checked against the certificate's public key below.
			parms.Flags = CspProviderFlags.UseDefaultKeyContainer;
			parms.KeyNumber = 1;
			bool success = false;
			using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
			{
				RSACryptoServiceProvider signingKey =
					new RSACryptoServiceProvider(parms);
				// Encoding.ASCII turns every non-ASCII character into '?', so "é" and "?" hash to
				// the same bytes.
				var input = Encoding.ASCII.GetBytes(data);
				hashData = sha1.ComputeHash(input);
				var signature = signingKey.SignHash(hashData,
					CryptoConfig.MapNameToOID("SHA1"));

				// VerifyHash succeeds only when the default-container key pairs with this
				// certificate's public key.
				success = ((RSACryptoServiceProvider)publicKeyCertificate.PublicKey.Key).VerifyHash(hashData,
				"1.3.14.3.2.26", signature);
				if (success)
				{
					Console.WriteLine("Signature Verified");
					return hashData;
				}
				else
				{
					Console.WriteLine("Signature Failed Verification");
					hashData = null;
					return null;
				}

			}
		}

		/// <summary>
		/// Explicit IData implementation; callers holding the interface reach GetSignedDataList
		/// through here.
		/// </summary>
		List<DigitalData> IData.GetSignedData(X509Certificate2 useCertificate,
		   AppParameters _appParameters)
		{
			return GetSignedDataList(useCertificate, _appParameters);
		}

		/// <summary>
		/// Builds an enveloped XML signature over a small fixed document and an RSA SHA-512
		/// signature over _appParameters.Hash512, then packs both with the session fields from
		/// _appParameters. A certificate whose provider cannot be opened yields an empty list. Any
		/// later exception yields a list holding one DigitalData that has only strBase64XML set.
		/// </summary>
		public List<DigitalData> GetSignedDataList(X509Certificate2 useCertificate, AppParameters _appParameters)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] hashSignature = null;
			byte[] hashData = null;
			byte[] pubkeybytes = null;
			XmlElement xmlDigitalSignature = null;
			List<DigitalData> lstDigitalData = new List<DigitalData>();
			try
			{
				CspParameters cspParameters = null;
				// A certificate without a private key makes PrivateKey null, so the member access
				// throws; this catch turns that, or a non-RSA key, into a null cspParameters and
				// an empty result.
				try
				{
					cspParameters = new CspParameters(
					1,	//csptype
					((RSACryptoServiceProvider)useCertificate.PrivateKey).CspKeyContainerInfo.ProviderName,
					null);
					cspParameters.Flags = CspProviderFlags.UseDefaultKeyContainer;
					cspParameters.KeyNumber = 1;
					// Overwriting ProviderName after construction means the provider actually
					// opened is this fixed one; the name read from the certificate only serves to
					// confirm an RSA private key is present.
					cspParameters.ProviderName = "Microsoft Strong Cryptographic Provider";
				}
				catch
				{
					cspParameters = null;
				}
				if (cspParameters != null)
				{
					RSACryptoServiceProvider signingKey =
					new RSACryptoServiceProvider(cspParameters);
					// Exporting with true includes the private exponent that HashAndSignBytes
					// needs; a non-exportable key throws CryptographicException, which the outer
					// catch records.
					RSAParameters param = signingKey.ExportParameters(true);
					exponent = param.Exponent;
					modulus = param.Modulus;

					#region Sign XML Document
					// The sender signs XML data here.
					XmlDocument doc = new XmlDocument();
					XmlNode node = doc.CreateElement("users");
					doc.AppendChild(node);
					XmlNode dscnode = doc.CreateElement("user");
					XmlAttribute age = doc.CreateAttribute("age");
					age.Value = "35";
					dscnode.Attributes.Append(age);

					dscnode.InnerText = "abcd";
					node.AppendChild(dscnode);
					//Sign Xml
					SignedXml signedXml = new SignedXml(doc.DocumentElement);
					// The XML signature uses the certificate's own private key, while the
					// RSAKeyValue clause below carries the public half of the default-container
					// key.
					signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
					//set the signing method to SHA256
					signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
					// Create a reference to be signed.
					Reference reference = new Reference();
					// An empty Uri references the whole document. The enveloped transform strips
					// the Signature element before digesting, so appending the signature to the
					// root afterwards does not change the digest.
					reference.Uri = "";
					string URi = "http://www.w3.org/2001/04/xmlenc#sha256";

					// Add an enveloped transformation to the reference.
					reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					reference.AddTransform(new XmlDsigExcC14NTransform());

					// The reference digest is SHA-256, matching the RSA-SHA256 signature method
					// set on SignedInfo.
					reference.DigestMethod = URi;
					signedXml.AddReference(reference);

					// Include the public key of the certificate in the assertion.
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					keyInfo.AddClause(new RSAKeyValue(signingKey));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// Append the element to the XML document.
					if (doc.DocumentElement != null)
					{
						doc.DocumentElement.AppendChild(signedXml.GetXml());
					}
					#endregion

					xmlDigitalSignature = signedXml.GetXml();

					// HashAndSignBytes hashes Hash512 again with SHA-512 before signing, and
					// returns null on a CryptographicException, so digitalSignatue may be null.
					hashSignature = HashAndSignBytes(_appParameters.Hash512, param);
					pubkeybytes = useCertificate.GetPublicKey();
					#region Add Data to Output List
					// Convert.ToInt32 throws FormatException for non-numeric BatchID text, which
					// leaves the list empty until the catch adds the error entry; a null BatchID
					// gives 0.
					lstDigitalData = new List<DigitalData>()
					{
						new DigitalData()
						{
							hash = hashData,
							digitalSignatue = hashSignature,
							exponent = exponent,
							modulus = modulus,
							pubKeyBytesData = pubkeybytes,
							sessionID =_appParameters.SessionId,
							mACAddress = _appParameters.MACAddress,
							vPNIP      = _appParameters.VPNIP,
							purposeType = "RENBELIX",
							batchID = Convert.ToInt32(_appParameters.BatchID),
							clientIP = _appParameters.ClientIP,
							userName = _appParameters.UserName,
							strDigitalSignature  = xmlDigitalSignature.OuterXml.ToString(),
							strXmlSignNode= xmlDigitalSignature.InnerXml.ToString(),
						}
					};
					#endregion
				}
			}
			catch (Exception ex)
			{
				DigitalData _digital = new DigitalData();
				// When there is no inner exception, the ?. yields null and concatenation treats it
				// as empty, so the text ends with "inner_".
				_digital.strBase64XML = ex.Message + "inner_" + ex.InnerException?.Message;
				lstDigitalData.Add(_digital);
			}
			return lstDigitalData;
		}

		/// <summary>
		/// Writes the XDocument through an XmlTextWriter into a StringWriter; any declaration it
		/// emits names the StringWriter's UTF-16 encoding, which CommonXMLSignedFile later
		/// rewrites.
		/// </summary>
		public static string StringData(XDocument xmlDoc)
		{
			using (var stringWriter = new StringWriter())
			{
				using (XmlTextWriter xw = new XmlTextWriter(stringWriter))
				{
					xmlDoc.WriteTo(xw);
					return stringWriter.ToString();
				}
			}
		}

		#region private functions ********************

		/// <summary>
		/// Finds the signing certificate the same way Encrypt does, but trims serialNumber first,
		/// so leading or trailing spaces in the input still match. It then signs the SHA-1 hash of
		/// a fixed string with the default-container key.
		/// </summary>
		private bool VerifyPin(string serialNumber)
		{
			byte[] hashData = null;
			// Open the certificate store.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 publicKeyCertificate = new X509Certificate2();

			// Get the cert with the given serial number that's intended for signing.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				if (string.Compare(x509.SerialNumber, serialNumber.Trim().ToLower(), StringComparison.InvariantCultureIgnoreCase) == 0)//set returned Certificate
				{
					for (int j = 0; j < ext.Count; j++)
					{
						if ((ext[j].KeyUsages & X509KeyUsageFlags.DigitalSignature) == X509KeyUsageFlags.DigitalSignature)
						{
							publicKeyCertificate = x509; j = ext.Count + 1; break;
						}
					}
				}
			}

			CspParameters parms = new CspParameters(
				1,	//csptype
				((RSACryptoServiceProvider)publicKeyCertificate.PrivateKey).CspKeyContainerInfo.ProviderName,
				null);
			parms.Flags = CspProviderFlags.UseDefaultKeyContainer;
			parms.KeyNumber = 1;
			bool success = false;

			using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
			{
				RSACryptoServiceProvider signingKey =
					new RSACryptoServiceProvider(parms);

				RSAParameters param = signingKey.ExportParameters(false);
				//sign hash here
				var input = Encoding.ASCII.GetBytes("MIVIVO");
				hashData = sha1.ComputeHash(input);
				var signature = signingKey.SignHash(hashData, CryptoConfig.MapNameToOID("SHA1"));

				//verify hash with the public key of "publicKeyCertificate"
				success = ((RSACryptoServiceProvider)publicKeyCertificate.PublicKey.Key).
					VerifyHash(hashData, CryptoConfig.MapNameToOID("SHA1"), signature);
				if (signature == null)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Returns the first store certificate whose serial matches serialNumber ignoring case, and
		/// reports through isCertificateFound whether one matched; otherwise it returns an empty
		/// X509Certificate2.
		/// </summary>
		private X509Certificate2 LoadCertificate(string serialNumber, out bool isCertificateFound)
		{
			isCertificateFound = false;
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 certificate = new X509Certificate2();
			// Get the first cert with the given serial number.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				if (string.Compare(x509.SerialNumber.ToLower(), serialNumber.ToLower(), StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					// This loop runs only when the certificate has at least one key usage
					// extension, so a serial match without such an extension is not accepted.
					for (int j = 0; j < ext.Count; j++)
					{
						if (X509KeyUsageFlags.DigitalSignature.ToString().Trim().ToLower() == X509KeyUsageFlags.DigitalSignature.ToString().Trim().ToLower())
						{
							certificate = x509; j = ext.Count + 1;
							isCertificateFound = true;
							break;
						}
					}
				}
				// Breaking the outer loop makes the first match win, unlike Encrypt and VerifyPin,
				// which keep the last.
				if (isCertificateFound)
				{
					break;
				}
			}
			return certificate;
		}

		/// <summary>
		/// Imports Key into a fresh provider, hashes DataToSign with SHA-512 and produces a PKCS#1
		/// v1.5 signature as long as the modulus, for example 256 bytes for a 2048-bit key. Key
		/// must include the private parameters, or the resulting CryptographicException returns
		/// null. A null DataToSign throws ArgumentNullException, which is not caught.
		/// </summary>
		public static byte[] HashAndSignBytes(byte[] DataToSign, RSAParameters Key)
		{
			try
			{
				RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
				RSAalg.ImportParameters(Key);
				return RSAalg.SignData(DataToSign, new SHA512CryptoServiceProvider());
			}
			catch (CryptographicException)
			{
				return null;
			}
		}

		/// <summary>
		/// Key needs only Modulus and Exponent. A bad signature returns false from VerifyData, and
		/// a CryptographicException also gives false after its message is written to the console.
		/// </summary>
		public static bool VerifySignedHash(byte[] DataToVerify, byte[] SignedData, RSAParameters Key)
		{
			try
			{
				// Create a new instance of RSACryptoServiceProvider using the key from RSAParameters.
				RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
				RSAalg.ImportParameters(Key);
				// Verify the data using the signature, hashing with SHA1.
				return RSAalg.VerifyData(DataToVerify, new SHA1CryptoServiceProvider(), SignedData);
			}
			catch (CryptographicException e)
			{
				Console.WriteLine(e.Message);
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Explicit ICommonRENBELIXData implementation forwarding to CommonRENBELIXDetails.
		/// </summary>
		List<RENBELIXCommonData> ICommonRENBELIXData.GetCommonSignedData(X509Certificate2 useCertificate,
		clsWinRENBELIX _clsWinRENBELIX)
		{
			return CommonRENBELIXDetails(useCertificate, _clsWinRENBELIX);
		}

		/// <summary>
		/// Follows the same steps as GetSignedDataList but returns only the signed hash, key parts,
		/// public key bytes and signature XML. Only provider setup is guarded, so exceptions from
		/// export, XML signing or the result build propagate to the caller.
		/// </summary>
		public List<RENBELIXCommonData> CommonRENBELIXDetails(X509Certificate2 useCertificate, clsWinRENBELIX _appParameters)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] hashSignature = null;
			byte[] pubkeybytes = null;

			XmlElement xmlDigitalSignature = null;
			CspParameters cspParameters = null;
			List<RENBELIXCommonData> lstRENBELIXCommonData = new List<RENBELIXCommonData>();
			try
			{
				cspParameters = new CspParameters(1, ((RSACryptoServiceProvider)useCertificate.PrivateKey).CspKeyContainerInfo.ProviderName, null);
				cspParameters.Flags = CspProviderFlags.UseDefaultKeyContainer;
				cspParameters.KeyNumber = 1;
				cspParameters.ProviderName = "Microsoft Strong Cryptographic Provider";
			}
			catch
			{
				cspParameters = null;
			}
			if (cspParameters != null)
			{
				RSACryptoServiceProvider signingKey = new RSACryptoServiceProvider(cspParameters);
				RSAParameters param = signingKey.ExportParameters(true);
				exponent = param.Exponent;
				modulus = param.Modulus;

				#region Sign XML Document
				//The sender signs XML data here.
				XmlDocument doc = new XmlDocument();
				XmlNode node = doc.CreateElement("users");
				doc.AppendChild(node);
				XmlNode dscnode = doc.CreateElement("user");
				XmlAttribute age = doc.CreateAttribute("age");
				age.Value = "35";
				dscnode.Attributes.Append(age);
				dscnode.InnerText = "MIVIVO";
				node.AppendChild(dscnode);

				SignedXml signedXml = new SignedXml(doc.DocumentElement);
				signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
				signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
				signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
				// Create a reference to be signed.
				Reference reference = new Reference();
				reference.Uri = "";
				// Add an enveloped transformation to the reference.
				reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				reference.AddTransform(new XmlDsigExcC14NTransform());
				// No DigestMethod is assigned here, so this reference keeps the library's default
				// digest, unlike GetSignedDataList and CommonXMLSignedFile, which set SHA-256.
				signedXml.AddReference(reference);
				// Include the public key of the certificate in the assertion.
				KeyInfo keyInfo = new KeyInfo();
				keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
				keyInfo.AddClause(new RSAKeyValue(signingKey));
				signedXml.KeyInfo = keyInfo;

				signedXml.ComputeSignature();
				// Append the element to the XML document.
				if (doc.DocumentElement != null)
				{
					doc.DocumentElement.AppendChild(signedXml.GetXml());
				}
				#endregion

				xmlDigitalSignature = signedXml.GetXml();

				hashSignature = HashAndSignBytes(_appParameters.Hash512, param);
				pubkeybytes = useCertificate.GetPublicKey();

				#region Add Data
				lstRENBELIXCommonData = new List<RENBELIXCommonData>()
				{
					new RENBELIXCommonData()
					{
						signedHash = hashSignature,
						exponent = exponent,
						modulus = modulus,
						pubKeyBytesData = pubkeybytes,
						strDigitalSignature = xmlDigitalSignature.OuterXml.ToString()
					}
				};
				#endregion
			}
			return lstRENBELIXCommonData;
		}

		/// <summary>
		/// Signs documentHash with the exported key and returns that signature in both hash and
		/// digitalSignatue, along with the signature XML. When provider setup fails, the list holds
		/// one error entry and no signing happens. Any later exception appends an error entry
		/// prefixed "Exception keyset :".
		/// </summary>
		public List<DigitalData> CommonXMLSign(X509Certificate2 useCertificate, byte[] documentHash)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] hashSignature = null;
			byte[] pubkeybytes = null;
			XmlElement xmlDigitalSignature = null;
			List<DigitalData> lstDigitalData = new List<DigitalData>();
			try
			{
				CspParameters cspParameters = null;
				try
				{
					cspParameters = new CspParameters(
					1,	//csptype
					((RSACryptoServiceProvider)useCertificate.PrivateKey).CspKeyContainerInfo.ProviderName,
					null);
					cspParameters.Flags = CspProviderFlags.UseDefaultKeyContainer;
					cspParameters.KeyNumber = 1;
					cspParameters.ProviderName = "Microsoft Strong Cryptographic Provider";
				}
				catch (Exception ex)
				{
					cspParameters = null;
					DigitalData _digital = new DigitalData();
					_digital.strBase64XML = "Exception :" + ex.Message + "Inner Exception" + ex.InnerException?.Message;
					lstDigitalData.Add(_digital);
				}
				if (cspParameters != null)
				{
					//Pass Key Parameter to CryptoService Provider
					RSACryptoServiceProvider signingKey =
					new RSACryptoServiceProvider(cspParameters);

					RSAParameters param = signingKey.ExportParameters(true);
					exponent = param.Exponent;
					modulus = param.Modulus;

					#region Sign XML Document
					// The sender signs XML data here.
					XmlDocument doc = new XmlDocument();
					XmlNode node = doc.CreateElement("users");
					doc.AppendChild(node);
					XmlNode dscnode = doc.CreateElement("user");
					XmlAttribute age = doc.CreateAttribute("age");
					age.Value = "35";
					dscnode.Attributes.Append(age);

					dscnode.InnerText = "MIVIVO";
					node.AppendChild(dscnode);

					/*Create Signature in XML with key, it will add <Signature></Signature> in the xml. */
					SignedXml signedXml = new SignedXml(doc.DocumentElement);
					/*Pass PrivateKey on XML SignInfo */
					signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
					signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
					// Create a reference to be signed.
					//Reference Is our xml, rest all are transformation
					Reference reference = new Reference();
					reference.Uri = "";
					// Add an enveloped transformation to the reference.
					reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					reference.AddTransform(new XmlDsigExcC14NTransform());
					signedXml.AddReference(reference);
					/*Include the public key of the certificate in the assertion.
					 * It will add <KeyInfo><X509Data></X509Data><RSAKeyValue></RSAKeyValue></KeyInfo> in XML.*/
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					keyInfo.AddClause(new RSAKeyValue(signingKey));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// Append the element to the XML document.
					if (doc.DocumentElement != null)
					{
						doc.DocumentElement.AppendChild(signedXml.GetXml());
					}
					#endregion

					xmlDigitalSignature = signedXml.GetXml();

					// documentHash is treated as data and hashed again with SHA-512, so a caller
					// passing a 32-byte digest gets a signature over SHA-512 of those 32 bytes.
					hashSignature = HashAndSignBytes(documentHash, param);
					pubkeybytes = useCertificate.GetPublicKey();

					#region Add Data
					lstDigitalData = new List<DigitalData>()
					{
						new DigitalData()
						{
							hash = hashSignature,
							digitalSignatue = hashSignature,
							exponent = exponent,
							modulus = modulus,
							pubKeyBytesData = pubkeybytes,
							strDigitalSignature  = xmlDigitalSignature.OuterXml.ToString(),
							strXmlSignNode= xmlDigitalSignature.InnerXml.ToString(),
						}
					};
					#endregion
				}
			}
			catch (Exception ex)
			{
				DigitalData _digital = new DigitalData();
				_digital.strBase64XML = "Exception keyset :" + ex.Message + "Inner Exception keyset" + ex.InnerException?.Message;
				lstDigitalData.Add(_digital);
			}
			return lstDigitalData;
		}


		/// <summary>
		/// Reads the PDF in _appParameters.FileBytes, places a visible signature box on its last
		/// page and embeds a detached CMS signature made with userCertificate using SHA-256. It
		/// returns the signed PDF bytes together with a SHA-512 signature over Hash512. Only
		/// provider setup is guarded; PDF or signing errors propagate.
		/// </summary>
		public List<RENBELIXCommonData> GetPDFSignedData(X509Certificate2 userCertificate, clsWinRENBELIX _appParameters)
		{
			byte[] exponent = null;
			byte[] modulus = null;

			CspParameters cspParameters = null;
			List<RENBELIXCommonData> lstRENBELIXCommonData = new List<RENBELIXCommonData>();

			try
			{
				cspParameters = new CspParameters(1, ((RSACryptoServiceProvider)userCertificate.PrivateKey).CspKeyContainerInfo.ProviderName, null);
				cspParameters.Flags = CspProviderFlags.UseDefaultKeyContainer;
				cspParameters.KeyNumber = 1;
				cspParameters.ProviderName = "Microsoft Strong Cryptographic Provider";
			}
			catch
			{
				cspParameters = null;
			}

			if (cspParameters != null)
			{
				RSACryptoServiceProvider signingKey =
				new RSACryptoServiceProvider(cspParameters);

				RSAParameters param = signingKey.ExportParameters(true);
				exponent = param.Exponent;
				modulus = param.Modulus;
				RSAParameters finalKey = signingKey.ExportParameters(false);

				var commonKey = (RSACryptoServiceProvider)userCertificate.PrivateKey;

				RSACryptoServiceProvider myRSAKey = (RSACryptoServiceProvider)(new X509Certificate2(userCertificate.RawData).PublicKey.Key);

				// The exported private parameters are used only for this signature over Hash512;
				// the PDF itself is signed through pks with the certificate's own key.
				byte[] hashSignature = HashAndSignBytes(_appParameters.Hash512, param);

				iTextsigpdf.IExternalSignature pks = new iTextSharp.text.pdf.security.X509Certificate2Signature(userCertificate, "SHA-256");
				// The chain holds only the signer's certificate, converted to the BouncyCastle
				// type iText expects, so no intermediate certificates are embedded.
				IList<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
				chain.Add(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(userCertificate));
				byte[] signedPdf;
				
				using (iTextpdf.PdfReader reader = new iTextpdf.PdfReader(_appParameters.FileBytes))
                {
					// signaturePage equals pageCount, so the page-range checks below fail only for
					// a PDF reporting zero pages; with Position fixed at "1", the first branch is
					// taken otherwise.
					int signaturePage = reader.NumberOfPages;
					string Position = "1";

					// The stamper writes into this stream. The '\0' keeps the PDF version, null
					// keeps the temporary data in memory, and true appends the signature as an
					// incremental update so earlier revisions stay intact.
					using (MemoryStream memoryStream = new MemoryStream())
					{
						// the stamp used for signing.
						iTextpdf.PdfStamper stamp = iTextpdf.PdfStamper.CreateSignature(reader, memoryStream, '\0', null, true);

						//obtain the document size
						Itext.Rectangle pageSize = reader.GetPageSizeWithRotation(reader.NumberOfPages);


						//Signature PlaceHolder1
						SignatureAppearance rect1 = new SignatureAppearance();
						// Corners (50,105) and (102,10) in PDF points span a box 52 wide and 95
						// tall, measured from the page's lower left.
						rect1.AppearanceRectangle = new Itext.Rectangle(50, 105, 102, 10);

						//Signature PlaceHolder2
						SignatureAppearance rect2 = new SignatureAppearance();
						// Same vertical span as the first box, from x 100 to 156, so 56 points
						// wide.
						rect2.AppearanceRectangle = new Itext.Rectangle(100, 105, 156, 10);

						//Signature PlaceHolder3
						SignatureAppearance rect3 = new SignatureAppearance();
						// From x 150 to 223, so 73 points wide.
						rect3.AppearanceRectangle = new Itext.Rectangle(150, 105, 223, 10);

						int pageCount = reader.NumberOfPages;

						if (Position == "1" && signaturePage <= pageCount && signaturePage > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect1.AppearanceRectangle, signaturePage, "Signature1");
						}
						else if (Position == "2" && signaturePage <= pageCount && signaturePage > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect2.AppearanceRectangle, signaturePage, "Signature2");
						}
						else if (Position == "3" && signaturePage <= pageCount && signaturePage > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect3.AppearanceRectangle, signaturePage, "Signature3");
						}
						else
						{

							if (signaturePage <= pageCount && signaturePage > 0)
								appearance.SetVisibleSignature(rect1.AppearanceRectangle, signaturePage, "Signature");

						}

						// Description rendering draws only the signer text in the box, with no
						// image or graphic.
						appearance.Render = iTextpdf.PdfSignatureAppearance.SignatureRender.Description;

						// Null CRL, OCSP and timestamp clients mean none of that data is embedded;
						// an estimated size of 0 lets iText size the reserved signature space, and
						// CryptoStandard.Cms selects plain CMS rather than CAdES.
						iTextsigpdf.MakeSignature.SignDetached(appearance, pks, chain, null, null, null, 0, iTextsigpdf.CryptoStandard.Cms);

						//close the stamper
						stamp.Close();
						// to Byte array...
						signedPdf = memoryStream.ToArray();
					}
				}

				// pubKeyBytesData carries the signed PDF bytes here, not the certificate's public
				// key.
				lstRENBELIXCommonData = new List<RENBELIXCommonData>()
				{
					new RENBELIXCommonData()
					{
						signedHash = hashSignature,
						exponent = exponent,
						modulus = modulus,
						pubKeyBytesData = signedPdf.ToArray()
					}
				};
			}
			return lstRENBELIXCommonData;
		}

		/// <summary>
		/// Parses strxmlDoc, appends an enveloped RSA-SHA256 signature made with the certificate's
		/// private key inside the root, and returns the serialized document. The encoding is
		/// relabelled utf-8, and the root's closing tag is moved to the very end. A null
		/// certificate returns an empty string; malformed XML or signing errors are rethrown.
		/// </summary>
		public static string CommonXMLSignedFile(X509Certificate2 useCertificate, string strxmlDoc)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] pubkeybytes = null;

			XmlElement xmlDigitalSignature = null;
			string signedXmlText = string.Empty;
			if (useCertificate != null)
			{
				try
				{
					#region Key Generation
					using (RSA rsa = RSA.Create())
					{
						RSAParameters param = rsa.ExportParameters(false);
						exponent = param.Exponent;
						modulus = param.Modulus;
					}
					#endregion Key Generation

					#region Sign Xml
					var xmlDocument = new XmlDocument();
					// LoadXml throws XmlException for malformed input, which the catch below
					// rethrows.
					xmlDocument.LoadXml(strxmlDoc);
					SignedXml signedXml = new SignedXml(xmlDocument.DocumentElement);
					signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
					signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
					Reference reference = new Reference();
					reference.Uri = string.Empty;
					string URi = "http://www.w3.org/2001/04/xmlenc#sha256";
					reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					reference.AddTransform(new XmlDsigExcC14NTransform());
					reference.DigestMethod = URi;
					signedXml.AddReference(reference);
					// Unlike the other signing methods, KeyInfo here carries only the X509Data
					// clause, with no RSAKeyValue.
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// adding signature to root
					if (xmlDocument.DocumentElement != null)
					{
						xmlDocument.DocumentElement.AppendChild(signedXml.GetXml());
					}
					xmlDigitalSignature = signedXml.GetXml();
					#endregion Sign Xml

					pubkeybytes = useCertificate.GetPublicKey();
					XDocument xmlDoc = xmlDocument.ToXDocument();
					// LastChild is the root element unless a comment or processing instruction
					// follows it, in which case its name, such as "#comment", is used instead;
					// root becomes a closing tag like "</Invoice>".
					var root = xmlDocument.LastChild.Name;
					root = "</" + root + ">";
					var documentText = StringData(xmlDoc);
					var encodingToRemove = "utf-16";
					var newEncoding = "utf-8";
					// Replace acts on the whole text, so "utf-16" appearing inside element content
					// is changed too, not just in the declaration.
					documentText = documentText.Replace(encodingToRemove, newEncoding);
					var SignXML = xmlDigitalSignature.OuterXml.ToString();
					// Every occurrence of the closing tag is removed, including those of nested
					// elements sharing the root's name; "<a><b/></a>" becomes "<a><b/>".
					SignXML = documentText.Replace(root, "");

					// Appending root once restores a single closing tag at the very end, so
					// "<a><b/>" becomes "<a><b/></a>".
					signedXmlText = SignXML.Replace(encodingToRemove, "") + root;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			return signedXmlText;
		}
	}
}
