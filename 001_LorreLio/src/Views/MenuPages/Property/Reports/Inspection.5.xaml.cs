using LorreLio.DependencyInjection;
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.API;
using LorreLio.Interfaces.Services;
using LorreLio.ViewModel.MenuPages.Property;
using LorreLio.ViewModel.Reports;
using ContextMenu.Forms;
using LorreLio.Models.Reports;
using LorreLio.Models;
using LorreLio.Models.Customers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContextMenu.Forms.Enums;
using PanCardView;
using PanCardView.Processors;
using Splat;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.PancakeView;
using LorreLio.Views.StyleSheets;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    using Resx;

    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Inspection : BaseContentPage
    {
    }
}
