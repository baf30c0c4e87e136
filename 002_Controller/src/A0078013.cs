/*
 * Declares a large set of delegate types plus two small types, with no method bodies and nothing
 * here creating or invoking any delegate. Most delegates take an object receiver first, followed
 * by the value to read or write, and many share one signature under different names. Others pass
 * struct values by ref, combine several ordinary parameters, or are parameterless factories.
 * LicenseData is a serializable record made only of public fields. CallProxies holds three private
 * integer constants.
 */
using System;

/// <summary>
/// The receiver comes first and is typed object, so the call site needs no cast; what the target
/// must really be is decided by whichever method is bound to the delegate.
/// </summary>
internal delegate void SetString1(object target, string value);
/// <summary>
/// After the leading object, the eight parameters follow the order of the longest
/// System.Type.InvokeMember overload: name, binding flags, binder, target, arguments, modifiers,
/// culture, then named parameter names.
/// </summary>
internal delegate object InvokeMember(object type, string name, System.Reflection.BindingFlags flags, System.Reflection.Binder binder, object target, object[] args, System.Reflection.ParameterModifier[] modifiers, System.Globalization.CultureInfo culture, string[] namedParameters);
/// <summary>
/// Nullable&lt;bool&gt; has three states (true, false and null), so a setter of this shape can also
/// clear the value, which a plain bool setter such as SetBool1 cannot express.
/// </summary>
internal delegate void SetNullableBool1(object target, System.Nullable<bool> value);
/// <summary>
/// Because result is ref rather than out, the caller must definitely assign it before calling, and
/// any value the callee writes to it is visible to the caller afterwards.
/// </summary>
internal delegate bool TryParseBool(string text, ref bool result);
/// <summary>
/// short spans -32768 to 32767; null is the one extra state that a plain short setter could not
/// pass.
/// </summary>
internal delegate void SetNullableShort1(object target, System.Nullable<short> value);
/// <summary>
/// A long holds 64 bits, so values past int's 2147483647 fit here without overflow.
/// </summary>
internal delegate void SetLong1(object target, long value);
internal delegate void SetBool1(object target, bool value);
/// <summary>
/// Returns a Task rather than finishing synchronously, so the caller decides whether to await it;
/// an exception in a Task that is never awaited or observed goes unnoticed at the call site.
/// </summary>
internal delegate System.Threading.Tasks.Task DelayTask(int milliseconds);
/// <summary>
/// Same signature as SetBool1, but C# treats delegate types as distinct even when their signatures
/// match. An instance of one cannot be assigned to a variable of the other without wrapping, so
/// these look-alike declarations cannot simply be merged.
/// </summary>
internal delegate void SetBool2(object target, bool value);
internal delegate void SetString2(object target, string value);
internal delegate bool GetBool1(object target);
internal delegate string GetString1(object target);
internal delegate string GetString2(object target);
/// <summary>
/// Test HasValue, or compare with null, before using the result, because reading Value on an empty
/// Nullable&lt;int&gt; throws InvalidOperationException.
/// </summary>
internal delegate System.Nullable<int> GetNullableInt1(object target);
internal delegate string GetString3(object target);
internal delegate void SetBool3(object target, bool value);
internal delegate void SetNullableShort2(object target, System.Nullable<short> value);
internal delegate void SetNullableShort3(object target, System.Nullable<short> value);
internal delegate bool GetBool2(object target);
internal delegate void SetBool4(object target, bool value);
internal delegate string GetString4(object target);
/// <summary>
/// Takes no receiver and simply maps one double to another; double arithmetic itself reports bad
/// input with NaN or infinity rather than by throwing.
/// </summary>
internal delegate double MathFunction(double value);
internal delegate void SetNullableBool2(object target, System.Nullable<bool> value);
internal delegate void StringAction1(string value);
/// <summary>
/// The List is a reference type, so after the call the caller and the target can hold the same list
/// object, and a change made through either one is then seen by both.
/// </summary>
internal delegate void SetEntryList(object target, System.Collections.Generic.List<Domain.DTOs.BDEntryDto> value);
internal delegate bool GetBool3(object target);
/// <summary>
/// The separator comes first and the sequence second, the same argument order as String.Join.
/// </summary>
internal delegate string JoinStrings(string separator, System.Collections.Generic.IEnumerable<string> values);
internal delegate void SetString3(object target, string value);
/// <summary>
/// This is a parameterless factory whose signature does not say whether each call returns a new
/// service or a shared one, so callers should not assume a fresh instance.
/// </summary>
internal delegate CrossCutting.API.Services.GWSApiService CreateGwsApiService();
internal delegate System.Net.Http.StringContent CreateStringContent(string content);
internal delegate string StringFactory1();
internal delegate bool GetBool4(object target);
internal delegate System.Nullable<short> GetNullableShort1(object target);
/// <summary>
/// System.Action cannot declare ref parameters, so this custom generic delegate is needed to pass
/// the ninth argument by reference; anything written to arg9 reaches the caller's variable.
/// </summary>
internal delegate void Action10WithRef<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(
					T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6,
					T7 arg7, T8 arg8, ref T9 arg9, T10 arg10);
