using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BottomBar.Droid
{
	/// <summary>
	/// Contract for a page's layout area, its children and appearance events.
	/// </summary>
	public interface IPageController
	{
		// Model
		Rect ContainerArea { get; set; }

		/// <summary>
		/// When true, ContainerArea is not applied to layout.
		/// </summary>
		bool IgnoresContainerArea { get; set; }

		// Child elements.  If you are bothered by the *Internal* in the name you can add a property
		// which hides this one with additional accessor methods or something
		ObservableCollection<Element> InternalChildren { get; }

		void SendAppearing();
		void SendDisappearing();
	}
}
