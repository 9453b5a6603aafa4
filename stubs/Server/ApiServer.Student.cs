// Stands in for the Solmedex Web API server: the student calls, the bank gateway page and the registration PDF.
using System.Text;
using System.Text.Json.Nodes;

namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapStudent(WebApplication app, Db db)
        {
            string Me(HttpContext c) => CustomerOfUser(db, Caller(c));
            bool MyReg(HttpContext c, string regId) => db.Row("Edu_Registration", "Registration_ID", regId)?.S("Registration_Customer_Ref") == Me(c);
            IEnumerable<JsonNode> OfMyReg(HttpContext c, string table, string key, string regId) =>
                MyReg(c, regId) ? db[table].Where(r => r.S(key) == regId) : Enumerable.Empty<JsonNode>();
            JsonNode MyDetail(HttpContext c, string detailId) =>
                db["Edu_FreeExamDetail"].FirstOrDefault(d => d.S("FreeExamDtl_ID") == detailId && d.S("FreeExamDtl_Customer_Ref") == Me(c));
            IEnumerable<JsonNode> MyRegs(HttpContext c, string branchId) => db["Edu_Registration"].Where(r => r.S("Registration_Customer_Ref") == Me(c)
                && db.Row("Edu_Class", "Class_ID", r.S("Registration_Class_Ref")).S("Class_Branch_Ref") == branchId);
            IEnumerable<JsonNode> Payments(string kind, string id) => db["Stu_Payment"].Where(p => p.S("Payment_Kind") == kind && p.S("Payment_Ref") == id);

            JsonObject Session(JsonNode s, string me)
            {
                var o = s.Pick("ClassSessions_ID", "ClassSessions_Date");
                o["Course_Name"] = db.Row("Edu_Class", "Class_ID", s.S("ClassSessions_Class_Ref")).S("Class_Name");
                o["ClassSessions_StudentConfirmed"] = db["Edu_SessionConfirm"]
                    .FirstOrDefault(x => x.S("Session_Ref") == s.S("ClassSessions_ID") && x.S("Customer_Ref") == me)?["Ok"]?.DeepClone();
                return o;
            }

            JsonObject Reg(JsonNode r)
            {
                var cls = db.Row("Edu_Class", "Class_ID", r.S("Registration_Class_Ref"));
                var teacher = CustomerName(db, cls.S("Class_Teacher_Ref"))?.Split(' ', 2);
                var o = r.Pick("Registration_ID", "Registration_Class_Ref", "Registration_RegDate", "Registration_Score", "Registration_Condition", "Registration_Ok");
                o["Class_ID"] = cls.L("Class_ID");
                o["Class_Title"] = cls.S("Class_Name");
                o["Course_Name"] = cls.S("Class_Name");
                o["Class_BeginDate"] = cls["Class_BeginDate"]?.DeepClone();
                o["Term_Name"] = db.Row("Edu_Term", "Term_ID", cls.S("Class_Term_Ref")).S("Term_Name");
                o["Department_Name"] = db.Row("Pub_Department", "Department_ID", cls.S("Class_Department_Ref")).S("Department_Name");
                o["Teacher_FName"] = teacher?.First();
                o["Teacher_LName"] = teacher?.Last();
                o["Class_SessionCount"] = db["Edu_ClassSession"].Count(s => s.S("ClassSessions_Class_Ref") == cls.S("Class_ID"));
                return o;
            }

            JsonObject Wait(JsonNode w)
            {
                var o = w.DeepClone().AsObject();
                o["WaitingList_Remain"] = w.L("WaitingList_FinalSalary") - Payments("wait", w.S("WaitingList_ID")).Where(p => p.B("Payment_IsPaid")).Sum(p => p.L("Payment_Amount"));
                return o;
            }

            JsonObject Detail(JsonNode d)
            {
                var o = d.DeepClone().AsObject();
                var exam = db.Row("Edu_FreeExam", "FreeExam_ID", d.S("FreeExamDtl_FreeExam_Ref"));
                o["FreeExam_Title"] = exam.S("FreeExam_Title");
                o["FreeExam_Price"] = exam.L("FreeExam_Price");
                return o;
            }

            app.MapGet("/api/Student/SelectTodaySessions", (string branchId, HttpContext c) =>
            {
                var classes = MyRegs(c, branchId).Select(r => r.S("Registration_Class_Ref")).ToList();
                return db["Edu_ClassSession"].Where(s => classes.Contains(s.S("ClassSessions_Class_Ref")) && s.S("ClassSessions_Date").StartsWith(DateTime.Today.ToString("yyyy-MM-dd")))
                    .Select(s => Session(s, Me(c)));
            });
            app.MapPost("/api/Student/SessionConfirm", (JsonObject body, HttpContext c) =>
            {
                var me = Me(c);
                var row = db["Edu_SessionConfirm"].FirstOrDefault(x => x.S("Session_Ref") == body.S("sessionId") && x.S("Customer_Ref") == me)
                    ?? db.Insert("Edu_SessionConfirm", "SessionConfirm_ID", new JsonObject { ["Session_Ref"] = body.L("sessionId"), ["Customer_Ref"] = long.Parse(me) });
                row["Ok"] = body.S("check") == "1";
                return Str("1");
            });
            app.MapGet("/api/Student/SelectClassSessions", (string classId, HttpContext c) =>
                db["Edu_ClassSession"].Where(s => s.S("ClassSessions_Class_Ref") == classId).Select(s => Session(s, Me(c))));
            app.MapGet("/api/Student/SelectClassTimes", (string regId, string kind) =>
            {
                var classId = kind == "0" ? db.Row("Edu_Registration", "Registration_ID", regId).S("Registration_Class_Ref") : regId;
                return db["Edu_ClassTime"].Where(t => t.S("ClassTime_Class_Ref") == classId);
            });

            app.MapGet("/api/Student/SelectAllWaitingList", (string branchId, HttpContext c) =>
                db["Edu_WaitingList"].Where(w => w.S("WaitingList_Customer_Ref") == Me(c) && w.S("WaitingList_Branch_Ref") == branchId).Select(Wait));
            app.MapGet("/api/Student/SelectWaitingList", (string waitId, HttpContext c) =>
                db["Edu_WaitingList"].Where(w => w.S("WaitingList_ID") == waitId && w.S("WaitingList_Customer_Ref") == Me(c)).Select(Wait).FirstOrDefault());
            app.MapGet("/api/Student/SelectWaitPayments", (string waitId, HttpContext c) =>
                db.Row("Edu_WaitingList", "WaitingList_ID", waitId)?.S("WaitingList_Customer_Ref") == Me(c) ? Payments("wait", waitId) : Enumerable.Empty<JsonNode>());

            app.MapGet("/api/Base/SelectAllFreeExamSession", (string freeExamId) =>
                db["Edu_FreeExamSession"].Where(s => s.S("FreeExamSession_FreeExam_Ref") == freeExamId).Select(s =>
                {
                    var o = s.Pick("FreeExamSession_ID", "FreeExamSession_Title");
                    var free = db["Edu_FreeExamDetail"].Count(d => d.S("FreeExamDtl_Session_Ref") == s.S("FreeExamSession_ID")) < s.L("FreeExamSession_Capacity");
                    o["CanSelect"] = free;
                    o["Status"] = free ? "قابل ثبت نام" : "تکمیل ظرفیت";
                    return o;
                }));
            app.MapGet("/api/Student/SelectAllFreeExamDetails", (string branchId, HttpContext c) =>
                db["Edu_FreeExamDetail"].Where(d => d.S("FreeExamDtl_Customer_Ref") == Me(c) && d.S("FreeExamDtl_Branch_Ref") == branchId).Select(Detail));
            app.MapGet("/api/Student/SelectFreeExamDetails", (string detailId, HttpContext c) =>
            {
                var d = MyDetail(c, detailId);
                return d == null ? Results.NotFound() : Results.Json(Detail(d));
            });
            app.MapGet("/api/Student/SelectExamPayments", (string detailId, HttpContext c) =>
                MyDetail(c, detailId) == null ? Enumerable.Empty<JsonNode>() : Payments("exam", detailId));
            app.MapGet("/api/Student/SelectFreeExamCondition", (string detailId, HttpContext c) => MyDetail(c, detailId).L("FreeExamDtl_Condition"));
            app.MapGet("/api/Student/SelectFreeExamScores", (string detailId, HttpContext c) =>
                MyDetail(c, detailId) == null ? Enumerable.Empty<JsonNode>() : db["Edu_Score"].Where(s => s.S("Score_FreeExamDtl_Ref") == detailId));
            app.MapPost("/api/Student/RegisterExam", (JsonObject body, HttpContext c) =>
            {
                var session = body.S("kind") == "session" ? db.Row("Edu_FreeExamSession", "FreeExamSession_ID", body.S("id")) : null;
                var examId = session?.S("FreeExamSession_FreeExam_Ref") ?? body.S("id");
                if (db["Edu_FreeExamDetail"].Any(d => d.S("FreeExamDtl_FreeExam_Ref") == examId && d.S("FreeExamDtl_Customer_Ref") == Me(c)))
                {
                    return Results.BadRequest("شما قبلا در این آزمون ثبت نام کرده اید");
                }
                var row = db.Insert("Edu_FreeExamDetail", "FreeExamDtl_ID", new JsonObject
                {
                    ["FreeExamDtl_FreeExam_Ref"] = long.Parse(examId),
                    ["FreeExamDtl_Session_Ref"] = session?.L("FreeExamSession_ID"),
                    ["FreeExamDtl_Customer_Ref"] = long.Parse(Me(c)),
                    ["FreeExamDtl_Branch_Ref"] = body.L("branchId"),
                    ["FreeExamDtl_Ok"] = false,
                });
                return Str(row.S("FreeExamDtl_ID"));
            });

            app.MapGet("/api/Student/SelectAllOnlineClass", (string branchId, HttpContext c) => MyRegs(c, branchId).Select(Reg));
            app.MapGet("/api/Student/GetRegistration", (string regId, HttpContext c) =>
                MyReg(c, regId) ? Results.Json(Reg(db.Row("Edu_Registration", "Registration_ID", regId))) : Results.NotFound());
            app.MapGet("/api/Student/SelectRegPayments", (string regId, HttpContext c) => OfMyReg(c, "Edu_Payment", "Payment_Registration_Ref", regId));
            app.MapGet("/api/Student/SelectRegScores", (string regId, HttpContext c) => OfMyReg(c, "Edu_Score", "Score_Registration_Ref", regId));
            app.MapGet("/api/Student/SelectRegAttendance", (string regId, HttpContext c) => OfMyReg(c, "Edu_Attend", "Attend_Registration_Ref", regId));

            app.MapGet("/SStimul/Payment", (string kind, string id, long amount) => Results.Content(
                "<html dir=\"rtl\"><body><h1>پرداخت انجام نشد</h1><p>" + amount + "</p></body></html>", "text/html; charset=utf-8"));
            app.MapGet("/SStimul/RegistrationPDF/{id}", (string id) =>
            {
                var r = db.Row("Edu_Registration", "Registration_ID", id);
                return r == null ? Results.NotFound() : Results.File(Pdf("Solmedex registration " + id, "Class " + r.S("Registration_Class_Ref"),
                    "Student " + r.S("Registration_Customer_Ref"), "Date " + r.S("Registration_RegDate"), "Confirmed " + r.B("Registration_Ok")), "application/pdf");
            });
        }

        private static byte[] Pdf(params string[] lines)
        {
            var text = "BT /F1 14 Tf 50 800 Td 20 TL " + string.Concat(lines.Select(l => "(" + l + ") ' ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
