// Stand-in for the portal web service: a small working replacement that serves
// POST /api/portalentity on loopback. Each request is {Action:'..', RequestData:..}; the data is
// kept in memory, seeded from portal-data.json beside the program, and every answer is worked out
// from the request and the stored data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace PortalServer
{
    public class Portal
    {
        const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;

        readonly object _Lock = new object();
        readonly JObject _Data;
        readonly Dictionary<string, long> _Tokens = new Dictionary<string, long>();
        readonly HttpListener _Listener = new HttpListener();

        public Portal(string dataFile)
        {
            _Data = JObject.Parse(File.ReadAllText(dataFile));
        }

        /// <summary>
        /// The address the app posts to.
        /// </summary>
        public string Url { get; private set; }

        public static void Main(string[] args)
        {
            var portal = new Portal(Path.Combine(AppContext.BaseDirectory, "portal-data.json"));
            portal.Start(int.Parse(args[0]));
            Console.WriteLine("Portal stand-in on " + portal.Url);
            Task.Delay(-1).Wait();
        }

        public void Start(int port)
        {
            _Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _Listener.Start();
            Url = "http://127.0.0.1:" + port + "/api/portalentity";
            Task.Run(async () =>
            {
                while (_Listener.IsListening)
                {
                    var context = await _Listener.GetContextAsync();
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath.TrimEnd('/') != "/api/portalentity")
                {
                    Refuse(response, 404, "Not Found");
                    return;
                }
                var body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                JToken answer;
                lock (_Lock)
                    answer = Answer((string)body["Action"], body["RequestData"]);
                var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (UnauthorizedAccessException ex)
            {
                Refuse(response, 401, ex.Message);
            }
            catch (Exception ex)
            {
                Refuse(response, 400, ex.Message.Split('\n')[0].Trim());
            }
        }

        static void Refuse(HttpListenerResponse response, int status, string reason)
        {
            response.StatusCode = status;
            response.StatusDescription = reason;
            response.Close();
        }

        JToken Answer(string action, JToken data)
        {
            switch (action)
            {
                case "LoginUser":
                    return Login((JObject)data);
                case "CreateUser":
                    return CreateUser((JObject)data);
                case "GetPortalEntityList":
                    return new JObject { ["Table"] = new JArray(List((JObject)data)) };
                case "GetPortalEntity":
                    return new JArray(Entity((JObject)data));
                case "CreatePortalEntity":
                    return data is JArray lines ? SaveOrder(lines) : SaveProfile((JObject)data);
                case "CHANGEPASSWORD":
                    return ChangePassword((JObject)data);
            }
            throw new InvalidOperationException("Unknown action " + action + ".");
        }

        static string Read(JObject data, string name)
        {
            return (string)data.GetValue(name, IgnoreCase);
        }

        static JObject Failure(string error)
        {
            return new JObject { ["IsRequestSuccessful"] = false, ["Error"] = error };
        }

        JArray Table(string name)
        {
            return (JArray)_Data[name];
        }

        JObject FindUser(string email)
        {
            return Table("Users").Children<JObject>().FirstOrDefault(u => string.Equals((string)u["Email"], email, IgnoreCase));
        }

        JObject UserOfToken(JObject data)
        {
            var token = Read(data, "AuthenticationToken");
            if (string.IsNullOrEmpty(token) || !_Tokens.TryGetValue(token, out long userId))
                throw new UnauthorizedAccessException("Authentication token is missing or unknown.");
            return Table("Users").Children<JObject>().First(u => (long)u["UserID"] == userId);
        }

        JObject Login(JObject data)
        {
            var user = FindUser(Read(data, "Email"));
            if (user == null || (string)user["Password"] != Read(data, "Password"))
                return Failure("Email or password is wrong.");
            var token = Guid.NewGuid().ToString("N");
            _Tokens[token] = (long)user["UserID"];
            return new JObject
            {
                ["IsRequestSuccessful"] = true,
                ["AuthenticationToken"] = token,
                ["UserID"] = user["UserID"],
                ["UserName"] = user["FirstName"] + " " + user["LastName"],
                ["CountryID"] = user["CountryId"]
            };
        }

        JObject CreateUser(JObject data)
        {
            var email = Read(data, "EmailId");
            if (string.IsNullOrEmpty(email) || FindUser(email) != null)
                return Failure("Email already registered.");
            Table("Users").Add(new JObject
            {
                ["UserID"] = Table("Users").Max(u => (long)u["UserID"]) + 1,
                ["Email"] = email,
                ["Password"] = Read(data, "Password"),
                ["FirstName"] = Read(data, "FirstName"),
                ["LastName"] = Read(data, "LastName"),
                ["MobileNo"] = Read(data, "MobileNo"),
                ["CountryId"] = long.Parse(Read(data, "Country")),
                ["LocalizationId"] = long.Parse(Read(data, "Language")),
                ["BgImage"] = ""
            });
            return new JObject { ["IsRequestSuccessful"] = true };
        }

        JObject ChangePassword(JObject data)
        {
            var user = FindUser(Read(data, "UserId"));
            if (user == null || (string)user["Password"] != Read(data, "OldPassword"))
                return Failure("Old password is wrong.");
            user["Password"] = Read(data, "NewPassword");
            return new JObject { ["IsRequestSuccessful"] = true };
        }

        /// <summary>
        /// The rows of the entity type (and view), kept when they match every "field = value" of
        /// the filter string; countries and languages are served without a token.
        /// </summary>
        IEnumerable<JObject> List(JObject data)
        {
            var entityType = Read(data, "EntityType");
            if (entityType != "155" && entityType != "35")
                UserOfToken(data);
            IEnumerable<JObject> rows;
            switch (entityType + "/" + Read(data, "ViewId"))
            {
                case "9026/1000173":
                    rows = Table("Orders").Children<JObject>().Select(OrderRow);
                    break;
                case "9026/1000183":
                    rows = Table("Orders").Children<JObject>().SelectMany(OrderLines);
                    break;
                default:
                    rows = Table(entityType)?.Children<JObject>() ?? throw new InvalidOperationException("Unknown entity type " + entityType + ".");
                    break;
            }
            var filter = Read(data, "filterString") ?? string.Empty;
            var conditions = filter.Split(new[] { " and " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split('=')).Where(c => c.Length == 2)
                .Select(c => new { Field = c[0].Trim(), Value = c[1].Trim().Trim('\'') });
            return rows.Where(row => conditions.All(c => string.Equals((string)(row.GetValue(c.Field, IgnoreCase) ?? row.GetValue(c.Field + "Id", IgnoreCase)), c.Value, IgnoreCase))).ToList();
        }

        JObject Entity(JObject data)
        {
            var user = UserOfToken(data);
            var entityType = Read(data, "EntityType");
            switch (entityType)
            {
                case "9011":
                    return new JObject
                    {
                        ["FirstName"] = user["FirstName"],
                        ["LastName"] = user["LastName"],
                        ["MobileNo"] = user["MobileNo"],
                        ["BgImage"] = user["BgImage"],
                        ["CountryId"] = user["CountryId"],
                        ["LocalizationId"] = user["LocalizationId"]
                    };
                case "102":
                    var item = Table("102").Children<JObject>().First(i => (string)i["Id"] == Read(data, "EntityId"));
                    return new JObject { ["Code"] = item["PartNo"], ["Name"] = item["PartName"], ["ModelName"] = item["ModelName"], ["Attachment"] = item["Attachment"] };
                case "9021":
                    var dealers = Table("9021").Children<JObject>().Where(d => (long)d["CountryId"] == (long)user["CountryId"])
                        .Select(d => "[" + new JObject { ["ID"] = d["ID"], ["NAME"] = d["NAME"], ["ADDRESS"] = d["ADDRESS"] }.ToString(Newtonsoft.Json.Formatting.None) + "]");
                    return new JObject { ["ResponseJson"] = "[" + string.Join(",", dealers) + "]" };
            }
            throw new InvalidOperationException("Unknown entity type " + entityType + ".");
        }

        JObject SaveProfile(JObject data)
        {
            var user = UserOfToken(data);
            if ((string)user["UserID"] != Read(data, "EntityID"))
                throw new UnauthorizedAccessException("The profile is another user's.");
            user["FirstName"] = Read(data, "FirstName");
            user["LastName"] = Read(data, "LastName");
            user["MobileNo"] = Read(data, "MobileNo");
            user["BgImage"] = Read(data, "Attachment");
            user["CountryId"] = long.Parse(Read(data, "CountryID"));
            user["LocalizationId"] = long.Parse(Read(data, "LocalizationId"));
            return new JObject { ["IsRequestSuccessful"] = true };
        }

        JObject SaveOrder(JArray lines)
        {
            if (lines.Count == 0)
                return Failure("An order needs at least one line.");
            var user = UserOfToken((JObject)lines[0]);
            var orderId = "SO-" + (Table("Orders").Count + 1).ToString("D5");
            Table("Orders").Add(new JObject
            {
                ["OrderID"] = orderId,
                ["UserID"] = user["UserID"],
                ["CompanyID"] = long.Parse(Read((JObject)lines[0], "CompanyId")),
                ["ImportedDate"] = DateTime.UtcNow,
                ["Lines"] = new JArray(lines.Children<JObject>().Select(l => new JObject { ["ItemId"] = long.Parse(Read(l, "ItemId")), ["Qty"] = long.Parse(Read(l, "Qty")) }))
            });
            return new JObject { ["IsRequestSuccessful"] = true, ["OrderId"] = orderId };
        }

        JObject OrderRow(JObject order)
        {
            var lines = order["Lines"].Children<JObject>();
            return new JObject
            {
                ["OrderID"] = order["OrderID"],
                ["UserID"] = order["UserID"],
                ["ImportedDate"] = order["ImportedDate"],
                ["Name"] = Table("9021").Children<JObject>().FirstOrDefault(d => (long)d["ID"] == (long)order["CompanyID"])?["NAME"],
                ["ItemCount"] = lines.Count(),
                ["TotalQty"] = lines.Sum(l => (long)l["Qty"])
            };
        }

        IEnumerable<JObject> OrderLines(JObject order)
        {
            return order["Lines"].Children<JObject>().Select(line =>
            {
                var item = Table("102").Children<JObject>().First(i => (long)i["Id"] == (long)line["ItemId"]);
                return new JObject
                {
                    ["OrderID"] = order["OrderID"],
                    ["Qty"] = line["Qty"],
                    ["CompanyID"] = order["CompanyID"],
                    ["ItemId"] = line["ItemId"],
                    ["PartName"] = item["PartName"],
                    ["PartNo"] = item["PartNo"]
                };
            });
        }
    }
}
