/*
 * Lets XAML load an embedded image by the resource name held in Source; a null Source yields no
 * image source.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) =>
            Source == null
                ? null
                : ImageSource.FromResource(Source, (Type)null);
    }
}
