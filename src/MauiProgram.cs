using Microsoft.Extensions.Logging;
using Controls.UserDialogs.Maui;
using PublicHousingApp.Services;
using PublicHousingApp.DataServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Hosting;
using PublicHousingApp.Pages;
using PublicHousingApp.PageModels;
using PublicHousingApp.Controls;
using PublicHousingApp.Controls.Controls;
using SkiaSharp.Views.Maui.Controls.Hosting;
using ZXing.Net.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using FreshMvvm.Maui.Extensions;
using Microsoft.Maui.Controls.Compatibility.Hosting;



#if ANDROID
using PublicHousingApp.Android.Renderers;
using Controls.UserDialogs.Maui.Android;
#elif IOS
using Controls.UserDialogs.Maui.iOS;
#endif


namespace PublicHousingApp
{
  public static class MauiProgram
  {
    public static MauiApp CreateMauiApp()
    {
      var builder = MauiApp.CreateBuilder();
      builder
        .UseMauiApp<App>()
        .UseSkiaSharp()
        .ConfigureFonts(fonts =>
          {
            fonts.AddFont("fa-solid-900.ttf", "fa-solid-900");
            fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
          })
        .ConfigureEssentials(essentials =>
          {
            essentials.UseVersionTracking();
          })
        .UseUserDialogs(true, () => {
          var defaultFontFamily  = "fa-solid-900.ttf";
          AlertConfig.DefaultMessageFontFamily = defaultFontFamily;
          AlertConfig.DefaultUserInterfaceStyle = UserInterfaceStyle.Dark;
          var brandColor = Color.FromRgb(167, 2, 64);

          AlertConfig.DefaultPositiveButtonTextColor = brandColor;

          ConfirmConfig.DefaultPositiveButtonTextColor = brandColor;
          ConfirmConfig.DefaultNegativeButtonTextColor = brandColor;

          ActionSheetConfig.DefaultNegativeButtonTextColor = brandColor;
          ActionSheetConfig.DefaultDestructiveButtonTextColor = brandColor;

          ConfirmConfig.DefaultMessageFontFamily = defaultFontFamily;
          ActionSheetConfig.DefaultMessageFontFamily = defaultFontFamily;
          ToastConfig.DefaultMessageFontFamily = defaultFontFamily;
          SnackbarConfig.DefaultMessageFontFamily = defaultFontFamily;
          HudDialogConfig.DefaultMessageFontFamily = defaultFontFamily;
        })
        .ConfigureMauiHandlers(handlers => 
        {
          System.Console.WriteLine("Configure Maui Handlers for android");
#if ANDROID
          handlers.AddCompatibilityRenderer(typeof(BorderlessButton), typeof(BorderlessButtonRenderer));
          handlers.AddCompatibilityRenderer(typeof(BorderlessEntry), typeof(BorderlessEntryRenderer));
          handlers.AddCompatibilityRenderer(typeof(BorderlessPicker), typeof(BorderlessPickerRenderer));
          handlers.AddHandler(typeof(BorderlessDatePicker), typeof(BorderlessDatePickerRenderer));
#endif
        });
      builder.UseMauiCompatibility();

      // ZXing
      builder.UseBarcodeReader();

      builder.Services.AddTransient<IAnalyticsService, AnalyticsService>();
      builder.Services.AddTransient<IFileService, FileService>();
      builder.Services.AddTransient<IWebService, WebService>();
      builder.Services.AddSingleton<TinyMessenger.ITinyMessengerHub, TinyMessenger.TinyMessengerHub>();



      builder.Services.AddTransient<LoginPageModel>();
      builder.Services.AddTransient<LoginPage>();

      builder.Services.AddTransient<HomePageModel>();
      builder.Services.AddTransient<HomePage>();

      builder.Services.AddTransient<PublicHousingPage>();
      builder.Services.AddTransient<PublicHousingPageModel>();

      builder.Services.AddTransient<ContactUsPage>();
      builder.Services.AddTransient<ContactUsPageModel>();

      builder.Services.AddTransient<ExternalLinksPage>();
      builder.Services.AddTransient<ExternalLinksPageModel>();

      builder.Services.AddTransient<ExtrasPage>();
      builder.Services.AddTransient<ExtrasPageModel>();

      builder.Services.AddTransient<OnBoardingBarcodePageModel>();
      builder.Services.AddTransient<OnBoardingBarcodePage>();

      builder.Services.AddTransient<ApplicationFormPageModel>();
      builder.Services.AddTransient<ApplicationFormPage>();

      builder.Services.AddTransient<BalanceDetailsPageModel>();
      builder.Services.AddTransient<BalanceDetailsPage>();


      builder.Services.AddSingleton<IFreshBottomTabbedNavigationController, FreshBottomTabbedNavigationController>(provider => new FreshBottomTabbedNavigationController());
      var mauiApp = builder.Build();

      mauiApp.UseFreshMvvm();
      return mauiApp;
    }
  }
}
