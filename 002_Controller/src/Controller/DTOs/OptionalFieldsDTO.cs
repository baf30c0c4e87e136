/*
 * Stores ten optional text fields and a narration, and exposes the ten through OF0 to OF9
 * properties that read and write the backing fields directly, without checks.
 */
namespace Controller.DTOs
{
	public class OptionalFieldsDTO
	{
		private string optionalField1;

		private string optionalField2;

		private string optionalField3;

		private string optionalField4;

		private string optionalField5;

		private string optionalField6;

		private string optionalField7;

		private string optionalField8;

		private string optionalField9;

		private string optionalField10;

		/// <summary>
		/// narration has no OF property, so it sits outside the OF0 to OF9 numbering.
		/// </summary>
		private string narration;

		// The ten fields as the screens name them, OF0 being the first.
		public string OF0 { get { return optionalField1; } set { optionalField1 = value; } }
		/// <summary>
		/// Each OFn maps to optionalField(n+1); for example, OF1 is optionalField2 and OF9 is
		/// optionalField10, so callers counting from one must subtract one.
		/// </summary>
		public string OF1 { get { return optionalField2; } set { optionalField2 = value; } }
		public string OF2 { get { return optionalField3; } set { optionalField3 = value; } }
		public string OF3 { get { return optionalField4; } set { optionalField4 = value; } }
		public string OF4 { get { return optionalField5; } set { optionalField5 = value; } }
		public string OF5 { get { return optionalField6; } set { optionalField6 = value; } }
		public string OF6 { get { return optionalField7; } set { optionalField7 = value; } }
		public string OF7 { get { return optionalField8; } set { optionalField8 = value; } }
		public string OF8 { get { return optionalField9; } set { optionalField9 = value; } }
		public string OF9 { get { return optionalField10; } set { optionalField10 = value; } }
	}
}
