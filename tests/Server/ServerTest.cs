using System;
using System.IO;
using System.Net.Http;
using PrivaNia.Communication;
using PrivaNia.Example;
using Proyecto26;
using UnityEngine;
using Xunit;

namespace PrivaNia.Tests.Server
{
    /// <summary>
    /// A test of the online calls: the app's server stand-in with the example data file, and the
    /// URLs manager pointing at it, as the first scene holds it.
    /// </summary>
    public abstract class ServerTest : UnityTest
    {
        private static readonly HttpClient http = new HttpClient();

        protected readonly Stubs.AppServer Server = new Stubs.AppServer(0, Path.Combine(AppContext.BaseDirectory, "data.json"));

        protected ServerTest() => Make<UrlsManager>("Urls Manager", m => Host.Set(m, "urlsData", App.Urls(Server.Url)));

        protected static ServerCommunicationManager Manager => ServerCommunicationManager.Instance;

        /// <summary>Waits for the server's answers, which the next frame hands to the program.</summary>
        protected static void Answer()
        {
            Assert.True(RestClient.WaitForResponses());
            Host.Frame();
        }

        /// <summary>What the server serves at url, as a browser or an image loader gets it.</summary>
        protected static byte[] Download(string url)
        {
            using var response = http.Send(new HttpRequestMessage(HttpMethod.Get, url)).EnsureSuccessStatusCode();
            var bytes = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(bytes);
            return bytes.ToArray();
        }

        /// <summary>Registers a user online; her token goes with the calls after.</summary>
        protected static void SignIn()
        {
            Manager.Register("Ana", null, null);
            Answer();
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }
}
