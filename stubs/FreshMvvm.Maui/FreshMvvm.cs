// Stand-in for the FreshMvvm.Maui package, which no registry serves. It does the real navigation the
// app runs through: a page model comes from the app's services, then its page (XPageModel -> XPage),
// joined to it; the core methods push and pop pages on MAUI's own navigation and modal stacks.
// Only the members the app calls are here.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;

namespace FreshMvvm.Maui
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IPageModelCoreMethods CoreMethods { get; set; }

        public Page CurrentPage { get; set; }

        public FreshBasePageModel PreviousPageModel { get; set; }

        public virtual void Init(object initData)
        {
        }

        public virtual Task Init() => Task.CompletedTask;

        public virtual void ReverseInit(object returnedData)
        {
        }

        /// <summary>
        /// Raised once the page model's page has been popped.
        /// </summary>
        public event EventHandler PageWasPopped;

        internal void RaisePageWasPopped() => PageWasPopped?.Invoke(this, EventArgs.Empty);

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
        }
    }

    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel;

        Task PushPageModelWithNewNavigation<T>(object data = null, bool animate = true) where T : FreshBasePageModel;

        Task PopPageModel(object data = null, bool modal = false, bool animate = true);
    }

    public interface IFreshNavigationService
    {
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);

        Task PopPage(bool modal = false, bool animate = true);

        Task PopToRoot(bool animate = true);

        string NavigationServiceName { get; }

        void NotifyChildrenPageWasPopped();

        Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel;
    }

    /// <summary>
    /// A navigation stack of its own, used for each tab and for each page shown modally.
    /// </summary>
    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page) : base(page)
        {
        }

        public string NavigationServiceName { get; } = "DefaultNavigationService";

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true) =>
            modal ? Navigation.PushModalAsync(new FreshNavigationContainer(page), animate) : Navigation.PushAsync(page, animate);

        public Task PopPage(bool modal = false, bool animate = true) =>
            modal ? Navigation.PopModalAsync(animate) : Navigation.PopAsync(animate);

        public Task PopToRoot(bool animate = true) => Navigation.PopToRootAsync(animate);

        public void NotifyChildrenPageWasPopped() => this.NotifyAllChildrenPopped();

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel =>
            Task.FromResult(RootPage.GetModel());
    }

    public static class FreshPageModelResolver
    {
        internal static IServiceProvider Services { get; set; }

        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel =>
            ResolvePageModel(typeof(T), initData, null);

        internal static Page ResolvePageModel(Type pageModelType, object initData, FreshBasePageModel previousPageModel)
        {
            var pageTypeName = pageModelType.FullName.Replace("PageModels.", "Pages.").Replace("PageModel", "Page");
            var pageType = pageModelType.Assembly.GetType(pageTypeName)
                ?? throw new InvalidOperationException($"No page {pageTypeName} for {pageModelType.FullName}");
            var page = (Page)ActivatorUtilities.GetServiceOrCreateInstance(Services, pageType);

            // A page built with its page model keeps that one.
            var pageModel = pageModelType.IsInstanceOfType(page.BindingContext)
                ? (FreshBasePageModel)page.BindingContext
                : (FreshBasePageModel)ActivatorUtilities.GetServiceOrCreateInstance(Services, pageModelType);

            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.PreviousPageModel = previousPageModel;
            pageModel.WireEvents(page);
            pageModel.Init(initData);
            pageModel.Init();
            // Bound once Init has given the page model its data.
            page.BindingContext = pageModel;
            return page;
        }
    }

    /// <summary>
    /// Navigation for one page model: it pushes above what the user sees and pops its own page.
    /// </summary>
    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _page;
        readonly FreshBasePageModel _pageModel;

        public PageModelCoreMethods(Page page, FreshBasePageModel pageModel)
        {
            _page = page;
            _pageModel = pageModel;
        }

        static INavigation WindowNavigation => Application.Current.Windows[0].Page.Navigation;

        public Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel(typeof(T), data, _pageModel);
            if (modal)
                return WindowNavigation.PushModalAsync(new FreshNavigationContainer(page), animate);

            // On top of the shown modal's stack while one is shown, else the window's own service
            // (the tabs) or navigation stack.
            var top = WindowNavigation.ModalStack.LastOrDefault() ?? Application.Current.Windows[0].Page;
            return top switch
            {
                IFreshNavigationService service => service.PushPage(page, _pageModel, false, animate),
                NavigationPage navigationPage => navigationPage.PushAsync(page, animate),
                _ => WindowNavigation.PushModalAsync(new FreshNavigationContainer(page), animate),
            };
        }

        public Task PushPageModelWithNewNavigation<T>(object data = null, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel(typeof(T), data, _pageModel);
            return WindowNavigation.PushModalAsync(new FreshNavigationContainer(page), animate);
        }

        public async Task PopPageModel(object data = null, bool modal = false, bool animate = true)
        {
            var container = _page.Parent as NavigationPage;
            var modalPage = WindowNavigation.ModalStack.LastOrDefault(p => p == _page || (p == container && container.RootPage == _page));
            var popped = modalPage != null || (container != null && container.RootPage != _page);
            if (modalPage != null)
                await WindowNavigation.PopModalAsync(animate);
            else if (popped)
                await container.PopAsync(animate);
            if (popped)
                _pageModel.RaisePageWasPopped();

            if (data != null)
                _pageModel.PreviousPageModel?.ReverseInit(data);
        }
    }

    public static class PageExtensions
    {
        public static FreshBasePageModel GetModel(this Page page) => page?.BindingContext as FreshBasePageModel;

        /// <summary>
        /// Tells the page model of each page in the stack that its page was popped.
        /// </summary>
        public static void NotifyAllChildrenPopped(this NavigationPage navigationPage)
        {
            foreach (var page in navigationPage.Navigation.NavigationStack)
                page.GetModel()?.RaisePageWasPopped();
        }
    }
}

namespace FreshMvvm.Maui.Extensions
{
    public static class MauiAppExtensions
    {
        public static MauiApp UseFreshMvvm(this MauiApp app)
        {
            FreshPageModelResolver.Services = app.Services;
            return app;
        }
    }
}
