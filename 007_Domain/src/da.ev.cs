using System;
using System.Runtime.CompilerServices;

using static System.Convert;
using static System.Math;

public partial class da
{
    /// <summary>
    /// Holds one UTF-16 character; every numeric conversion reads its code unit, widening for int,
    /// ushort and uint.
    /// </summary>
    private sealed class ev : eh
    {
        private char value;

        public ev(char value)
        {
            this.value = value;
        }


        public override er A516953F()
        {
            return new dq(value);
        }
        public override object fks()
        {
            return value;
        }
        public override int fkv()
        {
            return value;
        }
        public override short CE8355B7()
        {
            return (short)value;
        }
        public override ushort EB8460BF()
        {
            return value;
        }
        /// <summary>
        /// The cast keeps only the low eight bits, so a code unit above 255 wraps, e.g. 0x0141
        /// becomes 0x41.
        /// </summary>
        public override byte CD3EC824()
        {
            return (byte)value;
        }
        public override void fku(object source)
        {
            // Another value is read through its own character conversion; any other object goes
            // through Convert.ToChar, which throws if it has no character form.
            if (source is er other)
            {
                value = other.fkw();
            }
            else
            {
                value = Convert.ToChar(source);
            }
        }
        /// <summary>
        /// Code units from 128 to 255 come out negative, e.g. 200 becomes -56.
        /// </summary>
        public override sbyte fkx()
        {
            return (sbyte)value;
        }
        public override uint D115032C()
        {
            return value;
        }
    }
}
