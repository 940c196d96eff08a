namespace BralaVex.Model
{
    /// <summary>
    /// A city event, found by its name and date.
    /// </summary>
    public class MyYangonEvent
    {
        public string Name { get; set; }
        public string Date { get; set; }
    }
}
