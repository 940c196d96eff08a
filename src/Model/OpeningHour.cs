namespace BralaVex.Model
{
    /// <summary>
    /// One working-hours entry; Day is the number of a CommonEnums.DayTypes value, and an entry
    /// with a Remark is shown as the remark instead.
    /// </summary>
    public class OpeningHour
    {
        public string Day { get; set; }
        public string Open { get; set; }
        public string Closed { get; set; }
        public string Remark { get; set; }
    }
}
