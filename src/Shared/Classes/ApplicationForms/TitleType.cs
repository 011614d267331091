/*
 * Three levels of heading text used in application forms.
 */
namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
	public enum TitleType
	{
		Title,
		Subtitle,
		Note
	}
}
