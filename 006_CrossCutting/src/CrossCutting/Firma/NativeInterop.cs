/*
 * Declares a Cdecl callback type taking an int code and an int array, and a static field that
 * holds one.
 */
using System.Runtime.InteropServices;

namespace CrossCutting.Firma
{
    public static class NativeInterop
    {
        private static NativeInterop.NativeCallback _callback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeCallback(int code, int[] values);
    }
}
