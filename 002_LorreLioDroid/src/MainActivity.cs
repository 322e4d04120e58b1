/*
 * Starts the Android app. It hooks unhandled Java exceptions into App Center crash tracking, then
 * initialises Essentials, Forms, the renderers and dialogs. It builds the shared App with
 * DroidSetup, updates the database and loads the app. Phone-state and camera permissions are
 * requested along the way. Messaging-centre subscriptions let LoginService and SyncService ask the
 * activity to drop every local table. The back button is ignored while App.DisableBack is set.
 */
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;

using System;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Net;
using ImageCircle.Forms.Plugin.Droid;
using LorreLio.Droid;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.Service;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Console = System.Console;
using Plugin.CurrentActivity;
using LorreLio.Helpers;
using XLabs.Platform.Device;
using Xamarin.Forms.Xaml;

using Plugin.DeviceInfo;
using Plugin.Messaging;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace LorreLio.Droid
{
  [Activity(Label = "LorreLio"
    , Icon = "@drawable/icon_transparent", Theme = "@style/MyTheme"
    , RoundIcon = "@mipmap/ic_launcher_round"
    , MainLauncher = false
    , ScreenOrientation = ScreenOrientation.Portrait
    , WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden
    , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
  public class MainActivity : FormsAppCompatActivity {
    public static MainActivity instance;

    protected override void OnResume()
    {
      base.OnResume();
    }
    protected override void OnCreate(Bundle bundle) {
      // The handler is attached before anything else, so failures during the rest of start-up are
      // also caught.
      AndroidEnvironment.UnhandledExceptionRaiser += HandleAndroidException;
      // Exposes the running activity statically for code that needs an Android context.
      instance = this;
      base.OnCreate(bundle);
      Xamarin.Essentials.Platform.Init(this, bundle);

      MessageSubscriptions();
      this.Window.ClearFlags(WindowManagerFlags.Fullscreen);
      Forms.SetFlags("CollectionView_Experimental");


      Forms.Init(this, bundle);

      AppCenter.Start("<appcenter-app-secret>", typeof(Analytics), typeof(Crashes));
      ContextMenu.Droid.ContextMenuViewRenderer.Preserve();
      ImageCircleRenderer.Init();

      UserDialogs.Init(this);
      CrossCurrentActivity.Current.Activity = this;
      // When the permission is denied, a request is made and DeviceId stays unset in this run. The
      // ID is read only if the permission is already held.
      if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadPhoneState) == Permission.Denied) {
        ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.ReadPhoneState }, 0);
      } else {
        App.DeviceId = Plugin.DeviceInfo.CrossDevice.Hardware.DeviceId;
      }

      Plugin.Messaging.CrossMessaging.Current.Settings().Email.UseStrictMode = true; 
      // The App is built with the Android setup and its database is updated before LoadApplication
      // shows any page.
      var app = new App(new DroidSetup() );
      App.DBService.UpdateDatabase();

      LoadApplication(app);

      
      // This uses the same request code, 0, as the phone-state request, so the two results can
      // only be told apart by the permissions array.
      if (ContextCompat.CheckSelfPermission(Forms.Context, Manifest.Permission.Camera) != Permission.Granted) {
        ActivityCompat.RequestPermissions((Activity)Forms.Context, new string[] { Manifest.Permission.Camera }, 0);
      }
    }

    public void RegisterWithGCM() { 
     
    }

    private void MessageSubscriptions() {
      MessagingCenter.Subscribe<LoginService, bool>(this, Messages.LoginCompleted, (sends, arg) => {
        RegisterWithGCM();
      });

      // LoginService and SyncService send the same message, and both paths drop the tables the
      // same way.
      MessagingCenter.Subscribe<LoginService, bool>(this, Messages.DeleteDatabase, (sends, arg) => {
        DeleteDb();
        SetupDbEnvironment();
      });

      MessagingCenter.Subscribe<SyncService, bool>(this, Messages.DeleteDatabase, (sends, arg) => {
        DeleteDb();
        SetupDbEnvironment();
      });
    }

    /// <summary>
    /// Drops the twelve model tables through DBService's connection. SetupDbEnvironment does
    /// nothing, so the tables are not recreated here.
    /// </summary>
    private void DeleteDb() {
      App.DBService.Db.DropTable<Property>();
      App.DBService.Db.DropTable<PropertyContact>();
      App.DBService.Db.DropTable<PropertyInventory>();
      App.DBService.Db.DropTable<PropertyReport>();
      App.DBService.Db.DropTable<PropertyReportItemCondition>();
      App.DBService.Db.DropTable<PropertyReportItemConditionPhotos>();
      App.DBService.Db.DropTable<PropertyReportWearAndTear>();
      App.DBService.Db.DropTable<PropertyRoomInventory>();
      App.DBService.Db.DropTable<PropertyRooms>();
      App.DBService.Db.DropTable<User>();
      App.DBService.Db.DropTable<Signature>();
      App.DBService.Db.DropTable<Shortcut>();
    }

    /// <summary>
    /// The result is truncated, not rounded. For example, 301 px at density 2.0 gives 150.5, which
    /// becomes 150.
    /// </summary>
    int ConvertPixelsToDp( float pixelValue ) {
      return (int)( pixelValue / Resources.DisplayMetrics.Density );
    }

    [Obsolete]
    private static void SetupDbEnvironment() {

    }

    /// <summary>
    /// Passing the result on lets Plugin.Permissions complete its pending permission requests.
    /// </summary>
    public override void OnRequestPermissionsResult( int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults ) {
      Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult( requestCode, permissions, grantResults );
    }

    private void HandleAndroidException( object sender, RaiseThrowableEventArgs e ) {
      // Marking the exception handled stops the process from terminating; the exception is
      // reported with its stack trace.
      e.Handled = true;
      Crashes.TrackError(e.Exception);
    } 

    public override void OnBackPressed() {
      // Back presses are swallowed while the shared app sets DisableBack.
      if(App.DisableBack)
        return;
      base.OnBackPressed();
    }

    
  }

}
