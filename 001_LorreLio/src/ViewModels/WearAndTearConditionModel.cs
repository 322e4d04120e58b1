/*
 * Holds one PropertyReportItemCondition for display, alongside room, inventory and group labels,
 * before-and-after change text with matching pictures, a change picture and a charge. Only the
 * three pictures are set through BaseViewModel's SetObservableProperty; the other values are plain
 * auto-properties.
 */
using System;
using LorreLio.Models;

using Xamarin.Forms;

namespace LorreLio.ViewModels
{
    public class WearAndTearConditionModel : BaseViewModel
    {
        public PropertyReportItemCondition ThisCondition { get; set; }
        public string RoomName { get; set; }
        public string InventoryName { get; set; }
        public string Group { get; set; }
        public string ChangeFrom { get; set; }

        /// <summary>
        /// Backing field written only through SetObservableProperty.
        /// </summary>
        ImageSource _ConditionSourceFrom;
        public ImageSource ConditionSourceFrom
        {
            get { return _ConditionSourceFrom; }
            set { SetObservableProperty(ref _ConditionSourceFrom, value); }
        }
        public string ChangeTo { get; set; }

        ImageSource _ConditionSourceTo;
        public ImageSource ConditionSourceTo
        {
            get { return _ConditionSourceTo; }
            set { SetObservableProperty(ref _ConditionSourceTo, value); }
        }

        /// <summary>
        /// The change state shown as a picture.
        /// </summary>
        ImageSource _ChangeImage;
        public ImageSource ChangeImage
        {
            get { return _ChangeImage; }
            set { SetObservableProperty(ref _ChangeImage, value); }
        }
        public Double Charge { get; set; }
        /// <summary>
        /// Stores the condition passed in as given; every other property stays at its default until
        /// set.
        /// </summary>
        public WearAndTearConditionModel(PropertyReportItemCondition cond)
        {
            ThisCondition = cond;
        }
    }
}
