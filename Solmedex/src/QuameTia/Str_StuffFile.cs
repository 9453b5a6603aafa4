/*
 * Data record for a file tied to a stuff record through StuffFile_Stuff_Ref; isNew defaults to
 * false.
 */
namespace QuameTia
{
    public class Str_StuffFile
    {
        public long StuffFile_ID { get; set; }
        public string StuffFile_Title { get; set; }
        public long StuffFile_Stuff_Ref { get; set; }
        public string StuffFile_Path { get; set; }
        public string StuffFile_MimeType { get; set; }
        public bool StuffFile_CanDownload { get; set; }
        public bool isNew { get; set; } = false;
    }
}
