namespace PublicHousingApp.Classes
{
	/// <summary>
	/// Type "phone" rings Value; any other type opens Value as a web address.
	/// </summary>
	public class EmergencyContact
	{
		public string Text { get; set; }
		public string Type { get; set; }
		public string Value { get; set; }
	}
}
