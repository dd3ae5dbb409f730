using RENBELIX.Application.Model;
using System.Web.Http;

namespace RENBELIX.UI.WinFormsApp
{
    /// <summary>
    /// The local listener's controller (POST http://localhost:8080/api/AppParameters): the web
    /// portal's page posts the request of a job here, and the open window takes it through OnNext.
    /// </summary>
    public class AppParametersController : ApiController
    {
        public IHttpActionResult Post([FromBody] AppParameters value)
        {
            if (value == null)
                return BadRequest();
            new ApiValueObserable<AppParameters>().Publish(value);
            return Ok();
        }
    }
}
