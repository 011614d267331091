using System;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using Plugin.VersionTracking;
using AndroidX.Core.Content;
using Microsoft.Maui;
using Microsoft.Maui.Devices;

namespace PublicHousingApp {
  [Activity(
    Label = "Tenant Assist Prisara",
    Theme = "@style/MainTheme",
    MainLauncher = true,
    ConfigurationChanges =
        ConfigChanges.ScreenSize |
        ConfigChanges.Orientation |
        ConfigChanges.UiMode |
        ConfigChanges.ScreenLayout |
        ConfigChanges.SmallestScreenSize |
        ConfigChanges.Density
  )]
  public class MainActivity : MauiAppCompatActivity {
    public MainActivity () : base () {
    }

    protected override void OnCreate (Bundle bundle)
    {
#if ANDROID
      AppCompatDelegate.DefaultNightMode = (int)AppCompatDelegate.ModeNightNo;
#endif
      if (Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == DeviceIdiom.Phone) {
        RequestedOrientation = ScreenOrientation.Portrait;
      } else {
        RequestedOrientation = ScreenOrientation.FullSensor;
      }
      CreateNotificationChannel ();
      CrossVersionTracking.Current.Track ();

      base.OnCreate (bundle);
    }

    public void CreateNotificationChannel ()

    {
      if ((int)Build.VERSION.SdkInt < 26) {
        return;
      }

      var id = "public_housing_notifications";
      var readableName = "Tenant Assist Prisara";
      var desc = "Firebase Cloud Messages appear in this channel";
      var importance = NotificationImportance.Default;
      NotificationChannel channel = new NotificationChannel (id, readableName, importance);
      channel.Description = desc;
      Java.Lang.Object manager = GetSystemService (Context.NotificationService);
      NotificationManager notificationManager = (NotificationManager)manager;
      notificationManager.CreateNotificationChannel (channel);
    }
  }
}
