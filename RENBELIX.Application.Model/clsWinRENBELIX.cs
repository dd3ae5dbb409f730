/*
 * Gathers what one signing action needs. This covers the user, status and session; the module,
 * tab, action and group involved; the certificate serial and owner; hashes; the signature with the
 * key's exponent, modulus and public-key bytes; file contents; and a PDF's content and name.
 * ClsInfo rows pair a display name and value with a serial number. ProcedureParam describes one
 * stored-procedure parameter by its name, text value, output flag and SQL type.
 */
using System.Collections.Generic;
using RENBELIX.Application.Model.RENBELIXUtility;

namespace RENBELIX.Application.Model
{
    public class clsWinRENBELIX
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserType { get; set; }
        public int UserTypeId { get; set; }
        public string Status { get; set; }
        public int StatusID { get; set; }
        public string FinancialYear { get; set; }
        public string UserEnrollmentFileName { get; set; }
        public string BaseAddress { get; set; }
        public string ModuleName { get; set; }
        public string TabName { get; set; }
        public string VersionNumber { get; set; }
        /// <summary>
        /// Hash1, Hash2 and Hash5 are strings, while Hash256 and Hash512 further down are byte
        /// arrays; nothing here links the two forms.
        /// </summary>
        public string Hash1 { get; set; }
        public string Hash2 { get; set; }
        public string Hash5 { get; set; }
        public string WinClientIP { get; set; }
        public string WebClientIP { get; set; }
        public string FileName { get; set; }
        public string FolderName { get; set; }
        public string ActionName { get; set; }
        public string GroupName { get; set; }
        public string ProcedureName { get; set; }
        public string ProductCodeRENBELIXApp { get; set; }
        public string SetUpNameRENBELIXApp { get; set; }
        public string DisplayNameRENBELIXApp { get; set; }
        public string RenbelixSerialNumber { get; set; }
        public string RenbelixOwnerName { get; set; }
        public string SessionID { get; set; }
        public bool IsRENBELIXFileExists { get; set; }
        public int FileID { get; set; }
        public byte[] Hash256 { get; set; }
        public byte[] Hash512 { get; set; }
        public string MACAddress { get; set; }
        public string VPNIP { get; set; }
        public string OutputFilePath { get; set; }
        public byte[] SignedHash { get; set; }
        public string xmlData { get; set; }
        public byte[] Exponent { get; set; }
        public byte[] Modulus { get; set; }
        public byte[] PubKeyBytesData { get; set; }
        public string ProviderName { get; set; }
        public string strDigitalSignature { get; set; }
        /// <summary>
        /// File content can arrive as text in strFileBytes or as raw bytes in FileBytes; this class
        /// does not convert between them.
        /// </summary>
        public string strFileBytes { get; set; }
        public byte[] FileBytes { get; set; }
        public string PDFFileBytes { get; set; }
        public string PDFFileActualName { get; set;}

        /// <summary>
        /// Public fields created empty, so callers can add to them without a null check; code that
        /// reads only properties will not see them.
        /// </summary>
        public List<ClsInfo> clsInfo = new List<ClsInfo>();
        public List<ProcedureParam> procedureParam = new List<ProcedureParam>();
    }

    public class ClsInfo
    {
        public string DisplayName { get; set; }
        public string DisplayValue { get; set; }
        /// <summary>
        /// SrNumber is stored with each row, but nothing here sorts the rows by it.
        /// </summary>
        public int SrNumber { get; set; }
    }
    public class ProcedureParam
    {
        public string ParamName { get; set; }
        /// <summary>
        /// ParamValue is always text, so numbers and dates are carried as strings, and DataType
        /// names the SQL type the value is meant to have.
        /// </summary>
        public string ParamValue { get; set; }
        public bool IsOutPutParam { get; set; }
        public SQLDataType DataType { get; set; }
    }
}
