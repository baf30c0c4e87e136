/*
 * Declares an empty public class in the repository namespace, with no members.
 */
namespace NorroTo.Domain.Repository
{
    public class FeeRepository
    {
    }
}
