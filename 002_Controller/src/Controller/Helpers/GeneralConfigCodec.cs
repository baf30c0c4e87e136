/*
 * Holds two delimiter characters and two tags; its ADVCost_VAL is U+00FF, where VchConfigMapper's
 * is U+00FB.
 */
namespace Controller.Helpers
{
    public static class GeneralConfigCodec
    {
        private const char SUB_DELIM = '\x01'; 

        private const char ADVCost_VAL = '\u00ff';

        public const string TAG_DO_NOT_REMEMBER_CC = "465";

        public const string TAG_DO_NOT_REMEMBER_BCC = "466";
    }
}
