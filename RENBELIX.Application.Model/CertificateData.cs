/*
 * Holds one signing certificate's owner, issuer, validity and registration details together with
 * the XML, user info and signature data tied to it, in a Serializable class whose strings start
 * empty and whose dates start at the moment of creation. ToString walks every public property by
 * reflection and joins them as URL-encoded name=value pairs, so the whole object can travel as a
 * query string or form body. Rows of DigitalSignatureEntities, attached through a list property,
 * describe scheme, purpose and control text/value entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace RENBELIX.Application.Model
{
    [Serializable]
    public class CertificateData
    {
        public int userid { get; set; } = 0;

        public string RenbelixSerialNumber { get; set; } = string.Empty;

        public string Subject { get; set; } = string.Empty;

        public string RenbelixAlgorithm { get; set; } = string.Empty;

        public string renbelixPublicKey { get; set; } = string.Empty;

        public string RenbelixFriendlyName { get; set; } = string.Empty;

        public string RenbelixOwnerName { get; set; } = string.Empty;

        public string RenbelixOwnerOrganization { get; set; } = string.Empty;

        public string RenbelixOwnerOrganizationUnit { get; set; } = string.Empty;

        public string RenbelixOwnerEmail { get; set; } = string.Empty;

        public string RenbelixOwnerLocality { get; set; } = string.Empty;

        public string RenbelixOwnerState { get; set; } = string.Empty;

        public string RenbelixOwnerCountry { get; set; } = string.Empty;

        public string RenbelixOwnerAddress { get; set; } = string.Empty;

        public string RenbelixOwnerDistinguishedName { get; set; } = string.Empty;

        public string RenbelixIssuerOrganization { get; set; } = string.Empty;

        public string RenbelixIssuerOrganizationUnit { get; set; } = string.Empty;

        public string RenbelixIssuerCommonName { get; set; } = string.Empty;

        public string RenbelixIssuerEmail { get; set; } = string.Empty;

        public string RenbelixIssuerLocality { get; set; } = string.Empty;

        public string RenbelixIssuerState { get; set; } = string.Empty;

        public string RenbelixIssuerAddress { get; set; } = string.Empty;

        public string RenbelixIssuerDistinguishedName { get; set; } = string.Empty;

        /// <summary>
        /// All four validity dates default to DateTime.Now at construction, so an unset date reads
        /// as the time the object was made, not as DateTime.MinValue.
        /// </summary>
        public DateTime RenbelixValidFrom { get; set; } = DateTime.Now;

        public DateTime RenbelixValidUpto { get; set; } = DateTime.Now;

        public DateTime renbelixRegistrationValidFrom { get; set; } = DateTime.Now;

        public DateTime renbelixRegistrationValidUpto { get; set; } = DateTime.Now;

        public string EnrolledBy { get; set; } = string.Empty;

        public string CretedClientIP { get; set; } = string.Empty;

        public int FileId { get; set; } = 0;

        public string StrXml { get; set; } = string.Empty;

        public string StrUserInfo { get; set; } = string.Empty;

        public string XmlSignature { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the string fields, this list and the two members below have no initializer and
        /// stay null until assigned.
        /// </summary>
        public List<DigitalSignatureEntities> digitalSignatureEntitie { get; set; }

        public string DigitalSignature { get; set; }

        public byte[] SignedHash { get; set; }

        public override string ToString()
        {
            // Each property becomes Name=encoded value. A null value yields a bare "Name=", and
            // array or list properties render their type name, not their contents, because their
            // default ToString is used. For example, userid 5 and Subject "CN=A B" give "userid=5"
            // and "Subject=CN%3dA+B".
            IEnumerable<string> props = GetType().GetProperties().Select(p => p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(this)?.ToString()));
            return string.Join("&", props);
        }
    }
    public class DigitalSignatureEntities
    {
        public int ID { get; set; }
        public int SchemeId { get; set; }
        public string SchemeName { get; set; }
        public int PurposeId { get; set; }
        public string PurposeName { get; set; }
        public string ControlText { get; set; }
        public string ControlValue { get; set; }
        public string Type { get; set; }
        public int StatusId { get; set; }
    }
}
