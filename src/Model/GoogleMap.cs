namespace BralaVex.Model
{
    /// <summary>
    /// A map location of a business.
    /// </summary>
    public class GoogleMap
    {
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
    }
}
