/*
 * Process-wide debug switches; both start false until code sets them.
 */
namespace CrossCutting.Constants
{
    public static class DevEnv
    {
        public static bool DEBUG_MODE;
        public static bool DEBUG_MODE_GWS;
    }
}
