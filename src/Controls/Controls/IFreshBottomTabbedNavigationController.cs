/*
 * Navigation for a bottom-tab container built on FreshMvvm page models. Tabs are added per
 * page-model type, a root can be switched to by type, and pages are pushed, popped or cleared to
 * the root, optionally modally and animated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FreshMvvm.Maui;
using Microsoft.Maui.Controls;

namespace PublicHousingApp.Controls.Controls
{
	public interface IFreshBottomTabbedNavigationController
	{
		IEnumerable<Page> TabbedPages { get; }
		Page AddTab<T>(string title, string icon, object data = null) where T : FreshBasePageModel;

		Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel;

		Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);

		Task PopPage(bool modal = false, bool animate = true);

		Task PopToRoot(bool animate = true);

		void NotifyChildrenPageWasPopped();

		string NavigationServiceName { get; }
	}
}
