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
	public class SHAEncrypt : IData, ICommonRENBELIXData
	{

		private static iTextSharp.text.pdf.PdfSignatureAppearance appearance;

		public byte[] Encrypt(string serialNumber, string data)
		{
			byte[] hashData = null;
			// Open the certificate store.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = (X509Certificate2Collection)store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 publicKeyCertificate = new X509Certificate2();

			// Get the cert with the given serial number that's intended for signing.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				string m_szPublicKey = x509.Subject;
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				if (string.Compare(x509.SerialNumber, serialNumber, StringComparison.InvariantCultureIgnoreCase) == 0)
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
				var input = Encoding.ASCII.GetBytes(data);
				hashData = sha1.ComputeHash(input);
				var signature = signingKey.SignHash(hashData,
					CryptoConfig.MapNameToOID("SHA1"));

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

		List<DigitalData> IData.GetSignedData(X509Certificate2 useCertificate,
		   AppParameters _appParameters)
		{
			return lstData(useCertificate, _appParameters);
		}

		public List<DigitalData> lstData(X509Certificate2 useCertificate, AppParameters _appParameters)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] biggestSignOut = null;
			byte[] hashData = null;
			byte[] pubkeybytes = null;
			XmlElement xmlDigitalSignature = null;
			List<DigitalData> lstDigitalData = new List<DigitalData>();
			bool IsCertificateFound = false;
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
					signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
					//set the signing method to SHA256
					signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
					// Create a reference to be signed.
					Reference refere = new Reference();
					refere.Uri = "";
					string URi = "http://www.w3.org/2001/04/xmlenc#sha256";

					// Add an enveloped transformation to the reference.
					refere.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					refere.AddTransform(new XmlDsigExcC14NTransform());

					refere.DigestMethod = URi;
					signedXml.AddReference(refere);

					// Include the public key of the certificate in the assertion.
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					keyInfo.AddClause(new RSAKeyValue((RSA)signingKey));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// Append the element to the XML document.
					if (doc.DocumentElement != null)
					{
						doc.DocumentElement.AppendChild(signedXml.GetXml());
					}
					#endregion

					xmlDigitalSignature = signedXml.GetXml();

					biggestSignOut = HashAndSignBytes(_appParameters.Hash512, param);
					pubkeybytes = useCertificate.GetPublicKey();
					#region Add Data to Output List
					List<DigitalData> lstData = new List<DigitalData>()
					{
						new DigitalData()
						{
							hash = hashData,
							digitalSignatue = biggestSignOut,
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
					lstDigitalData = lstData;
					#endregion
				}
			}
			catch (Exception ex)
			{
				DigitalData _digital = new DigitalData();
				_digital.strBase64XML = ex.Message + "inner_" + ex.InnerException?.Message;
				lstDigitalData.Add(_digital);
			}
			return lstDigitalData;
		}

		public static string StringData(XDocument xmlDoc)
		{
			using (var str = new StringWriter())
			{
				using (XmlTextWriter xw = new XmlTextWriter(str))
				{
					xmlDoc.WriteTo(xw);
					string s = str.ToString();
					return s;
				}
			}
		}

		#region private functions ********************

		private bool VerifyPin(string Cert)
		{
			byte[] hashData = null;
			// Open the certificate store.
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = (X509Certificate2Collection)store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 publicKeyCertificate = new X509Certificate2();

			// Get the cert with the given serial number that's intended for signing.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				string m_szPublicKey = x509.Subject;
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				if (string.Compare(x509.SerialNumber, Cert.Trim().ToLower(), StringComparison.InvariantCultureIgnoreCase) == 0)//set returned Certificate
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

		private X509Certificate2 LoadCertificate(string serialNumber, out bool isCertificateFound)
		{
			isCertificateFound = false;
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = (X509Certificate2Collection)store.Certificates;
			X509Certificate2 x509 = new X509Certificate2();
			X509Certificate2 certificate = new X509Certificate2();
			// Get the first cert with the given serial number.
			for (int i = 0; i < collection.Count; i++)
			{
				x509 = collection[i];
				string m_szPublicKey = x509.Subject;
				List<X509KeyUsageExtension> ext = x509.Extensions.OfType<X509KeyUsageExtension>().ToList();
				if (string.Compare(x509.SerialNumber.ToLower(), serialNumber.ToLower(), StringComparison.InvariantCultureIgnoreCase) == 0)
				{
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
				if (isCertificateFound)
				{
					break;
				}
			}
			return certificate;
		}

		public static byte[] HashAndSignBytes(byte[] DataToSign, RSAParameters Key)
		{
			try
			{
				RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
				RSAalg.ImportParameters(Key);
				return RSAalg.SignData(DataToSign, new SHA512CryptoServiceProvider());
			}
			catch (CryptographicException e)
			{
				string anyexception = e.Message;
				return null;
			}
		}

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

		List<RENBELIXCommonData> ICommonRENBELIXData.GetCommonSignedData(X509Certificate2 useCertificate,
		clsWinRENBELIX _clsWinRENBELIX)
		{
			return CommonRENBELIXDetails(useCertificate, _clsWinRENBELIX);
		}

		public List<RENBELIXCommonData> CommonRENBELIXDetails(X509Certificate2 useCertificate, clsWinRENBELIX _appParameters)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] biggestSignOut = null;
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
				Reference refere = new Reference();
				refere.Uri = "";
				// Add an enveloped transformation to the reference.
				refere.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				refere.AddTransform(new XmlDsigExcC14NTransform());
				signedXml.AddReference(refere);
				// Include the public key of the certificate in the assertion.
				KeyInfo keyInfo = new KeyInfo();
				keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
				keyInfo.AddClause(new RSAKeyValue((RSA)signingKey));
				signedXml.KeyInfo = keyInfo;

				signedXml.ComputeSignature();
				// Append the element to the XML document.
				if (doc.DocumentElement != null)
				{
					doc.DocumentElement.AppendChild(signedXml.GetXml());
				}
				#endregion

				xmlDigitalSignature = signedXml.GetXml();

				biggestSignOut = HashAndSignBytes(_appParameters.Hash512, param);
				pubkeybytes = useCertificate.GetPublicKey();

				#region Add Data
				List<RENBELIXCommonData> lstData = new List<RENBELIXCommonData>()
				{
					new RENBELIXCommonData()
					{
						signedHash = biggestSignOut,
						exponent = exponent,
						modulus = modulus,
						pubKeyBytesData = pubkeybytes,
						strDigitalSignature = xmlDigitalSignature.OuterXml.ToString()
					}
				};

				lstRENBELIXCommonData = lstData;
				#endregion
			}
			return lstRENBELIXCommonData;
		}

		public List<DigitalData> CommonXMLSign(X509Certificate2 useCertificate, byte[] documnetHash)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] biggestSignOut = null;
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
					Reference refere = new Reference();
					refere.Uri = "";
					// Add an enveloped transformation to the reference.
					refere.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					refere.AddTransform(new XmlDsigExcC14NTransform());
					signedXml.AddReference(refere);
					/*Include the public key of the certificate in the assertion.
					 * It will add <KeyInfo><X509Data></X509Data><RSAKeyValue></RSAKeyValue></KeyInfo> in XML.*/
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					keyInfo.AddClause(new RSAKeyValue((RSA)signingKey));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// Append the element to the XML document.
					if (doc.DocumentElement != null)
					{
						doc.DocumentElement.AppendChild(signedXml.GetXml());
					}
					#endregion

					xmlDigitalSignature = signedXml.GetXml();

					biggestSignOut = HashAndSignBytes(documnetHash, param);
					pubkeybytes = useCertificate.GetPublicKey();

					#region Add Data
					List<DigitalData> lstData = new List<DigitalData>()
					{
						new DigitalData()
						{
							hash = biggestSignOut,
							digitalSignatue = biggestSignOut,
							exponent = exponent,
							modulus = modulus,
							pubKeyBytesData = pubkeybytes,
							strDigitalSignature  = xmlDigitalSignature.OuterXml.ToString(),
							strXmlSignNode= xmlDigitalSignature.InnerXml.ToString(),
						}
					};
					lstDigitalData = lstData;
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

				byte[] par = HashAndSignBytes(_appParameters.Hash512, param);

				iTextsigpdf.IExternalSignature pks = new iTextSharp.text.pdf.security.X509Certificate2Signature(userCertificate, "SHA-256");
				IList<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
				chain.Add(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(userCertificate));
				byte[] objParam;
				
				using (iTextpdf.PdfReader reader = new iTextpdf.PdfReader(_appParameters.FileBytes))
                {
					int Pagesize = reader.NumberOfPages;
					string Position = "1";

					using (MemoryStream memoryStream = new MemoryStream())
					{
						// the stamp used for signing.
						iTextpdf.PdfStamper stamp = iTextpdf.PdfStamper.CreateSignature(reader, memoryStream, '\0', null, true);

						//obtain the document size
						Itext.Rectangle pageSize = reader.GetPageSizeWithRotation(reader.NumberOfPages);


						//Signature PlaceHolder1
						SignatureAppearance rect1 = new SignatureAppearance();
						rect1.AppearanceRectangle = new Itext.Rectangle(50, 105, 102, 10);

						//Signature PlaceHolder2
						SignatureAppearance rect2 = new SignatureAppearance();
						rect2.AppearanceRectangle = new Itext.Rectangle(100, 105, 156, 10);

						//Signature PlaceHolder3
						SignatureAppearance rect3 = new SignatureAppearance();
						rect3.AppearanceRectangle = new Itext.Rectangle(150, 105, 223, 10);

						int n = reader.NumberOfPages;

						if (Position == "1" && Pagesize <= n && Pagesize > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect1.AppearanceRectangle, Pagesize, "Signature1");
						}
						else if (Position == "2" && Pagesize <= n && Pagesize > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect2.AppearanceRectangle, Pagesize, "Signature2");
						}
						else if (Position == "3" && Pagesize <= n && Pagesize > 0)
						{
							appearance = stamp.SignatureAppearance;
							appearance.SetVisibleSignature(rect3.AppearanceRectangle, Pagesize, "Signature3");
						}
						else
						{

							if (Pagesize <= n && Pagesize > 0)
								appearance.SetVisibleSignature(rect1.AppearanceRectangle, Pagesize, "Signature");

						}

						appearance.Render = iTextpdf.PdfSignatureAppearance.SignatureRender.Description;

						iTextsigpdf.MakeSignature.SignDetached(appearance, pks, chain, null, null, null, 0, iTextsigpdf.CryptoStandard.Cms);

						//close the stamper
						stamp.Close();
						// to Byte array...
						objParam = memoryStream.ToArray();
					}
				}

				List<RENBELIXCommonData> lstData = new List<RENBELIXCommonData>()
				{
					new RENBELIXCommonData()
					{
						signedHash = par,
						exponent = exponent,
						modulus = modulus,
						pubKeyBytesData = objParam.ToArray()
					}
				};

				lstRENBELIXCommonData = lstData;
			}
			return lstRENBELIXCommonData;
		}

		public static string CommonXMLSignedFile(X509Certificate2 useCertificate, string strxmlDoc)
		{
			byte[] exponent = null;
			byte[] modulus = null;
			byte[] pubkeybytes = null;

			XmlElement xmlDigitalSignature = null;
			string SignedXml = string.Empty;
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
					var strXmlDoc = new XmlDocument();
					strXmlDoc.LoadXml(strxmlDoc);
					SignedXml signedXml = new SignedXml(strXmlDoc.DocumentElement);
					signedXml.SigningKey = useCertificate.GetRSAPrivateKey();
					signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
					Reference objReference = new Reference();
					objReference.Uri = string.Empty;
					string URi = "http://www.w3.org/2001/04/xmlenc#sha256";
					objReference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
					objReference.AddTransform(new XmlDsigExcC14NTransform());
					objReference.DigestMethod = URi;
					signedXml.AddReference(objReference);
					KeyInfo keyInfo = new KeyInfo();
					keyInfo.AddClause(new KeyInfoX509Data(useCertificate));
					signedXml.KeyInfo = keyInfo;
					signedXml.ComputeSignature();
					// adding signature to root
					if (strXmlDoc.DocumentElement != null)
					{
						strXmlDoc.DocumentElement.AppendChild(signedXml.GetXml());
					}
					xmlDigitalSignature = signedXml.GetXml();
					#endregion Sign Xml

					pubkeybytes = useCertificate.GetPublicKey();
					XDocument xmlDoc = strXmlDoc.ToXDocument();
					var root = strXmlDoc.LastChild.Name;
					root = "</" + root + ">";
					var objString = StringData(xmlDoc);
					var incoding_to_remove = "utf-16";
					var incoding_to_New = "utf-8";
					objString = objString.Replace(incoding_to_remove, incoding_to_New);
					var SignXML = xmlDigitalSignature.OuterXml.ToString();
					SignXML = objString.Replace(root, "");

					SignedXml = SignXML.Replace(incoding_to_remove, "") + root;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			return SignedXml;
		}
	}
}
