// Stand-in for the Sharpnado.Shadows package (not served here), whose shadows a platform renderer
// draws: Shadows shows its content and draws nothing; SingleShade only gives the Shades value.
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sharpnado.Shades
{
    public class Shadows : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Shadows), 0);

        public static readonly BindableProperty ShadesProperty =
            BindableProperty.Create(nameof(Shades), typeof(IEnumerable<Shade>), typeof(Shadows));

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public IEnumerable<Shade> Shades
        {
            get => (IEnumerable<Shade>)GetValue(ShadesProperty);
            set => SetValue(ShadesProperty, value);
        }
    }

    /// <summary>
    /// The library's Shade also has BlurRadius; here a shade keeps only offset, opacity and colour.
    /// </summary>
    public class Shade
    {
        public Point Offset { get; set; }
        public double Opacity { get; set; }
        public Color Color { get; set; }
    }

    public class SingleShadeExtension : IMarkupExtension<IEnumerable<Shade>>
    {
        public Point Offset { get; set; }
        public double Opacity { get; set; }
        public Color Color { get; set; }

        public IEnumerable<Shade> ProvideValue(System.IServiceProvider serviceProvider)
        {
            return new[] { new Shade { Offset = Offset, Opacity = Opacity, Color = Color } };
        }

        object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
