/*
 * One news item as received, with every field a string, including count and created, so callers
 * parse any number or date themselves.
 */
namespace BralaVex.Model
{
    public class NewsList
    {
        public string cat_id { get; set; }
        public string cat_name { get; set; }
        public string item_id { get; set; }
        public string item_title { get; set; }
        public string introtext { get; set; }
        public string count { get; set; }
        public string created { get; set; }
        public string image { get; set; }
        public string fulltext { get; set; }
    }
}
