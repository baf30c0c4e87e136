/*
 * Declares delegate types for string inspection, splitting, searching, comparison, number
 * formatting and parsing, and StringBuilder appends, grouped by signature shape. A leading object
 * parameter carries the instance the operation applies to. Numbered families such as StringGetter1
 * to StringGetter17 and StringSetter1 to StringSetter8 repeat one signature under separate type
 * names. Because these are distinct types, a delegate created as one type must be stored and
 * invoked as that same type.
 */
using System;

namespace CrossCutting.Firma
{
    /// <summary>
    /// StringGetter1 to StringGetter17 each read one string from an instance passed as object.
    /// </summary>
    internal delegate string StringGetter1(object instance);
    internal delegate string StringGetter2(object instance);
    internal delegate string StringGetter3(object instance);
    internal delegate string StringGetter4(object instance);
    internal delegate string StringGetter5(object instance);
    internal delegate string StringGetter6(object instance);
    internal delegate string StringGetter7(object instance);
    internal delegate string StringGetter8(object instance);
    internal delegate string StringGetter9(object instance);
    internal delegate string StringGetter10(object instance);
    internal delegate string StringGetter11(object instance);
    internal delegate string StringGetter12(object instance);
    internal delegate string StringGetter13(object instance);
    internal delegate string StringGetter14(object instance);
    internal delegate string StringGetter15(object instance);
    internal delegate string StringGetter16(object instance);
    internal delegate string StringGetter17(object instance);
    /// <summary>
    /// A receiver plus a char array is the shape of String.Trim, TrimStart and TrimEnd with their
    /// receiver made the first argument.
    /// </summary>
    internal delegate string CharArrayStringFunc1(object instance, char[] characters);
    internal delegate string CharArrayStringFunc2(object instance, char[] characters);
    /// <summary>
    /// These have the parameter lists of the three- and four-argument String.Concat overloads,
    /// which treat a null argument as empty.
    /// </summary>
    internal delegate string ThreeStringCombiner(string first, string second, string third);
    internal delegate string FourStringCombiner(string first, string second, string third, string fourth);
    internal delegate string StringPairFunc(string first, string second);
    /// <summary>
    /// This is the parameter list of String.Format with three arguments. With Format, a placeholder
    /// outside {0} to {2} throws FormatException.
    /// </summary>
    internal delegate string StringFormatter(string format, object arg0, object arg1, object arg2);
    internal delegate string StringJoiner(string separator, System.Collections.Generic.IEnumerable<string> values);
    internal delegate string StringArrayConcat(string[] values);
    internal delegate string StringFromChars(char[] characters);
    internal delegate string StringTransform1(string value);
    internal delegate string StringTransform2(string value);
    internal delegate string[] StringArrayFromStrings(string first, string second);
    /// <summary>
    /// The two split shapes differ only by StringSplitOptions. For example, splitting "a,,b" on ','
    /// gives three entries, but with RemoveEmptyEntries it gives two.
    /// </summary>
    internal delegate string[] CharSplitter(object instance, char[] separators);
    internal delegate string[] SplitterWithOptions(object instance, char[] separators, StringSplitOptions options);
    /// <summary>
    /// With String.IndexOf(char, int), a start index equal to the length returns -1, and a larger
    /// start index throws ArgumentOutOfRangeException.
    /// </summary>
    internal delegate int CharIndexFinder(object instance, char value, int startIndex);
    internal delegate int StringIndexFinder(object instance, string value);
    internal delegate int StringInt32Func(string value, int number);
    /// <summary>
    /// With String.Substring, startIndex plus length must not exceed the length. For "abc", (1, 2)
    /// gives "bc", while (2, 2) throws.
    /// </summary>
    internal delegate string SubstringFromIndex(object instance, int startIndex);
    internal delegate string SubstringGetter1(object instance, int startIndex, int length);
    internal delegate string SubstringGetter2(object instance, int startIndex, int length);
    internal delegate string CharReplacer(object instance, char oldChar, char newChar);
    internal delegate char CharAtIndex(object instance, int index);
    internal delegate bool StringPairPredicate(string first, string second);
    /// <summary>
    /// The StringComparison argument decides between ordinal and culture comparison and whether
    /// case is ignored. For example, "A" and "a" are equal under OrdinalIgnoreCase but not under
    /// Ordinal.
    /// </summary>
    internal delegate bool StringEqualityCheck(string first, string second, StringComparison comparison);
    internal delegate bool StringComparisonPredicate(object instance, string value, StringComparison comparison);
    internal delegate bool StringPairInstancePredicate(object instance, string first, string second);
    internal delegate bool StringInstancePredicate(object instance, string value);
    internal delegate bool CharPredicate(char value);
    internal delegate bool StringPredicate1(string value);
    internal delegate bool StringPredicate2(string value);
    internal delegate bool StringPredicate3(string value);
    internal delegate void StringPairAction(string first, string second);
    internal delegate void CharAction(object instance, char value);
    internal delegate void StringInt32Action(object instance, string value, int number);
    /// <summary>
    /// The int is passed by ref because an instance method of a value type receives its receiver by
    /// reference when that receiver is passed explicitly.
    /// </summary>
    internal delegate string Int32Formatter(ref int value);
    /// <summary>
    /// Double and decimal are passed by ref for the same value-type receiver reason as
    /// Int32Formatter. The format string and provider follow the receiver.
    /// </summary>
    internal delegate string DoubleFormatter(ref double value, string format, IFormatProvider provider);
    internal delegate string DecimalFormatter(ref decimal value, string format);
    /// <summary>
    /// The bool return and the ref result mirror double.TryParse, where the target writes the
    /// parsed number into the caller's variable.
    /// </summary>
    internal delegate bool DoubleParser(string text, System.Globalization.NumberStyles styles, IFormatProvider provider, ref double result);
    internal delegate bool SimpleDoubleParser(string text, ref double result);
    /// <summary>
    /// StringBuilder.Append returns the same builder it was called on, which lets appends be
    /// chained.
    /// </summary>
    internal delegate System.Text.StringBuilder StringBuilderFactory();
    internal delegate System.Text.StringBuilder StringBuilderFunc(object builder);
    internal delegate System.Text.StringBuilder CharAppender(object builder, char value);
    internal delegate System.Text.StringBuilder StringAppender(object builder, string value);
    /// <summary>
    /// StringSetter1 to StringSetter8 each write one string onto an instance passed as object.
    /// </summary>
    internal delegate void StringSetter1(object instance, string value);
    internal delegate void StringSetter2(object instance, string value);
    internal delegate void StringSetter3(object instance, string value);
    internal delegate void StringSetter4(object instance, string value);
    internal delegate void StringSetter5(object instance, string value);
    internal delegate void StringSetter6(object instance, string value);
    internal delegate void StringSetter7(object instance, string value);
    internal delegate void StringSetter8(object instance, string value);
}
