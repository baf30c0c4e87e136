/*
 * Stores a wide set of user preference columns and has no behaviour of its own. It holds 23 text
 * fields, 12 nullable doubles, 103 nullable booleans, 6 required and 14 optional short settings,
 * two nullable counts and a long Notes field. Most fields are nullable, so a row can leave a
 * preference unset rather than false or zero. Only Setting1 to Setting6 always hold a value. No
 * property declares a key, and none reads or writes another.
 */
using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserPreferences1Entity
    {
        /// <summary>
        /// Text01 to Text04 each take up to 50 characters. StringLength limits only the maximum, so
        /// null or empty text still passes validation and is stored as given.
        /// </summary>
        [StringLength(50)]
        public string Text01 { get; set; }
        [StringLength(50)]
        public string Text02 { get; set; }
        [StringLength(50)]
        public string Text03 { get; set; }
        [StringLength(50)]
        public string Text04 { get; set; }

        /// <summary>
        /// Text05 and Text06 allow 100 characters, then Text07 and Text08 drop back to 50.
        /// </summary>
        [StringLength(100)]
        public string Text05 { get; set; }

        [StringLength(100)]
        public string Text06 { get; set; }

        [StringLength(50)]
        public string Text07 { get; set; }

        [StringLength(50)]
        public string Text08 { get; set; }

        /// <summary>
        /// Text09 takes up to 100 characters and Text10 up to 50.
        /// </summary>
        [StringLength(100)]
        public string Text09 { get; set; }

        [StringLength(50)]
        public string Text10 { get; set; }

        /// <summary>
        /// Text11 and Text12 each allow 250 characters, and Text13 and Text14 follow with 100 and
        /// 50.
        /// </summary>
        [StringLength(250)]
        public string Text11 { get; set; }
        [StringLength(250)]
        public string Text12 { get; set; }
        [StringLength(100)]
        public string Text13 { get; set; }
        [StringLength(50)]
        public string Text14 { get; set; }
        /// <summary>
        /// Text15 is the shortest capped text field here, at 10 characters; Text16 goes back to
        /// 100.
        /// </summary>
        [StringLength(10)]
        public string Text15 { get; set; }
        [StringLength(100)]
        public string Text16 { get; set; }

        /// <summary>
        /// Text17, Text20 and Text21 each allow 500 characters, while Text18 takes 50 and Text19
        /// takes 100.
        /// </summary>
        [StringLength(500)]
        public string Text17 { get; set; }

        [StringLength(50)]
        public string Text18 { get; set; }

        [StringLength(100)]
        public string Text19 { get; set; }

        [StringLength(500)]
        public string Text20 { get; set; }

        [StringLength(500)]
        public string Text21 { get; set; }

        /// <summary>
        /// Value01 to Value10 are nullable doubles, so null means not set and is distinct from a
        /// stored 0.0.
        /// </summary>
        public double? Value01 { get; set; }

        public double? Value02 { get; set; }

        public double? Value03 { get; set; }

        public double? Value04 { get; set; }
        public double? Value05 { get; set; }

        public double? Value06 { get; set; }

        public double? Value07 { get; set; }

        public double? Value08 { get; set; }

        public double? Value09 { get; set; }

        public double? Value10 { get; set; }

        /// <summary>
        /// Option001 to Option100 are three-state: true, false or null. A reader that treats null
        /// as false, or as true, chooses that meaning itself, because nothing here supplies a
        /// default.
        /// </summary>
        public bool? Option001 { get; set; }
        public bool? Option002 { get; set; }
        public bool? Option003 { get; set; }
        public bool? Option004 { get; set; }
        public bool? Option005 { get; set; }
        public bool? Option006 { get; set; }
        public bool? Option007 { get; set; }
        public bool? Option008 { get; set; }
        public bool? Option009 { get; set; }
        public bool? Option010 { get; set; }
        public bool? Option011 { get; set; }
        public bool? Option012 { get; set; }
        public bool? Option013 { get; set; }
        public bool? Option014 { get; set; }
        public bool? Option015 { get; set; }
        public bool? Option016 { get; set; }
        public bool? Option017 { get; set; }
        public bool? Option018 { get; set; }
        public bool? Option019 { get; set; }
        public bool? Option020 { get; set; }
        public bool? Option021 { get; set; }
        public bool? Option022 { get; set; }
        public bool? Option023 { get; set; }
        public bool? Option024 { get; set; }
        public bool? Option025 { get; set; }
        public bool? Option026 { get; set; }
        public bool? Option027 { get; set; }
        public bool? Option028 { get; set; }
        public bool? Option029 { get; set; }
        public bool? Option030 { get; set; }
        public bool? Option031 { get; set; }
        public bool? Option032 { get; set; }
        public bool? Option033 { get; set; }
        public bool? Option034 { get; set; }
        public bool? Option035 { get; set; }
        public bool? Option036 { get; set; }
        public bool? Option037 { get; set; }
        public bool? Option038 { get; set; }
        public bool? Option039 { get; set; }
        public bool? Option040 { get; set; }
        public bool? Option041 { get; set; }
        public bool? Option042 { get; set; }
        public bool? Option043 { get; set; }
        public bool? Option044 { get; set; }
        public bool? Option045 { get; set; }
        public bool? Option046 { get; set; }
        public bool? Option047 { get; set; }
        public bool? Option048 { get; set; }
        public bool? Option049 { get; set; }
        public bool? Option050 { get; set; }
        public bool? Option051 { get; set; }
        public bool? Option052 { get; set; }
        public bool? Option053 { get; set; }
        public bool? Option054 { get; set; }
        public bool? Option055 { get; set; }
        public bool? Option056 { get; set; }
        public bool? Option057 { get; set; }
        public bool? Option058 { get; set; }
        public bool? Option059 { get; set; }
        public bool? Option060 { get; set; }
        public bool? Option061 { get; set; }
        public bool? Option062 { get; set; }
        public bool? Option063 { get; set; }
        public bool? Option064 { get; set; }
        public bool? Option065 { get; set; }
        public bool? Option066 { get; set; }
        public bool? Option067 { get; set; }
        public bool? Option068 { get; set; }
        public bool? Option069 { get; set; }
        public bool? Option070 { get; set; }
        public bool? Option071 { get; set; }
        public bool? Option072 { get; set; }
        public bool? Option073 { get; set; }
        public bool? Option074 { get; set; }
        public bool? Option075 { get; set; }
        public bool? Option076 { get; set; }
        public bool? Option077 { get; set; }
        public bool? Option078 { get; set; }
        public bool? Option079 { get; set; }
        public bool? Option080 { get; set; }
        public bool? Option081 { get; set; }
        public bool? Option082 { get; set; }
        public bool? Option083 { get; set; }
        public bool? Option084 { get; set; }
        public bool? Option085 { get; set; }
        public bool? Option086 { get; set; }
        public bool? Option087 { get; set; }
        public bool? Option088 { get; set; }
        public bool? Option089 { get; set; }
        public bool? Option090 { get; set; }
        public bool? Option091 { get; set; }
        public bool? Option092 { get; set; }
        public bool? Option093 { get; set; }
        public bool? Option094 { get; set; }
        public bool? Option095 { get; set; }
        public bool? Option096 { get; set; }
        public bool? Option097 { get; set; }
        public bool? Option098 { get; set; }
        public bool? Option099 { get; set; }
        public bool? Option100 { get; set; }
        /// <summary>
        /// Setting1 to Setting6 are the only non-nullable numbers in the entity. They are always
        /// stored and read 0 on a new object.
        /// </summary>
        public short Setting1 { get; set; } 

        public short Setting2 { get; set; }
        public short Setting3 { get; set; }
        public short Setting4 { get; set; }
        public short Setting5 { get; set; }
        public short Setting6 { get; set; }
        /// <summary>
        /// OptionalSetting01 to OptionalSetting14 are nullable shorts. When set, each holds a value
        /// from -32768 to 32767; otherwise it is null.
        /// </summary>
        public short? OptionalSetting01 { get; set; }

        public short? OptionalSetting02 { get; set; }

        public short? OptionalSetting03 { get; set; }

        public short? OptionalSetting04 { get; set; }

        public short? OptionalSetting05 { get; set; }

        public short? OptionalSetting06 { get; set; }

        public short? OptionalSetting07 { get; set; }

        public short? OptionalSetting08 { get; set; }

        public short? OptionalSetting09 { get; set; }

        public short? OptionalSetting10 { get; set; }

        public short? OptionalSetting11 { get; set; }

        public short? OptionalSetting12 { get; set; }

        public short? OptionalSetting13 { get; set; }

        public short? OptionalSetting14 { get; set; }

        /// <summary>
        /// Count1 is a nullable int with no range check, like Count2 further down.
        /// </summary>
        public int? Count1 { get; set; }

        /// <summary>
        /// Option101 to Option103 are nullable booleans declared apart from the Option001 to
        /// Option100 run, with the same three-state meaning.
        /// </summary>
        public bool? Option101 { get; set; }

        public bool? Option102 { get; set; }

        /// <summary>
        /// Value11 and Value12 are further nullable doubles, separate from the Value01 to Value10
        /// run.
        /// </summary>
        public double? Value11 { get; set; }
        public double? Value12 { get; set; }

        public int? Count2 { get; set; }
        /// <summary>
        /// Text22 and Text23 carry no StringLength. Unlike the other text fields, their column
        /// length falls to the provider's default for strings.
        /// </summary>
        public string Text22 { get; set; }


        public string Text23 { get; set; }

        public bool? Option103 { get; set; }

        /// <summary>
        /// Notes is the longest capped field, at 2000 characters.
        /// </summary>
        [StringLength(2000)]
        public string Notes { get; set; }
    }
}