internal delegate int GetInt1(object target);
internal delegate Domain.Users.UserPermissions.UserProfile GetUserProfile(object target);
/// <summary>
/// The IEnumerable&lt;string&gt; result may be a lazy sequence, so enumerating it twice can repeat
/// the work; materialize it once if it is read more than once.
/// </summary>
internal delegate System.Collections.Generic.IEnumerable<string> StringSequenceFunction(string value);
internal delegate void ObjectAction1(object target);
internal delegate int GetInt2(object target);
internal delegate System.Nullable<bool> GetNullableBool1(object target);
internal delegate int GetInt3(object target);
internal delegate System.Nullable<short> GetNullableShort2(object target);
internal delegate void SetString4(object target, string value);
internal delegate void SetNullableBool3(object target, System.Nullable<bool> value);
internal delegate void SetNullableShort4(object target, System.Nullable<short> value);
/// <summary>
/// Year, month and day arrive as three separate ints with no time part, so a DateTime built from
/// these three values alone falls at midnight.
/// </summary>
internal delegate System.DateTime CreateDate(int year, int month, int day);
internal delegate string GetString5(object target);
internal delegate void SetString5(object target, string value);
internal delegate bool GetBool5(object target);
internal delegate void SetInt1(object target, int value);
/// <summary>
/// The separators here are single characters given as a char array; SplitString2 takes a whole
/// string as its separator instead.
/// </summary>
internal delegate string[] SplitString1(object target, char[] separator);
internal delegate System.Nullable<short> GetNullableShort3(object target);
internal delegate System.Nullable<bool> GetNullableBool2(object target);
internal delegate System.Nullable<short> GetNullableShort4(object target);
internal delegate System.Xml.Linq.XElement GetElement(object target);
internal delegate bool GetBool6(object target);
/// <summary>
/// ManagementObjectCollection and the objects it holds are disposable, so dispose them after
/// enumerating.
/// </summary>
internal delegate System.Management.ManagementObjectCollection GetManagementObjects(object target);
/// <summary>
/// The array result can be empty, so check Length before indexing element 0.
/// </summary>
internal delegate System.Net.IPAddress[] GetAddresses(object target);
internal delegate void SetBool5(object target, bool value);
internal delegate void SetString6(object target, string value);
internal delegate System.Nullable<bool> GetNullableBool3(object target);
internal delegate bool GetBool7(object target);
internal delegate void SetNullableShort5(object target, System.Nullable<short> value);
internal delegate void SetBool6(object target, bool value);
internal delegate void ObjectAction2(object target);
internal delegate void SetNullableShort6(object target, System.Nullable<short> value);
internal delegate void SetString7(object target, string value);
internal delegate void SetBool7(object target, bool value);
/// <summary>
/// The last four parameters are ref, which no Action&lt;...&gt; type can declare; the callee may
/// read and overwrite each of them, and the caller sees every write.
/// </summary>
internal delegate void Action7WithRefs<T1, T2, T3, T4, T5, T6, T7>(
					T1 arg1, T2 arg2, T3 arg3, ref T4 arg4, ref T5 arg5,
					ref T6 arg6, ref T7 arg7);
