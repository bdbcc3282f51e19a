// STAND-IN: the provider's REST API (https://api.vpnprovider.example/v2), its location service
// (ip-api.com) and the connectivity probe cannot be reached from here. This is a plain stand-in of
// that sign-in service: an HttpListener on 127.0.0.1 that answers the routes DalriRen.Data.Remote calls, in the
// JSON shapes the models read. Answers are computed from the request and from data.json (users,
// server groups, products, subjects): a wrong password gets the "Invalid Credentials" reply, a
// missing field its "required" reply, a missing or unknown bearer token gets 401, sign-ups and favourites are kept in memory.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ProviderApi
{
    public class ApiServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private readonly List<User> users;
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();

        public ApiServer(int port, string dataFile = null)
        {
            Port = port;
            data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            users = data["users"].ToObject<List<User>>();
        }

        public int Port { get; }
        public string Root => $"http://127.0.0.1:{Port}";
        public string ApiUrl => Root + "/v2";
        public string LocationUrl => Root + "/json";

        public void Start()
        {
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            object body;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                var request = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                (status, body) = Route(context.Request, request);
            }
            catch (Exception ex)
            {
                (status, body) = (500, new { status = false, message = ex.Message });
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Route(HttpListenerRequest http, JObject request)
        {
            var route = http.HttpMethod + " " + http.Url.AbsolutePath.TrimEnd('/');
            switch (route)
            {
                case "GET ":
                    return (200, new { status = true });
                case "GET /json":
                    var location = (JObject)data["location"].DeepClone();
                    location["status"] = "success";
                    location["query"] = http.RemoteEndPoint.Address.ToString();
                    return (200, location);
                case "POST /v2/authenticate":
                    return Authenticate(Value(request, "email"), Value(request, "password"));
                case "POST /v2/signup":
                    return SignUp(Value(request, "email"), Value(request, "password"), Value(request, "name"));
            }

            var header = http.Headers["Authorization"] ?? "";
            if (!tokens.TryGetValue(header.Replace("Bearer", "").Trim(), out var user))
                return (401, new { status = false, message = "Unauthenticated." });

            switch (route)
            {
                case "GET /v2/servers":
                    return (200, UserResponse(user, GetServerGroups(user)));
                case "POST /v2/favourites":
                    var serverId = (int)request.GetValue("serverId", StringComparison.OrdinalIgnoreCase);
                    var added = user.Favourites.Add(serverId) || !user.Favourites.Remove(serverId);
                    return (200, new { status = true, message = added ? "Added to favourites" : "Removed from favourites", data = new { server_id = serverId, is_favourited = added } });
                case "GET /v2/products":
                    return (200, new { status = true, data = user.IsPro ? new JArray() : data["products"] });
                case "GET /v2/subjects":
                    return (200, new { status = true, data = new { subjects = data["subjects"] } });
                case "POST /v2/user-feedback":
                    var subjectId = (int?)request["subject_id"];
                    if (!data["subjects"].Any(x => (int)x["id"] == subjectId) || string.IsNullOrWhiteSpace(Value(request, "feedback")))
                        return (200, new { status = false, message = "Please choose a subject and write your feedback." });
                    return (200, new { status = true, message = "Thank you for your feedback." });
                case "GET /v2/upgrade":
                    var offer = new { Title = "Upgrade Your Account", Text = "Unlock every server and protocol", Url = Root + "/upgrade", Features = new { Title = "Premium features", List = data["products"].Last["features"].Select(x => (string)x["title"]) } };
                    return (200, new { status = true, data = new { UpgradeProtocolData = new { Wireguard = offer }, UpgradeServerData = offer } });
                case "GET /v2/utilities/checkupdates":
                    var latest = (string)data["latest_version"];
                    var isNewer = Version.TryParse(http.QueryString["currentveersion"], out var current) && current < Version.Parse(latest);
                    return (200, new { version = latest, url = isNewer ? $"{Root}/download/DalriRen-{latest}.exe" : null });
                case "GET /v2/notifications":
                    return (200, new { status = true, data = data["notifications"] });
                case "GET /v2/app/version":
                    return (200, new { status = true, data = new { fileName = $"DalriRen-{data["latest_version"]}.exe" } });
                case "POST /v2/feedback":
                    return (200, new { status = true, message = $"Rated {request["Rating"]} for server {request["ServerId"]}" });
                case "POST /v2/servers/alert":
                    if (string.IsNullOrEmpty(Value(request, "protocol")))
                        return (422, new { status = false, message = "The protocol field is required." });
                    return (200, new { status = true, message = "Alert received for " + request["type"] });
                default:
                    return (404, new { status = false, message = "Not found: " + route });
            }
        }

        private (int, object) Authenticate(string email, string password)
        {
            if (string.IsNullOrEmpty(password))
                return (200, new { status = false, message = "The password field is required." });
            var user = users.FirstOrDefault(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase) && x.Password == password);
            if (user == null)
                return (200, new { status = false, message = "Invalid Credentials" });
            var token = Guid.NewGuid().ToString("N");
            lock (tokens)
                tokens[token] = user;
            var response = UserResponse(user, null);
            response["message"] = "Login successful";
            response["data"] = JObject.FromObject(new { user_info = new { name = user.Name, email = user.Email }, token });
            foreach (var key in new[] { "product", "wireguard_data", "enabled_protocols", "available_protocols" })
                response["data"][key] = response[key];
            response["data"]["server_data"] = GetServerGroups(user);
            return (200, response);
        }

        private (int, object) SignUp(string email, string password, string name)
        {
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@") || string.IsNullOrEmpty(password))
                return (200, new { status = false, message = "A valid email and a password are required." });
            if (users.Any(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
                return (200, new { status = false, message = "This email is already registered." });
            lock (users)
                users.Add(new User { Name = name, Email = email, Password = password });
            return (200, new { status = true, message = "Account created." });
        }

        /// <summary>
        /// The body shared by the servers reply and sign-in: the user's product, WireGuard
        /// interface (an address and a key derived from the e-mail) and protocols.
        /// </summary>
        private JObject UserResponse(User user, JArray groups)
        {
            var index = users.IndexOf(user) + 2;
            using (var sha = SHA256.Create())
            {
                return JObject.FromObject(new
                {
                    status = true,
                    data = groups,
                    product = data["product"],
                    wireguard_data = new { ip = "10.66.0." + index, key = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(user.Email))) },
                    enabled_protocols = data["enabled_protocols"],
                    available_protocols = data["available_protocols"]
                });
            }
        }

        private JArray GetServerGroups(User user)
        {
            var groups = (JArray)data["server_groups"].DeepClone();
            foreach (var server in groups.SelectMany(x => x["servers"]))
                server["is_favourited"] = user.Favourites.Contains((int)server["id"]);
            return groups;
        }

        private static string Value(JObject request, string name)
        {
            return (string)request.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private class User
        {
            public string Name { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public bool IsPro { get; set; }
            public HashSet<int> Favourites { get; } = new HashSet<int>();
        }
    }
}
