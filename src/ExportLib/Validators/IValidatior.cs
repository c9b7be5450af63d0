namespace ExportLib.Validators {

	/// <summary>
	/// Tells whether a raw spreadsheet cell value is acceptable.
	/// </summary>
	public interface IValidatior {

		bool IsValid(object value);
	}
}
