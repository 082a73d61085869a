// Stand-in for the booking and sign-in service that the add-in calls, as a small working
// replacement: users from users.json beside it, password checks with lockout, tokens, time zones
// from this machine's tz database, and meetings stored and answered from the request. It prints
// each request and its answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            new Server(port).Start();
            Console.WriteLine($"Booking service listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server
    {
        private const string InvalidCredentials = "Invalid credentials.";
        private const string AccountLocked = "Account locked due to too many failed login attempts.";
        private static readonly string[] DayNames = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        public readonly List<JObject> Users;
        public readonly List<JObject> Meetings = new List<JObject>();
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();
        private readonly Dictionary<JObject, int> failedLogins = new Dictionary<JObject, int>();
        private readonly HttpListener listener = new HttpListener();
        private readonly int port;

        public Server(int port)
        {
            this.port = port;
            Users = JArray.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "users.json"))).Cast<JObject>().ToList();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; } // stopped
                    try { Serve(context); }
                    catch (Exception ex) { Console.WriteLine($"-> not answered: {ex.Message}"); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {body}");
            (int status, object answer) result;
            try
            {
                lock (Users)
                    result = Answer(request.HttpMethod, request.Url.AbsolutePath, request.Headers["authorization"], body.Length > 0 ? JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new JObject());
            }
            catch (JsonException)
            {
                result = (400, new { message = "The body is not JSON." });
            }
            catch (Exception ex)
            {
                result = (500, new { message = ex.Message });
            }
            string json = result.answer == null ? "" : JsonConvert.SerializeObject(result.answer);
            Console.WriteLine($"-> {result.status} {json}");
            context.Response.StatusCode = result.status;
            context.Response.ContentType = "application/json";
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            if (request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Answer(string method, string path, string token, JObject body)
        {
            if (method == "HEAD") return (200, null);
            if (method == "POST" && path == "/api/login") return Login((string)body["emailOrUsername"], (string)body["password"]);
            if (token == null || !tokens.TryGetValue(token, out JObject user)) return (401, new { message = "Missing or unknown token." });
            switch (method + " " + path)
            {
                case "POST /api/user/language": return UpdateLanguage(user, body);
                case "GET /api/timezones": return (200, new { timeZoneArray = TimeZones() });
                case "POST /api/meetings": return Schedule(user, body);
                case "POST /api/user/password": return ResetPassword(user, body);
                default: return (404, new { message = "Not found." });
            }
        }

        private (int, object) Login(string emailOrUsername, string password)
        {
            if (string.IsNullOrWhiteSpace(emailOrUsername) || string.IsNullOrWhiteSpace(password))
                return (400, new { message = "emailOrUsername and password are required." });
            JObject user = Users.FirstOrDefault(u => string.Equals((string)u["email"], emailOrUsername, StringComparison.OrdinalIgnoreCase));
            if (user == null) return (401, new { message = InvalidCredentials });
            failedLogins.TryGetValue(user, out int failures);
            if (failures >= 3) return (401, new { message = AccountLocked });
            if ((string)user["password"] != password)
            {
                failedLogins[user] = ++failures;
                return (401, new { message = failures >= 3 ? AccountLocked : InvalidCredentials });
            }
            failedLogins[user] = 0;
            string token = NewToken();
            tokens[token] = user;
            var details = (JObject)user.DeepClone();
            details.Remove("password");
            details["userTimeZoneOffset"] = OffsetMinutes(TimeZoneInfo.FindSystemTimeZoneById((string)user["timeZone"]));
            return (200, new { message = "Signed in.", token, user = details });
        }

        private (int, object) UpdateLanguage(JObject user, JObject body)
        {
            if ((string)body["contractRef"] != (string)user["contractRef"] || (string)body["zoomUserId"] != (string)user["zoomUserId"])
                return (403, new { message = "Not this user's account." });
            string language = (string)body["language"];
            if (language != "en-US" && language != "es-ES") return (400, new { message = "Unknown language." });
            user["language"] = language;
            return (200, new { message = "Language updated.", zoomResponse = language });
        }

        private (int, object) ResetPassword(JObject user, JObject body)
        {
            if ((string)body["contractRef"] != (string)user["contractRef"] || (string)body["email"] != (string)user["email"])
                return (403, new { message = "Not this user's account." });
            if (string.IsNullOrWhiteSpace((string)body["password"])) return (400, new { message = "The password is required." });
            user["password"] = (string)body["password"];
            user["updatePassword"] = 0;
            failedLogins[user] = 0;
            return (200, new { message = "Password updated." });
        }

        /// <summary>The zones of this machine's tz database, with their offsets now.</summary>
        private static List<object> TimeZones()
        {
            var ids = File.ReadLines("/usr/share/zoneinfo/zone.tab").Where(line => !line.StartsWith("#"))
                .Select(line => line.Split('\t')[2]).Append("UTC").Distinct();
            var zones = new List<TimeZoneInfo>();
            foreach (string id in ids)
            {
                try { zones.Add(TimeZoneInfo.FindSystemTimeZoneById(id)); } catch (TimeZoneNotFoundException) { }
            }
            return zones.OrderBy(OffsetMinutes).ThenBy(zone => zone.Id).Select((zone, index) => (object)new
            {
                timezoneId = index + 1,
                timezoneName = zone.Id,
                timezoneText = $"(UTC{(OffsetMinutes(zone) < 0 ? "-" : "+")}{zone.GetUtcOffset(DateTime.UtcNow):hh\\:mm}) {zone.Id}",
                userTimeZoneOffset = OffsetMinutes(zone)
            }).ToList();
        }

        private (int, object) Schedule(JObject user, JObject body)
        {
            var settings = body["settings"] as JObject ?? new JObject();
            var recurrence = body["recurrence"] as JObject;
            string topic = (string)body["topic"], zoneId = (string)body["timezone"];
            int duration = (int?)body["duration"] ?? 0, type = (int?)body["type"] ?? 0;
            TimeZoneInfo zone = null;
            try { zone = TimeZoneInfo.FindSystemTimeZoneById(zoneId ?? ""); } catch (TimeZoneNotFoundException) { }
            bool readable = DateTime.TryParseExact((string)body["startTime"], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start);
            string error =
                string.IsNullOrWhiteSpace(topic) ? "The topic is required." :
                duration <= 0 ? "The duration must be positive." :
                !readable ? "The start time can't be read." :
                zone == null ? "Unknown time zone." :
                type == 8 && recurrence == null ? "A recurring meeting needs its recurrence." :
                type == 8 && (int?)recurrence["type"] == 2 && string.IsNullOrWhiteSpace((string)recurrence["weekly_days"]) ? "A weekly meeting needs at least one day." :
                null;
            if (error != null) return (400, new { status = false, message = error });

            long id = (bool?)settings["use_pmi"] == true ? (long)user["pmi"] : 80000000000 + BitConverter.ToUInt32(RandomBytes(4), 0);
            string joinURL = $"http://127.0.0.1:{port}/j/{id}";
            var meeting = (JObject)body.DeepClone();
            meeting["id"] = id;
            meeting["joinURL"] = joinURL;
            Meetings.Add(meeting);

            var emailBody = new StringBuilder()
                .AppendLine($"{user["first_name"]} {user["last_name"]} is inviting you to a scheduled meeting.")
                .AppendLine($"Topic: {topic}")
                .AppendLine($"Time: {start:yyyy-MM-dd HH:mm} {zone.Id}")
                .AppendLine($"Duration: {duration} minutes");
            if (type == 8) emailBody.AppendLine($"Recurrence: {DescribeRecurrence(recurrence)}");
            emailBody.AppendLine($"Join: {joinURL}").AppendLine($"Meeting ID: {id}").AppendLine($"Passcode: {body["password"]}");
            return (201, new { status = true, message = "Meeting scheduled.", emailBody = emailBody.ToString(), data = new { id, joinURL } });
        }

        private static string DescribeRecurrence(JObject recurrence)
        {
            int interval = (int?)recurrence["repeat_interval"] ?? 1;
            string until = $", until {recurrence["end_date_time"]}";
            switch ((int?)recurrence["type"])
            {
                case 1: return $"every {interval} day(s){until}";
                case 2:
                    var days = ((string)recurrence["weekly_days"]).Split(',').Select(day => DayNames[int.Parse(day) - 1]);
                    return $"every {interval} week(s) on {string.Join(", ", days)}{until}";
                case 3:
                    int week = (int?)recurrence["monthly_week"] ?? 0;
                    string on = (int?)recurrence["monthly_day"] > 0 ? $"day {recurrence["monthly_day"]}"
                        : $"the {(week == -1 ? "last" : "#" + week)} {DayNames[((int?)recurrence["monthly_week_day"] ?? 1) - 1]}";
                    return $"every {interval} month(s) on {on}{until}";
                default: return $"type {recurrence["type"]}{until}";
            }
        }

        private static int OffsetMinutes(TimeZoneInfo zone) => (int)zone.GetUtcOffset(DateTime.UtcNow).TotalMinutes;

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return bytes;
        }

        private static string NewToken() => BitConverter.ToString(RandomBytes(24)).Replace("-", "");
    }
}
