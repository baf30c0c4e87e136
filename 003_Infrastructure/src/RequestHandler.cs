/*
 * Declares delegate types, most taking their target as an untyped object. They cover getters and
 * setters for string, numeric, bool, DateTime and nullable values, no-argument factories, and
 * accessors returning Entity Framework 6 configuration or change-tracking objects. None of them
 * holds state; each only fixes a call signature, so code holding one can call a typed member
 * without knowing the instance's static type. Many share the same signature under different
 * numbered names, yet each name is a distinct type, so a value of one cannot be assigned to
 * another without building a new delegate.
 */
using System;

/// <summary>
/// The return is double? rather than double, so a missing value arrives as null. Reading Value on a
/// null result throws InvalidOperationException, so callers must check HasValue first.
/// </summary>
internal delegate System.Nullable<double> NullableDoubleGetter1(object instance);
/// <summary>
/// A List is a reference type, so the signature allows null; callers iterating the result must
/// handle that case.
/// </summary>
internal delegate System.Collections.Generic.List<Controller.DTOs.BSDetail> BSDetailListGetter(object instance);
internal delegate string StringGetter1(object instance);
internal delegate void StringSetter1(object instance, string value);
internal delegate void DoubleSetter1(object instance, double value);
internal delegate string StringGetter2(object instance);
/// <summary>
/// Unlike the object-instance shapes, arg7 is passed by ref, so the callee can overwrite the
/// caller's variable. The caller must pass an assignable variable, not a property or a literal. The
/// delegate fits only methods that take exactly seven arguments.
/// </summary>
internal delegate TResult RefFunc7<T1, T2, T3, T4, T5, T6, T7, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, ref T7 arg7);
internal delegate void IntSetter1(object instance, int value);
internal delegate void NullableDateTimeSetter1(object instance, System.Nullable<System.DateTime> value);
internal delegate double DoubleGetter1(object instance);
internal delegate string StringGetter3(object instance);
internal delegate void BoolSetter1(object instance, bool value);
internal delegate void NullableIntSetter1(object instance, System.Nullable<int> value);
/// <summary>
/// Passing the array does not copy it, so the caller and the receiver start out sharing the same
/// bool elements.
/// </summary>
internal delegate void BoolArraySetter(object instance, bool[] value);
internal delegate void NullableShortSetter1(object instance, System.Nullable<short> value);
internal delegate System.Nullable<short> NullableShortGetter1(object instance);
internal delegate void IntSetter2(object instance, int value);
internal delegate void DateTimeSetter(object instance, System.DateTime value);
internal delegate System.DateTime DateTimeGetter1(object instance);
internal delegate void ShortSetter1(object instance, short value);
internal delegate void ShortSetter2(object instance, short value);
internal delegate System.Nullable<double> NullableDoubleGetter2(object instance);
internal delegate string StringGetter4(object instance);
internal delegate void StringSetter2(object instance, string value);
internal delegate string StringGetter5(object instance);
internal delegate void NullableShortSetter2(object instance, System.Nullable<short> value);
internal delegate bool BoolGetter1(object instance);
/// <summary>
/// Takes no instance and receives nothing from the caller; like the other parameterless factories
/// here, it only produces a value.
/// </summary>
internal delegate System.Diagnostics.Stopwatch StopwatchFactory();
internal delegate void IntSetter3(object instance, int value);
internal delegate void StringSetter3(object instance, string value);
internal delegate void BoolSetter2(object instance, bool value);
internal delegate string StringGetter6(object instance);
/// <summary>
/// Indexing the returned dictionary with a key it lacks throws KeyNotFoundException, while
/// TryGetValue avoids that.
/// </summary>
internal delegate System.Collections.Generic.Dictionary<int, string> IntStringMapGetter(object instance);
internal delegate string StringGetter7(object instance);
internal delegate void DoubleSetter2(object instance, double value);
internal delegate string StringGetter8(object instance);
/// <summary>
/// Because the TimeSpan is passed by ref, the callee can replace the caller's value; the int result
/// is separate from that update.
/// </summary>
internal delegate int TimeSpanRefFunc(ref System.TimeSpan value);
internal delegate void NullableShortSetter3(object instance, System.Nullable<short> value);
internal delegate int IntGetter1(object instance);
internal delegate void NullableBoolSetter1(object instance, System.Nullable<bool> value);
internal delegate void StringSetter4(object instance, string value);
internal delegate System.Nullable<double> NullableDoubleGetter3(object instance);
internal delegate void ShortSetter3(object instance, short value);
internal delegate int IntGetter2(object instance);
internal delegate bool BoolGetter2(object instance);
internal delegate string StringGetter9(object instance);
internal delegate void IntSetter4(object instance, int value);
internal delegate void StringSetter5(object instance, string value);
internal delegate void BoolSetter3(object instance, bool value);
internal delegate void DoubleSetter3(object instance, double value);
internal delegate void NullableDateTimeSetter2(object instance, System.Nullable<System.DateTime> value);
/// <summary>
/// Builds an InvalidCastException from the message but does not throw it, so the caller must throw
/// the returned object for it to have any effect.
/// </summary>
internal delegate System.InvalidCastException InvalidCastExceptionFactory(string message);
internal delegate void StringSetter6(object instance, string value);
internal delegate double DoubleGetter2(object instance);
internal delegate void DoubleSetter4(object instance, double value);
internal delegate System.Nullable<double> NullableDoubleGetter4(object instance);
internal delegate string StringGetter10(object instance);
internal delegate Controller.DTOs.AccountFreezeEntryDTO AccountFreezeEntryFactory();
internal delegate void IntSetter5(object instance, int value);
internal delegate bool BoolGetter3(object instance);
internal delegate void StringSetter7(object instance, string value);
internal delegate void StringSetter8(object instance, string value);
internal delegate string StringGetter11(object instance);
internal delegate string StringGetter12(object instance);
internal delegate void StringSetter9(object instance, string value);
internal delegate int IntGetter3(object instance);
internal delegate void NullableDoubleSetter1(object instance, System.Nullable<double> value);
internal delegate void NullableDoubleSetter2(object instance, System.Nullable<double> value);
internal delegate double DoubleGetter3(object instance);
internal delegate System.DateTime DateTimeGetter2(object instance);
internal delegate void IntSetter6(object instance, int value);
internal delegate void ShortSetter4(object instance, short value);
internal delegate string StringGetter13(object instance);
internal delegate string StringGetter14(object instance);
internal delegate string StringGetter15(object instance);
internal delegate int IntFunc1();
internal delegate bool BoolGetter4(object instance);
internal delegate void StringSetter10(object instance, string value);
/// <summary>
/// Maps one double to another; the signature lets NaN and the infinities pass through unchecked.
/// </summary>
internal delegate double DoubleTransform(double value);
internal delegate double DoubleGetter4(object instance);
internal delegate void IntSetter7(object instance, int value);
internal delegate string StringGetter16(object instance);
/// <summary>
/// A short holds -32768 to 32767, so a value widened to int must be cast back explicitly before it
/// goes to a short setter.
/// </summary>
internal delegate short ShortGetter1(object instance);
internal delegate void StringSetter11(object instance, string value);
internal delegate System.Nullable<double> NullableDoubleGetter5(object instance);
internal delegate string StringFunc();
internal delegate string StringGetter17(object instance);
internal delegate void IntSetter8(object instance, int value);
internal delegate void DoubleSetter5(object instance, double value);
internal delegate Domain.DTOs.AdditionalPrintingOptionsDto AdditionalPrintingOptionsFactory();
internal delegate string StringGetter18(object instance);
internal delegate System.Nullable<System.DateTime> NullableDateTimeGetter(object instance);
internal delegate System.Nullable<double> NullableDoubleGetter6(object instance);
/// <summary>
/// Returns a DbChangeTracker, which Entity Framework 6 exposes once per DbContext, for the object
/// passed in.
/// </summary>
internal delegate System.Data.Entity.Infrastructure.DbChangeTracker ChangeTrackerGetter(object instance);
internal delegate void NullableShortSetter4(object instance, System.Nullable<short> value);
internal delegate void StringSetter12(object instance, string value);
internal delegate void NullableShortSetter5(object instance, System.Nullable<short> value);
internal delegate System.Nullable<short> NullableShortGetter2(object instance);
/// <summary>
/// A bool? has three states, and a test such as value == true treats null the same as false.
/// </summary>
internal delegate System.Nullable<bool> NullableBoolGetter1(object instance);
internal delegate void StringSetter13(object instance, string value);
internal delegate void IntSetter9(object instance, int value);
internal delegate void NullableShortSetter6(object instance, System.Nullable<short> value);
/// <summary>
/// The index is passed along with the instance, and the delegate itself puts no range on it.
/// </summary>
internal delegate string IndexedStringGetter(object instance, int index);
internal delegate short ShortGetter2(object instance);
/// <summary>
/// The result is a PrimitivePropertyConfiguration, so further EF6 configuration calls can be
/// chained on it. The name is typed, but the argument is passed as a plain object.
/// </summary>
internal delegate System.Data.Entity.ModelConfiguration.Configuration.PrimitivePropertyConfiguration PrimitivePropertyConfigurator1(object instance, string name, object argument);
internal delegate void NullableIntSetter2(object instance, System.Nullable<int> value);
internal delegate System.Nullable<bool> NullableBoolGetter2(object instance);
internal delegate string StringGetter19(object instance);
internal delegate Controller.DTOs.VchGstSumDTO VchGstSumFactory();
internal delegate void DoubleSetter6(object instance, double value);
internal delegate int IntGetter4(object instance);
internal delegate double DoubleGetter5(object instance);
internal delegate System.Data.Entity.ModelConfiguration.Configuration.PrimitivePropertyConfiguration PrimitivePropertyConfigurator2(object instance);
internal delegate void IntSetter10(object instance, int value);
/// <summary>
/// Because the option is nullable, null can be passed as well as EF6's None, Identity and Computed
/// values.
/// </summary>
internal delegate System.Data.Entity.ModelConfiguration.Configuration.DateTimePropertyConfiguration DateTimePropertyConfigurator1(object instance, System.Nullable<System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption> option);
internal delegate void BoolSetter4(object instance, bool value);
internal delegate void NullableDateTimeSetter3(object instance, System.Nullable<System.DateTime> value);
internal delegate string StringGetter20(object instance);
internal delegate void ShortSetter5(object instance, short value);
internal delegate System.Nullable<short> NullableShortGetter3(object instance);
internal delegate void BoolSetter5(object instance, bool value);
internal delegate short ShortGetter3(object instance);
internal delegate string StringGetter21(object instance);
internal delegate int IntGetter5(object instance);
internal delegate double DoubleGetter6(object instance);
internal delegate void DoubleSetter7(object instance, double value);
internal delegate void DoubleSetter8(object instance, double value);
internal delegate bool BoolFunc();
internal delegate string StringGetter22(object instance);
internal delegate void NullableShortSetter7(object instance, System.Nullable<short> value);
internal delegate System.Nullable<bool> NullableBoolGetter3(object instance);
internal delegate void IntSetter11(object instance, int value);
internal delegate void StringSetter14(object instance, string value);
internal delegate double DoubleGetter7(object instance);
internal delegate System.Nullable<double> NullableDoubleGetter7(object instance);
internal delegate void NullableDoubleSetter3(object instance, System.Nullable<double> value);
internal delegate void BoolSetter6(object instance, bool value);
internal delegate int IntFunc2();
internal delegate System.Nullable<double> NullableDoubleGetter8(object instance);
internal delegate bool BoolGetter5(object instance);
internal delegate void StringSetter15(object instance, string value);
internal delegate System.Data.Entity.ModelConfiguration.Configuration.DateTimePropertyConfiguration DateTimePropertyConfigurator2(object instance);
internal delegate void NullableBoolSetter2(object instance, System.Nullable<bool> value);
/// <summary>
/// Returns object, so value-type results arrive boxed. Unboxing to any type other than the exact
/// boxed one, such as int to long, throws InvalidCastException.
/// </summary>
internal delegate object ObjectGetter(object instance);
internal delegate System.Data.Entity.ModelConfiguration.Configuration.DateTimePropertyConfiguration DateTimePropertyConfigurator3(object instance, string name, object argument);
internal delegate void IntSetter12(object instance, int value);
/// <summary>
/// Takes two int operands; int arithmetic in the bound method wraps on overflow unless it runs in a
/// checked context.
/// </summary>
internal delegate int IntBinaryFunc(int left, int right);
/// <summary>
/// This has the same signature as StringGetter1 through StringGetter22, but it is still a separate
/// type, so instances of those delegates cannot be used in its place.
/// </summary>
internal delegate string StringGetter23(object instance);
