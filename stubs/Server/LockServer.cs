// Stand-in for the lock service's API, which can't be had here: it serves the endpoints that
// LoginManager and SerialManager call, keeping accounts, facilities, users and locks in the JSON
// file named on its command line, read at each request and written back after each change.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class LockServer
    {
        public const string DisabledMessage = "Your account is disabled. If you believe this to be an error, contact your company's administrator.";
        private const int ReturnedToDropbox = 1003;
        private static readonly object gate = new object();

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Server <data.json> [port]");
                Environment.Exit(2);
            }

            var port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            Start(port, args[0]);
            Console.WriteLine("lock service stand-in on http://127.0.0.1:" + port + "/api/ with " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on every host name, so requests sent through it as a proxy are served too.
        /// </summary>
        public static HttpListener Start(int port, string dataFile)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context, dataFile));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Handle(HttpListenerContext context, string dataFile)
        {
            var status = 200;
            object answer;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/generate_204"))
                {
                    context.Response.StatusCode = 204;
                    context.Response.Close();
                    return;
                }

                var body = new BinaryReader(context.Request.InputStream).ReadBytes((int)Math.Max(context.Request.ContentLength64, 0));
                if (!SignatureValid(context.Request, body))
                {
                    throw new Refusal(401, "Invalid request signature.");
                }

                var request = body.Length > 0 ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();
                lock (gate)
                {
                    var data = JObject.Parse(File.ReadAllText(dataFile));
                    var before = data.ToString();
                    answer = Route(path.Substring(path.IndexOf("/api/") + 5), data, request, context.Request.QueryString["token"]);
                    if (data.ToString() != before)
                    {
                        File.WriteAllText(dataFile, data.ToString());
                    }
                }
            }
            catch (Refusal refusal)
            {
                status = refusal.Status;
                answer = new { Message = refusal.Message };
            }
            catch (Exception exception)
            {
                status = 500;
                answer = new { Message = exception.Message };
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static object Route(string endpoint, JObject data, JObject request, string queryToken)
        {
            var locks = (JArray)data["Locks"];
            switch (endpoint)
            {
                case "account/login":
                    var account = data["Accounts"].FirstOrDefault(x => string.Equals((string)x["Email"], (string)request["Email"], StringComparison.OrdinalIgnoreCase));
                    if (account == null || (string)account["Password"] != (string)request["Password"])
                    {
                        throw new Refusal(401, "Invalid email address or password.");
                    }

                    return new { AccessToken = NewToken(Enabled(account), "Token") };
                case "account/logout":
                    Authorize(data, (string)request["AccessToken"], true)["Token"] = null;
                    return new { AccessToken = (string)null };
                case "account/forgot":
                    var forgotten = data["Accounts"].FirstOrDefault(x => string.Equals((string)x["Email"], (string)request["email"], StringComparison.OrdinalIgnoreCase))
                        ?? throw new Refusal(404, "No account uses this email address.");
                    NewToken(forgotten, "ResetToken");
                    return new { Success = true };
                case "account/reset":
                    var password = (string)request["password"] ?? string.Empty;
                    var resetting = data["Accounts"].FirstOrDefault(x => (string)request["token"] != null && (string)x["ResetToken"] == (string)request["token"])
                        ?? throw new Refusal(400, "The link has already expired.");
                    if (password.Length < 6 || password.Length > 20)
                    {
                        throw new Refusal(400, "Password length should be between 6 to 20 characters.");
                    }

                    resetting["Password"] = password;
                    resetting["ResetToken"] = null;
                    return new { Success = true };
                case "account/exchange-token":
                    return new { AccessToken = NewToken(Authorize(data, queryToken), "Token") };
                case "serial/sync":
                    var user = Authorize(data, (string)request["accessToken"]);
                    var edited = new JArray();
                    foreach (var item in request["list"] as JArray ?? new JArray())
                    {
                        var stored = locks.FirstOrDefault(x => (int)x["LockID"] == (int)item["LockID"] && (int)x["FacilityID"] != 0);
                        if (stored != null)
                        {
                            foreach (var field in new[] { "FacilityID", "SecondaryLockStatus", "UnlockCode", "UnitNumber", "UpdatedOn" })
                            {
                                stored[field] = item[field];
                            }

                            edited.Add(stored);
                        }
                    }

                    int page = (int?)request["page"] ?? 1, numPerPage = (int?)request["numPerPage"] ?? 0;
                    var onboarded = locks.Where(x => (int)x["FacilityID"] != 0).OrderBy(x => (int)x["LockID"]).ToList();
                    return new
                    {
                        nextPage = numPerPage > 0 && page * numPerPage < onboarded.Count ? page + 1 : (int?)null,
                        page,
                        CanAssignVacantUnits = (bool?)user["CanAssignVacantUnits"] ?? false,
                        Facilities = data["Facilities"],
                        Users = data["Users"],
                        Reports = onboarded.Where(x => (int)x["SecondaryLockStatus"] == ReturnedToDropbox).Select(x => new
                        {
                            LockID = (int)x["LockID"],
                            SecondaryLockStatus = ReturnedToDropbox,
                            SerialCode = (string)x["SerialCode"],
                            UnitNumber = (string)x["UnitNumber"],
                            FacilityID = (string)x["FacilityID"],
                            UpdatedOn = (string)x["UpdatedOn"],
                        }),
                        Locks = numPerPage > 0 ? onboarded.Skip((page - 1) * numPerPage).Take(numPerPage) : edited,
                    };
                case "serial/report":
                    var reporter = Authorize(data, (string)request["accessToken"]);
                    var resolved = new JArray();
                    foreach (var sendTo in request["sendTo"] ?? new JArray())
                    {
                        foreach (var item in sendTo["locks"] ?? new JArray())
                        {
                            var stored = locks.FirstOrDefault(x => (int)x["LockID"] == (int)item["LockID"]);
                            if (stored != null && (int)item["UpdateSecondaryLockStatusTo"] != 0)
                            {
                                stored["SecondaryLockStatus"] = item["UpdateSecondaryLockStatusTo"];
                                stored["UpdatedOn"] = item["UpdatedOn"];
                                resolved.Add(stored);
                            }
                        }

                        Log(data, "Emails", new JObject { ["UserId"] = reporter["UserId"], ["To"] = sendTo["userId"], ["Locks"] = sendTo["locks"] });
                    }

                    return new { Locks = resolved };
                case "serial/activate":
                    Authorize(data, (string)request["accessToken"]);
                    return new
                    {
                        Locks = (request["locks"] ?? new JArray()).Select(item =>
                        {
                            var known = locks.FirstOrDefault(x => string.Equals((string)x["SerialCode"], (string)item["SerialCode"], StringComparison.OrdinalIgnoreCase) && (int)x["FacilityID"] == 0);
                            if (known == null || !data["Facilities"].Any(x => (int)x["FacilityID"] == (int)item["FacilityID"]))
                            {
                                return new JObject { ["SerialCode"] = item["SerialCode"], ["FacilityID"] = item["FacilityID"], ["Status"] = 0, ["Active"] = false };
                            }

                            known["FacilityID"] = item["FacilityID"];
                            known["Status"] = 1;
                            known["SecondaryLockStatus"] = 1001;
                            known["UpdatedOn"] = DateTime.UtcNow.ToString("s");
                            var activated = (JObject)known.DeepClone();
                            activated["Active"] = true;
                            return activated;
                        }).ToList(),
                    };
                case "serial/reveal":
                    var revealer = Authorize(data, (string)request["accessToken"]);
                    foreach (var item in request["locks"] ?? new JArray())
                    {
                        Log(data, "Reveals", new JObject { ["UserId"] = revealer["UserId"], ["LockID"] = item["LockID"], ["SerialCode"] = item["SerialCode"] });
                    }

                    return new { Locks = new JArray() };
                default:
                    throw new Refusal(404, "No such endpoint.");
            }
        }

        /// <summary>
        /// The account holding the access token; a disabled account is refused unless allowed.
        /// </summary>
        private static JToken Authorize(JObject data, string token, bool allowDisabled = false)
        {
            var account = data["Accounts"].FirstOrDefault(x => token != null && (string)x["Token"] == token)
                ?? throw new Refusal(401, "Invalid access token.");
            return allowDisabled ? account : Enabled(account);
        }

        private static JToken Enabled(JToken account)
        {
            if ((bool?)account["Disabled"] ?? false)
            {
                throw new Refusal(403, DisabledMessage);
            }

            return account;
        }

        private static string NewToken(JToken account, string field)
        {
            var token = Guid.NewGuid().ToString("N");
            account[field] = token;
            return token;
        }

        private static void Log(JObject data, string list, JObject entry)
        {
            entry["On"] = DateTime.UtcNow.ToString("s");
            if (data[list] == null)
            {
                data[list] = new JArray();
            }

            ((JArray)data[list]).Add(entry);
        }

        /// <summary>
        /// Recomputes the HMAC that CustomDelegatingHandler puts in "Authorization: dvl
        /// signature:nonce:timestamp" with the key shared in JALMEVIO_API_KEY, and refuses a
        /// timestamp more than five minutes off.
        /// </summary>
        private static bool SignatureValid(HttpListenerRequest request, byte[] body)
        {
            var key = Environment.GetEnvironmentVariable("JALMEVIO_API_KEY");
            var parts = (request.Headers["Authorization"] ?? string.Empty).Split(' ', ':');
            if (key == null || parts.Length != 4 || parts[0] != "dvl" || !long.TryParse(parts[3], out var timeStamp)
                || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timeStamp) > 300)
            {
                return false;
            }

            var payload = body.Length == 0 ? string.Empty : Convert.ToBase64String(MD5.HashData(body));
            var raw = string.Join("+", request.HttpMethod, HttpUtility.UrlEncode(request.Url.AbsoluteUri.ToLower()), parts[3], parts[2], payload);
            using (var hmac = new HMACSHA512(Encoding.ASCII.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(raw))) == parts[1];
            }
        }

        private class Refusal : Exception
        {
            public Refusal(int status, string message) : base(message)
            {
                Status = status;
            }

            public int Status { get; }
        }
    }
}
