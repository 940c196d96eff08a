namespace BralaVex.Helper
{
    public static class CommonEnums
    {
        /// <summary>
        /// Day codes of the working hours, Monday first.
        /// </summary>
        public enum DayTypes
        {
            Monday = 1,
            Tuesday = 2,
            Wednesday = 3,
            Thursday = 4,
            Friday = 5,
            Saturday = 6,
            Sunday = 7
        }
    }
}
