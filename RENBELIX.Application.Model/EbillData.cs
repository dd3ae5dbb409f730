/*
 * Holds what a bill-signing request needs: where the file is (folder, name, bucket, path), the
 * financial year, the requesting user and machine, the sanction it belongs to, procedure details,
 * and the data to sign or already signed. There are members for a single document (StrHashData,
 * strBase64Data) and for many (strMultipleBase64Data, _lstMultipleXmlSign), alongside the flag
 * IsMultiplePDForXML. SignMultipleXML keeps, for each document, the key parts, client hash and
 * hash list as text, along with its signature and file location.
 */
using RENBELIX.Application.Model.Ebill;
using System;
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    [Serializable]
    public class EbillData
    {
        public string folderName { get; set; }
        public string fileName { get; set; }
        public string BucketName { get; set; }
        public bool IsObjectStorage { get; set; }
        public string FilePath { get; set; }
        public int financialYear { get; set; }
        public string financialDesc { get; set; }
        public string modifiedBy { get; set; }
        public string clientIP { get; set; }
        public string mACAddress { get; set; }
        public string userName { get; set; }
        public string vPNIP { get; set; }
        public string WindowUserID { get; set; }
        public string UtilityVersion { get; set; }
        public string RenbelixSerialNumber { get; set; }                
        public string ClaimReferenceId { get; set; }
        public int SanctionId { get; set; }
        public int StatusId { get; set; }
        public List<ProcedureParam> procedureParam { get; set; } = new List<ProcedureParam>();
        public string purposeType { get; set; }
        public string sessionID { get; set; }
        public string useCertificate { get; set; }
        public string SanctionNo { get; set; }
        public string SanctionAmt { get; set; }
        public string InternalApiBaseAdd { get; set; }
        /// <summary>
        /// This and the other list members declared with = at the end of EbillData are public
        /// fields created empty. Adding to them works without a null check, but code that reads
        /// only properties skips them.
        /// </summary>
        public List<AdviceListHast>_EAdviceHashlst = new List<AdviceListHast>();
        public List<EAdvicedocumnetlst> _EAdvicedocumnetlst = new List<EAdvicedocumnetlst>();
        public List<ddoDSCdocumnetlst> _ddoDscdocumentList = new List<ddoDSCdocumnetlst>();
        public string StrHashData { get; set; }
        public string strBase64Data { get; set; }
        public string ProcedureName { get; set; }
        public List<string> strMultipleBase64Data = new List<string>();
        public string strSanctiontype { get; set; }
        public bool IsMultiplePDForXML { get; set; }
        public List<SignMultipleXML> _lstMultipleXmlSign = new List<SignMultipleXML>();
    }
    /// <summary>
    /// Every member is a string, so values that are binary elsewhere, such as the exponent and
    /// modulus in DigitalData, travel here as text.
    /// </summary>
    public class SignMultipleXML
    {
        public string Base64exp { get; set; }
        public string Base64expmodules { get; set; }
        public string Base64exppubKeyByteData { get; set; }
        public string Base64expHashClient { get; set; }
        public string strDigitalSignature { get; set; }
        public string strFileName { get; set; }
        public string strFolderName { get; set; }
        public string Base64HashList1 { get; set; }

    }
}
