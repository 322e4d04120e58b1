/*
 * Keeps property inspection data in step between a remote API and a local SQLite store, and
 * publishes what it finds into static App state such as App.User, App.PropertySummaries,
 * App.YourProperties, App.AllInventory and App.PropertiesSyncingLocally. GetSummariesFromAPI and
 * GetSummariesFromLocal build the summary list. GetFromAPI refreshes the user, archive flags and
 * inventory, then downloads chosen properties and hands them to UpdateLocal, which writes them one
 * at a time through ProcessUpdateLocalProperty. Offline, LoadFromLocal rebuilds full property
 * graphs through ProcessLoadFromLocal. SyncToAPI goes the other way: it uploads held image bytes
 * to blob storage, swaps them for URLs, saves locally and posts the properties. Progress goes out
 * as SyncProgress messages, and a corrupt-database error leads to DbCorruptAsync, which asks the
 * user before requesting a rebuild.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using LorreLio.Services;
using LorreLio.ViewModels;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace LorreLio.Service
{
    /// <summary>
    /// Holds no sync results of its own: every method writes into static App members, so callers
    /// read App.User, App.PropertySummaries or App.YourProperties after awaiting the call, and two
    /// calls running at once share that state.
    /// </summary>
    public class SyncService : ISyncService
    {
        /// <summary>
        /// Remote property calls: summaries, archived summaries, full property fetch, the upload
        /// post and the archive post.
        /// </summary>
        IPropertyService Prop { get; set; }
        Interfaces.IContactRepository ContSrvc { get; set; }
        /// <summary>
        /// Local property table. Besides storage it decides IsSynced on every summary, because a
        /// summary counts as synced only when GetById finds a local row.
        /// </summary>
        Interfaces.IPropertyRepository PropSrv { get; set; }
        Interfaces.IRoomRepository RoomSvc { get; set; }
        Interfaces.IRoomInventoryRepository RoomInvSvc { get; set; }
        /// <summary>
        /// Local inventory catalogue. GetFromAPI wipes and refills it whenever the API user arrives
        /// with a non-empty inventory list.
        /// </summary>
        Interfaces.IPropertyInventoryRepository InvSvc { get; set; }
        Interfaces.IReportRepository RepSvc { get; set; }
        Interfaces.IUserRepository UserRepo { get; set; }
        Interfaces.ISignatureRepositoryRepository SigRepo { get; set; }
        Interfaces.IReportInventoryConditionRepository RepInvCondSvc { get; set; }
        Interfaces.IReportInventoryConditionPhotoRepository RepInvCondPhotoSvc { get; set; }
        Interfaces.IReportWearAndTearRepository RepWearTear { get; set; }
       
        /// <summary>
        /// Remote user calls: user view models, the upload SAS URL, settings updates and inventory
        /// item creation.
        /// </summary>
        IUserService UsrSvc { get; set; }
        ISettingsService SettingsSvc { get; set; }
        ISHA1Service SHA1Svc { get; set; }
        IAppointmentService AppointmentSvc { get; set; }
        /// <summary>
        /// Holds one AutoSync flag per property and user pair. A missing row is read as AutoSync
        /// false.
        /// </summary>
        Interfaces.IPropertyAutoSyncRepository PropertyAutoSyncRepository { get; set; }
        /// <summary>
        /// Holds the UUIDs of restricted-access properties. It is rebuilt from the API list on each
        /// online summary fetch and only read on the offline paths, so offline it reflects the last
        /// online fetch.
        /// </summary>
        Interfaces.IRestrictedAccessFlagsRepository RestrictedAccessFlagsRepository { get; set; }

        /// <summary>
        /// Only stores the dependencies. No repository or network call happens here.
        /// </summary>
        public SyncService(IPropertyService _prop, 
                           Interfaces.IContactRepository _cont, 
                           Interfaces.IPropertyRepository _proprep, 
                           Interfaces.IRoomRepository _roomSvc,
                           Interfaces.IRoomInventoryRepository _roomInvSvc,
                           Interfaces.IPropertyInventoryRepository _invSvc, 
                           Interfaces.IReportRepository _repSvc,
                           Interfaces.IReportInventoryConditionRepository _repInvCondSvc,
                           Interfaces.IReportInventoryConditionPhotoRepository _repInvCondPhotoSvc,
                           IUserService _user,
                           Interfaces.IReportWearAndTearRepository _repWearTear,
                           Interfaces.IUserRepository _usrR,
                           Interfaces.ISignatureRepositoryRepository _iSig,
                           ISettingsService _settingsSvc,
                           ISHA1Service _sha1Svc,
                           IAppointmentService _appointmentSvc, 
                           Interfaces.IPropertyAutoSyncRepository _propertyAutoSyncRepository,
                           Interfaces.IRestrictedAccessFlagsRepository _restrictedAccessFlagsRepository)
        {
            Prop = _prop;
            PropSrv = _proprep;
            ContSrvc = _cont;
            RoomSvc = _roomSvc;
            RoomInvSvc = _roomInvSvc;
            InvSvc = _invSvc;
            RepSvc = _repSvc;
            RepInvCondSvc = _repInvCondSvc;
            RepInvCondPhotoSvc = _repInvCondPhotoSvc;
            RepWearTear = _repWearTear;
            UsrSvc = _user;
            UserRepo = _usrR;
            SigRepo = _iSig;
            SettingsSvc = _settingsSvc;
            SHA1Svc = _sha1Svc;
            AppointmentSvc = _appointmentSvc;
            PropertyAutoSyncRepository = _propertyAutoSyncRepository;
            RestrictedAccessFlagsRepository = _restrictedAccessFlagsRepository;
        }

        public bool cancelUpload { get; private set; }

        void CancelUpload()
        {
            cancelUpload = true;
        }

        /// <summary>
        /// Builds App.PropertySummaries and sets App.User, returning false when no user can be
        /// found or an error occurs. LocalOnly only decides where the user comes from. The
        /// summaries still come from the API whenever a connection exists, because the branch at
        /// the summary step tests isOnline alone.
        /// </summary>
        public async Task<bool> GetSummariesFromAPI(bool LocalOnly = false)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // A single check made here drives both the user branch and the summary branch
                    // below, so a connection lost midway is not noticed until a call fails.
                    var isOnline = NetworkHelpers.IsInternetConnection("You are currently offline.");
                    if (isOnline && !LocalOnly)
                    {
                        //get user from API, so we get all updates api user, and not local one
                        //this means if changes are made against the user, such as login and sig checks as they don't sync up
                        App.User = await UsrSvc.GetUserSummaryViewModel();
                    }
                    else
                    {
                        //no internet, get user from local first
                        App.User = UserRepo.List().FirstOrDefault();
                    }

                    // A found user is written back to the local table so a later offline start can
                    // read it, and the user's photo and header images are cached to disk.
                    if (App.User != null)
                    {
                        //update or insert user
                        UserRepo.InsertOrReplace(App.User, true);

                        if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                            await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                        if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                            await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);
                    }
                    else
                    {
                        //failsafe, attempt to get remotely when online, otherwise from our DB
                        if (isOnline)
                            App.User = await UsrSvc.GetUserSummaryViewModel();
                        else
                            App.User = UserRepo.List().FirstOrDefault();
                        // With no user from either source the method stops before touching
                        // summaries, leaving App.PropertySummaries as it was.
                        if (App.User == null)
                            return false;
                        // A user obtained in this fallback branch is not written to UserRepo. Its
                        // images are cached only when online, since offline the URLs could not be
                        // fetched.
                        if (isOnline)
                        {
                            if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                                await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                            if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                                await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);
                        }
                    }


                    // Starts empty, so the UUID duplicate check in the offline branch compares
                    // only against properties already added in this call.
                    List<PropertySummaryViewModel> response = new List<PropertySummaryViewModel>();

                    if (isOnline)
                    {
                        //summaries are coming from API with restricted access calculated
                        App.PropertySummariesAreFromLocalDb = false;
                        response = await Prop.GetSummaries();
                        foreach (PropertySummaryViewModel psm in response)
                        {
                            //save property images                           
                            if (!string.IsNullOrWhiteSpace(psm.ImageUrl))
                            {
                                // The image is saved first so GetBytesFromDisk can read it back.
                                // Each summary then carries its image bytes in PhotoBinary.
                                await ImageService.SaveIfNotOnDisk(psm.ImageUrl);
                                psm.PhotoBinary = ImageService.GetBytesFromDisk(psm.ImageUrl);
                            }
                        }

                        // Flags are cleared only after GetSummaries succeeded, so a failed fetch
                        // keeps the previous flags. After this step the table holds exactly the
                        // restricted properties in this response.
                        RestrictedAccessFlagsRepository.DeleteAll();

                        //set autosync per property
                        double c = response.Count;
                        double counter = 0;
                        // Sent once before the loop so the stage appears even when the response is
                        // empty.
                        UpdateProgress("Connected to server   (Stage 1 of 10)", 0);
                        foreach (var vm in response)
                        {
                            // PropUUID.Value and App.User.UUID.Value throw when null. The outer
                            // catch then logs the error and the method returns false.
                            var propertyAutoSync = this.PropertyAutoSyncRepository.GetByPropertyId(vm.PropUUID.Value, App.User.UUID.Value);
                            vm.AutoSync = propertyAutoSync == null ? false : propertyAutoSync.AutoSync;
                            int percent = (int)((counter / c) * 10);
                            UpdateProgress("Connected to server   (Stage 1 of 10)", percent);
                            counter++;
                            if (vm.IsRestrictedAccess)
                            {
                                RestrictedAccessFlagsRepository.Insert(new RestrictedAccessFlag() { PropUUID = vm.PropUUID });
                            }
                        }
                    }
                    else
                    {
                        // get local sums as we have no internet
                        App.PropertySummariesAreFromLocalDb = true;
                        // Offline path. Each local property becomes a summary carrying its stored
                        // AutoSync flag and a restricted flag taken from the last online fetch.
                        foreach (var localProp in PropSrv.List())
                        {
                            // Skips a property whose UUID is already in the response, so duplicate
                            // UUIDs in the local list produce one summary.
                            if (!response.Any(c => c.PropUUID == localProp.UUID))
                            {
                                // The == true comparison turns both a missing row (null) and a
                                // stored false into false.
                                var autosync = this.PropertyAutoSyncRepository.GetByPropertyId(localProp.UUID.Value, App.User.UUID.Value)?.AutoSync == true ? true : false;
                                var passcode = this.RestrictedAccessFlagsRepository.List().FirstOrDefault(f => f.PropUUID == localProp.UUID);
                                response.Add(new PropertySummaryViewModel(localProp, autosync, passcode != null));
                            }
                        }
                    }

                    //create a situation, where the internal DB will check the summary UUIDs against the property UUIDs
                    //this will also apply to the network summaries, we need it to be based off our own property repo
                    //this allows us to have a field, IsSynced that is based off the actual data in local repo, or not
                    foreach (var vm in response)
                    {
                        // Runs for both online and offline summaries, so IsSynced always reflects
                        // the local property table rather than anything the API reports.
                        vm.IsSynced = PropSrv.GetById(vm.PropUUID.Value) != null;
                    }

                    //Set appstate summaries
                    App.PropertySummaries = response;

                    // App.PropertySummaries is assigned only after every step succeeded. On an
                    // exception the previous list stays in place.
                    return true;
                }
                catch (SQLiteException sqlE)
                {
                    // Only a message containing "Corrupt" triggers the rebuild prompt. The method
                    // returns false whether or not the user accepts it.
                    if (sqlE.Message.Contains("Corrupt"))
                        await DbCorruptAsync();

                    return false;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged to App Center Crashes and reported to the caller
                    // only as false.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// Same result as the offline branch of GetSummariesFromAPI without any network check. It
        /// also clears App.YourProperties, which makes a later offline GetFromAPI reload full
        /// properties from the local database.
        /// </summary>
        public async Task<bool> GetSummariesFromLocal()
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // Takes the first stored user and writes it straight back. The else branch
                    // reads the same table again, so a null here returns false.
                    App.User = UserRepo.List().FirstOrDefault();
                    if (App.User != null)
                    {
                        UserRepo.InsertOrReplace(App.User, true);
                    }
                    else
                    {
                        App.User = UserRepo.List().FirstOrDefault();
                        if (App.User == null)
                            return false;
                    }

                    List<PropertySummaryViewModel> response = new List<PropertySummaryViewModel>();

                    // get local sums as we have no internet
                    App.PropertySummariesAreFromLocalDb = true;
                    foreach (var localProp in PropSrv.List())
                    {
                        if (!response.Any(c => c.PropUUID == localProp.UUID))
                        {
                            var autosync = this.PropertyAutoSyncRepository.GetByPropertyId(localProp.UUID.Value, App.User.UUID.Value)?.AutoSync == true ? true : false;
                            var passcode = this.RestrictedAccessFlagsRepository.List().FirstOrDefault(f => f.PropUUID == localProp.UUID);
                            response.Add(new PropertySummaryViewModel(localProp, autosync, passcode != null));
                        }
                    }

                    //create a situation, where the internal DB will check the summary UUIDs against the property UUIDs
                    //this will also apply to the network summaries, we need it to be based off our own property repo
                    //this allows us to have a field, IsSynced that is based off the actual data in local repo, or not
                    foreach (var vm in response)
                    {
                        vm.IsSynced = PropSrv.GetById(vm.PropUUID.Value) != null;
                    }

                    //Set appstate summaries
                    App.PropertySummaries = response;

                    // An emptied App.YourProperties also changes the next online GetFromAPI: with
                    // nothing in memory, the API response replaces the list instead of being
                    // merged into it.
                    App.YourProperties?.Clear();

                    return true;
                }
                catch (SQLiteException sqlE)
                {
                    if (sqlE.Message.Contains("Corrupt"))
                        await DbCorruptAsync();

                    return false;
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// Refreshes the user, archive flags and inventory, then fetches full properties and writes
        /// them locally through UpdateLocal. A null propertyIds means properties with an upcoming
        /// appointment or a sync flag. Offline, or with LocalOnly, it falls back to the local
        /// database. It returns false on any error. Unlike the summary method it loads the full
        /// user view model, whose Inventory list is used below.
        /// </summary>
        public async Task<bool> GetFromAPI(List<Guid> propertyIds, bool LocalOnly = false)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // Progress runs from 10 to 100 across this method, and UpdateLocal holds it at
                    // 90 while writing.
                    UpdateProgress("Connected to server   (Stage 1e of 10)", 10);

                    var isOnline = NetworkHelpers.IsInternetConnection("You are currently offline.");
                    if (isOnline && !LocalOnly)
                    {
                        //get user from API, so we get all updates api user, and not local one
                        //this means if changes are made against the user, such as login and sig checks as they don't sync up
                        App.User = await UsrSvc.GetUserViewModel();
                    }
                    else
                    {
                        //no internet, get user from local first
                        App.User = UserRepo.List().FirstOrDefault();
                    }

                    if (App.User != null)
                    {
                        //update or insert user
                        UserRepo.InsertOrReplace(App.User, true);
                        if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                            await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                        if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                            await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);
                    }
                    else
                    {
                        //failsafe, attempt to get remotely when online, otherwise from our DB
                        if (isOnline)
                            App.User = await UsrSvc.GetUserViewModel();
                        else
                            App.User = UserRepo.List().FirstOrDefault();
                        if (App.User == null)
                            return false;
                        if (isOnline)
                        {
                            if (!string.IsNullOrWhiteSpace(App.User.PhotoUrl))
                                await ImageService.SaveIfNotOnDisk(App.User.PhotoUrl);
                            if (!string.IsNullOrWhiteSpace(App.User.HeaderUrl))
                                await ImageService.SaveIfNotOnDisk(App.User.HeaderUrl);
                        }
                    }
                    // Stages 2 and 3 are sent back to back with no work between them.
                    UpdateProgress("Connected to server   (Stage 2 of 10)", 20);

                    UpdateProgress("Connected to server   (Stage 3 of 10)", 30);
                    //Archive local Properties where summries from the API detect an archived property
                    if (isOnline)
                    {
                        // Properties the API reports as archived are flagged Archived in the local
                        // table and updated, not deleted. Archived properties with no local copy
                        // are ignored.
                        var archivedProperties = await Prop.GetArchivedSummaries();
                        foreach (var archivedProp in archivedProperties)
                        {
                            var propToBeArchived = PropSrv.GetById(archivedProp.PropUUID.Value);
                            if (propToBeArchived != null)
                            {
                                propToBeArchived.Archived = true;
                                PropSrv.Update(propToBeArchived, true);
                            }
                        }
                    }
                    UpdateProgress("Connected to server   (Stage 4 of 10)", 40);

                    //get inventory
                    //Get network inventory or use local cache to store
                    UpdateProgress("Connected to server   (Stage 5 of 10)", 50);
                    // App.AllInventory is set to the same list object as App.User.Inventory, so
                    // items appended to it below also appear in the user's inventory. This list
                    // still includes archived items, even though only non-archived ones are stored
                    // locally.
                    App.AllInventory = App.User.Inventory;
                    // Only a non-empty API inventory replaces the local catalogue. With a null or
                    // empty list the local catalogue is kept and becomes App.AllInventory instead.
                    if (App.User.Inventory != null && App.User.Inventory.Count > 0)
                    {
                        // The catalogue is cleared before the inserts. If every insert fails, the
                        // local table is left empty while App.AllInventory still holds the API
                        // list.
                        InvSvc.DeleteAll();
                        //The problem was some archived items were coming back in the api call - do not show archived items on any area that could save a report new data from here on out
                        foreach (var inv in App.User.Inventory.Where(i => i.Archived != true).OrderBy(i=>i.SortOrder))
                        {
                            // Each item has its own try, so one bad item is logged and skipped and
                            // the rest still load.
                            try
                            {
                                InvSvc.InsertOrReplace(inv, true);
                            }
                            catch (Exception ex)
                            {
                                //fail silently - we still need to load property
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                            }
                        }
                    }
                    else
                        App.AllInventory = InvSvc.List().ToList();

                    //add in local items, if they dont come back from API - This will be existing inventory items that are being referenced by existing properties but are not in use currently
                    foreach (var inv in InvSvc.List().ToList())
                    {
                        // Matches by UUID, so an item is added only when App.AllInventory has no
                        // entry with that UUID.
                        if (!App.AllInventory.Any(c => c.UUID == inv.UUID))
                        {
                            App.AllInventory.Add(inv);
                        }
                    }


                    //get properties
                    UpdateProgress("Connected to server   (Stage 6 of 10)", 60);
                    List<Property> response = new List<Property>();
                    // The connection is checked again here, so a connection lost since the start
                    // of the method sends the run down the local branch.
                    if (!LocalOnly && NetworkHelpers.IsInternetConnection("You are currently offline."))
                    {
                        if (propertyIds == null)
                        {
                            // When nothing qualifies, the method returns true at 60 percent. It
                            // leaves App.YourProperties and App.PropertiesSyncingLocally untouched
                            // and sends no final stage. A non-null empty list passed in is not
                            // replaced and goes to the API call as is.
                            propertyIds = AppointmentSvc.GetpropertiesWithUpcomingAppointmentOrHaveSyncFlagGuids();
                            //if there are no properties we just finish there
                            if(!propertyIds.Any())
                            {
                                return true;
                            }
                        }

                        // API CALL!!!
                        UpdateProgress("Connected to server   (Stage 7 of 10)", 70);
                        response = await Prop.Get(propertyIds);
                        UpdateProgress("Connected to server   (Stage 8 of 10)", 80);

                        // Merge rule: API versions win, and in-memory properties missing from the
                        // response are appended. With YourProperties {A, B} and a response {B',
                        // C}, the result is {B', C, A}. An empty response leaves
                        // App.YourProperties unchanged.
                        if (App.YourProperties != null && App.YourProperties.Any())
                        {
                            if (response != null && response.Any())
                            {
                                foreach (var p in App.YourProperties)
                                {
                                    if (response.FirstOrDefault(x => x.UUID == p.UUID) == null)
                                        response.Add(p);
                                }
                                App.YourProperties = response;
                            }
                        }
                        else
                        {
                            App.YourProperties = response;
                        }

                        // Every property in the merged response is queued, including in-memory
                        // ones appended above, so UpdateLocal writes those to the database too.
                        App.PropertiesSyncingLocally = response.Select(p => p.UUID.Value).ToList();
                        // Awaited, so the final stage and true come only after every queued
                        // property has been attempted. UpdateLocal logs and toasts per-property
                        // failures without rethrowing, so true does not mean every write
                        // succeeded.
                        await UpdateLocal(response);
                    }
                    else
                    {
                        // Offline, properties already in memory are kept as they are. The database
                        // is read only when nothing is loaded.
                        if (App.YourProperties == null || !App.YourProperties.Any())
                        {
                            // just grab from localDB
                            await LoadFromLocal();
                        }
                        // An empty queue tells other code that no property is being written
                        // locally.
                        App.PropertiesSyncingLocally = new List<Guid>();
                    }
                    UpdateProgress("Connected to server   (Stage 10 of 10)", 100);
                    return true;
                }
                catch (SQLiteException sqlE)
                {
                    if (sqlE.Message.Contains("Corrupt"))
                        await DbCorruptAsync();

                    return false;
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// Writes each queued property through ProcessUpdateLocalProperty, one at a time,
        /// announcing each success. The queue in App.PropertiesSyncingLocally is shared, and the
        /// counter and queue rules are explained inside the loop.
        /// </summary>
        public Task UpdateLocal(List<Property> PropertiesFromApi)
        {
           return Task.Run(async () =>
            {

                // In GetFromAPI this count equals the number of queued UUIDs, since both come from
                // the same response.
                int totalPropertiesCount = PropertiesFromApi.Count();
                int counter = 0;

                // A property released from the device meanwhile leaves PropertiesSyncingLocally
                // unwritten, so the loop also ends when no id is left.
                while (counter < totalPropertiesCount && App.PropertiesSyncingLocally.Any())
                {
                    try
                    {
                        string nextToProcess;
                        // App.PriorityTosync is checked on every pass, so setting it while the
                        // loop runs moves that property to the front of the next choice, as long
                        // as it is still queued.
                        if (App.PriorityTosync != null && App.PropertiesSyncingLocally.Contains(App.PriorityTosync.Value))
                            nextToProcess = App.PriorityTosync.Value.ToString();
                        else
                            nextToProcess = App.PropertiesSyncingLocally.FirstOrDefault().ToString();

                        // First() throws when the chosen UUID has no match in PropertiesFromApi;
                        // the catch logs and toasts but counter does not advance, so the loop
                        // retries the same id. A failed write lands there too, its id already off
                        // the list. Otherwise the loop ends when counter reaches the property count,
                        // one step per successful pass, or when no id is left.
                        await ProcessUpdateLocalProperty(PropertiesFromApi.Where(p => p.UUID == new Guid(nextToProcess)).First());

                        // PropertySynced is sent only after a successful write and carries the
                        // property's UUID.
                        MessagingCenter.Send(this, Messages.PropertySynced, new Guid(nextToProcess));
                        counter++;
                    }
                    catch (Exception e)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                        var toast = e.ToString();
                        // This compares the whole message with "Corrupt", unlike the Contains test
                        // used in the other methods.
                        if (e.Message == "Corrupt")
                            await DbCorruptAsync();
                        // The full exception text, stack trace included, is shown as a toast for
                        // every failed pass.
                        App.Dialogs.Toast(toast);
                    }
                }
            });
        }

        /// <summary>
        /// Asks the user to sign out so the database can be rebuilt. Nothing is deleted here. On
        /// confirmation two DeleteDatabase messages go out, one with this service as sender and one
        /// with the MenuPageViewModel from ViewModelLocator, so subscribers listening for either
        /// sender type receive it. A declined prompt does nothing.
        /// </summary>
        public async Task DbCorruptAsync()
        {
            bool result = await App.Dialogs.ConfirmAsync("Your database needs to be rebuilt. You will now be signed out so the database can be re-created.", "Database Error", "Sign Out");
            if (result)
            {
                MessagingCenter.Send<SyncService, bool>(this, Messages.DeleteDatabase, true);
                MessagingCenter.Send<MenuPageViewModel, bool>(ViewModelLocator.MenuPageViewModel, Messages.DeleteDatabase, true);
            }
        }

        /// <summary>
        /// Writes one API property and its children in a fixed order: property, image, contacts,
        /// reports with conditions and photos, then rooms with their inventory. Each child is
        /// stamped with the property's UUID before it is stored, because the load path and
        /// ClearLocalProperty find children by that field.
        /// </summary>
        private async Task ProcessUpdateLocalProperty(Property apiProp)
        {
            try
            {
                UpdateProgress("Connected to server   (Stage 9 of 10)", 90);
                PropSrv.InsertOrReplace(apiProp, false);
                UpdateProgress("Connected to server   (Stage 9 of 10)", 90);

                //save property image
                if (!string.IsNullOrWhiteSpace(apiProp.ImageUrl))
                    await ImageService.SaveIfNotOnDisk(apiProp.ImageUrl);

                //contacts
                foreach (var cont in apiProp.Contacts)
                {
                    if (!string.IsNullOrWhiteSpace(cont.PhotoUrl))
                        await ImageService.SaveIfNotOnDisk(cont.PhotoUrl);
                    // Without this stamp, LoadLocalProperties would not attach the contact to the
                    // property on the next offline load.
                    cont.PropertyUUID = apiProp.UUID;
                    ContSrvc.InsertOrReplace(cont, false);
                }
                UpdateProgress("Connected to server   (Stage 9 of 10)", 90);

                //reports with their inventory conditions and photos
                foreach (var rep in apiProp.Reports)
                {
                    // Reports are stamped so ProcessLoadFromLocal and ClearLocalProperty can find
                    // them by PropertyUUID.
                    rep.PropertyUUID = apiProp.UUID;
                    RepSvc.InsertOrReplace(rep, false);
                    if (rep.Inventory != null)
                    {
                        foreach (var inv in rep.Inventory)
                        {
                            // The condition rows also carry the property UUID, which the
                            // PreviousInventory lookup in ProcessLoadFromLocal filters on.
                            inv.PropertyUUID = apiProp.UUID;
                            RepInvCondSvc.InsertOrReplace(inv, false);
                            if (inv.PhotoUrls != null)
                            {
                                foreach (var pho in inv.PhotoUrls)
                                {
                                    if (!string.IsNullOrWhiteSpace(pho.PhotoUrl))
                                        await ImageService.SaveIfNotOnDisk(pho.PhotoUrl);
                                    // Photos are stored as they came from the API, with no
                                    // property stamp. They are later matched by ReportId and
                                    // InventoryId.
                                    RepInvCondPhotoSvc.InsertOrReplace(pho, false);
                                }
                            }
                        }
                    }
                    UpdateProgress("Connected to server   (Stage 9 of 10)", 90);
                }
                UpdateProgress("Connected to server   (Stage 9 of 10)", 90);

                //rooms and room inventory, archived room inventory is removed locally
                foreach (var rm in apiProp.Rooms)
                {
                    rm.PropertyUUID = apiProp.UUID;
                    RoomSvc.InsertOrReplace(rm, false);
                    foreach (var roomInv in rm.Inventory)
                    {
                        // An archived room item is removed from the local table by UUID instead of
                        // stored, so a later load no longer shows it. The room itself is still
                        // stored even if all of its items are archived.
                        if (roomInv.Archived)
                            RoomInvSvc.Delete(roomInv.UUID.Value);
                        else
                            RoomInvSvc.InsertOrReplace(roomInv, false);
                    }
                    UpdateProgress("Connected to server   (Stage 9 of 10)", 90);
                }
                // Labelled stage 10 but reports 90. The 100 comes from GetFromAPI once UpdateLocal
                // has finished.
                UpdateProgress("Connected to server   (Stage 10 of 10)", 90);

                // Taking the id off PropertiesSyncingLocally is the step that lets UpdateLocal
                // choose a different property next. On an exception the catch takes it off too and
                // passes the error on, so UpdateLocal neither announces nor counts the property.
                App.PropertiesSyncingLocally.Remove(apiProp.UUID.Value);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                App.PropertiesSyncingLocally.Remove(apiProp.UUID.Value);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds one property's object graph from flat table lists by matching foreign keys,
        /// then appends it to App.YourProperties, which must already be a list. The Contacts, Rooms
        /// and Reports lists are replaced, not merged, so loading the same property twice does not
        /// duplicate children.
        /// </summary>
        void ProcessLoadFromLocal(Property ppty,
            IEnumerable<PropertyContact> Contacts,
            IEnumerable<PropertyRooms> Rooms,
            List<PropertyRoomInventory> RoomsInventory,         
            IEnumerable<PropertyReport> Reports,
            IEnumerable<PropertyReportItemCondition> ReportInventory,
            IEnumerable<PropertyReportItemConditionPhotos> ReportInventoryPhotos,
            IEnumerable<PropertyReportWearAndTear> WearTear)
        {
            ppty.Contacts = new List<PropertyContact>();
            if (Contacts != null)
            {
                foreach (var cont in Contacts.Where(c => c.PropertyUUID == ppty.UUID))
                {
                    ppty.Contacts.Add(cont);
                }
            }

            ppty.Rooms = new List<PropertyRooms>();
            if (Rooms != null)
            {
                foreach (var rm in Rooms.Where(r => r.PropertyUUID == ppty.UUID))
                {
                    rm.Inventory = new List<PropertyRoomInventory>();
                    var roomId = rm.UUID.Value;
                    // Room inventory is matched by PropertyRoomId. RoomsInventory is used without
                    // a null check, unlike the other inputs.
                    var rcon = RoomsInventory.Where(r => r.PropertyRoomId == roomId).ToList<PropertyRoomInventory>();
                    if (rcon != null)
                    {
                        rm.Inventory = rcon.ToList<PropertyRoomInventory>();

                        // ToList never returns null, so every room of the property is added,
                        // including one with no inventory.
                        ppty.Rooms.Add(rm);
                    }
                }
            }                

            ppty.Reports = new List<PropertyReport>();
            if (Reports != null)
            {
                foreach (var report in Reports.Where(c => c.PropertyUUID == ppty.UUID))
                {
                    // Conditions and wear-and-tear rows attach by ReportId.
                    report.Inventory = ReportInventory.Where(c => c.ReportId == report.UUID).ToList();
                    report.WearAndTear = WearTear.Where(c => c.ReportId == report.UUID).ToList();
                    if (report.Inventory != null)
                    {
                        foreach (var inv in report.Inventory.Where(c => c.ReportId == report.UUID))
                        {
                            // Takes the last CheckIn or Inspection row of this property for the same
                            // item in the same room.
                            inv.PreviousInventory = ReportInventory.Where(r => (r.ReportType == "CheckIn" || r.ReportType == "Inspection") && r.PropertyUUID == ppty.UUID && r.InventoryId == inv.InventoryId && r.RoomId == inv.RoomId).LastOrDefault();
                            // Photos are matched by ReportId and InventoryId only.
                            inv.PhotoUrls = ReportInventoryPhotos.Where(c => c.ReportId == report.UUID && c.InventoryId == inv.InventoryId).ToList();
                        }
                    }
                }
            }

            // Appends to the shared list. LoadLocalProperties resets that list before its loop, so
            // only this run's properties end up in it.
            App.YourProperties.Add(ppty);
        }

        /// <summary>
        /// Pushes local properties to the API. That is the given propertyId alone, or otherwise
        /// those with an upcoming appointment or a sync flag, plus every locally archived property.
        /// Image and signature bytes are uploaded to blob storage first, and each is replaced by
        /// its blob URL, saved to disk under that URL, cleared and persisted. This way a later sync
        /// does not upload it again. Both offline and on any exception the result is Success false
        /// with the "Can't Sync - Offline" error.
        /// </summary>
        public async Task<PropertyResponse> SyncToAPI(Guid? propertyId = null)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // One SAS URL is fetched per call and reused for every blob upload in it.
                    // Settings are refreshed and pushed before any property work.
                    if (NetworkHelpers.IsInternetConnection("You are currently offline."))
                    {
                        //package up all the properties to sync

                        var sasUrl = await UsrSvc.GetUploadSAS();

                        //Update related settings
                        await SettingsSvc.GetRemoteShortcuts();
                        // Reads App.User.ShortcutsEnabled, so App.User must be set. A null user
                        // throws and ends in the catch below.
                        await UsrSvc.UpdateSettings(new ViewModels.SettingsModels.SettingsAPIModel() { UseShortCuts = App.User.ShortcutsEnabled });

                        List<Property> properties = new List<Property>();
                        if (propertyId.HasValue)
                        {
                            properties.Add(PropSrv.GetById(propertyId.Value));
                        }
                        else
                        {
                            var propWhereSyncYesOrAppointmentUpcoming = AppointmentSvc.GetpropertiesWithUpcomingAppointmentOrHaveSyncFlag();
                            properties.AddRange(propWhereSyncYesOrAppointmentUpcoming);
                        }
                        // Every child table is read once into memory and filtered per property in
                        // the loop, which avoids one query per property.
                        var contactsList = ContSrvc.ListAll().ToList();
                        var roomList = RoomSvc.ListAll().ToList();
                        var reportlist = RepSvc.List().ToList();
                        var repInvCondList = RepInvCondSvc.List().ToList();
                        var repInvCondPhotoList = RepInvCondPhotoSvc.List().ToList();
                        var repWearTearList = RepWearTear.List().ToList();
                        var roomInvlist = RoomInvSvc.ListAll().ToList();
                        var sigList = SigRepo.List().ToList();
                        // Archived rows come from the whole property table regardless of sync
                        // flags and are sent to ArchiveProperties after the main push.
                        var archivedList = PropSrv.ListAll().Where(x => x.Archived == true).ToList();

                        // With nothing to push and nothing to archive, no API call is made. The
                        // result reports zero local properties.
                        if (properties.Count == 0 && archivedList.Count == 0)
                        {
                            return new PropertyResponse() { Success = false, NumberOfLocalProperties = 0};
                        }

                        //update properties with images and complex data elements
                        List<Property> props = new List<Property>();
                        foreach (var p in properties)
                        {
                            p.Contacts = new List<PropertyContact>();
                            foreach (var cont in contactsList.Where(c => c.PropertyUUID == p.UUID))
                            {
                                // Example of the swap: a contact holding bytes gets its PhotoUrl
                                // set to the new blob's absolute URI, the bytes are written to
                                // disk under that URL, PhotoBinary is set to null, and the contact
                                // is saved. The next sync sees PhotoBinary null and skips the
                                // upload.
                                if (cont.PhotoBinary != null)
                                {
                                    var url = await BlobStorageService.SaveBlockBlob(sasUrl, cont.PhotoBinary);
                                    cont.PhotoUrl = url.Uri.AbsoluteUri;
                                    //update the associated path to the image
                                    ImageService.SaveToDisk(cont.PhotoUrl, cont.PhotoBinary);
                                    //clear the binary
                                    cont.PhotoBinary = null; //using local storage so we should clear
                                    //update the local contact store
                                    ContSrvc.InsertOrReplace(cont, true);
                                }

                                //fill in related info for object
                                p.Contacts.Add(cont);
                            }
                            p.Rooms = new List<PropertyRooms>();
                            foreach (var rm in roomList.Where(r => r.PropertyUUID == p.UUID))
                            {
                                // Room inventory attaches by PropertyRoomId. Rooms themselves have
                                // no binaries to upload.
                                rm.Inventory = roomInvlist.Where(c => c.PropertyRoomId == rm.UUID).ToList();
                                p.Rooms.Add(rm);
                            }
                            p.Reports = new List<PropertyReport>();
                            foreach (var rep in reportlist.Where(c => c.PropertyUUID == p.UUID))
                            {
                                rep.Inventory = repInvCondList.Where(c => c.ReportId == rep.UUID).ToList();
                                rep.Signatures = sigList.Where(s => s.ReportId == rep.UUID).ToList();
                                foreach (var inv in rep.Inventory)
                                {
                                    // Here photos match on report, item and room, so the same item
                                    // in two rooms of one report keeps separate photo sets.
                                    var repInvPhotoUrls = repInvCondPhotoList.Where(c => c.ReportId == rep.UUID && c.InventoryId == inv.InventoryId && c.RoomId == inv.RoomId).ToList();
                                    foreach (var pho in repInvPhotoUrls)
                                    {
                                        if (pho.PhotoBinary != null)
                                        {
                                            var url = await BlobStorageService.SaveBlockBlob(sasUrl, pho.PhotoBinary);
                                            pho.PhotoUrl = url.Uri.AbsoluteUri;
                                            //update the associated path to the image
                                            ImageService.SaveToDisk(pho.PhotoUrl, pho.PhotoBinary);
                                            //clear the binary
                                            pho.PhotoBinary = null; //using local storage so we should clear
                                            //update the local photo store
                                            RepInvCondPhotoSvc.InsertOrReplace(pho, true);
                                        }
                                    }
                                    // inv.PhotoUrls holds the same objects just uploaded, so the
                                    // later pass over inventory photos finds their PhotoBinary
                                    // already null and skips them.
                                    inv.PhotoUrls = repInvPhotoUrls;
                                }
                                rep.WearAndTear = repWearTearList.Where(c => c.ReportId == rep.UUID).ToList();
                                p.Reports.Add(rep);
                            }

                            //SIG
                            foreach (var rep in p.Reports)
                            {
                                // The report's own signature image is uploaded and replaced by a
                                // URL. The report row is saved again so the cleared image is not
                                // re-sent.
                                if (rep.SignatureImage != null)
                                {
                                    var url = await BlobStorageService.SaveBlockBlob(sasUrl, rep.SignatureImage);
                                    //update the associated path to the image
                                    rep.Signature = url.Uri.AbsoluteUri;
                                    ImageService.SaveToDisk(rep.Signature, rep.SignatureImage);
                                    //clear the binary
                                    rep.SignatureImage = null; //using local storage so we should clear 
                                    //update the local Report store
                                    RepSvc.InsertOrReplace(rep, true);
                                }

                                //Additional Sigs
                                foreach (var s in rep.Signatures)
                                {
                                    if (s.SignatureImage != null)
                                    {
                                        // A failed additional-signature upload is logged and
                                        // skipped while the sync continues. The other uploads have
                                        // no such guard, so their failure ends the whole sync in
                                        // the outer catch.
                                        try
                                        {
                                            var url = await BlobStorageService.SaveBlockBlob(sasUrl, s.SignatureImage);
                                            s.SignatureImagePhotoUrl = url.Uri.AbsoluteUri;
                                            //update the associated path to the image
                                            ImageService.SaveToDisk(s.SignatureImagePhotoUrl, s.SignatureImage);
                                            //clear the binary
                                            s.SignatureImage = null; //using local storage so we should clear 
                                                                       //update the local Signature store
                                            SigRepo.InsertOrReplace(s, true);
                                        }
                                        catch (Exception ex)
                                        {
                                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                                        }
                                    }
                                }

                                //Add in other inventory item photos
                                foreach (var inventory in rep.Inventory)
                                {
                                    // This second pass over inventory photos uploads only photos
                                    // still holding bytes. Ones already handled in the earlier
                                    // loop are skipped.
                                    foreach (var photo in inventory.PhotoUrls)
                                        if (photo.PhotoBinary != null)
                                        {
                                            var url = await BlobStorageService.SaveBlockBlob(sasUrl, photo.PhotoBinary);
                                            photo.PhotoUrl = url.Uri.AbsoluteUri;
                                            //update the associated path to the image
                                            ImageService.SaveToDisk(photo.PhotoUrl, photo.PhotoBinary);
                                            //clear the binary
                                            photo.PhotoBinary = null; //using local storage so we should clear
                                            //update the local photo store
                                            RepInvCondPhotoSvc.InsertOrReplace(photo, true);
                                        }
                                }
                            }

                            // The property image is uploaded last. The property row is saved right
                            // after it is added to props, so the stored row has the new ImageUrl
                            // and no bytes.
                            if (p.PhotoBinary != null)
                            {
                                var url = await BlobStorageService.SaveBlockBlob(sasUrl, p.PhotoBinary);
                                p.ImageUrl = url.Uri.AbsoluteUri;
                                //update the associated path to the image
                                ImageService.SaveToDisk(p.ImageUrl, p.PhotoBinary);
                                //clear the binary
                                p.PhotoBinary = null; //using local storage so we should clear
                            }


                            // props holds only properties whose uploads all succeeded. Any upload
                            // exception above aborts before the API post.
                            props.Add(p);

                            //update the local property store
                            PropSrv.InsertOrReplace(p, true);
                        }

                        //create any new inventory items on API if they don't already exist
                        await UsrSvc.AddInventoryItems();

                        //push to API
                        var propertyResponse = await Prop.AddUpdateProperty(props);

                        //run property sync to add inventory if needed
                        await UsrSvc.AddInventoryItems();

                        //run archive
                        await Prop.ArchiveProperties(archivedList);
                        // Before this return, inventory items are created on the API both before
                        // and after AddUpdateProperty, and archiving runs after the push. Only the
                        // AddUpdateProperty response is returned, and the archive result is not
                        // part of it.
                        return propertyResponse;
                    }
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
                // Reached both when offline and after any caught exception, so callers cannot tell
                // the two apart from this response.
                return new PropertyResponse() { Success = false, Errors = "Can't Sync - Offline" };
            });
        }

        /// <summary>
        /// Runs LoadLocalProperties on a background thread and returns App.YourProperties as
        /// rebuilt by it.
        /// </summary>
        public async Task<List<Property>> LoadFromLocal()
        {
            return await Task.Run(() =>
            {
                return LoadLocalProperties();
            });

        }

        /// <summary>
        /// Reads every table once, then rebuilds App.YourProperties from scratch, handling
        /// App.PriorityTosync first when it is a local property. With local properties [A, B, C]
        /// and priority C, the order is C, A, B: C is removed after its turn, so later passes take
        /// the first remaining id.
        /// </summary>
        private List<Property> LoadLocalProperties()
        {
            //read everything in from local
            //read local db for historical data
            var propertiesQry = PropSrv.List();
            var ContactsQry = ContSrvc.List();
            var RoomsQry = RoomSvc.List();
            var RoomInventryQ = RoomInvSvc.List();
            // Materialised because ProcessLoadFromLocal takes room inventory as a List.
            var rcon = RoomInventryQ.ToList<PropertyRoomInventory>();

            var ReportsQry = RepSvc.List();
            var ReportConQry = RepInvCondSvc.List();
            var ReportInvCondPhotosQry = RepInvCondPhotoSvc.List();
            var wearTear = RepWearTear.List();
            // Replaced rather than cleared, so any list a caller held from before keeps its old
            // contents. Only local database properties end up in the new one.
            App.YourProperties = new List<Property>();
            var properties = propertiesQry.ToList();

            var propIds = properties.Select(p => p.UUID.Value).ToList();
            while (propIds.Count() > 0)
            {
                Guid nextToProcess;
                if (App.PriorityTosync != null && propIds.Contains(App.PriorityTosync.Value))
                    nextToProcess = App.PriorityTosync.Value;
                else
                    nextToProcess = propIds.FirstOrDefault();

                // The id is removed before processing, so each property is handled once and the
                // loop always shrinks. An exception in ProcessLoadFromLocal propagates out of the
                // method.
                propIds.Remove(nextToProcess);
                ProcessLoadFromLocal(properties.Where(p => p.UUID == nextToProcess).First(),
                    ContactsQry,
                    RoomsQry,
                    rcon,
                    ReportsQry,
                    ReportConQry,
                    ReportInvCondPhotosQry,
                    wearTear);
            }

            // The same list object that App.YourProperties now points to.
            return App.YourProperties;
        }

        /// <summary>
        /// Clears ten tables: contacts, properties, rooms, room inventory, inventory catalogue,
        /// users, reports, report conditions, condition photos and wear and tear. Signature,
        /// auto-sync and restricted-flag rows are left in place.
        /// </summary>
        public void WipeOutDB()
        {
            ContSrvc.DeleteAll();
            PropSrv.DeleteAll();
            RoomSvc.DeleteAll();
            RoomInvSvc.DeleteAll();
            InvSvc.DeleteAll();
            UserRepo.DeleteAll();
            RepSvc.DeleteAll();
            RepInvCondSvc.DeleteAll();
            RepInvCondPhotoSvc.DeleteAll();
            RepWearTear.DeleteAll();
        }

        /// <summary>
        /// Deletes one property and its children, children first: report conditions and photos then
        /// each report, then room inventory, catalogue items tied to each room, and each room, then
        /// contacts, and finally the property. Wear-and-tear and signature rows are not touched.
        /// Any exception returns false without logging.
        /// </summary>
        public async Task<bool> ClearLocalProperty(Guid propertyId)
        {
            return await Task.Run(() =>
            {
                try
                {
                    //delete reports and report related data
                    foreach (var report in RepSvc.List().Where(r => r.PropertyUUID == propertyId))
                    {
                        // The table is listed again for each report and filtered in memory by
                        // ReportId.
                        foreach (var report_inv in RepInvCondSvc.List().Where(i2 => i2.ReportId == report.UUID))
                        {
                            RepInvCondSvc.Delete(report_inv.UUID.Value);
                        }
                        foreach (var report_inv_photo in RepInvCondPhotoSvc.List().Where(i2 => i2.ReportId == report.UUID))
                        {
                            RepInvCondPhotoSvc.Delete(report_inv_photo.UUID.Value);
                        }
                        RepSvc.Delete(report.UUID.Value);
                    }


                    //delete inventory from children rooms
                    foreach (var room in RoomSvc.List().Where(r => r.PropertyUUID == propertyId))
                    {
                        foreach (var roomInventory in RoomInvSvc.List().Where(i2 => i2.PropertyRoomId == room.UUID))
                        {
                            RoomInvSvc.Delete(roomInventory.UUID.Value);
                        }
                        // Catalogue items are removed only when their PropertyRoomId points at one
                        // of this property's rooms.
                        foreach (var inventory in InvSvc.List().Where(i => i.PropertyRoomId == room.UUID))
                        {
                            InvSvc.Delete(inventory.UUID.Value);
                        }
                        RoomSvc.Delete(room.UUID.Value);
                    }

                    //delete contacts
                    foreach (var contact in ContSrvc.List().Where(c => c.PropertyUUID == propertyId))
                    {
                        ContSrvc.Delete(contact.UUID.Value);
                    }

                    //delete prop
                    PropSrv.Delete(propertyId);
                    return true;

                }
                catch (Exception ex)
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Every progress update is a SyncProgress message carrying a DialogProgress with the title
        /// and percent. Subscribers decide how to show it. With LogRemote set, the message is also
        /// sent as an App Center Analytics event.
        /// </summary>
        private void UpdateProgress(string Message, int PercentComplete = 0, bool LogRemote = false)
        {
            MessagingCenter.Send(this, Messages.SyncProgress, new DialogProgress() { Title = Message, Percent = PercentComplete });
            if (LogRemote)
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(Message);
            }
        }
    }
}
