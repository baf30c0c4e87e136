/*
 * Names the integer codes 0 to 7 for field data types.
 */
namespace Controller.DTOs
{
    public static class FieldDataType
    {
        public const int UDF_TEXT = 0;
        public const int UDF_DOUBLE = 1;
        /// <summary>
        /// UDF_DBL repeats UDF_DOUBLE's value 1, so both names match the same stored code.
        /// </summary>
        public const int UDF_DBL = 1;
        public const int UDF_DATE = 2;
        public const int UDF_LONG = 3;
        public const int UDF_DATETIME = 4;
        public const int UDF_BALANCE = 5;
        public const int UDF_BOOL = 6;
        public const int UDF_DOUBLE_WITH_DR_CR = 7;
    }
}
