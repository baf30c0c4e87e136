using System;

namespace Domain.Entities
{
    /// <summary>
    /// Holds the print setup of one report: target printer, paper size, and numbered slots for
    /// short settings, yes/no options, measures and texts. All slots are nullable, so null means
    /// the slot was never set and is distinct from zero or false.
    /// </summary>
    public class PrinterRepsEntity
    {
        public Int16? ReportId
        {
            get;
            set;
        }
        
        public Int16? PrinterId
        {
            get;
            set;
        }
        
        public Int16? PaperSizeId
        {
            get;
            set;
        }
        
        public string ReportName
        {
            get;
            set;
        }
        
        public string PrinterName
        {
            get;
            set;
        }
        
        /// <summary>
        /// Setting01 to Setting58 carry no meaning of their own here. Any code that binds them by
        /// name through the indexer depends on these exact names, so renaming or removing one
        /// breaks lookups at run time, not at compile time.
        /// </summary>
        public Int16? Setting01
        {
            get;
            set;
        }
        
        public Int16? Setting02
        {
            get;
            set;
        }
        
        public Int16? Setting03
        {
            get;
            set;
        }
        
        public Int16? Setting04
        {
            get;
            set;
        }
        
        public Int16? Setting05
        {
            get;
            set;
        }
        
        public Int16? Setting06
        {
            get;
            set;
        }
        
        public Int16? Setting07
        {
            get;
            set;
        }
        
        public Int16? Setting08
        {
            get;
            set;
        }
        
        public Int16? Setting09
        {
            get;
            set;
        }
        
        public Int16? Setting10
        {
            get;
            set;
        }
        
        public Int16? Setting11
        {
            get;
            set;
        }
        
        public Int16? Setting12
        {
            get;
            set;
        }
        
        public Int16? Setting13
        {
            get;
            set;
        }
        
        public Int16? Setting14
        {
            get;
            set;
        }
        
        public Int16? Setting15
        {
            get;
            set;
        }
        
        public Int16? Setting16
        {
            get;
            set;
        }
        
        public Int16? Setting17
        {
            get;
            set;
        }
        
        public Int16? Setting18
        {
            get;
            set;
        }
        
        public Int16? Setting19
        {
            get;
            set;
        }
        
        public Int16? Setting20
        {
            get;
            set;
        }
        
        public Int16? Setting21
        {
            get;
            set;
        }
        
        public Int16? Setting22
        {
            get;
            set;
        }
        
        public Int16? Setting23
        {
            get;
            set;
        }
        
        public Int16? Setting24
        {
            get;
            set;
        }
        
        public Int16? Setting25
        {
            get;
            set;
        }
        
        public Int16? Setting26
        {
            get;
            set;
        }
        
        public Int16? Setting27
        {
            get;
            set;
        }
        
        public Int16? Setting28
        {
            get;
            set;
        }
        
        public Int16? Setting29
        {
            get;
            set;
        }
        
        public Int16? Setting30
        {
            get;
            set;
        }
        
        public Int16? Setting31
        {
            get;
            set;
        }
        
        public Int16? Setting32
        {
            get;
            set;
        }
        
        public Int16? Setting33
        {
            get;
            set;
        }
        
        public Int16? Setting34
        {
            get;
            set;
        }
        
        public Int16? Setting35
        {
            get;
            set;
        }
        
        public Int16? Setting36
        {
            get;
            set;
        }
        
        public Int16? Setting37
        {
            get;
            set;
        }
        
        public Int16? Setting38
        {
            get;
            set;
        }
        
        public Int16? Setting39
        {
            get;
            set;
        }
        
        public Int16? Setting40
        {
            get;
            set;
        }
        
        public Int16? Setting41
        {
            get;
            set;
        }
        
        public Int16? Setting42
        {
            get;
            set;
        }
        
        public Int16? Setting43
        {
            get;
            set;
        }
        
        public Int16? Setting44
        {
            get;
            set;
        }
        
        public Int16? Setting45
        {
            get;
            set;
        }
        
