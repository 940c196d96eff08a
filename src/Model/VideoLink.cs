namespace BralaVex.Model
{
    /// <summary>
    /// A video of a business; Type "youtube" is shown in the gallery.
    /// </summary>
    public class VideoLink
    {
        public string Type { get; set; }
        public string Url { get; set; }
    }
}
