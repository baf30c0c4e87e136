/*
 * Holds one private text constant whose letters are separated by single spaces.
 */
using Controller.DTOs;

namespace Controller.EntityMappers
{
    public static class VchListingMapper
    {
        private const string CONST_STR_CANCELLED = "(C A N C E L L E D)";
    }
}
