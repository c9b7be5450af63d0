/*
 * Joins validators with a logical AND: IsValid returns false at the first validator that fails and
 * true when all pass, including when none were given.
 */
namespace ExportLib.Validators {
	using System.Collections.Generic;

	public class CompositeValidator : IValidatior {

		private readonly IEnumerable<IValidatior> _validatiors;

		public CompositeValidator(params IValidatior[] validatiors) {
			_validatiors = validatiors;
		}

		public bool IsValid(object value) {
			foreach (var validatior in _validatiors) {
				if(!validatior.IsValid(value)) {
					return false;
				}
			}
			return true;
		}
	}
}
