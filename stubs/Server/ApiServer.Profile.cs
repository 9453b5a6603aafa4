// Stands in for the Solmedex Web API server: the profile calls.
using System.Text.Json.Nodes;

namespace SolmedexServer
{
    public static partial class ApiServer
    {
        private static void MapProfile(WebApplication app, Db db)
        {
            string Me(HttpContext context) => CustomerOfUser(db, Caller(context));
            JsonNode Mine(string table, string key, string id, string customerKey, HttpContext context) =>
                db[table].FirstOrDefault(r => r.S(key) == id && r.S(customerKey) == Me(context));

            IResult Save(string table, string key, string customerKey, JsonNode item, HttpContext context)
            {
                var id = item.S(key);
                var row = id == "0" ? db.Insert(table, key, new JsonObject { [customerKey] = long.Parse(Me(context)) }) : Mine(table, key, id, customerKey, context);
                if (row == null)
                {
                    return Str("رکورد یافت نشد");
                }
                foreach (var (field, value) in item.AsObject().Where(f => f.Key != key && f.Key != customerKey))
                {
                    row[field] = value?.DeepClone();
                }
                return Str(id == "0" ? "1" : "2");
            }

            app.MapGet("/api/Base/SelectAllPhoneType", (string companyId) =>
                db["Pub_PhoneType"].Where(t => t.S("PhoneType_Company_Ref") == companyId).Select(t => t.Pick("PhoneType_ID", "PhoneType_Name")));
            app.MapGet("/api/Base/SelectAllAttachmentType", (string companyId, string kind) =>
                db["Pub_AttachmentType"].Where(t => t.S("AttachmentType_Company_Ref") == companyId && t["AttachmentType_For"].AsArray().Any(k => k.ToString() == kind))
                    .Select(t => t.Pick("AttachmentType_ID", "AttachmentType_Name", "AttachmentType_ForceForStudent", "AttachmentType_ForceForTeacher", "AttachmentType_ForceForPersonnel")));
            app.MapPost("/api/Customer/UpdateCustomerPic", (JsonObject body, HttpContext context) =>
            {
                db.Row("Pub_Customer", "Customer_ID", Me(context))["Customer_Pic"] = body.S("fileName");
                return Str("1");
            });
            app.MapGet("/api/Customer/SelectCustomerPhone", (string customerPhoneRelId, HttpContext context) =>
                Mine("Pub_CustomerPhoneRel", "CustomerPhoneRel_ID", customerPhoneRelId, "CustomerPhoneRel_Customer_Ref", context));
            app.MapPost("/api/Customer/SaveCustomerPhone", (JsonObject body, HttpContext context) =>
                Save("Pub_CustomerPhoneRel", "CustomerPhoneRel_ID", "CustomerPhoneRel_Customer_Ref", body["phone"], context));
            app.MapGet("/api/Customer/SelectEducationHistory", (string educationHistoryId, HttpContext context) =>
                Mine("Pub_EducationHistory", "EducationHistory_ID", educationHistoryId, "EducationHistory_Customer_Ref", context));
            app.MapPost("/api/Customer/SaveEducationHistory", (JsonObject history, HttpContext context) =>
                Save("Pub_EducationHistory", "EducationHistory_ID", "EducationHistory_Customer_Ref", history, context));
            app.MapPost("/api/Customer/SaveCustomerAttachment", (JsonObject attachment, HttpContext context) =>
            {
                var type = attachment.S("Attachment_AttachmentType_Ref");
                if (db["Pub_Attachment"].Any(a => a.S("Attachment_Customer_Ref") == Me(context) && a.S("Attachment_AttachmentType_Ref") == type))
                {
                    return Str("این ضمیمه قبلا ارسال شده است");
                }
                db.Insert("Pub_Attachment", "Attachment_ID", new JsonObject
                {
                    ["Attachment_Customer_Ref"] = long.Parse(Me(context)),
                    ["Attachment_AttachmentType_Ref"] = long.Parse(type),
                    ["Attachment_FileName"] = attachment.S("Attachment_FileName"),
                });
                return Str("1");
            });
        }
    }
}
