// Stand-in for the Xam.Plugins.Forms.ImageCircle package, which no registry here serves: an
// Image whose circle border and fill a renderer would draw.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
	public class CircleImage : Image
	{
		public static readonly BindableProperty FillColorProperty =
			BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircleImage), Color.Transparent);

		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}

		public Color BorderColor { get; set; }

		public int BorderThickness { get; set; }
	}
}
