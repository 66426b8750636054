using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using _jalmeVio.SQL;
using Fed.Managers;
using Fed.Models;
using Fed.Models.ServerResponses;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the lock service stand-in on loopback and points the library and the phone at it,
    /// and at a personal folder of their own, as the README's start does.
    /// </summary>
    internal static class Stand
    {
        internal static readonly string Home = Directory.CreateTempSubdirectory("jalmeVio-tests-").FullName;
        private static readonly string dataFile = Path.Combine(Home, "server-data.json");

        [ModuleInitializer]
        internal static void Start()
        {
            // The app's double-tap guard resets on a pool thread; tests blocking others must not delay it.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("JALMEVIO_API_URL", "http://127.0.0.1:" + port + "/api/");
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("JALMEVIO_API_KEY", "tests-signing-key");
            Directory.CreateDirectory(Path.Combine(Home, "Documents", "shared_prefs"));
            LockServer.Start(port, dataFile);
        }

        /// <summary>
        /// The shipped server data, an empty local database and no stored preferences.
        /// </summary>
        internal static void Reset()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), dataFile, true);
            File.Delete(Path.Combine(Home, "Documents", "shared_prefs", "default_preferences.xml"));
            Repository.DeleteAll<Lock>();
            Repository.DeleteAll<Facility>();
            Repository.DeleteAll<User>();
            Repository.DeleteAll<Report>();
            Repository.DeleteAll<SerialCodeDetailsModel>();
            Repository.DeleteAll<SyncReportDetailsModel>();
            Repository.DeleteAll<SyncReportListModel>();
        }

        /// <summary>
        /// The server's data as it is now, after applying the change when one is given.
        /// </summary>
        internal static JObject Data(Action<JObject> change = null)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            if (change != null)
            {
                change(data);
                File.WriteAllText(dataFile, data.ToString());
            }

            return data;
        }

        internal static JToken Lock(int lockId)
        {
            return Data()["Locks"][lockId - 1];
        }

        internal static void Disable(string email = "manager@storage.test")
        {
            Data(data => data["Accounts"][email.StartsWith("manager") ? 0 : 1]["Disabled"] = true);
        }

        internal static async Task<string> Token()
        {
            return (await new LoginManager().LoginAsync("manager@storage.test", "secret12")).Data.AccessToken;
        }

        internal static void StoreEdit(int lockId, int status, string unitNumber)
        {
            Repository.InsertOrReplace(new SerialCodeDetailsModel { LockID = lockId, FacilityID = 1, SecondaryLockStatus = status, UnitNumber = unitNumber, UpdatedLocallyOn = DateTime.UtcNow });
        }
    }
}
