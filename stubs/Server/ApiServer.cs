// Stands in for the Solmedex Web API server: login, bearer tokens and the app's api calls on the seed's tables.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private const int ExpiresIn = 86400;
        private static readonly string[] Open = { "/api/Base/GetVersion", "/api/Base/GetAppFileName", "/api/Base/GetCompanyMoneyUnit", "/api/Users/SendPassword" };

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var port = new Uri(builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Port;
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
            var db = new Db(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(db);
            var app = builder.Build();
            var tokens = new ConcurrentDictionary<string, (string User, DateTime Expires)>();

            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value;
                if (path.StartsWith("/api/") && !Open.Contains(path))
                {
                    var header = context.Request.Headers.Authorization.ToString();
                    if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out var token) || token.Expires < DateTime.UtcNow)
                    {
                        context.Response.StatusCode = 401;
                        return;
                    }
                    context.Items["user"] = token.User;
                }
                await next();
            });

            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var user = db.Row("Users", "UserName", form["username"]);
                if (form["grant_type"] != "password" || user == null || user.S("Password") != form["password"])
                {
                    return Results.BadRequest(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." });
                }
                var accessToken = Guid.NewGuid().ToString("N");
                tokens[accessToken] = (user.S("User_ID"), DateTime.UtcNow.AddSeconds(ExpiresIn));
                return Results.Json(new JsonObject
                {
                    ["access_token"] = accessToken,
                    ["token_type"] = "bearer",
                    ["expires_in"] = ExpiresIn,
                    ["User_ID"] = user.S("User_ID"),
                    ["Customer_ID"] = user.L("Customer_ID"),
                    ["roles"] = user["Roles"].ToJsonString(),
                });
            });

            app.MapGet("/Help/App/index.html", () => Results.Content(
                "<html dir=\"rtl\"><body><h1>راهنمای نرم افزار سلمدکس</h1><p>با کد ملی و رمز خود وارد شوید، مرکز و شعبه را انتخاب کنید و از منو بخش مورد نظر را باز کنید.</p></body></html>",
                "text/html; charset=utf-8"));

            MapBase(app, db);
            MapUsers(app, db);
            MapAdmin(app, db);
            MapCustomer(app, db);
            MapTeacher(app, db);
            MapStudent(app, db);
            MapProfile(app, db);
            return app;
        }

        private static IResult Str(string text)
        {
            return Results.Json(text);
        }

        private static string Caller(HttpContext context)
        {
            return (string)context.Items["user"];
        }

        private static string CustomerOfUser(Db db, string userId)
        {
            return db.Row("Users", "User_ID", userId).S("Customer_ID");
        }

        private static string CustomerName(Db db, string customerId)
        {
            return db.Row("Pub_Customer", "Customer_ID", customerId).S("Customer_NameFamily");
        }

        private static string NameOf(Db db, string userId)
        {
            return CustomerName(db, CustomerOfUser(db, userId));
        }

        private static IEnumerable<JsonNode> Branches(Db db, string customerId, string companyId, string kind)
        {
            return db["Pub_BranchCustomer"]
                .Where(m => m.S("BranchCustomer_Customer_Ref") == customerId && (kind == null || (kind == "1") == (m.S("BranchCustomer_Kind") == "1")))
                .Select(m => db.Row("Pub_Branch", "Branch_ID", m.S("BranchCustomer_Branch_Ref")))
                .Where(b => companyId == null || b.S("Branch_Company_Ref") == companyId)
                .Distinct();
        }

        private static IEnumerable<JsonNode> CompanyBranches(Db db, string companyId)
        {
            return db["Pub_Branch"].Where(b => b.S("Branch_Company_Ref") == companyId);
        }

        private static void MapBase(WebApplication app, Db db)
        {
            var files = new ConcurrentDictionary<string, byte[]>();
            app.MapPost("/api/Base/UploadImage", async (HttpRequest request) =>
            {
                var file = (await request.ReadFormAsync()).Files.FirstOrDefault();
                if (file == null)
                {
                    return Results.BadRequest("فایلی ارسال نشده است");
                }
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
                using (var stream = new MemoryStream())
                {
                    await file.CopyToAsync(stream);
                    files[name] = stream.ToArray();
                }
                return Str(request.Scheme + "://" + request.Host + "/Files/" + name);
            }).DisableAntiforgery();
            app.MapGet("/Files/{name}", (string name) =>
                files.TryGetValue(name, out var bytes) ? Results.File(bytes, "application/octet-stream") : Results.NotFound());
            app.MapGet("/api/Base/SelectBranch", (string branchId) =>
                db.Row("Pub_Branch", "Branch_ID", branchId)?.Pick("Branch_ID", "Branch_Name", "Branch_Company_Ref", "Branch_Latitude", "Branch_Longitude", "Branch_Radius"));
            app.MapGet("/api/Base/SelectClassRooms", (string classId) =>
                db["Edu_ClassRoom"].Where(r => r.S("ClassRoom_Class_Ref") == classId));
            app.MapGet("/api/Base/GetVersion", () => Str(db.Settings.S("Version")));
            app.MapGet("/api/Base/GetAppFileName", () => Str(db.Settings.S("AppFileName")));
            app.MapGet("/api/Base/GetCompanyMoneyUnit", (string companyId) =>
                Str(db.Row("Pub_Company", "Company_ID", companyId)?.S("Company_MoneyUnit") ?? "0"));
            app.MapGet("/api/Base/SelectDefaultCompany", (string companyId) =>
            {
                var company = db.Row("Pub_Company", "Company_ID", companyId);
                return company == null ? Results.NotFound() : Results.Json(company.Pick("Company_ID", "Company_Name"));
            });
        }

        private static void MapUsers(WebApplication app, Db db)
        {
            app.MapGet("/api/Users/getUserCompanyCount", (string userId) =>
                Branches(db, CustomerOfUser(db, userId), null, null).Select(b => b.S("Branch_Company_Ref")).Distinct().Count());
            app.MapGet("/api/Users/getUserCompanyID", (string userId) =>
                Branches(db, CustomerOfUser(db, userId), null, null).Select(b => b.L("Branch_Company_Ref")).FirstOrDefault());
            app.MapGet("/api/Users/getUserBranchCount", (string userId, string companyId) =>
                Branches(db, CustomerOfUser(db, userId), companyId, null).Count());
            app.MapGet("/api/Users/getUserBranchID", (string userId, string companyId) =>
                Branches(db, CustomerOfUser(db, userId), companyId, null).Select(b => b.L("Branch_ID")).FirstOrDefault());
            app.MapGet("/api/Users/SelectModules", (string companyId) =>
            {
                var company = db.Row("Pub_Company", "Company_ID", companyId);
                return company == null ? Results.NotFound() : Results.Json(company["Modules"]);
            });
            foreach (var role in new[] { "Teacher", "Personel", "Student" })
            {
                app.MapGet("/api/Users/" + role + "CanEditProfile", () => Str(db.Settings.S(role + "CanEditProfile")));
            }

            IEnumerable<JsonNode> Messages(string userId, string type, string companyId, string branchId)
            {
                bool Mine(JsonNode m, string side, long state) => m.S("Message_" + side + "_Ref") == userId && m.L(side + "_State") == state;
                return db["Pub_MessageUser"].Where(m =>
                    (type switch
                    {
                        "1" => Mine(m, "Recipient", 0),
                        "2" => Mine(m, "Sender", 0),
                        "3" => Mine(m, "Recipient", 1) || Mine(m, "Sender", 1),
                        _ => false,
                    })
                    && (companyId == "0" || m.S("Message_Company_Ref") == companyId)
                    && (branchId == "0" || m.S("Message_Branch_Ref") == branchId));
            }

            app.MapGet("/api/Users/SelectUserMessagesCount", (string userId, string type, string companyId, string branchId, string isRead) =>
                Messages(userId, type, companyId, branchId).Count(m => isRead != "0" && isRead != "1" || m.B("IsRead") == (isRead == "1")));
            app.MapGet("/api/Users/SelectUserMessages", (int pageNumber, int pageSize, string userId, string type, string companyId, string branchId) =>
                Messages(userId, type, companyId, branchId)
                    .OrderByDescending(m => m.S("Message_Date")).ThenByDescending(m => m.L("Message_UserID"))
                    .Skip((pageNumber - 1) * pageSize).Take(pageSize)
                    .Select(m =>
                    {
                        var message = m.Pick("Message_UserID", "Message_Title", "Message_Text", "Message_Date", "IsRead");
                        message["Create_UserName_and_Family_sender"] = NameOf(db, m.S("Message_Sender_Ref"));
                        message["Create_UserName_sender"] = db.Row("Users", "User_ID", m.S("Message_Sender_Ref")).S("UserName");
                        message["UserName_and_Family_recipient"] = NameOf(db, m.S("Message_Recipient_Ref"));
                        return message;
                    }));
            app.MapPost("/api/Users/DeleteMessageUser", (JsonObject body, HttpContext context) =>
            {
                var userId = Caller(context);
                var m = db.Row("Pub_MessageUser", "Message_UserID", body.S("messageUserId"));
                var side = new[] { "Recipient", "Sender" }.FirstOrDefault(s => m.S("Message_" + s + "_Ref") == userId && m.L(s + "_State") < 2);
                if (m == null || side == null)
                {
                    return Str("پیام یافت نشد");
                }
                m[side + "_State"] = m.L(side + "_State") + 1;
                return Str("1");
            });
            app.MapPost("/api/Users/SendPassword", (JsonObject body) =>
            {
                var user = db.Row("Users", "UserName", body.S("nationalCode"));
                if (user == null)
                {
                    return Str("کد ملی در سیستم ثبت نشده است");
                }
                var mobile = db.Row("Pub_Customer", "Customer_ID", user.S("Customer_ID")).S("Customer_Mobile");
                app.Logger.LogInformation("SMS to {Mobile}: {Text}", mobile, "رمز عبور شما در سلمدکس: " + user.S("Password"));
                return Str("1");
            });
        }

        private static void MapAdmin(WebApplication app, Db db)
        {
            JsonObject Report(JsonNode branch)
            {
                var members = db["Pub_BranchCustomer"].Where(m => m.S("BranchCustomer_Branch_Ref") == branch.S("Branch_ID")).ToList();
                var classes = db["Edu_Class"].Where(c => c.S("Class_Branch_Ref") == branch.S("Branch_ID")).Select(c => c.S("Class_ID")).ToList();
                var registrations = db["Edu_Registration"].Where(r => classes.Contains(r.S("Registration_Class_Ref"))).Select(r => r.S("Registration_ID")).ToList();
                return new JsonObject
                {
                    ["Branch_ID"] = branch.L("Branch_ID"),
                    ["Branch_Name"] = branch.S("Branch_Name"),
                    ["StudentCount"] = members.Count(m => m.S("BranchCustomer_Kind") == "1"),
                    ["TeacherCount"] = members.Count(m => m.S("BranchCustomer_Kind") == "2"),
                    ["ClassCount"] = classes.Count,
                    ["RegistrationCount"] = registrations.Count,
                    ["PaymentSum"] = db["Edu_Payment"].Where(p => p.B("Payment_IsPaid") && registrations.Contains(p.S("Payment_Registration_Ref"))).Sum(p => p.L("Payment_Amount")),
                };
            }

            app.MapGet("/api/Admin/GetAdminCompanyID", (string username) =>
            {
                var user = db.Row("Users", "UserName", username);
                return db.Row("Pub_Company", "Company_Admin_Ref", user.S("User_ID")).L("Company_ID");
            });
            app.MapGet("/api/Admin/SelectCompanyReport", (string companyId) =>
            {
                var reports = CompanyBranches(db, companyId).Select(Report).ToList();
                var total = new JsonObject { ["Branch_ID"] = 0, ["Branch_Name"] = db.Row("Pub_Company", "Company_ID", companyId).S("Company_Name") };
                foreach (var key in new[] { "StudentCount", "TeacherCount", "ClassCount", "RegistrationCount", "PaymentSum" })
                {
                    total[key] = reports.Sum(r => r.L(key));
                }
                return total;
            });
            app.MapGet("/api/Admin/SelectBranchReport", (string companyId) => CompanyBranches(db, companyId).Select(Report));
            app.MapGet("/api/Admin/SelectCompanyAttendance", (string companyId, string date) =>
            {
                var day = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                var branches = CompanyBranches(db, companyId).Select(b => b.S("Branch_ID")).ToList();
                return db["App_Attendance"]
                    .Where(a => branches.Contains(a.S("Attendance_Branch_Ref")) && a.S("Attendance_Date").StartsWith(day))
                    .OrderBy(a => a.S("Attendance_Date"))
                    .Select(a =>
                    {
                        var attendance = a.Pick("Attendance_ID", "Attendance_Customer_Ref", "Attendance_Branch_Ref", "Attendance_Date", "Attendance_Kind");
                        attendance["Customer_NameFamily"] = CustomerName(db, a.S("Attendance_Customer_Ref"));
                        attendance["Branch_Name"] = db.Row("Pub_Branch", "Branch_ID", a.S("Attendance_Branch_Ref")).S("Branch_Name");
                        return attendance;
                    });
            });
            app.MapGet("/api/Admin/SelectCompanyRequests", (string companyId) =>
                db["Req_Request"].Where(r => r.S("Request_Company_Ref") == companyId).OrderByDescending(r => r.S("Request_Date"))
                    .Select(r =>
                    {
                        var request = r.Pick("Request_ID", "Request_Title", "Request_Text", "Request_Date");
                        request["Customer_NameFamily"] = CustomerName(db, r.S("Request_Customer_Ref"));
                        return request;
                    }));
            app.MapGet("/api/Admin/SelectRequestComments", (string requestId, HttpContext context) =>
                db["Req_RequestComment"].Where(c => c.S("RequestComment_Request_Ref") == requestId).OrderBy(c => c.L("RequestComment_ID"))
                    .Select(c =>
                    {
                        var comment = c.Pick("RequestComment_ID", "RequestComment_Request_Ref", "RequestComment_Text", "RequestComment_Date");
                        comment["User_NameFamily"] = NameOf(db, c.S("RequestComment_User_Ref"));
                        comment["IsIncoming"] = c.S("RequestComment_User_Ref") != Caller(context);
                        return comment;
                    }));
            app.MapPost("/api/Admin/InsertIdea", (JsonObject idea, HttpContext context) =>
            {
                if (string.IsNullOrWhiteSpace(idea.S("Idea_Text")))
                {
                    return Str("متن پیشنهاد را وارد نمایید");
                }
                db.Insert("Req_Idea", "Idea_ID", new JsonObject
                {
                    ["Idea_Company_Ref"] = idea.L("Idea_Company_Ref"),
                    ["Idea_Text"] = idea.S("Idea_Text"),
                    ["Idea_User_Ref"] = Caller(context),
                });
                return Str("1");
            });
        }

        private static void MapCustomer(WebApplication app, Db db)
        {
            string CustomerOf(string username) => db.Row("Users", "UserName", username).S("Customer_ID");
            JsonObject BranchOut(JsonNode b) => b.Pick("Branch_ID", "Branch_Name", "Branch_Company_Ref");

            app.MapGet("/api/Customer/isCustomerTeacher", (string branchId, string customerId) =>
                db["Pub_BranchCustomer"].Any(m => m.S("BranchCustomer_Branch_Ref") == branchId && m.S("BranchCustomer_Customer_Ref") == customerId && m.S("BranchCustomer_Kind") == "2"));
            app.MapGet("/api/Customer/SelectCustomerCompany", (string userId) =>
                Branches(db, CustomerOfUser(db, userId), null, null)
                    .Select(b => b.S("Branch_Company_Ref")).Distinct()
                    .Select(c => db.Row("Pub_Company", "Company_ID", c).Pick("Company_ID", "Company_Name")));
            app.MapGet("/api/Customer/SelectAllCustomerBranch", (string username, string companyId) =>
                Branches(db, CustomerOf(username), companyId, null).Select(BranchOut));
            app.MapGet("/api/Customer/SelectAllCustomerBranchWithKind", (string username, string companyId, string kind) =>
                Branches(db, CustomerOf(username), companyId, kind).Select(BranchOut));
            app.MapPost("/api/Customer/RefreshDeviceToken", (JsonObject device) =>
            {
                var row = db.Row("Pub_NotificationDevice", "NotificationDevice_Customer_Ref", device.S("NotificationDevice_Customer_Ref"))
                    ?? db.Insert("Pub_NotificationDevice", "NotificationDevice_ID", new JsonObject { ["NotificationDevice_Customer_Ref"] = device.L("NotificationDevice_Customer_Ref") });
                row["NotificationDevice_DeviceToken"] = device.S("NotificationDevice_DeviceToken");
                return Str("1");
            });
        }
    }
}
