/*
 * Supplies the display text for a batch-signing screen, covering group box, tab, label and button
 * captions and message texts. It also carries the module, file location, stored procedure,
 * database module, signed-output location, base address and certificate serial and owner that go
 * with that screen. strSanctiontype shares its name with the member in DigitalData and EbillData.
 */
namespace RENBELIX.Application.Model
{
    public class RenbelixBatchDisplay
    {
        public string GrpBoxDigitalSignName { get; set; }
        public string SubGrpbox { get; set; }
        public string TabPageName { get; set; }
        public string LblRENBELIXOwner { get; set; }
        public string LblProcessing2 { get; set; }
        public string LblSignatoryLevel { get; set; }
        public string LblNumberbills { get; set; }
        public string LblRenbelixSerialNo { get; set; }
        public string LblBatchNumber { get; set; }
        public string lblTotalnetAmt { get; set; }
        public string LblBatchDate { get; set; }
        public string BtnNameDigital { get; set; }
        /// <summary>
        /// The Msg members hold message texts; this class holds them as plain strings and applies
        /// no formatting.
        /// </summary>
        public string MsgServerNotResponse { get; set; }
        public string MsgInvalidRenbelix { get; set; }
        public string MsgCertifcateNotFound { get; set; }
        public string MsgContactMivivoTeam { get; set; }
        public string BtnDigitalText { get; set; }
        public string ModuleName { get; set; }
        public string FolderName { get; set; }
        public string FileName { get; set; }
        public string ProcedureName { get; set; }
        public string DbConnectionModule { get; set; }
        /// <summary>
        /// RenbelixSignedDistinationFolder and RenbelixSignedDestinationFileName use the same
        /// spellings as DigitalData and RENBELIXBatchUserDetails, so they must stay identical for
        /// names to line up.
        /// </summary>
        public string RenbelixSignedDistinationFolder { get; set; }
        public string RenbelixSignedDestinationFileName { get; set; }
        public string BaseAddress { get; set; }
        /// <summary>
        /// The serial number is spelled RENBELIXSerialNumber here, but RenbelixSerialNumber in
        /// RENBELIXBatchUserDetails and EbillData.
        /// </summary>
        public string RENBELIXSerialNumber { get; set; }
        public string RenbelixOwnerName { get; set; }
        public string strSanctiontype { get; set; }
    }
}
