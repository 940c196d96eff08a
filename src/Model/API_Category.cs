namespace BralaVex.Model
{
    /// <summary>
    /// A category as the directory service sends it; cat_published 0 marks an unpublished one.
    /// </summary>
    public class API_Category
    {
        public string cat_guid { get; set; }
        public string cat_name { get; set; }
        public string cat_name_mm { get; set; }
        public string cat_name_mm3 { get; set; }
        public string Heading { get; set; }
        public int cat_published { get; set; }
    }
}
