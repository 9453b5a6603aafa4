using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Solmedex.Host;
using SolmedexServer;
using System;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solmedex.Tests
{
    public abstract class AppTest : IDisposable
    {
        private readonly WebApplication server;
        protected readonly Driver Phone = new Driver();
        protected readonly string FirstScreen;

        static AppTest()
        {
            ThreadPool.SetMinThreads(16, 16);
        }

        protected AppTest()
        {
            server = ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            App.ClearSettings(false);
            FirstScreen = Phone.Start(server.Urls.First());
        }

        protected Db Data => server.Services.GetRequiredService<Db>();

        protected string Run(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                screen = Phone.Run(command);
            }
            return screen;
        }

        protected string LogIn(string nationalCode)
        {
            return Run("tap btnLogin", "type EntryNCode " + nationalCode, "type EntryPassword 123456", "tap ورود");
        }

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().Wait();
        }
    }
}
