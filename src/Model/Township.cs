namespace BralaVex.Model
{
    /// <summary>
    /// A township as the listing service sends it.
    /// </summary>
    public class Township
    {
        public string Township_ID { get; set; }
        public string Name { get; set; }
        public string Name_Myanmar { get; set; }
        public string Name_Myanmar3 { get; set; }
    }
}
