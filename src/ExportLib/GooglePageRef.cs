/*
 * Attribute that stores a page name in its Name field.
 */
namespace ExportLib {

	using System;


	public class GooglePageRef : Attribute {

		public string Name;

		public GooglePageRef(string name) {
			Name = name;
		}
	}
}
