/*
 * Holds one report's printing setup as a flat row. It has report, printer and paper-size ids, the
 * report and printer names, and fixed banks of nullable slots: 59 Int16 settings, 74 bool options,
 * 7 double measures and 5 strings, plus a format line's sub id and script text. Each stored slot
 * is a bare auto-property with no checks, so null stays distinct from 0 or false. A second set of
 * short names (I, B, D, C and Name) is layered over the same backing properties and marked
 * NotMapped, so both spellings read and write one value. The string indexer reaches any public
 * property by its exact name through reflection, which lets a caller pick a slot by a name built
 * at run time.
 */
using System;

namespace Domain.Entities
{
    /// <summary>
    /// No constructor is declared, so a new instance has every nullable slot and every string set
    /// to null. Code that reads a slot must handle the unset case rather than assume 0 or false.
    /// </summary>
    public class PrinterRepsEntity
    {
        /// <summary>
        /// ReportId, PrinterId and PaperSizeId are Int16?, so a write through the indexer needs a
        /// boxed short or null. A boxed int such as 5 is rejected by reflection with an
        /// ArgumentException instead of being narrowed.
        /// </summary>
        public Int16? ReportId
        {
            get;
            set;
        }
        
        /// <summary>
        /// PrinterId and PaperSizeId are independent nullable values, and nothing in this class
        /// checks one against the other.
        /// </summary>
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
        
        /// <summary>
        /// ReportName and PrinterName hold only what was last assigned; nothing here looks them up
        /// from ReportId or PrinterId.
        /// </summary>
        public string ReportName
        {
            get;
            set;
        }
        
        /// <summary>
        /// PrinterName has no short alias, so the indexer reaches it only under this exact name.
        /// </summary>
        public string PrinterName
        {
            get;
            set;
        }
        
        /// <summary>
        /// Setting01 to Setting58 run in one block here, while Setting59 is declared after the Text
        /// slots and is still reached by I59. Declaration position and slot number therefore do not
        /// line up. Each slot holds -32768 to 32767, or null.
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
        /// Option01 to Option72 form the bool? bank; Option73 and Option74 are declared further
        /// down. A null slot is unequal to both true and false, so a check such as Option05 == true
        /// sends an unset slot down the not-true branch.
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
        /// Measure1 to Measure7 are the only fractional slots. Like the others they start null, so
        /// 0.0 is a real stored value rather than the unset state.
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
        /// Text1 to Text5 are plain strings with no length limit in this class, and null means no
        /// value was assigned.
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
        /// Setting59 sits apart from Setting01 to Setting58 but behaves the same way. It is reached
        /// by the alias I59.
        /// </summary>
        public Int16? Setting59
        {
            get;
            set;
        }
        
        /// <summary>
        /// Option73 and Option74 continue the bool? bank past Option72, and B73 and B74 alias them.
        /// </summary>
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
        /// Reads or writes any public property named by a string, aliases included. For example,
        /// this["B12"] returns Option12. The name must match exactly because GetProperty(string) is
        /// case-sensitive, so "b12" finds nothing.
        /// </summary>
        public object this[string property]
        {
            // GetProperty returns null for an unknown name, so the GetValue call then throws
            // NullReferenceException. A null name makes GetProperty throw ArgumentNullException.
            // The result is boxed, so a nullable slot with no value comes back as a plain null
            // object and one with a value comes back as the boxed underlying type.
            get { return GetType().GetProperty(property).GetValue(this, null); }

            // SetValue runs the property's own setter, so writing the alias "I3" stores into
            // Setting03. The value must already be the property's type or null: this["I3"] =
            // (short)7 works, but this["I3"] = 7 throws ArgumentException because a boxed int is
            // not narrowed to Int16. An unknown name fails the same way as in the getter.
            set { GetType().GetProperty(property).SetValue(this, value, null); }
        }

