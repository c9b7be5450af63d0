/*
 * Reflection helpers that read the first matching attribute on a type or field and clamp values
 * into the bounds of a Range attribute. RangeIfNumeric parses the value as a float and passes it
 * to Range, which reads Min and Max through GetFieldAttributeValue and hands them to Clamp.
 */
namespace ExportLib {

	using System;
	using System.Reflection;
	using System.Linq;
	using System.Globalization;


	/// <summary>
	/// Extension methods for check and get defs attributes 
	/// </summary>
	public static class AttributeExtensions {

		public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector)
			where TAttribute : Attribute {
			// With no matching attribute, att is null, so the selector is not called and the
			// default of TValue (null, 0 or false) is returned.
			var att = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
			if (att != null) {
				return valueSelector(att);
			}
			return default(TValue);
		}


		public static TValue GetFieldAttributeValue<TAttribute, TValue>(this FieldInfo fieldInfo, Func<TAttribute, TValue> valueSelector)
			where TAttribute : Attribute {
			var att = fieldInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
			if (att != null) {
				return valueSelector(att);
			}
			return default(TValue);
		}

		public static bool CanRangeFieldByAttribute(this FieldInfo fieldInfo) {
			return Attribute.IsDefined(fieldInfo, typeof(Range));
		}

		/// <summary>
		/// Return value clamped into min and max of Range-Attribute, only float fields are supported
		/// </summary>
		public static object RangeIfNumeric(this object value, FieldInfo fieldInfo) {
			TypeCode typeCode = Type.GetTypeCode(fieldInfo.FieldType);
			// Only float fields pass this check; any other type code, such as Double or Int32,
			// throws NotImplementedException.
			if (typeCode != System.TypeCode.Single) {
				throw new NotImplementedException("Range attribute not implemented for this type code : " + typeCode);
			} else {
				// The invariant culture makes "2.5" parse as 2.5f even when the current culture
				// uses a comma as the decimal separator.
				var val = float.Parse(value.ToString(), CultureInfo.InvariantCulture.NumberFormat);
				return val.Range(fieldInfo);
			}
		}

		public static T Range <T>(this T value, FieldInfo fieldInfo) where T : IComparable<T> {
			// The boxed bounds are unboxed straight to T, so the field needs a Range attribute
			// whose Min and Max hold exactly T; for a float field, Range(0f, 1f) works but
			// Range(0, 1) fails the cast.
			var min = (T) fieldInfo.GetFieldAttributeValue<Range, object>(atr => atr.Min);
			var max = (T) fieldInfo.GetFieldAttributeValue<Range, object>(atr => atr.Max);
			return value.Clamp(min, max);
		}

		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T> {
			// Example: Clamp(5, 0, 3) gives 3, Clamp(-1, 0, 3) gives 0, and a value equal to a
			// bound is returned unchanged.
			if (val.CompareTo(min) < 0) return min;
			else if (val.CompareTo(max) > 0) return max;
			else return val;
		}

	}
}
