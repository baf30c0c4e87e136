/*
 * Lists license check outcomes: Success is zero, and each failure is a distinct power of two, from
 * Corrupted = 1 to MaxBuildExpired = 64.
 */
using System;

namespace CrossCutting.Firma
{
    [Serializable]
    public enum LicenseStatus : int
    {
        DateExpired = 8,
        RunningTimeOver = 16,
        Corrupted = 1,
        Invalid = 2,
        Blacklisted = 4,
        Success = 0,
        MaxBuildExpired = 64,
        BadHwid = 32,
    }
}
