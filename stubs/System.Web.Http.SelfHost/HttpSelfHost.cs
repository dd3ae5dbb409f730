// Stand-in for System.Web.Http.SelfHost (not served by NuGet here): the members Program.cs calls,
// handing the Web API configuration on to the OWIN self-host (Microsoft.AspNet.WebApi.OwinSelfHost).
using System;
using System.Threading.Tasks;
using Microsoft.Owin.Hosting;
using Owin;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress)
        {
            BaseAddress = baseAddress;
        }

        public string BaseAddress { get; }

        public long MaxReceivedMessageSize { get; set; }
    }

    public class HttpSelfHostServer : IDisposable
    {
        private readonly HttpSelfHostConfiguration configuration;
        private IDisposable application;

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public Task OpenAsync()
        {
            return Task.Run(() => application = WebApp.Start(configuration.BaseAddress, app => app.UseWebApi(configuration)));
        }

        public void Dispose()
        {
            application?.Dispose();
        }
    }
}
