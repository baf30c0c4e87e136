/*
 * Declares holders for batched item reading and for lookup from names to numbers, a COM interface
 * declaration, and an enumeration of license check results. None of these types carries methods or
 * logic of its own here.
 */
using Controller.DataAbstraction.DAL;
using Controller.DataAbstraction.DAL.Interfaces;
using Controller.Interfaces;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Domain.Sys;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;



namespace Controller
{
    public class BatchCursor
    {
        private readonly int size;
        private readonly ItemSource source;
        private readonly ItemOptions options;
        /// <summary>
        /// The only field not marked readonly, so it is the one piece of cursor state that can
        /// change after construction.
        /// </summary>
        private int position;
    }

    public class EnumResolver
    {
        /// <summary>
        /// Keys are strings mapped to unsigned 32-bit numbers.
        /// </summary>
        private readonly Dictionary<string, uint> enumMap;
    }

    /// <summary>
    /// ComImport with IUnknown as base lets the runtime bind this declaration to an existing COM
    /// interface identified by the Guid.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000016-0000-0000-C000-000000000046")]
    internal interface IMessageFilter
    {
        /// <summary>
        /// PreserveSig returns the raw int result code rather than turning failure codes into
        /// exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int HandleInComingCall(int callType, IntPtr taskCaller, int tickCount, IntPtr interfaceInfo);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RetryRejectedCall(IntPtr taskCallee, int tickCount, int rejectType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int MessagePending(IntPtr taskCallee, int tickCount, int pendingType);
    }

    [Serializable]
    public enum LicenseStatus : int
    {
        Blacklisted = 4,
        DateExpired = 8,
        Corrupted = 1,
        RunningTimeOver = 16,
        Success = 0,
        Invalid = 2,
        MaxBuildExpired = 64,
        BadHwid = 32,
    }
}
