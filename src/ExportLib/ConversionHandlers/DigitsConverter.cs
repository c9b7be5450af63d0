/*
 * Accepts values whose text is only digits once dots, commas and spaces are removed. It parses
 * them into numeric fields or properties with ChangeType, treating a comma and a dot alike as the
 * decimal point.
 */
namespace ExportLib.ConversionHandlers {
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Globalization;

	public class DigitsConverter : IValueConverter {


		public bool CanConvert(object value, FieldInfo info) {

			var strVal = value.ToString();
			strVal = strVal.Replace(".", string.Empty).Replace(",", string.Empty).Replace(" ", string.Empty);

			// Empty text passes because All is true over no characters, while a minus sign or an
			// exponent fails the check.
			return strVal.All(char.IsDigit) ;
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {
			fieldInfo.SetValue(targetObject, Parse(value, fieldInfo.FieldType));
		}

		private static object Parse(object value, Type fType) {
			var str = value.ToString();

			// Example: "1 234,5" becomes "1234.5" and parses to 1234.5, but "1,234.5" becomes
			// "1.234.5" and fails to parse.
			str = str.Replace(',', '.').Replace(" ", string.Empty);
			// The clone keeps the current culture's other settings and forces '.' as the decimal
			// separator without altering the shared culture.
			CultureInfo usCulture = (CultureInfo) CultureInfo.CurrentCulture.Clone();
			usCulture.NumberFormat.CurrencyDecimalSeparator = ".";
			usCulture.NumberFormat.NumberDecimalSeparator = ".";

			// A nullable type parses as its underlying type.
			return System.Convert.ChangeType(str, Nullable.GetUnderlyingType(fType) ?? fType, usCulture);
		}

		/// <summary>
		/// This overload parses as the field overload does.
		/// </summary>
		public void Convert(object value, PropertyInfo propertyInfo, object targetObject) {
			propertyInfo.SetValue(targetObject, Parse(value, propertyInfo.PropertyType), null);
		}
	}
}
