/*
 * Moves keyboard focus through the signup form so pressing return in each field jumps to the next
 * one: first name, last name, email, password, confirm password, then phone.
 */
using System;

using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Login
{
	public partial class Signup : ContentPage
	{
		public Signup()
		{
            BindingContext = ViewModelLocator.SignupViewModel;
			InitializeComponent();
            // The named fields only exist after InitializeComponent, so these subscriptions must
            // follow it.
            txtFirstName.Completed += TxtFirstName_Completed;
            txtLastName.Completed += TxtLastName_Completed;
            txtEmail.Completed += TxtEmail_Completed;
            txtPass.Completed += TxtPass_Completed;
            txtPass2.Completed += TxtPass2_Completed;
        }

        /// <summary>
        /// The phone field ends the chain because it has no Completed handler.
        /// </summary>
        void TxtPass2_Completed(object sender, EventArgs e)
        {
            txtPhone.Focus();
        }

        void TxtPass_Completed(object sender, EventArgs e)
        {
            txtPass2.Focus();
        }

        void TxtEmail_Completed(object sender, EventArgs e)
        {
            txtPass.Focus();
        }

        void TxtLastName_Completed(object sender, EventArgs e)
        {
            txtEmail.Focus();
        }

        void TxtFirstName_Completed(object sender, EventArgs e)
        {
            txtLastName.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the press unhandled, so the default back navigation runs.
            return false;
        }
    }
}
