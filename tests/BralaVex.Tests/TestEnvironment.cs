using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using BralaVex.Helper;
using Microsoft.Extensions.Hosting;
using Plugin.Connectivity;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BralaVex.Tests
{
    /// <summary>
    /// What every test stands on: the web-service stand-in on a free port, reached through
    /// HttpClient.DefaultProxy as the app reaches it through http_proxy, and a new data folder
    /// (XDG_DATA_HOME) for each test, so that each starts on an empty database, online.
    /// </summary>
    public abstract class TestEnvironment
    {
        [ModuleInitializer]
        internal static void StartServices()
        {
            var service = WebServices.Server.Build("127.0.0.1:0");
            service.Start();
            HttpClient.DefaultProxy = new WebProxy(System.Linq.Enumerable.First(service.Urls));
        }

        protected TestEnvironment()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bralavex-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            CrossConnectivity.Current.IsConnected = true;
        }

        /// <summary>
        /// Rows put straight into the app's database, as the app's own sync would leave them.
        /// </summary>
        protected static void Insert(params object[] rows)
        {
            using (var db = new SQLiteConnection(StorageHelper.GetLocalDBPath()))
                foreach (var row in rows)
                {
                    db.CreateTable(row.GetType());
                    db.Insert(row);
                }
        }

        protected static T Stored<T>(string sql, params object[] args) where T : new()
        {
            using (var db = new SQLiteConnection(StorageHelper.GetLocalDBPath()))
                return System.Linq.Enumerable.FirstOrDefault(db.Query<T>(sql, args));
        }
    }
}
