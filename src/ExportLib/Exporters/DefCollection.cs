namespace ExportLib.Exporters {
	using System.Collections.Generic;

	/// <summary>
	/// Just data container with custom typeName
	/// </summary>
	public sealed class DefCollection {

		public DefCollection(string typeName, List<object> data) {
			TypeName = typeName;
			Data = data;
		}

		/// <summary>
		/// Set only through the constructor, while Data can be replaced afterwards.
		/// </summary>
		public string TypeName { get; private set; }
		public List<object> Data { get; set; }
	}
}
