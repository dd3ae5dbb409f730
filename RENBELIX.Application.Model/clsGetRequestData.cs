/*
 * Identifies one request by its numeric id and its session id.
 */
namespace RENBELIX.Application.Model
{
    public class clsGetRequestData
    {
        public int RequestID { get; set; }
        public string SessionID { get; set; }
    }
}