internal delegate int GetInt4(object target);
/// <summary>
/// The awaitable is a struct passed by ref, so the awaiter is taken from the caller's own value
/// rather than from a copy.
/// </summary>
internal delegate System.Runtime.CompilerServices.ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetConfiguredAwaiter(ref System.Runtime.CompilerServices.ConfiguredTaskAwaitable awaitable);
/// <summary>
/// Process is a reference type, so a null result is possible; check for it before reading the
/// result's properties.
/// </summary>
internal delegate System.Diagnostics.Process StartProcess(System.Diagnostics.ProcessStartInfo startInfo);
internal delegate System.Nullable<double> GetNullableDouble1(object target);

/// <summary>
/// A plain holder of public fields with no logic. [Serializable] opts it into runtime
/// serialization, which stores fields by name, so renaming or retyping a field breaks reading any
/// data written earlier.
/// </summary>
[Serializable]
public class LicenseData
{
	/// <summary>
	/// An unassigned DateTime field holds DateTime.MinValue, so an unset date compares earlier than
	/// any real date.
	/// </summary>
	public DateTime MaxBuild;

	/// <summary>
	/// A null array and an empty array are different values here: null means no array at all, while
	/// a zero-length array is a real, non-null object.
	/// </summary>
	public byte[] UserData;

	public string UserName;

	/// <summary>
	/// Defaults to 0 when unassigned; this class does not fix a unit for it.
	/// </summary>
	public int RunningTime;

	public string EMail;

	/// <summary>
	/// DateTime comparison uses ticks and ignores Kind, so comparing this value with a DateTime of
	/// a different Kind can give a misleading order.
	/// </summary>
	public DateTime Expires;

