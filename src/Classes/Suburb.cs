namespace PublicHousingApp.Classes
{
	public class Suburb
	{
		public string Name { get; set; }
		public string Postcode { get; set; }
		public List<string> Streets { get; } = new List<string>();

		/// <summary>
		/// The text the suburb fields show and store, e.g. "SPRING HILL 4000".
		/// </summary>
		public string NamePostCode => $"{Name} {Postcode}";
	}
}
