using RENBELIX.Application.Model;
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
                string body = new JavaScriptSerializer().Serialize(new AppParameters());
                HttpResponseMessage response = new HttpClient().PostAsync("http://localhost:8080/api/AppParameters", new StringContent(body, Encoding.UTF8, "application/json")).Result;

                Assert.True(response.IsSuccessStatusCode);
                Assert.NotNull(run.Window.WaitForMessage("Submit the request after refresh"));
                Assert.Contains("Submit the request after refresh", run.Window.Text("lblProcessing3"));
            }
        }
    }
}