	/// <summary>
	/// Under runtime serialization, this field's type must itself be serializable, or serializing a
	/// LicenseData throws.
	/// </summary>
	public H4946AAE State;
}
internal delegate void SetBool8(object target, bool value);
internal delegate bool GetBool8(object target);
internal delegate System.Nullable<bool> GetNullableBool4(object target);
internal delegate void SetNullableBool4(object target, System.Nullable<bool> value);
internal delegate bool GetBool9(object target);
/// <summary>
/// IDbCommand is the provider-neutral ADO.NET command interface, so the connection can come from
/// any provider; commands are disposable.
/// </summary>
internal delegate System.Data.IDbCommand CreateCommand(object connection);
internal delegate void SetString8(object target, string value);
internal delegate void SetString9(object target, string value);
/// <summary>
/// All three parameters are strings, so passing them in the wrong order still compiles; only the
/// caller can keep the positions right.
/// </summary>
internal delegate string StringFunction(string first, string second, string third);
internal delegate void ThreeStringAction(string first, string second, string third);
internal delegate void SetBool9(object target, bool value);
internal delegate System.DateTime GetDate1(object target);
internal delegate void SetBool10(object target, bool value);
internal delegate System.Drawing.Printing.PrinterSettings CreatePrinterSettings();
internal delegate void SetBool11(object target, bool value);
internal delegate void StringBoolAction(string text, bool flag);
internal delegate void StringAction2(string value);
internal delegate System.Nullable<double> GetNullableDouble2(object target);
internal delegate string GetString6(object target);
/// <summary>
/// A value outside -32768 to 32767 cannot be stored in the short result, so text such as "40000"
/// cannot come back through it.
/// </summary>
internal delegate bool TryParseShort(string text, ref short result);
internal delegate void SetString10(object target, string value);
internal delegate bool GetBool10(object target);
internal delegate int GetInt5(object target);
/// <summary>
/// Takes a Type and returns object, the same shape as Activator.CreateInstance(Type), so the caller
/// has to cast the result.
/// </summary>
internal delegate object CreateInstance(System.Type type);
internal delegate void SetString11(object target, string value);
internal delegate int GetInt6(object target);
/// <summary>
/// Receives a Stream rather than a path, so the stream's current position matters: a stream already
/// read to its end has nothing left to read.
/// </summary>
internal delegate NPOI.SS.UserModel.IWorkbook CreateWorkbook(System.IO.Stream stream);
internal delegate void SetBool12(object target, bool value);
internal delegate System.Nullable<bool> GetNullableBool5(object target);
internal delegate void SetNullableInt1(object target, System.Nullable<int> value);
internal delegate string GetString7(object target);
internal delegate void SetBool13(object target, bool value);
internal delegate string GetString8(object target);
/// <summary>
/// The non-generic IEnumerator yields object, so value-type items arrive boxed and need a cast;
/// Current is only meaningful after MoveNext has returned true.
/// </summary>
internal delegate System.Collections.IEnumerator GetEnumerator(object target);
internal delegate int GetInt7(object target);
/// <summary>
/// The StringComparison argument sets the case and culture rules; for example, Ordinal treats "A"
/// and "a" as different, while OrdinalIgnoreCase matches them.
/// </summary>
internal delegate int IndexOfString(object target, string value, System.StringComparison comparison);
internal delegate double GetDouble1(object target);
internal delegate int GetInt8(object target);
internal delegate string GetString9(object target);
internal delegate Domain.Entities.BarcodePrintFormatEntity GetBarcodePrintFormat();
internal delegate string GetString10(object target);
internal delegate void SetBool14(object target, bool value);
internal delegate void SetDate1(object target, System.DateTime value);
/// <summary>
/// The value is typed object, so value types are boxed on the way in, and it travels together with
/// a string name.
/// </summary>
internal delegate void SetNamedValue(object target, string name, object value);
internal delegate string GetString11(object target);
internal delegate bool GetBool11(object target);
internal delegate Domain.DTOs.PageLogoDataDto GetPageLogoData();
internal delegate void SetNullableShort7(object target, System.Nullable<short> value);
internal delegate void SetNullableBool5(object target, System.Nullable<bool> value);
/// <summary>
/// Returns Task&lt;HttpResponseMessage&gt;: the task must complete before the response can be read,
/// and the response itself is disposable.
/// </summary>
internal delegate System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> PostContent(object client, string uri, System.Net.Http.HttpContent content);
internal delegate System.Nullable<short> GetNullableShort5(object target);
internal delegate void SetString12(object target, string value);
internal delegate void SetBool15(object target, bool value);
internal delegate void ObjectAction3(object target);
internal delegate bool GetBool12(object target);
internal delegate void SetString13(object target, string value);
internal delegate Domain.Enums.EntityType GetEntityType1(object target);
internal delegate void SetNullableBool6(object target, System.Nullable<bool> value);
internal delegate System.Nullable<System.DateTime> GetNullableDate(object target);
internal delegate short GetShort1(object target);
internal delegate bool GetBool13(object target);
internal delegate string GetString12(object target);
internal delegate void SetString14(object target, string value);
internal delegate bool CheckString(object target, string value);
internal delegate void SetString15(object target, string value);
internal delegate void SetBool16(object target, bool value);
internal delegate void SetShort(object target, short value);
internal delegate System.Nullable<short> GetNullableShort6(object target);
/// <summary>
/// paramName comes before message, as in ArgumentNullException's own two-string constructor and the
/// reverse of ArgumentException's, so the two strings are easy to swap by mistake.
/// </summary>
internal delegate System.ArgumentNullException CreateArgumentNullException(string paramName, string message);
internal delegate bool TryParseDouble1(string text, ref double result);
internal delegate bool GetBool14(object target);
internal delegate string[] SplitString2(object target, string separator);
internal delegate System.Nullable<bool> GetNullableBool6(object target);
internal delegate void SetDouble1(object target, double value);
/// <summary>
/// The boundary string separates the form parts, so it must not appear inside any part's content.
/// </summary>
internal delegate System.Net.Http.MultipartFormDataContent CreateMultipartContent(string boundary);
internal delegate void SetString16(object target, string value);
/// <summary>
/// The MatchEvaluator runs once for each match, and the string it returns replaces that match in
/// the output.
/// </summary>
internal delegate string ReplaceMatches1(object regex, string input, System.Text.RegularExpressions.MatchEvaluator evaluator);
internal delegate double GetDouble2(object target);
internal delegate Newtonsoft.Json.Linq.JToken TokenAt(int index);
internal delegate bool GetBool15(object target);
internal delegate void SetBool17(object target, bool value);
internal delegate bool TryParseLong(string text, ref long result);
internal delegate void SetString17(object target, string value);
internal delegate bool GetBool16(object target);
internal delegate string GetString13(object target);
internal delegate bool GetBool17(object target);
internal delegate string GetString14(object target);
internal delegate void SetString18(object target, string value);
internal delegate System.InvalidOperationException CreateInvalidOperationException(string message);
internal delegate void SetDouble2(object target, double value);
internal delegate CrossCutting.API.DTOs.GWS.GWSRequestHeaderDTO CreateGwsRequestHeader();
internal delegate void SetNullableBool7(object target, System.Nullable<bool> value);
internal delegate string GetString15(object target);
internal delegate string GetString16(object target);
/// <summary>
/// Returning the StringBuilder lets further appends chain onto the result; arg fills the {0}
/// placeholder in format.
/// </summary>
internal delegate System.Text.StringBuilder AppendFormat(object builder, string format, object arg);
internal delegate int GetInt9(object target);
internal delegate double GetDouble3(object target);
/// <summary>
/// The NumberStyles and provider decide which text is accepted: "1,5" reads as one and a half under
/// a culture with a decimal comma, but differently or not at all under the invariant culture.
/// </summary>
internal delegate bool TryParseDouble2(string text, System.Globalization.NumberStyles styles, System.IFormatProvider provider, ref double result);

