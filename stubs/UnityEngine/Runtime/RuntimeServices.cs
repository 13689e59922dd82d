// Stands in for Boo.Lang.Runtime.RuntimeServices of the UnityScript/Boo runtime that ships with Unity:
// the dynamic operators that UnityScript compiled to C# calls (string +, ==, casts, unboxing).
using System;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// string + anything: concatenation, null counting as "", numbers written invariantly.
		public static string op_Addition(string lhs, string rhs) => lhs + rhs;
		public static string op_Addition(string lhs, object rhs) => lhs + Text(rhs);
		public static string op_Addition(object lhs, string rhs) => Text(lhs) + rhs;

		// ==: same reference or both null; a user-defined == of either side (a destroyed engine object equals null);
		// numbers (and enums) of any boxed type by value; otherwise Equals (strings by value).
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			MethodInfo op = FindOperator("op_Equality", lhs, rhs, typeof(bool));
			if (op != null) return (bool)op.Invoke(null, new[] { lhs, rhs });
			if (lhs == null || rhs == null) return false;
			if (IsNumber(lhs) && IsNumber(rhs))
				return IsInteger(lhs) && IsInteger(rhs)
					? Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) == Convert.ToDecimal(rhs, CultureInfo.InvariantCulture)
					: Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return lhs.Equals(rhs);
		}

		// A cast of an untyped value: null and values already of the type pass; numbers convert;
		// a user-defined implicit or explicit conversion is applied; anything else is returned as it is
		// (the caller's own cast then fails as it would in the original).
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			Type target = Nullable.GetUnderlyingType(toType) ?? toType;
			if (IsNumber(value) && (target.IsPrimitive || target.IsEnum || target == typeof(decimal)))
				return target.IsEnum
					? Enum.ToObject(target, value)
					: Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			MethodInfo conversion = FindConversion("op_Implicit", value, toType) ?? FindConversion("op_Explicit", value, toType);
			return conversion != null ? conversion.Invoke(null, new[] { value }) : value;
		}

		public static int UnboxInt32(object value) => value is int i ? i : Convert.ToInt32(value, CultureInfo.InvariantCulture);

		public static float UnboxSingle(object value) => value is float f ? f : Convert.ToSingle(value, CultureInfo.InvariantCulture);

		static string Text(object value) => value is IFormattable formattable
			? formattable.ToString(null, CultureInfo.InvariantCulture)
			: value?.ToString();

		static bool IsInteger(object value) => value is sbyte or byte or short or ushort or int or uint or long or ulong or char || value is Enum;

		static bool IsNumber(object value) => IsInteger(value) || value is float or double or decimal;

		// A public static binary operator declared by the type of either operand that takes both (null fits any reference).
		static MethodInfo FindOperator(string name, object lhs, object rhs, Type returns)
		{
			foreach (object side in new[] { lhs, rhs })
			{
				if (side == null) continue;
				foreach (MethodInfo method in side.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
				{
					if (method.Name != name || method.ReturnType != returns) continue;
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 2 && Fits(parameters[0].ParameterType, lhs) && Fits(parameters[1].ParameterType, rhs))
						return method;
				}
			}
			return null;
		}

		static MethodInfo FindConversion(string name, object value, Type toType)
		{
			foreach (Type owner in new[] { value.GetType(), toType })
				foreach (MethodInfo method in owner.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
					if (method.Name == name && toType.IsAssignableFrom(method.ReturnType)
						&& method.GetParameters() is { Length: 1 } parameters && Fits(parameters[0].ParameterType, value))
						return method;
			return null;
		}

		static bool Fits(Type parameterType, object argument) =>
			argument == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(argument);
	}
}
