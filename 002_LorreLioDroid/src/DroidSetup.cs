/*
 * Adds the Android-specific services to the shared AppSetup. The base registrations run first,
 * then the database, media-picker and SHA-1 types are bound to their interfaces in the Autofac
 * builder.
 */
using Acr.UserDialogs;
using Autofac;
using ContextMenu.Droid;
using LorreLio.Droid.Services;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using ImageCircle.Forms.Plugin.Droid;
using XLabs.Platform.Device;
using IDevice = XLabs.Platform.Device.IDevice;


using Xamarin.Forms;
using XLabs;
using XLabs.Platform.Services.Media;
using IMediaPicker = XLabs.Platform.Services.Media.IMediaPicker;
using MediaPicker = XLabs.Platform.Services.Media.MediaPicker;

namespace LorreLio.Droid
{
  public class DroidSetup : AppSetup
  {
    protected override void RegisterDepenencies(ContainerBuilder cb) {
      // Autofac resolves the last registration for an interface, so the Android types below take
      // precedence over any base bindings of the same interfaces.
      base.RegisterDepenencies(cb);
      cb.RegisterType<DbService>().As<IDBService>();
      cb.RegisterType<MediaPicker>().As<IMediaPicker>();
      cb.RegisterType<SHA1Service>().As<ISHA1Service>();
    }

  }
}
