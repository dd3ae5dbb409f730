/*
 * Records one logged error: where it happened (module, method and line), the short and full
 * message, who raised it and from which client, creation and modification stamps, the session, and
 * a connection string.
 */
using System;

namespace RENBELIX.Application.Model
{
    public class RENBELIXErrorLogData
    {
        public string ModuleName { get; set; }
        public int line { get; set; }
        public string MethodName { get; set; }
        public string ErrorMessage { get; set; }
        public string CompleteMsg { get; set; }
        /// <summary>
        /// CreatedDate and ModifiedDate read as DateTime.MinValue until they are set.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string UserName { get; set; }
        public string WindowUser { get; set; }
        public string CreatedClientIP { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedClientIP { get; set; }
        public string sessionID { get; set; }
        public string ConnectionString { get; set; }

    }
}
