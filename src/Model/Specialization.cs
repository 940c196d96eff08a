namespace BralaVex.Model
{
    /// <summary>
    /// One product or service line of a business.
    /// </summary>
    public class Specialization
    {
        public string Value { get; set; }
    }
}
