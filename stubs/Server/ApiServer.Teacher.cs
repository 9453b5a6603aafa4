// Stands in for the Solmedex Web API server: the teacher and staff calls (salary, classes, free times, attendance, homework files).
using System.Globalization;
using System.Text.Json.Nodes;

namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapTeacher(WebApplication app, Db db)
        {
            IResult Refuse(string message) => Results.BadRequest(message);
            IResult Insert(string table, string key, JsonObject row) => Str(db.Insert(table, key, row).S(key));
            IResult Update(JsonNode row, JsonObject body, params string[] keys)
            {
                if (row == null)
                {
                    return Str("0");
                }
                foreach (var key in keys)
                {
                    row[key] = body[key]?.DeepClone();
                }
                return Str("1");
            }
            IEnumerable<JsonNode> Classes(string customerId, string departmentId, string termId, string branchId) =>
                db["Edu_Class"].Where(c => c.S("Class_Branch_Ref") == branchId && c.S("Class_Teacher_Ref") == customerId
                    && (departmentId == "0" || c.S("Class_Department_Ref") == departmentId) && (termId == "0" || c.S("Class_Term_Ref") == termId));
            JsonObject ClassOut(JsonNode c) => new JsonObject
            {
                ["Class_ID"] = c.L("Class_ID"),
                ["Course_Name"] = c.S("Class_Name"),
                ["Term_Name"] = db.Row("Edu_Term", "Term_ID", c.S("Class_Term_Ref")).S("Term_Name"),
            };

            app.MapGet("/api/Teacher/SelectAllPersonelPayment", (string branchId, string customerId) =>
                db["Pub_PersonelPayment"].Where(p => p.S("PersonelPayments_Branch_Ref") == branchId && p.S("PersonelPayments_Customer_Ref") == customerId));
            app.MapGet("/api/Teacher/SelectPersonelPaymentDetails", (string paymentId) =>
                db["Pub_PersonelPaymentDetail"].Where(d => d.S("PaymentDetail_Payment_Ref") == paymentId));
            app.MapPost("/api/Customer/ConfirmPayment", (JsonObject body, HttpContext context) =>
            {
                var payment = db.Row("Pub_PersonelPayment", "PersonelPayments_ID", body.S("paymentId"));
                if (payment == null || payment.S("PersonelPayments_Customer_Ref") != CustomerOfUser(db, Caller(context)))
                {
                    return Refuse("پرداخت یافت نشد");
                }
                payment["PersonelPayments_TeacherConfirmed"] = body.L("state");
                if (body.S("state") == "2")
                {
                    payment["PersonelPayments_Description"] = body.S("description");
                }
                return Str("1");
            });

            app.MapGet("/api/Teacher/SelectAllDepartment", (string branchId) =>
                db["Pub_Department"].Where(d => d.S("Department_Branch_Ref") == branchId));
            app.MapGet("/api/Teacher/SelectAllTerm", (string departmentId, string branchId) =>
            {
                var departments = db["Pub_Department"].Where(d => d.S("Department_Branch_Ref") == branchId).Select(d => d.S("Department_ID")).ToList();
                return db["Edu_Term"].Where(t => departmentId == "0" ? departments.Contains(t.S("Term_Department_Ref")) : t.S("Term_Department_Ref") == departmentId);
            });
            app.MapGet("/api/Teacher/SelectAllClasses", (string customerId, string departmentId, string termId, string branchId, string status) =>
            {
                var name = CustomerName(db, customerId).Split(' ', 2);
                return Classes(customerId, departmentId, termId, branchId).Where(c => c.S("Class_Status") == status).Select(c =>
                {
                    var row = ClassOut(c);
                    row["Class_Semester_Date_Shamsi"] = DateTime.Parse(c.S("Class_BeginDate")).ToString("yyyy/MM/dd", new CultureInfo("fa-IR"));
                    row["Teacher_Name"] = name[0];
                    row["Teacher_Family"] = name.Length > 1 ? name[1] : "";
                    row["_By_Num_Student"] = db["Edu_Registration"].Count(r => r.S("Registration_Class_Ref") == c.S("Class_ID"));
                    return row;
                });
            });
            app.MapGet("/api/Teacher/SelectAllOnlineClass", (string customerId, string departmentId, string termId, string branchId) =>
                Classes(customerId, departmentId, termId, branchId).Where(c => db["Edu_ClassRoom"].Any(r => r.S("ClassRoom_Class_Ref") == c.S("Class_ID"))).Select(ClassOut));
            app.MapGet("/api/Teacher/SelectClassStudents", (string classId) =>
                db["Edu_Registration"].Where(r => r.S("Registration_Class_Ref") == classId).Select(r => new JsonObject
                {
                    ["Customer_ID"] = r.L("Registration_Customer_Ref"),
                    ["Customer_NameFamily"] = CustomerName(db, r.S("Registration_Customer_Ref")),
                }));

            app.MapPost("/api/Teacher/InsertTeacherTime", (JsonObject body) =>
                DateTime.Parse(body.S("TeacherTime_EndDate")) < DateTime.Parse(body.S("TeacherTime_BeginDate"))
                    ? Refuse("تاریخ پایان نباید قبل از تاریخ شروع باشد")
                    : Insert("Edu_TeacherTime", "TeacherTime_ID", body.Pick("TeacherTime_BeginDate", "TeacherTime_EndDate", "TeacherTime_Teacher_Ref")));
            app.MapPost("/api/Teacher/UpdateTeacherTime", (JsonObject body) =>
                Update(db.Row("Edu_TeacherTime", "TeacherTime_ID", body.S("TeacherTime_ID")), body, "TeacherTime_BeginDate", "TeacherTime_EndDate"));
            app.MapPost("/api/Teacher/InsertTeacherTimeDtl", (JsonObject body) =>
                db.Row("Edu_TeacherTime", "TeacherTime_ID", body.S("TeacherTimeDtl_TeacherTime_Ref")) == null
                    ? Refuse("بازه تاریخی یافت نشد")
                    : Insert("Edu_TeacherTimeDtl", "TeacherTimeDtl_ID", body.Pick("TeacherTimeDtl_TeacherTime_Ref", "TeacherTimeDtl_Day", "TeacherTimeDtl_BeginTime", "TeacherTimeDtl_EndTime")));
            app.MapPost("/api/Teacher/UpdateTeacherTimeDtl", (JsonObject body) =>
                Update(db.Row("Edu_TeacherTimeDtl", "TeacherTimeDtl_ID", body.S("TeacherTimeDtl_ID")), body, "TeacherTimeDtl_Day", "TeacherTimeDtl_BeginTime", "TeacherTimeDtl_EndTime"));

            app.MapPost("/api/Customer/InsertAttendance", (JsonObject body, HttpContext context) =>
            {
                var customerId = CustomerOfUser(db, Caller(context));
                var today = DateTime.Today.ToString("yyyy-MM-dd");
                var last = db["App_Attendance"].Where(a => a.S("Attendance_Customer_Ref") == customerId && a.S("Attendance_Branch_Ref") == body.S("Attendance_Branch_Ref")
                    && a.S("Attendance_Date").StartsWith(today)).OrderBy(a => a.L("Attendance_ID")).LastOrDefault();
                if (body.L("Attendance_Kind") == 0 && last?.L("Attendance_Kind") == 0)
                {
                    return Refuse("ورود شما قبلا ثبت شده است");
                }
                if (body.L("Attendance_Kind") == 1 && last?.L("Attendance_Kind") != 0)
                {
                    return Refuse("ابتدا ورود خود را ثبت نمایید");
                }
                return Insert("App_Attendance", "Attendance_ID", new JsonObject
                {
                    ["Attendance_Customer_Ref"] = long.Parse(customerId),
                    ["Attendance_Branch_Ref"] = body.L("Attendance_Branch_Ref"),
                    ["Attendance_Date"] = DateTime.Now.ToString("s"),
                    ["Attendance_Kind"] = body.L("Attendance_Kind"),
                });
            });
            app.MapGet("/api/Customer/SelectAllAppAttendance", (string branchId, string customerId, string date) =>
            {
                var day = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                return db["App_Attendance"].Where(a => a.S("Attendance_Branch_Ref") == branchId && a.S("Attendance_Customer_Ref") == customerId && a.S("Attendance_Date").StartsWith(day))
                    .OrderBy(a => a.S("Attendance_Date"));
            });

            app.MapPost("/api/Teacher/InsertHomeworkFile", (JsonObject body) =>
                Insert("Edu_HomeWorkFile", "HomeWorkFile_ID", body.Pick("HomeWorkFile_HomeWork_Ref", "HomeWorkFile_Name", "HomeWorkFile_Path")));
            app.MapPost("/api/Teacher/InsertHomeworkFeedback", (JsonObject body) =>
                Insert("Edu_HomeWorkFeedback", "HomeWorkFeedback_ID", body.Pick("HomeWorkFeedback_HomeWorkStudent_Ref", "HomeWorkFeedback_Teacher_Ref", "HomeWorkFeedback_Date", "HomeWorkFeedback_FilePath", "HomeWorkFeedback_Desc")));
            app.MapPost("/api/Student/SaveHomeworkStudentFile", (JsonObject body) =>
                Insert("Edu_HomeWorkStudentFile", "HomeWorkStudentFile_ID", body.Pick("HomeWorkStudentFile_HomeWorkStudent_Ref", "HomeWorkStudentFile_Date", "HomeWorkStudentFile_Path")));
        }
    }
}
