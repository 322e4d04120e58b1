/*
 * Backs a login and registration screen: field setters re-run simple validation to enable the
 * sign-in or sign-up buttons, commands switch between the two tabs and among three account roles,
 * and sign-in or sign-up goes through the injected login service before replacing the home page's
 * detail with a new navigation page. Role choice is kept as three flags where false marks the
 * chosen role, and CreateUser reads those flags to pick the user type. The constructor shows the
 * login tab, selects the agent role and subscribes to messaging-center events that clear the login
 * fields, close the modal or store Facebook details in Settings. Plain auto-properties raise no
 * change events, so each method that changes them raises OnPropertyChanged by name.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.AppServices;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.Views.MenuPages.Login;
using Xamarin.Forms;
namespace LorreLio.ViewModels
{
    /// <summary>
    /// View model bound to the login page; it inherits navigation (Navi, PageFac) and
    /// property-change support from BaseViewModel.
    /// </summary>
    public class LoginViewModel : BaseViewModel, IViewModel
    {
        #region Backing fields and Properties
        /// <summary>
        /// Credential fields; _email/_password feed the login tab and the _reg* fields feed the
        /// registration tab.
        /// </summary>
        string _email,
               _password,
               _regemail,
               _regpassword,
               _confregpassword,
               _firstName,
               _lastName;


        /// <summary>
        /// Every change recomputes EnableButtons through CheckInput and notifies the view so the
        /// sign-in button tracks the current input.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                EnableButtons = CheckInput();
                OnPropertyChanged("EnableButtons");
            }
        }
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                EnableButtons = CheckInput();
                OnPropertyChanged("EnableButtons");
            }
        }

        /// <summary>
        /// Changes recompute EnableRegButtons through CheckRegInput, which looks only at RegEmail
        /// and RegPassword.
        /// </summary>
        public string RegEmail
        {
            get { return _regemail; }
            set
            {
                _regemail = value;
                EnableRegButtons = CheckRegInput();
                OnPropertyChanged("EnableRegButtons");
            }
        }
        public string RegPassword
        {
            get { return _regpassword; }
            set
            {
                _regpassword = value;
                EnableRegButtons = CheckRegInput();
                OnPropertyChanged("EnableRegButtons");
            }
        }
        /// <summary>
        /// Checked against RegPassword only when sign-up is pressed, not in CheckRegInput.
        /// </summary>
        public string ConfirmRegPassword
        {
            get { return _confregpassword; }
            set
            {
                _confregpassword = value;
                EnableRegButtons = CheckRegInput();
                OnPropertyChanged("EnableRegButtons");
            }
        }
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                EnableButtons = CheckInput();
            }
        }
        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                EnableButtons = CheckInput();
                OnPropertyChanged("EnableButtons");
            }
        }
        /// <summary>
        /// Auto-properties raise no change events themselves, so callers must notify after
        /// assigning them.
        /// </summary>
        public bool EnableButtons
        {
            get; set;
        }
        public bool EnableRegButtons
        {
            get; set;
        }
        public bool IsLoginVisible
        {
            get; set;
        }
        public bool IsRegisterVisible
        {
            get; set;
        }
        public bool IsLoginEnabled
        {
            get; set;
        }
        public bool IsRegisterEnabled
        {
            get; set;
        }
        /// <summary>
        /// Role flags are inverted: the selected role's flag is false and the others are true, so a
        /// button cannot be pressed for the role already chosen.
        /// </summary>
        public bool IsClerkEnabled
        {
            get; set;
        }
        public bool IsAgentEnabled
        {
            get; set;
        }
        public bool IsLandlordEnabled
        {
            get; set;
        }

        #endregion

        #region Dependancy Injections
        /// <summary>
        /// Injected through the constructor and used for both LoginAsync and RegisterAsync.
        /// </summary>
        ILoginService LoginSrvc
        {
            get; set;
        }
        #endregion

        #region Colors
        public Color LoginSelectColor
        {
            get; set;
        }
        public Color RegisterSelectColor
        {
            get; set;
        }
        public Color LoginColor
        {
            get; set;
        }
        public Color RegisterColor
        {
            get; set;
        }
        public Color AgentBackground
        {
            get; set;
        }
        public Color ClerkBackground
        {
            get; set;
        }
        public Color LandlordBackground
        {
            get; set;
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new Command wrapping the matching handler.
        /// </summary>
        public ICommand LoginCommand => new Command(btnLoginClick);
        public ICommand ForgotPasswordCommand => new Command(btnForgotPasswordClick);
        public ICommand SignupCommand => new Command(btnSignUpClick);
        public ICommand ShowLoginCommand => new Command(ShowLogin);
        public ICommand ShowRegisterCommand => new Command(ShowRegister);
        public ICommand AgentCommand => new Command(AgentSelected);
        public ICommand ClerkCommand => new Command(ClerkSelected);
        public ICommand LandlordCommand => new Command(LandlordSelected);
        #endregion


        /// <summary>
        /// ShowLogin runs first so the login tab is visible on open.
        /// </summary>
        public LoginViewModel(IAppNavigation _navi, IPageFactory _page, ILoginService _login)
        {
            Navi = _navi;
            PageFac = _page;
            LoginSrvc = _login;

            ShowLogin();
            // Agent is the default role: only IsAgentEnabled is false, which CreateUser maps to
            // UserType.Agent.
            IsAgentEnabled = false;
            IsLandlordEnabled = true;
            IsClerkEnabled = false;

            AgentBackground = Color.FromHex("#D0D0D0");
            ClerkBackground = Color.FromHex("#D0D0D0");
            LandlordBackground = Color.FromHex("#D0D0D0");


            // Subscriptions are tied to this instance as the subscriber.
            RegisterMessaging();

            OnPropertyChanged("IsAgentEnabled");
            OnPropertyChanged("IsClerkEnabled");
            OnPropertyChanged("IsLandlordEnabled");
            OnPropertyChanged("AgentBackground");
            OnPropertyChanged("LandlordBackground");
            OnPropertyChanged("ClerkBackground");
        }

        /// <summary>
        /// Returns true only when both fields are set, the email passes ValidEmail and the password
        /// is non-empty; a null field gives false without calling ValidEmail.
        /// </summary>
        private bool CheckInput()
        {
            var result = false;

            if (Email != null && Password != null)
            {
                result = Email.ValidEmail() && Password.Length > 0;
            }
            return result;
        }
        /// <summary>
        /// Same rule as CheckInput, applied to the registration email and password; names and the
        /// confirmation are not checked here.
        /// </summary>
        private bool CheckRegInput()
        {
            var result = false;

            if (RegEmail != null && RegPassword != null)
            {
                result = RegEmail.ValidEmail() && RegPassword.Length > 0;
            }
            return result;
        }
        public void RegisterMessaging()
        {
            // Setting both fields to an empty string goes through the setters, so EnableButtons is
            // recomputed and is false because the password length is zero.
            MessagingCenter.Subscribe<AppNavigation, bool>(this, Messages.LoginLoaded, (sender, arg) =>
            {
                Email = string.Empty;
                Password = string.Empty;
            });

            // The modal is popped on the main thread because the message may arrive from another
            // thread.
            MessagingCenter.Subscribe<Login, bool>(this, Messages.AlreadyLoggedIn, (sender, arg) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                    await Navi.PopModal();
                });

            });

            // The payload is parsed as a JSON object whose "name" and "id" values are stored in
            // Settings as the user name and password.
            MessagingCenter.Subscribe<Login, string>(this, Messages.FacebookLoginCompleted, (sender, arg) =>
            {
                var facebookObj = Newtonsoft.Json.Linq.JObject.Parse(arg);

                var username = (string)facebookObj["name"];
                var password = (string)facebookObj["id"];

                Settings.UserName = username;
                Settings.Password = password;
            });
        }


        /// <summary>
        /// async void so it can serve as a Command handler; errors thrown here are not returned to
        /// any caller.
        /// </summary>
        async void btnLoginClick()
        {
            //Logging in
            if (IsInternetConnection())
            {

                // The loading dialog is hidden on both outcomes before navigating or alerting.
                App.Dialogs.ShowLoading("Signing in...");
                var loggedIn = await LoginSrvc.LoginAsync(Email, Password);

                if (loggedIn)
                {
                    App.Dialogs.HideLoading();
                    // After the modal closes, the dashboard is wrapped in a new NavigationPage,
                    // set as the home page's detail and passed to App.SetNavService so later
                    // navigation uses it.
                    await Navi.PopModal();
                    var navPage = new NavigationPage(ViewModelLocator.Dashboard);
                    ViewModelLocator.HomePage.Detail = navPage;
                    App.SetNavService(navPage);

                }
                else
                {
                    App.Dialogs.HideLoading();
                    await App.Dialogs.AlertAsync("Incorrect Username or Password", "Error", "OK");
                }
            }
            else
            {
                await App.Dialogs.AlertAsync("Please check your internet connection");
            }
        }


        void btnForgotPasswordClick()
        {
            Device.OpenUri(new Uri("https://portal.inspections.example/Account/ForgotPassword"));
        }
        /// <summary>
        /// Sign-up runs only when the registration input is valid and a connection exists;
        /// otherwise the branches below show an alert.
        /// </summary>
        async void btnSignUpClick()
        {
            if (EnableRegButtons && IsInternetConnection())
            {
                // Plain string equality, so two null values also count as a match.
                if (RegPassword == ConfirmRegPassword)

                {
                    // Buttons are disabled during the request so a second tap cannot start another
                    // registration; they are re-enabled after either outcome.
                    EnableRegButtons = false;
                    OnPropertyChanged(nameof(EnableRegButtons));

                    App.Dialogs.ShowLoading("Signing up...");
                    var result = await CreateUser();

                    if (result)
                    {
                        App.Dialogs.HideLoading();
                        // Navigation runs on the main thread and lands on the profile page instead
                        // of the dashboard.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navi.PopModal();

                            var navPage = new NavigationPage(ViewModelLocator.Profile);
                            ViewModelLocator.HomePage.Detail = navPage;
                            App.SetNavService(navPage);

                        });
                    }
                    else
                    {
                        App.Dialogs.HideLoading();
                    }


                    EnableRegButtons = true;
                    OnPropertyChanged(nameof(EnableRegButtons));
                }
                else
                {
                    await App.Dialogs.AlertAsync("Passwords do not match");
                }
            }
            else if (!EnableRegButtons)
            {
                await App.Dialogs.AlertAsync("Please check you have entered all information correctly");
            }

            // Checked again independently, so a missing connection produces this alert even when
            // the input checks above also alerted.
            if (!IsInternetConnection())
            {
                await App.Dialogs.AlertAsync("Please check you have a valid internet connection!");
            }
        }

        /// <summary>
        /// Builds the User from the registration fields and the role flags, then returns the
        /// service's success flag.
        /// </summary>
        async Task<bool> CreateUser()
        {
            // UserType is chosen from the inverted flags: agent selected (IsAgentEnabled false)
            // gives Agent; landlord selected (agent true, landlord false) gives Landlord; clerk
            // selected (both true) gives Clerk. IsAgent is true unless the landlord role is
            // selected.
            var user = new User
            {
                Email = RegEmail,
                FirstName = IsLandlordEnabled ? FirstName : LastName,
                LastName = LastName,
                Password = RegPassword,
                Status = new UserStatus
                {
                    ActiveStatus = Status.Active,
                    LastUpdated = DateTime.UtcNow
                },
                CurrentLocation = new Location(),
                IsAgent = IsLandlordEnabled,
                UserType = !IsAgentEnabled ? UserType.Agent : !IsLandlordEnabled ? UserType.Landlord : UserType.Clerk
            };

            // The stored token is cleared before the registration request is sent.
            Settings.Token = null;
            var result = await LoginSrvc.RegisterAsync(user);

            return result;
        }
        /// <summary>
        /// Marks the login tab as shown and selected and disables its own tab button, then notifies
        /// every changed property.
        /// </summary>
        private async void ShowLogin()
        {
            IsLoginVisible = true;
            IsRegisterVisible = false;
            IsLoginEnabled = false;
            IsRegisterEnabled = true;

            LoginSelectColor = Color.FromHex("ffffff");
            RegisterSelectColor = Color.FromHex("f5f5f5");
            LoginColor = Color.FromHex("39a5e7");
            RegisterColor = Color.FromHex("cacaca");

            OnPropertyChanged("LoginColor");
            OnPropertyChanged("RegisterColor");
            OnPropertyChanged("IsLoginVisible");
            OnPropertyChanged("IsRegisterVisible");
            OnPropertyChanged("IsLoginEnabled");
            OnPropertyChanged("IsRegisterEnabled");
            OnPropertyChanged("LoginSelectColor");
            OnPropertyChanged("RegisterSelectColor");
        }
        /// <summary>
        /// Mirror of ShowLogin for the registration tab, followed by a connection check that passes
        /// a message about registering needing internet.
        /// </summary>
        private async void ShowRegister()
        {
            IsLoginVisible = false;
            IsRegisterVisible = true;
            IsLoginEnabled = true;
            IsRegisterEnabled = false;

            LoginSelectColor = Color.FromHex("#f5f5f5");
            RegisterSelectColor = Color.FromHex("#ffffff");
            LoginColor = Color.FromHex("cacaca");
            RegisterColor = Color.FromHex("39a5e7");

            OnPropertyChanged("LoginColor");
            OnPropertyChanged("RegisterColor");
            OnPropertyChanged("IsLoginVisible");
            OnPropertyChanged("IsRegisterVisible");
            OnPropertyChanged("IsLoginEnabled");
            OnPropertyChanged("IsRegisterEnabled");
            OnPropertyChanged("LoginSelectColor"); 
            OnPropertyChanged("RegisterSelectColor");

            NetworkHelpers.IsInternetConnection("You need internet to register!");
        }
        /// <summary>
        /// Selecting a role sets that role's flag false and the other two true, colors its
        /// background, resets the others and updates the AgencyName label.
        /// </summary>
        private void LandlordSelected()
        {
            IsAgentEnabled = true;
            IsLandlordEnabled = false;
            IsClerkEnabled = true;

            LandlordBackground = Color.FromHex("#6BBDEE");
            AgentBackground = Color.FromHex("#D0D0D0");
            ClerkBackground = Color.FromHex("#D0D0D0");
            // Landlords are asked for a personal name; the agent and clerk roles use "Agency
            // Name".
            AgencyName = "Full Name";


            OnPropertyChanged("IsAgentEnabled");
            OnPropertyChanged("IsLandlordEnabled");
            OnPropertyChanged("AgentBackground");
            OnPropertyChanged("LandlordBackground");
            OnPropertyChanged("ClerkBackground");
            OnPropertyChanged("AgencyName");
        }
        private void AgentSelected()
        {
            IsAgentEnabled = false;
            IsLandlordEnabled = true;
            IsClerkEnabled = true;

            LandlordBackground = Color.FromHex("#D0D0D0");
            ClerkBackground = Color.FromHex("#D0D0D0");
            AgentBackground = Color.FromHex("#6BBDEE");

            AgencyName = "Agency Name";

            OnPropertyChanged("IsAgentEnabled");
            OnPropertyChanged("IsLandlordEnabled");
            OnPropertyChanged("AgentBackground");
            OnPropertyChanged("LandlordBackground");
            OnPropertyChanged("ClerkBackground");
            OnPropertyChanged("AgencyName");
        }
        /// <summary>
        /// Leaves IsAgentEnabled and IsLandlordEnabled true and IsClerkEnabled false, which
        /// CreateUser turns into UserType.Clerk.
        /// </summary>
        private void ClerkSelected()
        {
            IsAgentEnabled = true;
            IsClerkEnabled = false;
            IsLandlordEnabled = true;

            ClerkBackground = Color.FromHex("#6BBDEE");
            AgentBackground = Color.FromHex("#D0D0D0");
            LandlordBackground = Color.FromHex("#D0D0D0");

            AgencyName = "Agency Name";

            OnPropertyChanged("IsAgentEnabled");
            OnPropertyChanged("IsLandlordEnabled");
            OnPropertyChanged("AgentBackground");
            OnPropertyChanged("LandlordBackground");
            OnPropertyChanged("ClerkBackground");
            OnPropertyChanged("AgencyName");
        }
    }
}
