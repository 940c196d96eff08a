namespace BralaVex.Model
{
    /// <summary>
    /// One gallery photo; src is its address.
    /// </summary>
    public class Photo
    {
        public string src { get; set; }
    }
}
