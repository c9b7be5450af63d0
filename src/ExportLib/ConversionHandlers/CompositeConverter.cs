/*
 * Chains converters in the order given: CanConvert is true if any of them accepts, and Convert
 * hands off to the first one that accepts, so the order sets priority.
 */
namespace ExportLib.ConversionHandlers {
	using System.Collections.Generic;
	using System.Reflection;

	public class CompositeConverter : IValueConverter {

		private readonly IEnumerable<IValueConverter> _converters;

		public CompositeConverter() {
			
		}

		public CompositeConverter(params IValueConverter[] converters) {
			_converters = converters;
		}

		public bool CanConvert(object value, FieldInfo info) {

			foreach(var converter in _converters) {
				if(converter.CanConvert(value, info)) {
					return true;
				}
			}
			return false;
		
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {

			foreach(var converter in _converters) {
				if(converter.CanConvert(value, fieldInfo)) {
					converter.Convert(value, fieldInfo, targetObject);
					// When no converter accepts, the field is left unchanged and no exception is
					// raised.
					return;
				}
			}
		}
	}
}
