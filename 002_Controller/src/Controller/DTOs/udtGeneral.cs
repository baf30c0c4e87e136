/*
 * A general-purpose record of public fields in groups: fifteen doubles, ten bools, five dates,
 * three Collections, ten ints, ten longs and twenty strings. The double, bool, int, long and
 * string groups number their members from 2 or 3 upward, headed by Amount1, Amount2, Flag1,
 * Quantity1, Count1 and Text1. Fields sit in text order, so S10 comes before S2. Being a class, a
 * copied reference shares every field.
 */
using Microsoft.VisualBasic;

namespace Controller.DTOs
{
    public partial class udtGeneral
    {
        public double Amount1;
        public double D10;
        public double D11;
        public double D12;
        public double D13;
        public double D14;
        public double D15;
        public double Amount2;
        public double D3;
        public double D4;
        public double D5;
        public double D6;
        public double D7;
        public double D8;
        public double D9;
        public bool Flag1;
        public bool B2;
        public bool B3;
        public bool B4;
        public bool B5;
        public bool B6;
        public bool B7;
        public bool B8;
        public bool B9;
        public bool B10;
        /// <summary>
        /// DateTime fields start at DateTime.MinValue, not null.
        /// </summary>
        public System.DateTime Date1;
        public System.DateTime Date2;
        public System.DateTime Date3;
        public System.DateTime Date4;
        public System.DateTime Date5;
        /// <summary>
        /// Microsoft.VisualBasic.Collection indexes from 1, not 0; these fields start null until a
        /// Collection is assigned.
        /// </summary>
        public Collection Col1;
        public Collection Col2;
        public Collection Col3;
        public int Quantity1;
        public int I10;
        public int I2;
        public int I3;
        public int I4;
        public int I5;
        public int I6;
        public int I7;
        public int I8;
        public int I9;
        public long Count1;
        public long L10;
        public long L2;
        public long L3;
        public long L4;
        public long L5;
        public long L6;
        public long L7;
        public long L8;
        public long L9;
        public string Text1;
        public string S10;
        public string S11;
        public string S12;
        public string S13;
        public string S14;
        public string S15;
        public string S16;
        public string S17;
        public string S18;
        public string S19;
        public string S2;
        public string S20;
        public string S3;
        public string S4;
        public string S5;
        public string S6;
        public string S7;
        public string S8;
        public string S9;
    }
}
