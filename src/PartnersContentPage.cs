/*
 * Shows partners from the shared Variables._PartnersPageList in a pull-to-refresh list, with a
 * centred spinner drawn over the list until data is present. Tapping a row builds a details page
 * from that item's Photo, Name, Type, Description and Url and pushes it. A toolbar button opens a
 * modal venue page. Pulling down fetches "selronex" through the shared RestClient, stores the
 * result in Variables, saves it with a timestamp for offline use and calls
 * Helper.TransformToObservableCollections. The row tap and the Map button share the _isClicked
 * flag, so a second tap is ignored while a push is running.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;

namespace TalbeNo
{
	public class PartnersContentPage : ContentPage
    {
		/// <summary>
		/// Each instance of this page has its own wrapper, placeholder and spinner.
		/// </summary>
		public Grid _PageWrapper = new Grid
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0),
			Padding = new Thickness(0),
			RowSpacing = 0,
			ColumnSpacing = 0
		};

		/// <summary>
		/// Holds the spinner and is added to grid cell (0,0) after the list, so it is drawn on top
		/// of it; it is hidden only in OnAppearing or after a successful download.
		/// </summary>
		public StackLayout _ActivityIndicatorPlaceholder = new StackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			Margin = new Thickness(0, 0, 0, 0),
			HeightRequest = 44,
			Spacing = 0,
			Padding = new Thickness(0, 0, 0, 0),
			Orientation = StackOrientation.Vertical,
			IsVisible = true
		};

		/// <summary>
		/// Device.OnPlatform takes iOS, Android and Windows Phone values in that order. For
		/// example, the height is 44 on iOS and 24 on Android, and only Android gets 10 above and
		/// below.
		/// </summary>
		public ActivityIndicator _ActivityIndicator = new ActivityIndicator
		{
			IsEnabled = true,
			IsRunning = true,
			IsVisible = true,
			Color = Color.FromHex("#737373"),
			HeightRequest = Device.OnPlatform(44, 24, 0),
			Margin = Device.OnPlatform(new Thickness(0, 0, 0, 0), new Thickness(0, 10, 0, 10), new Thickness(0, 0, 0, 0))
		};

		/// <summary>
		/// Static, so every page instance shares one template. Each call of the lambda builds a new
		/// cell, and its bindings resolve against the row's item; with RecycleElement, reused cells
		/// are rebound to new items.
		/// </summary>
		static DataTemplate _ItemTemplate = new DataTemplate(() => {
			var cellLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Padding = new Thickness(0),
				Margin = new Thickness(0),
				BackgroundColor = Color.White
			};

			// Three columns: an auto-width photo (column 0), star-width text that takes the
			// remaining width (column 1) and an auto-width arrow (column 2).
			var topGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(16),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 16,
				ColumnDefinitions = new ColumnDefinitionCollection {
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};

			// The arrow is a fixed local file and is not bound, so it is the same on every row.
			topGrid.Children.Add(
				new FFImageLoading.Forms.CachedImage {
					WidthRequest = 12, HeightRequest = 12,
					Aspect = Aspect.AspectFit,
					CacheDuration = TimeSpan.FromDays (3),
					CacheType = FFImageLoading.Cache.CacheType.Disk,
					DownsampleToViewSize = true,
					TransparencyEnabled = false,
					LoadingPlaceholder = null,
					ErrorPlaceholder = null,
					BackgroundColor = Color.White,
					Source = ImageSource.FromFile ("forward.png"),
					Opacity = 0.5
				}, 2, 0);

			// Unlike the arrow, its source comes from the item's Photo binding set just below.
			var photoImage = new FFImageLoading.Forms.CachedImage {
				WidthRequest = 100, HeightRequest = 60,
				Aspect = Aspect.AspectFit,
				CacheDuration = TimeSpan.FromDays (3),
				CacheType = FFImageLoading.Cache.CacheType.Disk,
				DownsampleToViewSize = true,
				TransparencyEnabled = false,
				LoadingPlaceholder = null,
				ErrorPlaceholder = null,
				BackgroundColor = Color.White,
				FadeAnimationEnabled = true,
				RetryCount = 10,
				RetryDelay = 3
			};
			photoImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Photo");
			topGrid.Children.Add(photoImage, 0, 0);

			var textLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Spacing = 2,
				Padding = new Thickness(0),
				Margin = new Thickness(0)
			};

			var nameLabel = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.WordWrap
			};
			nameLabel.SetBinding(Label.TextProperty, "Name");

			var typeLabel = new Label {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.Gray,
				LineBreakMode = LineBreakMode.WordWrap
			};
			typeLabel.SetBinding(Label.TextProperty, "Type");

			textLayout.Children.Add(nameLabel);
			textLayout.Children.Add(typeLabel);
			topGrid.Children.Add(textLayout, 1, 0);

			cellLayout.Children.Add(topGrid);

			// This is the header seperator
			var separator = new BoxView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(16, 0, 16, 0),
				BackgroundColor = Color.FromHex("#D9D9D9")
			};
			// The line's height comes from each item's SeparatorHeight, so items control its
			// thickness.
			separator.SetBinding(VisualElement.HeightRequestProperty, "SeparatorHeight");
			cellLayout.Children.Add(separator);

			return new ViewCell
			{
				View = cellLayout
			};
		});

		private ListView _ListView;
		private bool _isClicked;

		public PartnersContentPage()
		{
			// HasUnevenRows lets wrapped names and types give rows different heights. The built-in
			// separators are off because the template draws its own.
			_ListView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				IsPullToRefreshEnabled = true,
				ItemTemplate = _ItemTemplate,
				ItemsSource = Variables._PartnersPageList
			};

			_ActivityIndicatorPlaceholder.Children.Add(_ActivityIndicator);
			_PageWrapper.Children.Add(_ListView, 0, 0);

			// Clearing the selection keeps a tapped row from staying highlighted. ItemTapped still
			// fires, so navigation is not affected.
			_ListView.ItemSelected += (sender, e) => {
				_ListView.SelectedItem = null;
			};

			// Command wraps the async void DownloadData, so it returns at once. The list keeps its
			// refresh indicator until DownloadData calls EndRefresh.
			_ListView.RefreshCommand = new Command (DownloadData);

			_ListView.ItemTapped += async (sender, e) => {
				var item = e.Item as PartnersPageList;

				// Outer grey column with 16 bottom padding, holding a white padded card and then a
				// 1-pixel grey line; the scroll view below wraps it.
				var browserContentPageLayoutV = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0, 0, 0, 16),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.FromHex("#EFEFF4")
				};

				var browserContentPageLayoutVInner = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(16),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.White
				};

				browserContentPageLayoutV.Children.Add (browserContentPageLayoutVInner);

				var browserContentPageScrollView = new ScrollView {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					Orientation = ScrollOrientation.Vertical,
					Content = browserContentPageLayoutV
				};

				var browserContentPageSubLayoutH = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 16),
					Padding = new Thickness(0),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.White
				};

				// new Uri throws unless item.Photo is an absolute URI string.
				browserContentPageSubLayoutH.Children.Add (
					new FFImageLoading.Forms.CachedImage {
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						WidthRequest = 120,
						HeightRequest = 80,
						Aspect = Aspect.AspectFit,
						CacheDuration = TimeSpan.FromDays (3),
						CacheType = FFImageLoading.Cache.CacheType.Disk,
						DownsampleToViewSize = true,
						TransparencyEnabled = false,
						LoadingPlaceholder = null,
						ErrorPlaceholder = null,
						BackgroundColor = Color.White,
						FadeAnimationEnabled = true,
						RetryCount = 10,
						RetryDelay = 3,
						Source = ImageSource.FromUri(new Uri(item.Photo)),
						Margin = new Thickness(16, 16, 16, 16)
					}
				);

				browserContentPageLayoutVInner.Children.Add (browserContentPageSubLayoutH);

				browserContentPageLayoutVInner.Children.Add (
					new Label {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0, 0, 0, 0),
						FontSize = 13,
						TextColor = Color.Black,
						FontAttributes = FontAttributes.Bold,
						LineBreakMode = LineBreakMode.WordWrap,
						Text = item.Name
					}
				);

				browserContentPageLayoutVInner.Children.Add (
					new Label {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0, 0, 0, 0),
						FontSize = 13,
						TextColor = Color.Gray,
						LineBreakMode = LineBreakMode.WordWrap,
						Text = item.Type
					}
				);

				browserContentPageLayoutVInner.Children.Add (
					new Label {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0, 16, 0, 0),
						FontSize = 13,
						TextColor = Color.Black,
						FontAttributes = FontAttributes.None,
						LineBreakMode = LineBreakMode.WordWrap,
						Text = item.Description
					}
				);

				browserContentPageLayoutV.Children.Add (
					new BoxView {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0),
						BackgroundColor = Color.FromHex("#D9D9D9"),
						HeightRequest = 1
					}
				);

				// The page is built fresh on every tap from the tapped item's fields, so it does
				// not change if the item does.
				var browserContentPage = new ContentPage {
					Title = "Partner Details",
					BackgroundColor = Color.FromHex("#EFEFF4"),
					Content = browserContentPageScrollView
				};

				browserContentPage.ToolbarItems.Add(new ToolbarItem
				{
					Text = "Open",
					Icon = "domain.png",
					Order = ToolbarItemOrder.Primary,
					Command = new Command(() => {
						// item.Url is read when Open is pressed, not when the page is built, and
						// must also be an absolute URI.
						Device.OpenUri(new Uri(item.Url));})
					});

				// The guard comes after the page is built, so an ignored tap still builds a page
				// and drops it. The flag clears once the push has finished.
				if (_isClicked) { return; } _isClicked = true;

				await Navigation.PushAsync (browserContentPage);
				_isClicked = false;
			};

			// Added after the list into the same cell, so the placeholder sits above the list.
			_PageWrapper.Children.Add(_ActivityIndicatorPlaceholder, 0, 0);

			ToolbarItems.Add(new ToolbarItem
			{
				Text = "Map",
				Icon = "map.png",
				Order = ToolbarItemOrder.Primary,
				Command = new Command(async () => {
					// Prevent double tap
					if (_isClicked) { return; } _isClicked = true;

					// Wrapping the venue page in a NavigationPage gives the modal its own bar in
					// these colours. The await ends when the modal is shown, not when it is
					// closed, so the flag clears then.
					await Navigation.PushModalAsync(new NavigationPage(new VenueContentPage {
						Title = "Venue",
						BackgroundColor = Color.White,
						Padding = new Thickness(0)}) {
						BarBackgroundColor = Color.FromHex("#642d90"),
						BarTextColor = Color.White
					});
					_isClicked = false;
				})
			});

			Content = _PageWrapper;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// With no Feed yet, the spinner stays until a pull-to-refresh succeeds.
			if (Variables._SelroNexObject.Feed == null) { return; }
			_ActivityIndicatorPlaceholder.IsVisible = false;
		}

		/// <summary>
		/// Bound as the list's RefreshCommand, so it runs when the list is pulled down to refresh.
		/// Being async void, an exception thrown before the try block (such as from the request)
		/// is not caught here.
		/// </summary>
		private async void DownloadData()
		{
			// "selronex" is relative to the base URL of the shared Variables._RestClient.
			var request = new RestRequest("selronex", Method.GET);
			request.RequestFormat = DataFormat.Json;

			var response = await Variables._RestClient.ExecuteTaskAsync(request);

			// Any status other than 200 counts as failure. EndRefresh runs first so the pull
			// indicator stops before the alert is shown.
			if (response.StatusCode != System.Net.HttpStatusCode.OK) {
				_ListView.EndRefresh();
				// These three statuses mean no usable response arrived, so the message is about
				// the connection. A response with an error status code gets the generic message
				// instead.
				if (response.ResponseStatus == ResponseStatus.Aborted || response.ResponseStatus == ResponseStatus.Error || response.ResponseStatus == ResponseStatus.TimedOut) {
					await DisplayAlert("SelroNex", "Not connected to the Internet. Please check your connection and try again.", "OK");
				} else {
					await DisplayAlert("SelroNex", "Sorry we ran into a problem.", "OK");
				}
				return;
			}

			try {
				// Replaces the global object that OnAppearing checks, and other code that reads
				// Variables sees the new data.
				Variables._SelroNexObject = JsonConvert.DeserializeObject<SelroNexObject>(response.Content);

				// The saved snapshot pairs the new feed with the current liked rows and the
				// device's local time.
				var offlineObject = new OfflineObject();
				offlineObject.TimeStamp = DateTime.Now;
				offlineObject.SelroNexObject = Variables._SelroNexObject;
				offlineObject.LikedProgramRows = Variables._LikedProgramRows;
				await FileHelper.SaveDataObject(JsonConvert.SerializeObject(offlineObject));

				// Runs only after the save completes. If the save throws, this call and the
				// spinner hide are skipped, and the catch shows the error.
				Helper.TransformToObservableCollections();

				// Hiding the spinner happens only on success.
				_ListView.EndRefresh();
				_ActivityIndicatorPlaceholder.IsVisible = false;
			} catch (Exception ex) {
				_ListView.EndRefresh();
				await DisplayAlert("SelroNex", ex.Message, "OK");
			}
		}
	}
}
