/*
 * Attribute holding boxed Min and Max bounds, which the Range extension method reads.
 */
namespace ExportLib {

	using System;

	public class Range : Attribute {
		public object Min;
		public object Max;

		public Range(object min, object max) {
			Min = min;
			Max = max;
		}
	}
}
