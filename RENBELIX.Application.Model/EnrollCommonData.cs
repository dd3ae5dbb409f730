/*
 * Holds one enrollment record. It covers the certificate's serial number, algorithm, public key
 * and friendly name; the owner's and issuer's name, organisation and location fields; and the
 * validity and registration periods. It also records who enrolled it, from which IP, MAC address,
 * VPN IP and session. The file id and path, the raw XML, the stored-procedure name and a result
 * string complete the record.
 */
using System;

namespace RENBELIX.Application.Model
{
    public class EnrollCommonData
    {
        public int UserId { get; set; }
        public string RenbelixSerialNumber { get; set; }
        public string RenbelixAlgorithm { get; set; }
        public string RenbelixPublicKey { get; set; }
        public string RenbelixFriendlyName { get; set; }
        public string RenbelixOwnerName { get; set; }
        public string RenbelixOwnerOrganization { get; set; }
        public string RenbelixOwnerOrganizationUnit { get; set; }
        public string RenbelixOwnerEmail { get; set; }
        public string RenbelixOwnerLocality { get; set; }
        public string RenbelixOwnerState { get; set; }
        public string RenbelixOwnerCountry { get; set; }
        public string RenbelixOwnerAddress { get; set; }
        public string RenbelixOwnerDistinguishedName { get; set; }
        public string RenbelixIssuerOrganization { get; set; }
        public string RenbelixIssuerOrganizationUnit { get; set; }
        public string RenbelixIssuerCommonName { get; set; }
        public string RenbelixIssuerEmail { get; set; }
        public string RenbelixIssuerLocality { get; set; }
        public string RenbelixIssuerState { get; set; }
        public string RenbelixIssuerAddress { get; set; }
        public string RenbelixIssuerDistinguishedName { get; set; }
        /// <summary>
        /// The validity period is held twice: as DateTime in RenbelixValidFrom and
        /// RenbelixValidUpto, and as text in ValidFromDate and ValidToDate. Nothing here keeps the
        /// two pairs consistent. An unset DateTime reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime RenbelixValidFrom { get; set; }
        public DateTime RenbelixValidUpto { get; set; }
        public DateTime RenbelixRegistrationFrom { get; set; }
        public DateTime RenbelixRegistrationUpto { get; set; }
        public string EnrolledBy { get; set; }
        /// <summary>
        /// CretedClientIP keeps this spelling, so any code that matches members by name must use it
        /// exactly.
        /// </summary>
        public string CretedClientIP { get; set; }
        public int FileId { get; set; }
        public string result { get; set; }
        public string StrXml { get; set; }
        public string ValidFromDate { get; set; }
        public string ValidToDate { get; set; }
        public string MACAddress { get; set; }
        public string VPNIP { get; set; }
        public string SESSIONID { get; set; }
        public string EnrollFilePath { get; set; }
        public string ProcedureName { get; set; }
    }
}
