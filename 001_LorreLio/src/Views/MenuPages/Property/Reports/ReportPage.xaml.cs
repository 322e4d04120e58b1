/*
 * Report page bound to the locator's report view model, reloading its web view whenever that view
 * model sends the PDF-generation message.
 */
using System;
using LorreLio.Helpers;
using Xamarin.Forms;

using LorreLio.ViewModels.Property.Reports;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class ReportPage
    {
        public ReportPage()
        {
            BindingContext = ViewModelLocator.ReportPageViewModel;
            InitializeComponent();
            MessagingCenter.Subscribe<ReportPageViewModel, bool>(this, Messages.GeneratePDF, (sender, arg) =>
            {
                // The bool argument is ignored; the source is read from the locator's view model
                // instead.
                webView.Source = ViewModelLocator.ReportPageViewModel.WebViewSource;
            });
        }


    }
}
