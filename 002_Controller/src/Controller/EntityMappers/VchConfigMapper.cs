/*
 * Holds four distinct single-character markers, each in the range U+00FA to U+00FF.
 */
namespace Controller.EntityMappers
{
    public static class VchConfigMapper
    {
        private const char ROW_SEPARATOR = '\u00ff';

        private const char BYTE_MASK = '\u00fa';

        private const char ADVCost_VAL = '\u00fb';

   
        private const char BYTE_MASK_12BTF = '\u00fc';
    }
}
