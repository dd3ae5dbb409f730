/*
 * Wraps the server's payment bill signing setup and adds three lists for bill generation: advice
 * hashes, advice documents, and documents that carry their own hash.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model.Ebill
{
    public class EbillSign
    {
        public string ErrorCodes { get; set; }
        public string ResponseStatus { get; set; }
        public List<EbillUserDetail> EbillUserDetails { get; set; } = new List<EbillUserDetail>();
        public List<EbillDisplay> DisplayProperties { get; set; } = new List<EbillDisplay>();
        public string EbillRequestApi { get; set; }
        public List<ProcedureParam> procedureParam = new List<ProcedureParam>();
        #region 
        /// <summary>
        /// These lists are public fields that start empty, so adding to them needs no null check.
        /// </summary>
        public List<AdviceListHast> _EAdviceHashlst = new List<AdviceListHast>();
        public List<EAdvicedocumnetlst> _EAdvicedocumnetlst = new List<EAdvicedocumnetlst>();
        public List<ddoDSCdocumnetlst> _ddoDscdocumentList = new List<ddoDSCdocumnetlst>();
        #endregion
    }
}
