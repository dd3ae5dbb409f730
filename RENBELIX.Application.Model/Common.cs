/*
 * Defines the login request, the token reply and the enrollment and signature payloads exchanged
 * with the server. TokenData's ToString flattens its properties into an ampersand-joined,
 * URL-encoded string that fits a form-encoded token request, and Token receives the JSON reply
 * through Newtonsoft.Json attribute mappings. DigitalSignatureEnroll gathers certificate,
 * signature and client details in one object, while RENBELIXCommonData, SignatureApiResponse and
 * UserInfo carry smaller key, result and session pieces.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace RENBELIX.Application.Model
{
    [Serializable]
    public class TokenData
    {
        public string Operator { get; set; } = string.Empty;

        public string DeviceId { get; set; } = string.Empty;

        public string OS { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;

        public string AppType { get; set; } = string.Empty;

        public string AppVersion { get; set; } = string.Empty;

        /// <summary>
        /// The property name itself becomes the form field name in ToString, so renaming it changes
        /// the request key.
        /// </summary>
        public string grant_type { get; set; } = string.Empty;
        public override string ToString()
        {
            // Works the same way as CertificateData.ToString: every public property, including
            // empty ones, appears once. Username "a b" becomes "Username=a+b", and an untouched
            // field becomes "OS=" because the defaults are empty strings.
            IEnumerable<string> props = GetType().GetProperties().Select(p => p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(this)?.ToString()));
            return string.Join("&", props);
        }
    }

    [Serializable]
    public class Token
    {
        /// <summary>
        /// JsonProperty binds the snake_case keys of the reply to these PascalCase properties. A
        /// key absent from the JSON leaves its property null, or 0 for ExpiresIn.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// This is set only when the reply carries an "error" key; otherwise it stays null.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }
    }

    /// <summary>
    /// There are no initializers here, unlike in CertificateData: strings start null and dates
    /// start at DateTime.MinValue, so any field copied across must be set explicitly.
    /// </summary>
    [Serializable]
    public class DigitalSignatureEnroll
    {
        public byte[] signedHash { get; set; }
        /// <summary>
        /// This holds a DOM element rather than text, so the signature node keeps its XML structure
        /// when the object is serialized.
        /// </summary>
        public System.Xml.XmlElement xmlDigitalSignature { get; set; }
        public int userId { get; set; }
        public string renbelixSerialNumber { get; set; }
        public string subject { get; set; }
        public string renbelixAlgorithm { get; set; }
        public string renbelixPublicKey { get; set; }
        public string renbelixFriendlyName { get; set; }
        public string renbelixOwnerName { get; set; }
        public string renbelixOwnerOrganization { get; set; }
        public string renbelixOwnerOrganizationUnit { get; set; }
        public string renbelixOwnerEmail { get; set; }
        public string renbelixOwnerLocality { get; set; }
        public string renbelixOwnerState { get; set; }
        public string renbelixOwnerCountry { get; set; }
        public string renbelixOwnerAddress { get; set; }
        public string renbelixOwnerDistingusihedName { get; set; }
        public string renbelixIssuerOrganization { get; set; }
        public string renbelixIssuerOrganizationUnit { get; set; }
        public string renbelixIssuerCommonName { get; set; }
        public string renbelixIssuerEmail { get; set; }
        public string renbelixIssuerLocality { get; set; }
        public string renbelixIssuerState { get; set; }
        public string renbelixIssuerAddress { get; set; }
        public string renbelixIssuerDistingusihedName { get; set; }
        public DateTime renbelixValidFrom { get; set; }
        public DateTime renbelixValidUpto { get; set; }
        public DateTime renbelixRegistrationValidFrom { get; set; }
        public DateTime renbelixRegistrationValidUpto { get; set; }
        public string enrolledBy { get; set; }
        public string clientIP { get; set; }
        public int fileId { get; set; }
        public string mACAddress { get; set; }
        public string vPNIP { get; set; }
        public string userClientIP { get; set; }
        public string purposeType { get; set; }
        public string username { get; set; }
        public DateTime validFromDate { get; set; }
        public DateTime validToDate { get; set; }
        public string sessionID { get; set; }
        public string strUserInfo { get; set; }
        public string filePath { get; set; }
        public byte[] exponent { get; set; }
        public byte[] modulus { get; set; }
        public string fileName { get; set; }
        public string strSignature { get; set; }
        public string strPurposeXML { get; set; }
        public string Thumbprint { get; set; }
    }
    [Serializable]
    public class RENBELIXCommonData
    {
        public byte[] signedHash { get; set; }
        public byte[] exponent { get; set; }
        public byte[] modulus { get; set; }
        public byte[] pubKeyBytesData { get; set; }
        public string strDigitalSignature { get; set; }
    }
    public class SignatureApiResponse
    {
        public string ErrorCodes { get; set; }
        public string ResponseStatus { get; set; }
        public string XmlDocumentResult { get; set; }
        public string AcsessTokenValue { get; set; }
        public string RefreshTokenValue { get; set; }
    }
    public class UserInfo
    {
        public string UserName { get; set; }
        public DateTime SessionStartTime { get; set; }
    }
}
