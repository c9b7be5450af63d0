namespace ExportLib {

	using System;

	/// <summary>
	/// Creates new instance of type if value been read is empty or just null.
	/// Mark class with it
	/// </summary>
	public class NewIfEmpty : Attribute {

	}
}
