namespace ExportLib.ConversionHandlers {
	using System;
	using System.Reflection;

	public class DefaultTypeConverter : IValueConverter {

		public bool CanConvert(object value, FieldInfo info) {
			return !value.ToString().Contains("[") && !value.ToString().Contains("]");
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {

			var fType = fieldInfo.FieldType;

			// Nullable fields take null directly. Other values go through ChangeType to the
			// underlying type, with the current culture.
			var isNullable = fType.IsGenericType && fType.GetGenericTypeDefinition() == typeof(Nullable<>);
			if (isNullable && value == null) {
				fieldInfo.SetValue(targetObject, null);
				return;
			}

			fieldInfo.SetValue(targetObject, System.Convert.ChangeType(value, Nullable.GetUnderlyingType(fType) ?? fType));
		}
	}
}
