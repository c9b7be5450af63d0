/*
 * Rejects values whose text contains any character from a fixed set of one symbol; IsValid builds
 * a set of the text's characters and tests it for overlap.
 */
namespace ExportLib.Validators {
	using System;
	using System.Collections.Generic;

	public class LocalizationValidator : IValidatior {

		private HashSet<char> _notValidSymbols = new HashSet<char>() {'ª'};

		public LocalizationValidator() {
		
		}

		public bool IsValid(object value) {
			var str = value.ToString();
			var charSet = new HashSet<char>(str);
			return !charSet.Overlaps(_notValidSymbols);
		}
	}
}