        // The names the print-format screens read (I, B, D and C slots, also by name through
        // reflection); they stand for the Setting, Option, Measure and Text slots above.
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I1 { get => Setting01; set => Setting01 = value; }
        /// <summary>
        /// Each alias has no storage of its own: after I2 = 4, Setting02 is 4 as well. NotMapped
        /// keeps a mapper that honors the attribute, such as Entity Framework, from treating these
        /// names as extra columns, leaving one column per stored slot.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I2 { get => Setting02; set => Setting02 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I3 { get => Setting03; set => Setting03 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I4 { get => Setting04; set => Setting04 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I5 { get => Setting05; set => Setting05 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I6 { get => Setting06; set => Setting06 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I7 { get => Setting07; set => Setting07 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I8 { get => Setting08; set => Setting08 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I9 { get => Setting09; set => Setting09 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I10 { get => Setting10; set => Setting10 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I11 { get => Setting11; set => Setting11 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I12 { get => Setting12; set => Setting12 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I13 { get => Setting13; set => Setting13 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I14 { get => Setting14; set => Setting14 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I15 { get => Setting15; set => Setting15 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I16 { get => Setting16; set => Setting16 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I17 { get => Setting17; set => Setting17 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I18 { get => Setting18; set => Setting18 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I19 { get => Setting19; set => Setting19 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I20 { get => Setting20; set => Setting20 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I21 { get => Setting21; set => Setting21 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I22 { get => Setting22; set => Setting22 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I23 { get => Setting23; set => Setting23 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I24 { get => Setting24; set => Setting24 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I25 { get => Setting25; set => Setting25 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I26 { get => Setting26; set => Setting26 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I27 { get => Setting27; set => Setting27 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I28 { get => Setting28; set => Setting28 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I29 { get => Setting29; set => Setting29 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I30 { get => Setting30; set => Setting30 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I31 { get => Setting31; set => Setting31 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I32 { get => Setting32; set => Setting32 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I33 { get => Setting33; set => Setting33 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I34 { get => Setting34; set => Setting34 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I35 { get => Setting35; set => Setting35 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I36 { get => Setting36; set => Setting36 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I37 { get => Setting37; set => Setting37 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I38 { get => Setting38; set => Setting38 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I39 { get => Setting39; set => Setting39 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I40 { get => Setting40; set => Setting40 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I41 { get => Setting41; set => Setting41 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I42 { get => Setting42; set => Setting42 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I43 { get => Setting43; set => Setting43 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I44 { get => Setting44; set => Setting44 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I45 { get => Setting45; set => Setting45 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I46 { get => Setting46; set => Setting46 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I47 { get => Setting47; set => Setting47 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I48 { get => Setting48; set => Setting48 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I49 { get => Setting49; set => Setting49 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I50 { get => Setting50; set => Setting50 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I51 { get => Setting51; set => Setting51 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I52 { get => Setting52; set => Setting52 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I53 { get => Setting53; set => Setting53 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I54 { get => Setting54; set => Setting54 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I55 { get => Setting55; set => Setting55 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I56 { get => Setting56; set => Setting56 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I57 { get => Setting57; set => Setting57 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I58 { get => Setting58; set => Setting58 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public Int16? I59 { get => Setting59; set => Setting59 = value; }
        /// <summary>
        /// B1 to B74 alias Option01 to Option74 one for one, without the zero padding of the Option
        /// names. So B5 is Option05, and B73 reaches Option73, which is declared after the Text
        /// slots.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B1 { get => Option01; set => Option01 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B2 { get => Option02; set => Option02 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B3 { get => Option03; set => Option03 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B4 { get => Option04; set => Option04 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B5 { get => Option05; set => Option05 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B6 { get => Option06; set => Option06 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B7 { get => Option07; set => Option07 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B8 { get => Option08; set => Option08 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B9 { get => Option09; set => Option09 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B10 { get => Option10; set => Option10 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B11 { get => Option11; set => Option11 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B12 { get => Option12; set => Option12 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B13 { get => Option13; set => Option13 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B14 { get => Option14; set => Option14 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B15 { get => Option15; set => Option15 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B16 { get => Option16; set => Option16 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B17 { get => Option17; set => Option17 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B18 { get => Option18; set => Option18 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B19 { get => Option19; set => Option19 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B20 { get => Option20; set => Option20 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B21 { get => Option21; set => Option21 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B22 { get => Option22; set => Option22 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B23 { get => Option23; set => Option23 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B24 { get => Option24; set => Option24 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B25 { get => Option25; set => Option25 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B26 { get => Option26; set => Option26 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B27 { get => Option27; set => Option27 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B28 { get => Option28; set => Option28 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B29 { get => Option29; set => Option29 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B30 { get => Option30; set => Option30 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B31 { get => Option31; set => Option31 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B32 { get => Option32; set => Option32 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B33 { get => Option33; set => Option33 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B34 { get => Option34; set => Option34 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B35 { get => Option35; set => Option35 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B36 { get => Option36; set => Option36 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B37 { get => Option37; set => Option37 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B38 { get => Option38; set => Option38 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B39 { get => Option39; set => Option39 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B40 { get => Option40; set => Option40 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B41 { get => Option41; set => Option41 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B42 { get => Option42; set => Option42 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B43 { get => Option43; set => Option43 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B44 { get => Option44; set => Option44 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B45 { get => Option45; set => Option45 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B46 { get => Option46; set => Option46 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B47 { get => Option47; set => Option47 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B48 { get => Option48; set => Option48 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B49 { get => Option49; set => Option49 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B50 { get => Option50; set => Option50 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B51 { get => Option51; set => Option51 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B52 { get => Option52; set => Option52 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B53 { get => Option53; set => Option53 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B54 { get => Option54; set => Option54 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B55 { get => Option55; set => Option55 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B56 { get => Option56; set => Option56 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B57 { get => Option57; set => Option57 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B58 { get => Option58; set => Option58 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B59 { get => Option59; set => Option59 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B60 { get => Option60; set => Option60 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B61 { get => Option61; set => Option61 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B62 { get => Option62; set => Option62 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B63 { get => Option63; set => Option63 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B64 { get => Option64; set => Option64 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B65 { get => Option65; set => Option65 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B66 { get => Option66; set => Option66 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B67 { get => Option67; set => Option67 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B68 { get => Option68; set => Option68 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B69 { get => Option69; set => Option69 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B70 { get => Option70; set => Option70 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B71 { get => Option71; set => Option71 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B72 { get => Option72; set => Option72 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B73 { get => Option73; set => Option73 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B74 { get => Option74; set => Option74 = value; }
        /// <summary>
        /// D1 to D7 alias Measure1 to Measure7 with the same number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D1 { get => Measure1; set => Measure1 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D2 { get => Measure2; set => Measure2 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D3 { get => Measure3; set => Measure3 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D4 { get => Measure4; set => Measure4 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D5 { get => Measure5; set => Measure5 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D6 { get => Measure6; set => Measure6 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public double? D7 { get => Measure7; set => Measure7 = value; }
        /// <summary>
        /// C1 to C5 alias Text1 to Text5 with the same number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string C1 { get => Text1; set => Text1 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string C2 { get => Text2; set => Text2 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string C3 { get => Text3; set => Text3 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string C4 { get => Text4; set => Text4 = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string C5 { get => Text5; set => Text5 = value; }
        /// <summary>
        /// Name aliases ReportName, so this["Name"] and this["ReportName"] return the same string.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Name { get => ReportName; set => ReportName = value; }
        /// <summary>Sub id of the format line (1 header, 2 body, 3 columns ...).</summary>
        public Int16? RepSubID { get; set; }
        /// <summary>The script text of one format line.</summary>
        public string ScriptLine { get; set; }
    }
}
