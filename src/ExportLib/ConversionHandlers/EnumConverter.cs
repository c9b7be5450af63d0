/*
 * Sets any enum field by parsing the value's text as a member name or number with Enum.Parse,
 * which is case-sensitive and throws on unknown names.
 */
namespace ExportLib.ConversionHandlers {
	using System;
	using System.Reflection;

	public class EnumConverter : IValueConverter {

		public EnumConverter() {
		
		}

		public bool CanConvert(object value, FieldInfo info) {
			return info.FieldType.IsEnum;
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {

			var fType = fieldInfo.FieldType;

			var enumVal = Enum.Parse(fType, value.ToString());

			fieldInfo.SetValue(targetObject, enumVal);

		}
	}
}