        public Int16? Setting46
        {
            get;
            set;
        }
        
        public Int16? Setting47
        {
            get;
            set;
        }
        
        public Int16? Setting48
        {
            get;
            set;
        }
        
        public Int16? Setting49
        {
            get;
            set;
        }
        
        public Int16? Setting50
        {
            get;
            set;
        }
        
        public Int16? Setting51
        {
            get;
            set;
        }
        
        public Int16? Setting52
        {
            get;
            set;
        }
        
        public Int16? Setting53
        {
            get;
            set;
        }
        
        public Int16? Setting54
        {
            get;
            set;
        }
        
        public Int16? Setting55
        {
            get;
            set;
        }
        
        public Int16? Setting56
        {
            get;
            set;
        }
        
        public Int16? Setting57
        {
            get;
            set;
        }
        
        public Int16? Setting58
        {
            get;
            set;
        }
        
        /// <summary>
        /// Option01 to Option72 follow the same rule as the Setting slots: the names are keys for
        /// the string indexer, and null stays separate from false.
        /// </summary>
        public bool? Option01
        {
            get;
            set;
        }
        
        public bool? Option02
        {
            get;
            set;
        }
        
        public bool? Option03
        {
            get;
            set;
        }
        
        public bool? Option04
        {
            get;
            set;
        }
        
        public bool? Option05
        {
            get;
            set;
        }
        
        public bool? Option06
        {
            get;
            set;
        }
        
        public bool? Option07
        {
            get;
            set;
        }
        
        public bool? Option08
        {
            get;
            set;
        }
        
        public bool? Option09
        {
            get;
            set;
        }
        
        public bool? Option10
        {
            get;
            set;
        }
        
        public bool? Option11
        {
            get;
            set;
        }
        
        public bool? Option12
        {
            get;
            set;
        }
        
        public bool? Option13
        {
            get;
            set;
        }
        
        public bool? Option14
        {
            get;
            set;
        }
        
        public bool? Option15
        {
            get;
            set;
        }
        
        public bool? Option16
        {
            get;
            set;
        }
        
        public bool? Option17
        {
            get;
            set;
        }
        
        public bool? Option18
        {
            get;
            set;
        }
        
        public bool? Option19
        {
            get;
            set;
        }
        
        public bool? Option20
        {
            get;
            set;
        }
        
        public bool? Option21
        {
            get;
            set;
        }
        
        public bool? Option22
        {
            get;
            set;
        }
        
        public bool? Option23
        {
            get;
            set;
        }
        
        public bool? Option24
        {
            get;
            set;
        }
        
        public bool? Option25
        {
            get;
            set;
        }
        
        public bool? Option26
        {
            get;
            set;
        }
        
        public bool? Option27
        {
            get;
            set;
        }
        
        public bool? Option28
        {
            get;
            set;
        }
        
        public bool? Option29
        {
            get;
            set;
        }
        
        public bool? Option30
        {
            get;
            set;
        }
        
        public bool? Option31
        {
            get;
            set;
        }
        
        public bool? Option32
        {
            get;
            set;
        }
        
        public bool? Option33
        {
            get;
            set;
        }
        
        public bool? Option34
        {
            get;
            set;
        }
        
        public bool? Option35
        {
            get;
            set;
        }
        
        public bool? Option36
        {
            get;
            set;
        }
        
        public bool? Option37
        {
            get;
            set;
        }
        
        public bool? Option38
        {
            get;
            set;
        }
        
        public bool? Option39
        {
            get;
            set;
        }
        
        public bool? Option40
        {
            get;
            set;
        }
        
        public bool? Option41
        {
            get;
            set;
        }
        
        public bool? Option42
        {
            get;
            set;
        }
        
        public bool? Option43
        {
            get;
            set;
        }
        
        public bool? Option44
        {
            get;
            set;
        }
        
        public bool? Option45
        {
            get;
            set;
        }
        
        public bool? Option46
        {
            get;
            set;
        }
        
