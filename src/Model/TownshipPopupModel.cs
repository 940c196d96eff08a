/*
 * Static fields share the chosen township's ID and name across the whole process; both start as
 * empty strings.
 */
namespace BralaVex.Model
{
    class TownshipPopupModel
    {
        public static string selectedTownshipID = "";
        public static string selectedTownshipName = "";
    }
}
