/*
 * Attribute that carries a default value in its DefaultValue field.
 */
namespace ExportLib {

	using System;


	public class DefaultIfEmpty : Attribute {

		public object DefaultValue;

		public DefaultIfEmpty(object defaultValue) {
			DefaultValue = defaultValue;
		}
	}
}
