using RENBELIX.Application.Model;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Script.Serialization;
using Xunit;

namespace RENBELIX.Tests
{
    public class ListenerTests
    {
        [Fact]
        public void PostToTheLocalListenerReachesTheOpenWindow()
        {
            using (UtilityRun run = new UtilityRun(UtilityRun.Token1))
            {
                Assert.True(run.Window.WaitForWindow());
                // An AppParameters with only its default values, serialized the same way the
                // utility's own code does.
                string body = new JavaScriptSerializer().Serialize(new AppParameters());
                // .Result blocks until the listener answers, so the assertions that follow see the
                // completed exchange.
                HttpResponseMessage response = new HttpClient().PostAsync("http://localhost:8080/api/AppParameters", new StringContent(body, Encoding.UTF8, "application/json")).Result;

                Assert.True(response.IsSuccessStatusCode);
                Assert.NotNull(run.Window.WaitForMessage("Submit the request after refresh"));
                Assert.Contains("Submit the request after refresh", run.Window.Text("lblProcessing3"));

                // the portal's page may call the listener from the browser; a page of another site gets no CORS grant
                foreach (string origin in new[] { "https://portal.example", "https://elsewhere.example" })
                {
                    HttpRequestMessage preflight = new HttpRequestMessage(HttpMethod.Options, "http://localhost:8080/api/AppParameters");
                    preflight.Headers.Add("Origin", origin);
                    preflight.Headers.Add("Access-Control-Request-Method", "POST");
                    preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
                    HttpResponseMessage granted = new HttpClient().SendAsync(preflight).Result;
                    // TryGetValues is false when the header is absent, which gives null for the
                    // other origin; Single fails if the header appears more than once.
                    Assert.Equal(origin == "https://portal.example" ? origin : null, granted.Headers.TryGetValues("Access-Control-Allow-Origin", out var values) ? values.Single() : null);
                }
            }
        }
    }
}
