namespace ExportLib.ConversionHandlers {
	using System;
	using System.Collections;
	using System.Reflection;

	public class DictionaryConverter : IValueConverter {


		private readonly IValueConverter _composite;

		public DictionaryConverter(params IValueConverter[] converters) {
			_composite = new CompositeConverter(converters);
		}

		/// <summary>
		/// Requires a Dictionary&lt;,&gt; field and braces and a colon in the text.
		/// </summary>
		public bool CanConvert(object value, FieldInfo info) {
			var strVal = value.ToString();
			var isDict = info.FieldType.IsGenericType && info.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>);
			return strVal.Contains("{") && strVal.Contains("}") && strVal.Contains(":") && isDict;
		}

		public void Convert(object value, FieldInfo fieldInfo, object targetObject) {
			
			var fType = fieldInfo.FieldType;

			var dict = (IDictionary)Activator.CreateInstance(fType);

			// "{a:1; b:2}" gives two entries with trimmed keys and values. A pair without ':'
			// throws IndexOutOfRangeException, and text after a second ':' is dropped.
			var valStr = value.ToString();
			valStr = valStr.Replace("{", string.Empty).Replace("}", string.Empty);
			var pairs = valStr.Split(';');

			foreach (var pair in pairs) {
				var kvPair = pair.Split(':');
				var keyStr = kvPair[0].Trim();
				var valStr2 = kvPair[1].Trim();

				var proxy = new KeyValuePairProxy();
				_composite.Convert(keyStr, proxy.GetType().GetField("key"), proxy);
				_composite.Convert(valStr2, proxy.GetType().GetField("value"), proxy);

				// A duplicate key is checked on the converted proxy key, before the cast to the
				// key type, and throws.
				if(dict.Contains(proxy.key)) {
					throw new Exception("already contains key:" + proxy.key);
				}

				var genericArgs = fieldInfo.FieldType.GetGenericArguments();
				dict.Add(System.Convert.ChangeType(proxy.key, genericArgs[0]), System.Convert.ChangeType(proxy.value, genericArgs[1]));

			}

			fieldInfo.SetValue(targetObject, dict);
		}

		private sealed class KeyValuePairProxy {

			public object key;

			public object value;
		}
	}
}
