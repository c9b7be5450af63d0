namespace ExportLib.ConversionHandlers {
	using System.Reflection;

	/// <summary>
	/// Turns a raw spreadsheet cell value into the value of one field of a def object.
	/// </summary>
	public interface IValueConverter {

		bool CanConvert(object value, FieldInfo info);

		void Convert(object value, FieldInfo fieldInfo, object targetObject);
	}
}
