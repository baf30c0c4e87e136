using System;
using static System.Math;

public partial class da
{
    private sealed partial class F122E61E : eh
    {
        /// <summary>
        /// Another value passes its native address through flg; any other object is unboxed
        /// directly and must already be a UIntPtr, or the cast throws.
        /// </summary>
        public override unsafe void fku(object source)
        {
            er other;
            IntPtr pointer;
            if (source is er)
            {
                other = source as er;
                pointer = other.flg();
                this.DA97E413 = (UIntPtr)pointer.ToPointer();
            }
            else
            {
                DA97E413 = (UIntPtr)source;
            }
        }

        /// <summary>
        /// Widening to 64 bits before the double conversion keeps the value unsigned on every
        /// platform.
        /// </summary>
        public override double fli()
        {
            return DA97E413.ToUInt64();
        }

        /// <summary>
        /// ToUInt32 throws OverflowException on 64-bit platforms when the address exceeds 32 bits.
        /// </summary>
        public override uint D115032C()
        {
            return DA97E413.ToUInt32();
        }

        public override sbyte fkx()
        {
            return (sbyte)DA97E413.ToUInt32();
        }

        public F122E61E(UIntPtr value)
        {
            DA97E413 = value;
        }
    }
}
