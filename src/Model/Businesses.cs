using SQLite;

namespace BralaVex.Model
{
    /// <summary>
    /// The local Businesses table, with the columns of BusinessesDTO.
    /// </summary>
    [Table("Businesses")]
    public class Businesses : BusinessesDTO
    {
    }
}
