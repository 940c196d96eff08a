/*
 * Declares an internal class that has no members, fields or behaviour.
 */
namespace BralaVex.Model
{
    class LastModified
    {
    }
}
