/*
 * Converts text such as "{a:1;b:2}" into a Dictionary field. It creates an instance of the field's
 * dictionary type and converts each key and value through the inner composite converter, using a
 * proxy whose fields carry the dictionary's generic argument types.
 */
namespace ExportLib.ConversionHandlers {
	using System;
	using System.Collections;
	using System.Reflection;

	public class DictionaryConverter : IValueConverter {


		private readonly IValueConverter _composite;

		public DictionaryConverter(params IValueConverter[] converters) {
			_composite = new CompositeConverter(converters);
		}

		public bool CanConvert(object value, FieldInfo info) {
			var strVal = value.ToString();
			// Only a field of a constructed Dictionary<,> type qualifies, and the text needs
			// braces and a colon somewhere in it.
			var isDict = info.FieldType.IsGenericType && info.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>);
			return strVal.Contains("{") && strVal.Contains("}") && strVal.Contains(":") && isDict;
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {
			
			var fType = fieldInfo.FieldType;

			var dict = (IDictionary)Activator.CreateInstance(fType);

			var valStr = value.ToString();
			// Example: "{a:1; b:2}" becomes "a:1; b:2", splits on ';' into two pairs, and each
			// pair splits on ':' with both sides trimmed to "a", "1" and "b", "2".
			valStr = valStr.Replace("{", string.Empty).Replace("}", string.Empty);
			var pairs = valStr.Split(';');

			foreach (var pair in pairs) {
				// A pair without a colon makes kvPair[1] throw IndexOutOfRangeException, and any
				// text after a second colon is dropped.
				var kvPair = pair.Split(':');
				var keyStr = kvPair[0].Trim();
				var valueStr = kvPair[1].Trim();

				// The proxy fields have the key and value types, so each converts as a field of its type.
				var proxy = Activator.CreateInstance(typeof(KeyValuePairProxy<,>).MakeGenericType(fType.GetGenericArguments()));
				_composite.Convert(keyStr, proxy.GetType().GetField("key"), proxy);
				_composite.Convert(valueStr, proxy.GetType().GetField("value"), proxy);
				var key = proxy.GetType().GetField("key").GetValue(proxy);

				// A duplicate key throws.
				if(dict.Contains(key)) {
					throw new Exception("already contains key:" + key);
				}

				dict.Add(key, proxy.GetType().GetField("value").GetValue(proxy));

			}

			// The field receives a new dictionary, so any earlier contents are replaced, not
			// merged.
			fieldInfo.SetValue(targetObject, dict);
		}

		private sealed class KeyValuePairProxy<TKey, TValue> {

			public TKey key;

			public TValue value;
		}
	}
}
