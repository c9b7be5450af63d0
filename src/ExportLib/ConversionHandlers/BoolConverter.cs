/*
 * Sets a bool field from text holding an integer: 1 gives true and any other integer gives false.
 */
namespace ExportLib.ConversionHandlers {
	using System;
	using System.Reflection;

	public class BoolConverter : IValueConverter {

		public bool CanConvert(object value, FieldInfo info) {
			return info.FieldType == typeof(bool);
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {
		
			if(value == null) {
				throw new NullReferenceException("Bool type can't be null for field " + fieldInfo.Name);
			}

			var boolStr = value.ToString();
			// Non-numeric text such as "true" makes int.Parse throw FormatException.
			var intVal = int.Parse(boolStr);
			var toBool = intVal == 1 ? true : false;

			fieldInfo.SetValue(targetObject, toBool);
		}
	}
}
