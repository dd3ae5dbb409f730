/*
 * Carries one signed XML document between signing steps. It holds the hash and signature bytes,
 * the key's exponent, modulus and public-key bytes, and the XML as text or Base64. It also holds
 * the folder and file name, object-storage names with their flag, the signed-output location, and
 * the batch, status, user and session details that go with the document. The Serializable
 * attribute lets runtime serializers write its fields and auto-property backing fields.
 */
using System;
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    [Serializable]
    public class DigitalData
    {        
        public byte[] hash { get; set; }
        public byte[] digitalSignatue { get; set; }
        public string xmlData { get; set; }
        public byte[] exponent { get; set; }
        public byte[] modulus { get; set; }
        public byte[] pubKeyBytesData { get; set; }
        public string providerName { get; set; }
        public string folderName { get; set; }
        public string fileName { get; set; }
        public string strXmlSignNode { get; set; }
        public int batchID { get; set; }
        public int statusId { get; set; }
        public int financialYear { get; set; }
        public string modifiedBy { get; set; }
        public string clientIP { get; set; }
        public int fileID { get; set; }
        public string mACAddress { get; set; }
        public string userName { get; set; }
        public string vPNIP { get; set; }
        public string purposeType { get; set; }
        public string sessionID { get; set; }
        public string strDigitalSignature { get; set; }
        public bool IsESanction { get; set; }
        public bool IsObjectStorage { get; set; }
        public string ObjectFileName { get; set; }
        public string ObjectFolderName { get; set; }
        /// <summary>
        /// Created empty, so parameters can be added without a null check.
        /// </summary>
        public List<ProcedureParam> procedureParam { get; set; } = new List<ProcedureParam>();

        public string ProcedureName { get; set; }

        public string RenbelixSignedDistinationFolder { get; set; }
        public string RenbelixSignedDestinationFileName { get; set; }
        public string strSanctiontype { get; set; }
        public int IsStatusID { get; set; }
        /// <summary>
        /// lstEmail is a public field, not a property, so code that looks only at properties will
        /// not see it.
        /// </summary>
        public List<DBTSanctionEmailDetails> lstEmail = new List<DBTSanctionEmailDetails>();
        public string strBase64XML { get; set; }

    }
}
