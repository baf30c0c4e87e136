namespace Controller.DTOs
{
	/// <summary>
	/// Holds ten optional fields plus narration.
	/// </summary>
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

		private string narration;
	}
}
