using BottomBar.XamarinForms;
using FreshMvvm.Maui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace PublicHousingApp.Controls.Controls
{
    public class FreshBottomTabbedNavigationController : BottomBarPage, IFreshNavigationService, IFreshBottomTabbedNavigationController
    {
        Page page;
        public IEnumerable<Page> TabbedPages
        {
            get
            {
                return _tabs;
            }
        }

        /// <summary>
        /// Holds the resolved root pages in tab order, so an index here matches the same index in
        /// Children.
        /// </summary>
        readonly List<Page> _tabs = new List<Page>();

        public FreshBottomTabbedNavigationController()
        { 
        }

        public FreshBottomTabbedNavigationController(Page page)
        {
            this.page = page;
        } 

        /// <summary>
        /// Creates a page and wraps it in a tab within FreshMVVM
        /// </summary>
        /// <returns>The tab.</returns>
        /// <typeparam name="T">The page model to create the view from</typeparam>
        public virtual Page AddTab<T>(string title, string icon, object data = null) where T : FreshBasePageModel
        {
            // The tab list keeps the bare page, not the container, so the page model lookup below
            // works on it.
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            _tabs.Add(page);

            var navContainer = new FreshNavigationContainer(page);

            navContainer.Title = title;

            // Blank or whitespace icons leave the tab without an image rather than setting an
            // empty source.
            if (!String.IsNullOrWhiteSpace(icon))
            {
                navContainer.IconImageSource = icon;
            }

            Children.Add(navContainer);

            return navContainer;
        }

        /// <summary>
        /// Pages that are already containers are returned unchanged so they are not nested inside
        /// another NavigationPage.
        /// </summary>
        internal Page CreateContainerPageSafe(Page page)
        {
            //we check to see if its already a valid container page. For the case when a developer wants a particular page to be a master detail or a tabs in a nav
            if (page is NavigationPage ||
                page is FlyoutPage ||
                page is TabbedPage)
            {
                return page;
            }

            return CreateContainerPage(page);
        }

        /// <summary>
        /// The idea is to Override in case if you want a container different from NavigationPage
        /// </summary>
        /// <returns>The page.</returns>
        /// <param name="page">Page to create container for</param>
        protected virtual Page CreateContainerPage(Page page)
        {
            return new NavigationPage(page);
        }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (!modal)
            {
                // Non-modal pushes go onto the selected tab's own stack, so other tabs keep their
                // history.
                return CurrentPage.Navigation.PushAsync(page, animate);
            }
            else
            {
                // Modal pages get their own container so they can push further pages inside the
                // modal.
                return CurrentPage.Navigation.PushModalAsync(CreateContainerPageSafe(page), animate);
            }
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            if (!modal)
            {
                return CurrentPage.Navigation.PopAsync(animate);
            }
            else
            {
                return CurrentPage.Navigation.PopModalAsync(animate);
            }
        }

        public Task PopToRoot(bool animate = true)
        {
            return CurrentPage.Navigation.PopToRootAsync(animate);
        }

        public string NavigationServiceName { get; }

        public void NotifyChildrenPageWasPopped()
        {
            // Only NavigationPage children are told; other child types are skipped.
            foreach (var child in Children)
            {
                if (child is NavigationPage)
                {
                    (child as NavigationPage).NotifyAllChildrenPopped();
                }
            }
        }

        /// <summary>
        /// Navigates to the root viewmodel defined in the tab
        /// This might not be appropriate for all instances depending on the root view that inherits from this and your app lifecycle
        /// For example an invalid login should probably switch to the login page.
        /// </summary>
        public Task<FreshBasePageModel> SwitchSelectedRootPageModel
            <T>()
            where T : FreshBasePageModel
        {
            // Matches by full type name of each tab's root page model; the first match wins.
            var index = _tabs.FindIndex(o => o.GetModel().GetType().FullName == typeof(T).FullName);

            if (index > -1)
            {
                // Selecting the tab keeps its stack; the result is the page now on top, which may
                // not be the root.
                CurrentPage = Children[index];

                var result = CurrentPage.Navigation.NavigationStack.LastOrDefault();

                if (result != null)
                {
                    return Task.FromResult(result.GetModel());
                }
            }

            // Gives a null page model when no tab matches or the stack is empty.
            return Task.FromResult<FreshBasePageModel>(null);
        }
    }
}
