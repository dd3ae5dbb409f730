/*
 * Collects everything one pension order signing step sends or records: base64 PDF and XML content,
 * folder and file names, the storage choice, client and user details, the financial year, hashes,
 * key and signature material, a stored procedure name with its parameters, and pensioner
 * identifiers. Only the two base64 strings, strXMLhash2, strXmlSignNode and the procedure
 * parameter list have defaults; all other references start null and numbers start at 0.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Pension
{
    public class PPOData
    {
        public string base64PDFbyte { get; set; } = string.Empty;
        public string base64XMLbyte { get; set; } = string.Empty;
        public string XMLfolderName { get; set; }
        public string XMLfileName { get; set; }
        public string PDFfolderName { get; set; }
        public string PDFfileName { get; set; }
        public int financialYear { get; set; }
        public string financialDesc { get; set; }
        public string modifiedBy { get; set; }
        public string clientIP { get; set; }
        public string mACAddress { get; set; }
        public string userName { get; set; }
        public string vPNIP { get; set; }
        public string purposeType { get; set; }
        public string sessionID { get; set; }
        public string useCertificate { get; set; }
        public string SanctionNo { get; set; }
        public string SanctionAmt { get; set; }
        public string InternalApiBaseAdd { get; set; }
        public string StrHashData { get; set; }
        public string strBase64Data { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can Add without a null check; the three string
        /// parameters below are separate and start null.
        /// </summary>
        public List<ProcedureParam> procedureParam { get; set; } = new List<ProcedureParam>();
        public string procedureParam1 { get; set; }
        public string procedureParam2 { get; set; }
        public string procedureParam3 { get; set; }
        public string ProcedureName { get; set; }
        public string BucketName { get; set; }
        public bool IsObjectStorage { get; set; }
        public string FilePath { get; set; }
        public string RenbelixSerialNumber { get; set; }
        /// <summary>
        /// The raw signature and key bytes sit here alongside strDigitalSignature, the same set
        /// that PensionRENBELIXCommonData carries.
        /// </summary>
        public byte[] SignedHash { get; set; }
        public byte[] Exponent { get; set; }
        public byte[] Modulus { get; set; }
        public byte[] PubKeyBytesData { get; set; }
        public string strDigitalSignature { get; set; }
        public string strXMLhash2 { get; set; } = string.Empty;
        public string WindowUserID { get; set; }
        public string UtilityVersion { get; set; }
        public string PPONum { get; set; }
        public string UTBytesData { get; set; }
        public int PensionerId { get; set; }
        public int StatusId { get; set; }
        public string strXmlSignNode { get; set; } = string.Empty;
    }
}
