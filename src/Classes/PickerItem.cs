namespace PublicHousingApp.Classes
{
	/// <summary>
	/// One choice of a picker; Id -1 is the blank "nothing chosen" entry.
	/// </summary>
	public class PickerItem
	{
		public PickerItem(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }

		public string Name { get; }
	}
}
