/*
 * Holds what a payment bill screen shows: group, tab and action captions; label-and-value pairs
 * for the sanction, serial number, amounts and dates; button text; and where the file lives. A
 * second group of pairs covers bill generation, adding net amount, bill number and claim details.
 * Every string starts null and IsObjectStorage starts false.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Ebill
{
    public class EbillDisplay
    {
        public string GrpDisplayName { get; set; }
        public string SubGrpbox { get; set; }
        public string TabName { get; set; }
        public string ActionName { get; set; }
        public string lblSanction { get; set; }
        public string SanctionNumber { get; set; }
        public string lblFileName { get; set; }
        public string lblRENBELIXSerialNumber { get; set; }
        public string RENBELIXSerialNumber { get; set; }
        public string lblSanctionAmnt { get; set; }
        public string SanctionAmnt { get; set; }
        public string EbillDigitalSignbtnName { get; set; }
        public string EbillbtnText { get; set; }
        public string BucketName { get; set; }
        public string MIVIVOStorageKey { get; set; }
        public string FolderName { get; set; }
        public string FileName { get; set; }
        public bool IsObjectStorage { get; set; }
        public string FilePath { get; set; }
        public string lblSanctionDate { get; set; }
        public string SanctionDate { get; set; }
        public string GrossAmount { get; set; }
        public string Status { get; set; }
        public string SanctionId { get; set; }
        /// <summary>
        /// This public field starts as an empty list, so it is never null after construction unless
        /// reassigned; extra control entries go here.
        /// </summary>
        public List<ClsInfo> clsInfo = new List<ClsInfo>();

        #region EbillGeneration
        /// <summary>
        /// Each lbl-prefixed property holds the caption for the value property that follows it, for
        /// example lblNetAmount beside NetAmount.
        /// </summary>
        public string lblNetAmount { get; set; }
        public string NetAmount { get; set; }
        public string lblBillNumber { get; set; }
        public string BillNumber { get; set; }
        public string lblClaimReferenceNumber { get; set; }
        public string ClaimReferenceNumber { get; set; }
        public string lblClaimDate { get; set; }
        public string ClaimDate { get; set; }
        public string lblClaimAmnt { get; set; }
        public string ClaimAmnt { get; set; }
        public string lblClaimType { get; set; }
        public string ClaimType { get; set; }
        #endregion
    }
}
