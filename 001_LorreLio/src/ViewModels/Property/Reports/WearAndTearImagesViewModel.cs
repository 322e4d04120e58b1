/*
 * Lists the earlier inspections of one inventory item in one room of a property, for a read-only
 * wear-and-tear screen. When WearAndTearViewModel sends WearAndTearImages, the handler reads every
 * stored condition. It keeps those for the same item, room and property outside the Compliance
 * group and sorts them by expiry date, newest first. Each kept record then gets condition and
 * cleanliness icons, its photos and a dated label, and only then are the bindings told to refresh.
 */
using System;
using System.Linq;
using LorreLio.Helpers;
using LorreLio.Service;
using Xamarin.Forms;
using System.Collections.Generic;
using LorreLio.Interfaces;
using Acr.UserDialogs;
using LorreLio.Interfaces.AppServices;
using Plugin.InputKit.Shared.Controls;
using PanCardView;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using LorreLio.Models;
using Xamarin.Essentials;


namespace LorreLio.ViewModels.Property.Reports
{
    /// <summary>
    /// Carries a property together with a report it refers to.
    /// </summary>
    public class WearAndTearArgs
    {
        public Models.Property Property { get; set; }
        public Models.PropertyReport ReportReference { get; set; }
    }

    public class WearAndTearImagesViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// There is no save button because the screen only displays records. The subscription made
        /// at the end is keyed on this instance.
        /// </summary>
        public WearAndTearImagesViewModel(IAppNavigation _app, IReportInventoryConditionRepository _repInvSvc, IReportInventoryConditionPhotoRepository _repInvPhotoSvc)
        {
            Navi = _app;
            RepInvRepo = _repInvSvc;
            RepInvPhotoRepo = _repInvPhotoSvc;

            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;
            PageTitle = "Wear And Tear";
            BackText = "BACK";
            SubHeaderTitle = "Previous Inspections";
            OnPropertyChanged("SubHeading");
            OnPropertyChanged("ShowSubHeading");
            OnPropertyChanged("SubHeaderTitle");


            RegisterMessaging();

        }

        public IReportInventoryConditionRepository RepInvRepo { get; private set; }
        public IReportInventoryConditionPhotoRepository RepInvPhotoRepo { get; private set; }
        public List<PropertyReportItemCondition> PreviousInspections { get; private set; }


        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<WearAndTearViewModel, WearAndTearConditionModel>(this, Messages.WearAndTearImages, (sender, arg) =>
            {
                var allConditions = RepInvRepo.List();

                SubHeaderTitle = arg.RoomName + ", " + arg.InventoryName;
                // Compliance entries are left out, and ordering by ExpiryDate descending puts the
                // latest inspection first.
                PreviousInspections = allConditions.Where(c => c.Group != "Compliance" && c.InventoryId == arg.ThisCondition.InventoryId && c.RoomId == arg.ThisCondition.RoomId && c.PropertyUUID == arg.ThisCondition.PropertyUUID).OrderByDescending(x => x.ExpiryDate).ToList();

                foreach (var insp in PreviousInspections)
                {
                    // The text is lower-cased, so 'Good' and 'GOOD' both match. A null or
                    // unrecognised value gets the default icon.
                    switch (insp?.Condition?.ToLower())
                    {
                        case "good":
                            insp.ConditionImage = ImageSource.FromFile("ConditionGood.png");
                            break;
                        case "bad":
                            insp.ConditionImage = ImageSource.FromFile("ConditionBad.png");
                            break;
                        case "ok":
                            insp.ConditionImage = ImageSource.FromFile("ConditionOk.png");
                            break;
                        default:
                            insp.ConditionImage = ImageSource.FromFile("ConditionDefault.png");
                            break;


                    }
                    // Cleanliness shares the condition icons: clean maps to the good icon and
                    // dirty to the bad one.
                    switch (insp?.Cleanliness?.ToLower())
                    {
                        case "clean":
                            insp.CleanlinessImage = ImageSource.FromFile("ConditionGood.png");
                            break;
                        case "ok":
                            insp.CleanlinessImage = ImageSource.FromFile("ConditionOk.png");
                            break;
                        case "dirty":
                            insp.CleanlinessImage = ImageSource.FromFile("ConditionBad.png");
                            break;
                        default:
                            insp.CleanlinessImage = ImageSource.FromFile("ConditionDefault.png");
                            break;

                    }

                    // Photos are matched on room, item and report, so each inspection shows only
                    // its own report's pictures. The photo repository is listed once per
                    // inspection.
                    insp.PhotoUrls = RepInvPhotoRepo.List().Where(c => c.RoomId == insp.RoomId && c.InventoryId == insp.InventoryId && c.ReportId == insp.ReportId).ToList();
                    // The date is appended to the stored label in place. A type X becomes 'X ('
                    // followed by the day, the short month name, the four-digit year and ')'.
                    insp.ReportType = insp.ReportType + " (" + insp.ExpiryDate.ToString("d MMM yyyy") + ")";
                }


                // PreviousInspections was set without notification, so its change is raised here
                // after every record is filled in.
                OnPropertyChanged("PreviousInspections");
                OnPropertyChanged("SubHeaderTitle");

            }, null);

        }

    }
}
