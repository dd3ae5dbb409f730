/*
 * Wraps a batch-signing response: error codes and status text, plus five lists for user details,
 * display settings, email details, info rows and procedure parameters.
 */
using System.Collections.Generic;

namespace RENBELIX.Application.Model
{
    public class RENBELIXBatchSign
    {
        public string ErrorCodes { get; set; }
        public string ResponseStatus { get; set; }
        public List<RENBELIXBatchUserDetails> RenbelixBatchUserdetails { get; set; } = new List<RENBELIXBatchUserDetails>();
        public List<RenbelixBatchDisplay> RenbelixBatchDisplaydata { get; set; } = new List<RenbelixBatchDisplay>();
        /// <summary>
        /// These three lists are public fields rather than properties; like the two above, they
        /// start out empty.
        /// </summary>
        public List<DBTSanctionEmailDetails> lstEmail = new List<DBTSanctionEmailDetails>();
        public List<ClsInfo> clsInfo = new List<ClsInfo>();
        public List<ProcedureParam> procedureParam = new List<ProcedureParam>();

    }


}
