/*
 * Holds the captions and values a pension order screen shows, paired as lbl-prefixed label text
 * and its value, together with button text, file location details and the storage choice; extra
 * controls go in lstCtrlInfo.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Pension
{
    public class PPODisplay
    {
        public string GrpDisplayName { get; set; }
        public string SubGrpbox { get; set; }
        public string TabName { get; set; }
        public string ActionName { get; set; }
        public string lblFileName { get; set; }
        public string lblRENBELIXSerialNumber { get; set; }
        public string RENBELIXSerialNumber { get; set; }
        public string PPODigitalSignbtnName { get; set; }
        public string PPObtnText { get; set; }
        public string BucketName { get; set; }
        public string MIVIVOStorageKey { get; set; }
        public string XMLfolderName { get; set; }
        public string XMLfileName { get; set; }
        public string PDFfolderName { get; set; }
        public string PDFfileName { get; set; }
        public bool IsObjectStorage { get; set; }
        public string FilePath { get; set; }
        public string lblPPONumber { get; set; }
        public string PPONumber { get; set; }
        public string lblPensionType { get; set; }
        public string PensionType { get; set; }
        public string lblPensionerName { get; set; }
        public string PensionerName { get; set; }
        public string lblRetirementCategoryForCalculation { get; set; }
        public string RetirementCategoryForCalculation { get; set; }
        /// <summary>
        /// This is a public field, not a property, and starts as an empty list. Newtonsoft.Json and
        /// XmlSerializer both include public fields, but reflection over GetProperties skips it.
        /// </summary>
        public List<ClsInfo> lstCtrlInfo = new List<ClsInfo>();
    }
}
