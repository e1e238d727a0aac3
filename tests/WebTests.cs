using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CalraRix.Web.Areas.FormBuilder;
using CalraRix.Web.Helpers;
using Insite.Common.Dependencies;
using Insite.Core.Providers;
using Xunit;

namespace Tests
{
    public class WebTests
    {
        [Fact]
        public void Site_StartedAsTheReadmeSays_ServesTheFormBuilderRoutesAfterOneStartup()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var startInfo = new ProcessStartInfo("bash", Path.Combine(Repository.Root, "002_Web", "start.sh"))
            {
                UseShellExecute = false,
                WorkingDirectory = Repository.Root,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["PORT"] = port.ToString();
            var log = new StringBuilder();
            var site = Process.Start(startInfo);
            site.OutputDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            site.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            site.BeginOutputReadLine();
            site.BeginErrorReadLine();
            try
            {
                var url = "http://127.0.0.1:" + port;
                Assert.Equal("200 FormBuilder.Index id=", Get(url + "/FormBuilder"));
                Assert.Equal("200 FormBuilder.ListEntity name=Product", Get(url + "/FormBuilder/ListEntity/Product"));
                Assert.Equal("200 FormBuilder.EditEntity name=Product id=5", Get(url + "/FormBuilder/EditEntity/Product/Edit/5"));
                Assert.Equal("200 FormBuilder.Index id=7", Get(url + "/FormBuilder/Index/7"));
                var notFound = Get(url + "/FormBuilder/Nope/Index");
#if DEBUG
                Assert.StartsWith("404 System.Web.HttpException", notFound);
                Assert.Contains("The controller for path '/FormBuilder/Nope/Index' was not found", notFound);
#else
                Assert.Equal("404 An error occurred while processing your request.", notFound);
#endif
                lock (log)
                {
                    foreach (var step in new[] { "Platform: PreStartup", "Platform: RegisterCustomRoutes", "Platform: PostStartup", "Platform: bundles registered" })
                    {
                        Assert.Single(Regex.Matches(log.ToString(), "^" + step + "$", RegexOptions.Multiline));
                    }
                }
            }
            finally
            {
                Process.Start("kill", "-TERM " + site.Id).WaitForExit();
                Assert.True(site.WaitForExit(30000));
            }
        }

        [Fact]
        public void FormBuilderArea_RootRouteTakesOnlyActionsOfFormBuilderController()
        {
            var routes = new RouteCollection();
            new FormBuilderAreaRegistration().RegisterArea(new AreaRegistrationContext("FormBuilder", routes));

            var action = routes.GetRouteData(new Context("~/FormBuilder/Index/7"));
            Assert.Equal("FormBuilder", action.Values["controller"]);
            Assert.Equal("Index", action.Values["action"]);
            Assert.Equal("7", action.Values["id"]);

            var other = routes.GetRouteData(new Context("~/FormBuilder/Nope/Index"));
            Assert.Equal("Nope", other.Values["controller"]);
            Assert.Equal("Index", other.Values["action"]);
        }

        [Fact]
        public void DependencyLocator_HandsOutTheSitesDebugModeProvider()
        {
            var provider = DependencyLocator.Current.GetInstance<IDebugModeProvider>();

            Assert.IsType<DefaultDebugModeProvider>(provider);
#if DEBUG
            Assert.True(provider.IsDebugEnabled);
#else
            Assert.False(provider.IsDebugEnabled);
#endif
        }

        /// <summary>Waits for the site while it starts, then answers "status body".</summary>
        private static string Get(string url)
        {
            for (var tries = 0; ; tries++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = null;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        return Read(response);
                    }
                }
                catch (WebException e) when (e.Response is HttpWebResponse response && (int)response.StatusCode != 502)
                {
                    return Read(response);
                }
                catch (WebException) when (tries < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private static string Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return (int)response.StatusCode + " " + reader.ReadToEnd();
            }
        }

        private class Context : HttpContextBase
        {
            private readonly HttpRequestBase request;

            public Context(string path)
            {
                request = new Request(path);
            }

            public override HttpRequestBase Request => request;
        }

        private class Request : HttpRequestBase
        {
            private readonly string path;

            public Request(string path)
            {
                this.path = path;
            }

            public override string AppRelativeCurrentExecutionFilePath => path;

            public override string PathInfo => "";
        }
    }
}
