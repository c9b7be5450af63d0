/*
 * Converts a bracketed, semicolon-separated string such as "[1;2;3]" into an array field. It
 * creates an array of the field's element type and fills each slot by running the inner composite
 * converter on a one-field proxy object.
 */
namespace ExportLib.ConversionHandlers {
	using System;
	using System.Reflection;

	public class ArrayConverter : IValueConverter {

		private IValueConverter _composite;

		public ArrayConverter(params IValueConverter[] converters) {
			_composite = new CompositeConverter(converters);
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {

			// The value must be a string; exactly "[]" gives an empty array, not an array with one
			// empty element.
			var pureString = (string)value;
            var emptyArray = pureString == "[]";
            // Example: "[1;2]" loses every bracket and splits into "1" and "2"; elements are not
            // trimmed, so "[1; 2]" yields " 2".
            var strArray = emptyArray
                ? Array.Empty<string>()
                : value.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(';');
			
			var elemType = fieldInfo.FieldType.GetElementType();
			
			var targetArray = Array.CreateInstance(elemType, strArray.Length);
			
			for(int i = 0; i < strArray.Length; i++) {

				// The proxy field has the element type, so each element converts as a field of it.
				var proxy = Activator.CreateInstance(typeof(ArrElementProxy<>).MakeGenericType(elemType));
				var targetField = proxy.GetType().GetField("obj");

                var curValueStr = strArray[i];
                _composite.Convert(curValueStr, targetField, proxy);

				// The converted element is read back from the proxy field and stored in slot i.
				targetArray.SetValue(targetField.GetValue(proxy), i);
			}

			fieldInfo.SetValue(targetObject, targetArray);
		}

		public bool CanConvert(object value, FieldInfo info) {
			// Both brackets must appear somewhere in the text, not necessarily at its ends.
			return value.ToString().Contains("[") && value.ToString().Contains("]");
		}

		internal class ArrElementProxy<T> {
			public T obj;
		}
	}
}