        public bool? Option47
        {
            get;
            set;
        }
        
        public bool? Option48
        {
            get;
            set;
        }
        
        public bool? Option49
        {
            get;
            set;
        }
        
        public bool? Option50
        {
            get;
            set;
        }
        
        public bool? Option51
        {
            get;
            set;
        }
        
        public bool? Option52
        {
            get;
            set;
        }
        
        public bool? Option53
        {
            get;
            set;
        }
        
        public bool? Option54
        {
            get;
            set;
        }
        
        public bool? Option55
        {
            get;
            set;
        }
        
        public bool? Option56
        {
            get;
            set;
        }
        
        public bool? Option57
        {
            get;
            set;
        }
        
        public bool? Option58
        {
            get;
            set;
        }
        
        public bool? Option59
        {
            get;
            set;
        }
        
        public bool? Option60
        {
            get;
            set;
        }
        
        public bool? Option61
        {
            get;
            set;
        }
        
        public bool? Option62
        {
            get;
            set;
        }
        
        public bool? Option63
        {
            get;
            set;
        }
        
        public bool? Option64
        {
            get;
            set;
        }
        
        public bool? Option65
        {
            get;
            set;
        }
        
        public bool? Option66
        {
            get;
            set;
        }
        
        public bool? Option67
        {
            get;
            set;
        }
        
        public bool? Option68
        {
            get;
            set;
        }
        
        public bool? Option69
        {
            get;
            set;
        }
        
        public bool? Option70
        {
            get;
            set;
        }
        
        public bool? Option71
        {
            get;
            set;
        }
        
        public bool? Option72
        {
            get;
            set;
        }
        
        /// <summary>
        /// Measure1 to Measure7 are named without zero padding, unlike the Setting and Option
        /// slots. A caller that builds names such as "Measure" + n must not pad the number.
        /// </summary>
        public double? Measure1
        {
            get;
            set;
        }
        
        public double? Measure2
        {
            get;
            set;
        }
        
        public double? Measure3
        {
            get;
            set;
        }
        
        public double? Measure4
        {
            get;
            set;
        }
        
        public double? Measure5
        {
            get;
            set;
        }
        
        public double? Measure6
        {
            get;
            set;
        }
        
        public double? Measure7
        {
            get;
            set;
        }
        
        /// <summary>
        /// Text1 to Text5 are unpadded as well, so the names run Text1, not Text01.
        /// </summary>
        public string Text1
        {
            get;
            set;
        }
        
        public string Text2
        {
            get;
            set;
        }
        
        public string Text3
        {
            get;
            set;
        }
        
        public string Text4
        {
            get;
            set;
        }
        
        public string Text5
        {
            get;
            set;
        }
        
        /// <summary>
        /// Setting59 and the options after it come after the Text slots in declaration order. Code
        /// that walks the properties in order with reflection sees them last, not next to their
        /// series.
        /// </summary>
        public Int16? Setting59
        {
            get;
            set;
        }
        
        public bool? Option73
        {
            get;
            set;
        }
        
        public bool? Option74
        {
            get;
            set;
        }

        /// <summary>
        /// Reads or writes any public property by its exact, case-sensitive name using reflection.
        /// An unknown name makes GetProperty return null, so the call throws NullReferenceException
        /// rather than returning null. A name such as "Item" matches more than one property and
        /// makes GetProperty throw AmbiguousMatchException. Because the property type is fixed, the
        /// value set must already be that type. For example, a Setting slot needs a boxed Int16 or
        /// null; a boxed int fails.
        /// </summary>
        public object this[string property]
        {
            // The value comes back boxed. A null slot returns null, and a set slot returns a boxed
            // Int16, bool or double, so callers must unbox to the exact type.
            get { return GetType().GetProperty(property).GetValue(this, null); }

            // SetValue does not convert types. Passing 5 (an int) to Setting01 throws an
            // ArgumentException, while passing (short)5 works.
            set { GetType().GetProperty(property).SetValue(this, value, null); }
        }
    }
}
