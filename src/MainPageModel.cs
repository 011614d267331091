/*
 * A FreshMvvm page model that adds no state or behavior.
 */
using FreshMvvm.Maui;

namespace PublicHousingApp
{
	class MainPageModel : FreshBasePageModel
	{
		public MainPageModel ()
		{
		}
	}
}
