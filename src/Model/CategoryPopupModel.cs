/*
 * Static fields share the chosen category's ID and name across the whole process; both start as
 * empty strings.
 */
namespace BralaVex.Model
{
    class CategoryPopupModel
    {
        public static string selectedCategoryID = "";
        public static string selectedCategoryName = "";
    }
}
