/*
 * Shows a single venue image inside a horizontal scroll view on a modal page with a Close toolbar
 * button. The image height fills the screen below the top bar and its width follows from that
 * height, so content wider than the screen is reached by scrolling sideways.
 */
using System;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalbeNo
{
	public class VenueContentPage : ContentPage
	{
		private bool _isClicked = false;

		/// <summary>
		/// Width is height times 1248/885; for example, a height of 885 gives a width of 1248,
		/// which keeps that ratio at any screen size.
		/// </summary>
		public CachedImage _VenueImage = new CachedImage
		{
			WidthRequest = (App.ScreenHeight - App.TopBarHeight) * 1248 / 885,
			HeightRequest = App.ScreenHeight - App.TopBarHeight,
			Aspect = Aspect.AspectFit,
			CacheDuration = TimeSpan.FromDays(3),
			CacheType = CacheType.Disk,
			DownsampleToViewSize = true,
			TransparencyEnabled = false,
			LoadingPlaceholder = null,
			ErrorPlaceholder = null,
			BackgroundColor = Color.White,
			Source = ImageSource.FromFile("sale_hq.png"),
			Margin = new Thickness(0, 0, 0, 0)
		};

		public ScrollView _ScrollView = new ScrollView()
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Orientation = ScrollOrientation.Horizontal,
			Padding = new Thickness(0, 0, 0, 0),
			Margin = new Thickness(0, 0, 0, 0)
		};

		public VenueContentPage()
		{
			//close
			ToolbarItems.Add(new ToolbarItem
			{
				Text = "Close",
				Icon = "delete.png",
				Order = ToolbarItemOrder.Primary,
				Command = new Xamarin.Forms.Command(async () =>
							{
								if (_isClicked)
									return;

								_isClicked = true;

								await this.Navigation.PopModalAsync();

								_isClicked = false;

							})
			});


			_ScrollView.Content = _VenueImage;
			this.Content = _ScrollView;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Recomputed on each appearance because the image was sized when the page was built,
			// before later screen size changes.
			_VenueImage.WidthRequest = (App.ScreenHeight - App.TopBarHeight) * 1248 / 885;
			_VenueImage.HeightRequest = App.ScreenHeight - App.TopBarHeight;

			// Scrolls sideways by half the screen width after each appearance; the returned task
			// is not awaited, so OnAppearing finishes before the scroll does.
			_ScrollView.ScrollToAsync(App.ScreenWidth / 2, 0, true);
		}
	}
}
