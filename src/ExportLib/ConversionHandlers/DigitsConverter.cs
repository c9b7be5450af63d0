namespace ExportLib.ConversionHandlers {
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Globalization;

	public class DigitsConverter : IValueConverter {


		public bool CanConvert(object value, FieldInfo info) {

			// Separators and spaces are stripped before the digit check, so "1 000,5" passes but
			// "-5" does not.
			var strVal = value.ToString();
			strVal = strVal.Replace(".", string.Empty).Replace(",", string.Empty).Replace(" ", string.Empty);

			return strVal.All(char.IsDigit) ;
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {
		
			var fType = fieldInfo.FieldType;
			var str = value.ToString();

			// A comma becomes the decimal point and spaces vanish, so "1 000,5" becomes 1000.5.
			str = str.Replace(',', '.').Replace(" ", string.Empty);
			// The cloned culture forces '.' as the decimal separator whatever the device locale.
			CultureInfo usCulture = (CultureInfo) CultureInfo.CurrentCulture.Clone();
			usCulture.NumberFormat.CurrencyDecimalSeparator = ".";
			usCulture.NumberFormat.NumberDecimalSeparator = ".";

			fieldInfo.SetValue(targetObject, System.Convert.ChangeType(str, fType, usCulture));
		}

		/// <summary>
		/// This overload turns dots into commas and parses with the current culture.
		/// </summary>
		public void Convert(object value, PropertyInfo propertyInfo, object targetObject) {
		
			var fType = propertyInfo.PropertyType;

			var str = value.ToString();
			str = str.Replace('.', ',');
			propertyInfo.SetValue(targetObject, System.Convert.ChangeType(str, fType), null);
		}
	}
}
