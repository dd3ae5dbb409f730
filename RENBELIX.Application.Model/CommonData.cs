/*
 * Groups the output of one signing step with its context: the signed hash, the key's exponent and
 * modulus, the file bytes and signature text, the stored-procedure name and parameters, and the
 * user, session and machine identity. IsRENBELIXFileExists starts out false.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    public class CommonData
    {
        public bool IsRENBELIXFileExists { get; set; } = false;
        public byte[] signedHash { get; set; }
        public byte[] exponent { get; set; }
        public byte[] modulus { get; set; }
        public byte[] FileBytes { get; set; }
        public string strDigitalSignature { get; set; }
        public string fileName { get; set; }
        public string FolderName { get; set; }
        public string SessionID { get; set; }

        /// <summary>
        /// Unlike the lists in DigitalData and EbillData, this list starts null, so a caller must
        /// create it before adding parameters.
        /// </summary>
        public List<ProcedureParam> procedureParam { get; set; }
        public string ProcedureName { get; set; }

        public int FileID { get; set; }

        public string MACAddress { get; set; }
        public string VPNIP { get; set; }
        public string WinClientIP { get; set; }
        public string WebClientIP { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public int UserTypeId { get; set; }
        public int StatusID { get; set; }
        public string ModuleName { get; set; }

        public string MachineName { get; set; }
        public string WindowLoggedInUserName { get; set; }
    }

}
