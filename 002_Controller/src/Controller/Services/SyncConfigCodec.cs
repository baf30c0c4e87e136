/*
 * Static holder of the six characters the codec works with: record, field, value, list and key
 * separators and an escape character, all readonly for the process lifetime.
 */
namespace Controller.Services
{
    public static class SyncConfigCodec
    {
        private static readonly char recordSeparator;

        private static readonly char fieldSeparator;

        private static readonly char valueSeparator;

        private static readonly char listSeparator;

        private static readonly char keySeparator;

        private static readonly char escapeChar;
    }
}