/// <summary>
/// Holds only the three private constants 0, 1 and 2. Being private, they are visible only inside
/// this class, and being const, they are compiled into each use as literals.
/// </summary>
internal static class CallProxies
{
	private const int ModeNone = 0;
	private const int ModeOne = 1;
	private const int ModeTwo = 2;
}
internal delegate System.Nullable<short> GetNullableShort7(object target);
/// <summary>
/// ParameterModifier is a struct, so it is passed by ref; this lets the initialization land in the
/// caller's variable instead of in a copy.
/// </summary>
internal delegate void InitParameterModifier(ref System.Reflection.ParameterModifier modifier, int parameterCount);
internal delegate void SetString19(object target, string value);
/// <summary>
/// By the INotifyPropertyChanged convention, a null or empty propertyName signals that every
/// property changed.
/// </summary>
internal delegate System.ComponentModel.PropertyChangedEventArgs CreatePropertyChangedArgs(string propertyName);
internal delegate string GetString17(object target);
/// <summary>
/// The double comes by ref, the form a struct receiver takes when it is passed as a parameter.
/// Format and provider then choose the text; for example, "F2" under the invariant culture turns
/// 3.14159 into "3.14".
/// </summary>
internal delegate string FormatDoubleWithProvider(ref double value, string format, System.IFormatProvider provider);
internal delegate void SetDouble3(object target, double value);
internal delegate void SetString20(object target, string value);
internal delegate bool GetBool18(object target);
internal delegate int GetInt10(object target);
internal delegate System.Collections.Generic.List<Domain.DTOs.BDEntryDto> GetEntryList(object target);
internal delegate void SetNullableBool8(object target, System.Nullable<bool> value);
internal delegate void SetBool18(object target, bool value);
internal delegate string GetString18(object target);
internal delegate NPOI.SS.UserModel.ICreationHelper GetCreationHelper(object workbook);
internal delegate short GetShort2(object target);
internal delegate void SetString21(object target, string value);
internal delegate void SetUserContext(Domain.Users.UserPermissions.UserContext context);
internal delegate void SetNullableShort8(object target, System.Nullable<short> value);
internal delegate string GetString19(object target);
internal delegate bool GetBool19(object target);
internal delegate void SetNullableBool9(object target, System.Nullable<bool> value);
internal delegate string FormatDate1(ref System.DateTime value);
internal delegate bool GetBool20(object target);
internal delegate void SetBool19(object target, bool value);
internal delegate string GetString20(object target);
/// <summary>
/// If the operation is decimal arithmetic, a result beyond about 7.9e28 throws OverflowException
/// rather than wrapping around.
/// </summary>
internal delegate decimal DecimalOperation1(decimal left, decimal right);
internal delegate System.Nullable<short> GetNullableShort8(object target);
internal delegate int GetDatePart(ref System.DateTime value);
/// <summary>
/// A string converts implicitly to XName, so a plain element name can be passed; each item in
/// content becomes a child node, an attribute or text.
/// </summary>
internal delegate System.Xml.Linq.XElement CreateElement(System.Xml.Linq.XName name, object[] content);
internal delegate System.Drawing.Printing.PrinterSettings.PrinterResolutionCollection GetPrinterResolutions(object settings);
internal delegate void SetBool20(object target, bool value);
internal delegate int TokenToInt(Newtonsoft.Json.Linq.JToken token);
/// <summary>
/// DateTime has no mutating public members, so the changed date is the return value, while ref only
/// carries the input in.
/// </summary>
internal delegate System.DateTime TransformDate(ref System.DateTime value);
internal delegate void SetNullableShort9(object target, System.Nullable<short> value);
internal delegate string FormatBool(ref bool value);
internal delegate void SetInt2(object target, int value);
internal delegate void SetInt3(object target, int value);
internal delegate System.Nullable<short> GetNullableShort9(object target);
internal delegate void SetBool21(object target, bool value);
internal delegate Domain.DTOs.ControlMasterForVchDto GetControlMaster(object target);
internal delegate Domain.Enums.EntityType GetEntityType2(object target);
internal delegate Domain.Enums.MasterControlType GetMasterControlType(object target);
/// <summary>
/// Matches the shape of Marshal.PtrToStructure(IntPtr, Type); a struct result comes back boxed as
/// object.
/// </summary>
internal delegate object PtrToStructure(System.IntPtr pointer, System.Type type);
internal delegate string FormatDouble(ref double value);
internal delegate bool GetBool21(object target);
/// <summary>
/// AsyncTaskMethodBuilder is a mutable struct that holds the Task it completes, so it is passed by
/// ref; reading Task from a copy would not observe the original builder.
/// </summary>
internal delegate System.Threading.Tasks.Task GetBuilderTask(ref System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder);
internal delegate string GetString21(object target);
/// <summary>
/// The offset is relative to origin: offset 0 with SeekOrigin.End moves to the end, and the long
/// returned is the new position measured from the start.
/// </summary>
internal delegate long SeekStream(object stream, long offset, System.IO.SeekOrigin origin);
/// <summary>
/// NameValueCollection allows several values per key, and its indexer returns them joined with
/// commas.
/// </summary>
internal delegate System.Collections.Specialized.NameValueCollection GetNameValues(object target);
internal delegate string StringFactory2();
internal delegate System.Nullable<int> TokenToNullableInt(Newtonsoft.Json.Linq.JToken token);
internal delegate void SetNullableInt2(object target, System.Nullable<int> value);
internal delegate void SetString22(object target, string value);
internal delegate string GetString22(object target);
internal delegate string GetString23(object target);
internal delegate void SetBool22(object target, bool value);
/// <summary>
/// Takes the WMI query text; both the searcher and the results it returns are disposable.
/// </summary>
internal delegate System.Management.ManagementObjectSearcher CreateSearcher(string query);
internal delegate System.TimeSpan TimeSpanFactory();
internal delegate void SetNullableShort10(object target, System.Nullable<short> value);
internal delegate void SetBool23(object target, bool value);
internal delegate string GetString24(object target);
internal delegate double GetDouble4(object target);
internal delegate int GetInt11(object target);
internal delegate System.DateTime GetDate2(object target);
internal delegate void SetString23(object target, string value);
internal delegate void SetString24(object target, string value);
internal delegate System.Collections.Generic.List<Domain.DTOs.BCControlDTO> GetControlList(object target);
internal delegate int GetInt12(object target);
internal delegate string GetString25(object target);
internal delegate string GetString26(object target);
/// <summary>
/// Shares its first six parameters with PrintPages, then puts a third bool before the text and adds
/// two ints and a copy title at the end, so argument positions differ from the seventh one on.
/// </summary>
internal delegate void PrintPagesWithCopies(Domain.Enums.PaperFormat paperFormat, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> lines, System.Collections.Generic.Dictionary<string, string> values, Domain.DTOs.PageSettingsDTO pageSettings, bool firstFlag, bool secondFlag, bool thirdFlag, string text, int firstNumber, int secondNumber, Domain.DTOs.CopyTitleDTO copyTitle);
internal delegate string GetString27(object target);
internal delegate int GetInt13(object target);
internal delegate void SetNullableShort11(object target, System.Nullable<short> value);
internal delegate decimal DecimalOperation2(decimal left, decimal right);
internal delegate void SetBool24(object target, bool value);
internal delegate bool CompareStrings(string first, string second);
internal delegate void SetString25(object target, string value);
internal delegate string GetString28(object target);
internal delegate object BinaryObjectFunction(object first, object second);
internal delegate void SetDate2(object target, System.DateTime value);
internal delegate System.Nullable<short> GetNullableShort10(object target);
internal delegate string[] SplitString3(object target, char[] separator);
internal delegate void SetString26(object target, string value);
internal delegate string GetString29(object target);
internal delegate string TransformString(string value);
internal delegate void SetString27(object target, string value);
internal delegate System.Text.RegularExpressions.Regex CreateRegex(string pattern);
internal delegate void SetNullableBool10(object target, System.Nullable<bool> value);
internal delegate void SetInt4(object target, int value);
internal delegate CrossCutting.API.Http.Classes.ApiClient CreateApiClient();
internal delegate void SetBool25(object target, bool value);
internal delegate void SetNullableBool11(object target, System.Nullable<bool> value);
internal delegate void SetBool26(object target, bool value);
internal delegate bool GetBool22(object target);
internal delegate string GetString30(object target);
internal delegate void SetString28(object target, string value);
internal delegate bool GetBool23(object target);
internal delegate string FormatDate2(ref System.DateTime value, string format, System.IFormatProvider provider);
internal delegate string GetString31(object target);
internal delegate void SetBool27(object target, bool value);
internal delegate bool GetBool24(object target);
internal delegate System.Nullable<int> GetNullableInt2(object target);
internal delegate bool GetBool25(object target);
internal delegate void SetNullableBool12(object target, System.Nullable<bool> value);
internal delegate System.Threading.Tasks.Task<byte[]> ReadBytesAsync(object target);
internal delegate bool GetBool26(object target);
internal delegate void SetBool28(object target, bool value);
internal delegate object GetObject(object target);
internal delegate bool GetBool27(object target);
internal delegate System.TimeSpan GetTimeSpan(object target);
internal delegate string GetString32(object target);
internal delegate bool GetBool28(object target);
internal delegate System.Threading.Tasks.Task<System.IO.Stream> ReadStreamAsync(object target);
internal delegate int GetInt14(object target);
internal delegate string GetString33(object target);
/// <summary>
/// trimChars lists single characters to remove from both ends of the string; occurrences in the
/// middle stay.
/// </summary>
internal delegate string TrimString(object target, char[] trimChars);
internal delegate System.Text.RegularExpressions.MatchCollection FindMatches(string input, string pattern);
internal delegate void SetString29(object target, string value);
internal delegate void SetString30(object target, string value);
/// <summary>
/// The encoding decides how bytes become characters; for example, the bytes 0xC3 0xA9 decode to one
/// character under UTF-8 but to two under Latin-1.
/// </summary>
internal delegate string DecodeBytes(object encoding, byte[] bytes);
internal delegate void SetString31(object target, string value);
internal delegate bool GetBool29(object target);
internal delegate bool GetBool30(object target);
internal delegate System.Nullable<short> GetNullableShort11(object target);
internal delegate Domain.Entities.ConfigEntity GetConfig();
internal delegate System.Nullable<bool> GetNullableBool7(object target);
internal delegate bool GetBool31(object target);
/// <summary>
/// The int amount is applied to the date passed by ref, and the result comes back as a new
/// DateTime.
/// </summary>
internal delegate System.DateTime AddToDate1(ref System.DateTime value, int amount);
internal delegate void SetString32(object target, string value);
internal delegate string GetString34(object target);
internal delegate int GetInt15(object target);
internal delegate short GetShort3(object target);
internal delegate int RangeFunction(object target, int first, int second);
internal delegate bool GetBool32(object target);
internal delegate string GetString35(object target);
internal delegate void StringAction3(string value);
internal delegate void SetBool29(object target, bool value);
internal delegate string GetString36(object target);
internal delegate void SetString33(object target, string value);
internal delegate bool GetBool33(object target);
internal delegate string GetString37(object target);
internal delegate void BoolAction(bool value);
internal delegate System.Text.Encoding GetEncoding();
internal delegate System.DateTime GetDate3(object target);
internal delegate string GetString38(object target);
internal delegate void SetString34(object target, string value);
internal delegate string FormatInt(ref int value, string format);
internal delegate void PrintPages(Domain.Enums.PaperFormat paperFormat, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> lines, System.Collections.Generic.Dictionary<string, string> values, Domain.DTOs.PageSettingsDTO pageSettings, bool firstFlag, bool secondFlag, string text);
internal delegate string StringFactory3();
internal delegate Domain.Entities.UserPreferencesEntity GetUserPreferences();
internal delegate void SetString35(object target, string value);
/// <summary>
/// Returns a Func&lt;bool&gt; instead of a bool, so the check is deferred: the returned delegate
/// can be evaluated later, and more than once.
/// </summary>
internal delegate System.Func<bool> CreateCondition(int value);
/// <summary>
/// ICell is an interface type, so a null cell is possible for a column index with nothing in it.
/// </summary>
internal delegate NPOI.SS.UserModel.ICell GetCell(object row, int column);
internal delegate void SetBool30(object target, bool value);
internal delegate void SetLong2(object target, long value);
internal delegate bool GetBool34(object target);
internal delegate string GetString39(object target);
internal delegate string GetString40(object target);
internal delegate int GetInt16(object target);
internal delegate void SetNullableBool13(object target, System.Nullable<bool> value);
internal delegate void SetString36(object target, string value);
/// <summary>
/// Produces the CallSiteBinder that a dynamic call site uses to resolve an operation at run time;
/// the flags, context Type and per-argument info describe the call.
/// </summary>
internal delegate System.Runtime.CompilerServices.CallSiteBinder CreateBinder(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags flags, System.Type context, System.Collections.Generic.IEnumerable<Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo> argumentInfo);
internal delegate void SetString37(object target, string value);
/// <summary>
/// The provider supplies culture rules such as the negative sign, so the same text can parse
/// differently under different cultures.
/// </summary>
internal delegate int ParseInt(string text, System.IFormatProvider provider);
internal delegate string ReplaceMatches2(object regex, string input, System.Text.RegularExpressions.MatchEvaluator evaluator, int count);
/// <summary>
/// HttpStatusCode is an enum, so a code with no named member still comes through; for example, 299
/// arrives as (HttpStatusCode)299.
/// </summary>
internal delegate System.Net.HttpStatusCode GetStatusCode(object response);
internal delegate int GetInt17(object target);
/// <summary>
/// Func&lt;...&gt; cannot declare ref parameters, so the sixth argument needs this custom delegate;
/// as with Func, TResult is the last type parameter.
/// </summary>
internal delegate TResult Func11WithRef<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>(
					T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, ref T6 arg6,
					T7 arg7, T8 arg8, T9 arg9, T10 arg10, T11 arg11);
/// <summary>
/// Like AddToDate1, but the amount is a double, so fractional steps such as 1.5 can be expressed.
/// </summary>
internal delegate System.DateTime AddToDate2(ref System.DateTime value, double amount);
internal delegate int GetInt18(object target);
/// <summary>
/// The string type cannot forbid null, so whether a null value is stored or rejected is up to the
/// bound method.
/// </summary>
internal delegate void SetString38(object target, string value);
