/*
 * Declares delegate types for reading and writing int, bool, double and long values, plus numeric
 * helper operations, parameterless actions and object factories. Getters take the instance to read
 * from. Setters take the instance followed by the new value. The numbered families repeat one
 * signature under separate names.
 */
using System;

namespace CrossCutting.Firma
{
    /// <summary>
    /// Int32Getter1 to Int32Getter20 share one signature. Because each is its own type, an
    /// Int32Getter3 cannot be passed where an Int32Getter4 is expected without an explicit
    /// conversion.
    /// </summary>
    internal delegate int Int32Getter1(object instance);
    internal delegate int Int32Getter2(object instance);
    internal delegate int Int32Getter3(object instance);
    internal delegate int Int32Getter4(object instance);
    internal delegate int Int32Getter5(object instance);
    internal delegate int Int32Getter6(object instance);
    internal delegate int Int32Getter7(object instance);
    internal delegate int Int32Getter8(object instance);
    internal delegate int Int32Getter9(object instance);
    internal delegate int Int32Getter10(object instance);
    internal delegate int Int32Getter11(object instance);
    internal delegate int Int32Getter12(object instance);
    internal delegate int Int32Getter13(object instance);
    internal delegate int Int32Getter14(object instance);
    internal delegate int Int32Getter15(object instance);
    internal delegate int Int32Getter16(object instance);
    internal delegate int Int32Getter17(object instance);
    internal delegate int Int32Getter18(object instance);
    internal delegate int Int32Getter19(object instance);
    internal delegate int Int32Getter20(object instance);

    /// <summary>
    /// BooleanGetter1 to BooleanGetter11 read a bool from the instance. The setter family below
    /// takes the instance first and the value second.
    /// </summary>
    internal delegate bool BooleanGetter1(object instance);
    internal delegate bool BooleanGetter2(object instance);
    internal delegate bool BooleanGetter3(object instance);
    internal delegate bool BooleanGetter4(object instance);
    internal delegate bool BooleanGetter5(object instance);
    internal delegate bool BooleanGetter6(object instance);
    internal delegate bool BooleanGetter7(object instance);
    internal delegate bool BooleanGetter8(object instance);
    internal delegate bool BooleanGetter9(object instance);
    internal delegate bool BooleanGetter10(object instance);
    internal delegate bool BooleanGetter11(object instance);

    internal delegate void BooleanSetter1(object instance, bool value);
    internal delegate void BooleanSetter2(object instance, bool value);
    internal delegate void BooleanSetter3(object instance, bool value);
    internal delegate void BooleanSetter4(object instance, bool value);
    internal delegate void BooleanSetter5(object instance, bool value);
    internal delegate void BooleanSetter6(object instance, bool value);
    internal delegate void BooleanSetter7(object instance, bool value);
    internal delegate void BooleanSetter8(object instance, bool value);
    internal delegate void BooleanSetter9(object instance, bool value);
    internal delegate void BooleanSetter10(object instance, bool value);

    /// <summary>
    /// DoubleSetter1 to DoubleSetter5 and the DoubleGetter family after them split double access
    /// into write and read delegates over an object receiver.
    /// </summary>
    internal delegate void DoubleSetter1(object instance, double value);
    internal delegate void DoubleSetter2(object instance, double value);
    internal delegate void DoubleSetter3(object instance, double value);
    internal delegate void DoubleSetter4(object instance, double value);
    internal delegate void DoubleSetter5(object instance, double value);

    internal delegate double DoubleGetter1(object instance);
    internal delegate double DoubleGetter2(object instance);
    internal delegate double DoubleGetter3(object instance);
    internal delegate double DoubleGetter4(object instance);
    internal delegate double DoubleGetter5(object instance);
    internal delegate double DoubleGetter6(object instance);

    /// <summary>
    /// Int32Setter1 to Int32Setter3 write an int onto the instance. They pair with the Int32Getter
    /// family only by shape, not by type.
    /// </summary>
    internal delegate void Int32Setter1(object instance, int value);
    internal delegate void Int32Setter2(object instance, int value);
    internal delegate void Int32Setter3(object instance, int value);

    /// <summary>
    /// ObjectAction1 to ObjectAction6 take only the instance and return nothing, the shape of a
    /// parameterless void instance method.
    /// </summary>
    internal delegate void ObjectAction1(object instance);
    internal delegate void ObjectAction2(object instance);
    internal delegate void ObjectAction3(object instance);
    internal delegate void ObjectAction4(object instance);
    internal delegate void ObjectAction5(object instance);
    internal delegate void ObjectAction6(object instance);

    /// <summary>
    /// DoublePairAction and SinglePairAction differ only in precision. A double narrowed to float
    /// keeps about seven significant digits, so 0.1 becomes roughly 0.100000001.
    /// </summary>
    internal delegate void DoublePairAction(object instance, double first, double second);
    internal delegate void SinglePairAction(object instance, float first, float second);
    /// <summary>
    /// These are two-argument and one-argument numeric shapes in double and float, with no receiver
    /// parameter.
    /// </summary>
    internal delegate double DoubleBinaryFunc1(double first, double second);
    internal delegate double DoubleBinaryFunc2(double first, double second);
    internal delegate float SingleUnaryFunc1(float value);
    internal delegate float SingleUnaryFunc2(float value);
    internal delegate double DoubleUnaryFunc1(double value);
    internal delegate double DoubleUnaryFunc2(double value);
    /// <summary>
    /// The int argument is an index into a float sequence held by the instance.
    /// </summary>
    internal delegate float SingleByIndexGetter(object instance, int index);
    internal delegate bool Int32PairPredicate(object instance, int first, int second);
    internal delegate bool Int32Predicate(object instance, int value);
    /// <summary>
    /// Decimal to double can lose exactness. For example, 0.1m is exact as a decimal but becomes
    /// the nearest binary double.
    /// </summary>
    internal delegate double DecimalToDouble(decimal value);
    internal delegate decimal DecimalUnaryFunc(decimal value);
    internal delegate int Int32BinaryFunc(int first, int second);
    /// <summary>
    /// Int64Getter is the only delegate here that returns a long.
    /// </summary>
    internal delegate long Int64Getter(object instance);
    /// <summary>
    /// ObjectFactory1 and ObjectFactory2 take no arguments and return object, so callers must cast
    /// the result.
    /// </summary>
    internal delegate object ObjectFactory1();
    internal delegate object ObjectFactory2();
    internal delegate object ObjectFromString(string value);
    /// <summary>
    /// DateTime comparison operators compare Ticks only and ignore Kind. A UTC value and a local
    /// value with equal ticks therefore compare equal.
    /// </summary>
    internal delegate bool DateComparer(DateTime first, DateTime second);
}
