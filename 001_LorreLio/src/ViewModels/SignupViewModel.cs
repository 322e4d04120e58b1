using System;
using System.Windows.Input;
using Acr.UserDialogs;
using LorreLio.Views;
using LorreLio.Interfaces;
using LorreLio.Models;
using Xamarin.Forms;
using LorreLio.Helpers;
using System.Threading.Tasks;
using LorreLio.Service;

namespace LorreLio.ViewModels
{
	/// <summary>
	/// Sign up view model. Sign up a new user
	/// </summary>
	public class SignupViewModel : BaseViewModel, IViewModel
	{
		#region Properties

		private string _firstName;
		public string FirstName
		{
			get
			{
				return _firstName;
			}
			set
			{
				_firstName = value;
				// Every editable field re-runs CheckInput on each keystroke. CheckInput also
				// resets ValidationError, so the hint follows the latest input.
				EnableButtons = CheckInput();
				// EnableButtons is an auto-property with no notification of its own, so each
				// setter must raise it by hand for bound buttons to refresh.
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _lastName;
		public string LastName
		{
			get
			{
				return _lastName;
			}
			set
			{
				_lastName = value;
				EnableButtons = CheckInput();
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _email;
		public string Email
		{
			get
			{
				return _email;
			}
			set
			{
				_email = value;
				EnableButtons = CheckInput();
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _phone;
		public string Phone
		{
			get
			{
				return _phone;
			}
			set
			{
				_phone = value;
				EnableButtons = CheckInput();
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _password;
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
				EnableButtons = CheckInput();
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _confirmpassword;
		public string ConfirmPassword
		{
			get
			{
				return _confirmpassword;
			}
			set
			{
				_confirmpassword = value;
				EnableButtons = CheckInput();
				this.OnPropertyChanged("EnableButtons");
			}
		}

		private string _validationError;
		public string ValidationError
		{
			get
			{
				return _validationError;
			}
			set
			{
				_validationError = value;
				OnPropertyChanged("ValidationError");
			}
		}

		public bool EnableButtons { get; set; }

		#endregion

		#region Commands

		/// <summary>
		/// Command fires when signup has been clicked
		/// Service Layer handles the rest
		/// </summary>
		public ICommand SignupCommand
		{
			// A new Command is built on each get. It has no CanExecute, so the button stays
			// clickable and btnSignUpClick re-checks EnableButtons itself.
			get { return new Command(btnSignUpClick); }
		}

		public ICommand BackCommand
		{
			get { return new Command(btnBackClick); }
		}

		public ICommand TermsCommand
		{
			get { return new Command(TermsTapped); }
		}

		#endregion

		#region Service Layer

		private IRestService Rest { get; set; }

		private ILoginService LoginSrvc { get; set; }

		#endregion

		/// <summary>
		/// Constructor for dependency injection
		/// </summary>
		/// <param name="_navi">INavigation service.</param>
		/// <param name="_page">Page factory (autofac)</param>
		/// <param name="_rest">REST client for data access</param>
		/// <param name="_login">Login service for authentication</param>
		public SignupViewModel(IAppNavigation _navi, IPageFactory _page, IRestService _rest, ILoginService _login)
		{
			Navi = _navi;
			PageFac = _page;
			Rest = _rest;
			LoginSrvc = _login;
			RegisterMessaging();
		}

		/// <summary>
		/// This flag is used when signing up from the Driver registration page
		/// rather than from master signup
		/// Not currently used in production
		/// </summary>
		/// <value><c>true</c> if from driver registration; otherwise, <c>false</c>.</value>
		public bool FromDriverRegistration { get; set; }

		//validate input details
		private bool CheckInput()
		{
			var valid = false;
			if (FirstName != null && LastName != null && Phone != null && Email != null && Password != null && ConfirmPassword != null)
			{
				// Reached only when all six fields are non-null. Phone is checked here and
				// becomes the MobileNumber of the User built in CreateUser.
				valid = FirstName.Length > 0 && LastName.Length > 0 && Helpers.ValidationHelper.ValidEmail(Email) && Helpers.ValidationHelper.ValidPassword(Password) && Helpers.ValidationHelper.ValidPhone(Phone);
			}

			ValidationError = "";
			// Runs even when fields are null. If both passwords are null they compare equal and no
			// mismatch hint is shown. Typing into only one box shows the mismatch hint at once.
			if (Password != ConfirmPassword)
			{
				valid = false;
				ValidationError = "Please check passwords match";
			}

			// Later checks overwrite earlier ones, so only one hint shows. The order of precedence
			// is phone, then password, then email, then mismatch. Empty fields get no hint.
			if (!valid)
			{
				if (!string.IsNullOrEmpty(Email) && !Helpers.ValidationHelper.ValidEmail(Email))
				{
					ValidationError = "Please type a valid email address";
				}
				if (!string.IsNullOrEmpty(Password) && !Helpers.ValidationHelper.ValidPassword(Password))
				{
					ValidationError = "Please ensure your password has at least 6 characters, at least one upper and lower, and one number";
				}
				if (!string.IsNullOrEmpty(Phone) && !Helpers.ValidationHelper.ValidPhone(Phone))
				{
					ValidationError = "Please type a valid phone number";
				}
			}

			return valid;
		}

		/// <summary>
		/// Listens for Login completed message
		/// </summary>
		public void RegisterMessaging()
		{
			// Any LoginCompleted message from LoginService pops the modal, whatever the bool
			// argument is. The subscription is never removed in the code shown.
			MessagingCenter.Subscribe<LoginService, bool>(this, Messages.LoginCompleted, (sender, arg) =>
			{
				// The message may arrive off the UI thread, and navigation has to run on it.
				Device.BeginInvokeOnMainThread(async () => {
					await Navi.PopModal();
				});
			});
		}

		#region Control events

		/// <summary>
		/// Handle the button clicked event
		/// </summary>
		private async void btnSignUpClick()
		{
			// IsInternetConnection may be called twice here. The else branch reports only the
			// first failing reason, with invalid input taking priority over connectivity.
			if (EnableButtons && IsInternetConnection())
			{
				App.Dialogs.ShowLoading("Signing up...");
				if (await CreateUser())
				{
					// On success the loading dialog is not hidden in this method.
					Device.BeginInvokeOnMainThread(async () => {
						await Navi.PopModal();
					});
				}
				else
				{
					// Hides the spinner on failure so the user can correct the input and try
					// again.
					App.Dialogs.HideLoading();
				}
			}
			else
			{
				if (!EnableButtons)
				{
					await App.Dialogs.AlertAsync("Please check you have entered all information correctly", null, null);
				}

				else if (!IsInternetConnection())
				{
					await App.Dialogs.AlertAsync("Please check your internet connection", null, null);
				}
			}
		}

		/// <summary>
		/// Does the business logic for saving the user details
		/// </summary>
		/// <returns>The user.</returns>
		private async Task<bool> CreateUser()
		{
			// New users always start Active, with a UTC timestamp and an empty Location.
			var u = new User()
			{
				Email = this.Email,
				FirstName = this.FirstName,
				LastName = this.LastName,
				MobileNumber = this.Phone,
				Password = this.Password,
				Status = new UserStatus() { ActiveStatus = Status.Active, LastUpdated = DateTime.UtcNow },
				CurrentLocation = new Location()
			};

			//clear the token, to destroy any tokens leftover (in case of errors)
			Settings.Token = null;
			// The result decides whether the screen closes. A LoginCompleted message can also
			// close it separately.
			return await LoginSrvc.RegisterAsync(u);
		}

		/// <summary>
		/// Fires when back is clicked
		/// </summary>
		private async void btnBackClick()
		{
			await Navi.PopModal();
		}

		private void TermsTapped()
		{
			Device.OpenUri(new Uri("http://www.appmaker.example/terms"));
		}
		#endregion
	}
}
