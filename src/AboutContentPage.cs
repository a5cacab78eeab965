/*
 * Builds the About page from one static view tree that every instance shares. The static
 * constructor creates a wrapper grid holding a centered spinner, plus a scroll view over an empty
 * vertical frame. Each instance adds a Contact Us toolbar item and uses that shared wrapper as its
 * content. When the page appears and the shared About data is present, OnAppearing fills the frame
 * with a spacer, one bordered white block per entry and a row of three social icons, then adds the
 * scroll view to the wrapper. The wrapper's child count is what stops later appearances from
 * building the content again.
 */
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Plugin.Share;

namespace TalbeNo
{
	/// <summary>
	/// Shows the About content as titled blocks with social links. Content is built once, on the
	/// first OnAppearing that finds Variables._SelroNexObject.About non-null. Until then only the
	/// spinner is shown.
	/// </summary>
	public class AboutContentPage : ContentPage
	{

		#region Declarations

		/// <summary>
		/// Static, so content built while one instance is showing also appears in any other
		/// instance. The static constructor gives it one child, the placeholder, and the build adds
		/// the scroll view as a second child.
		/// </summary>
		public static Grid _PageWrapper;
		public static StackLayout _ActivityIndicatorPlaceholder;
		public static ActivityIndicator _ActivityIndicator;
		public static StackLayout _PageFrame;
		public static ScrollView _PageScrollView;

		#endregion

		#region Constructors

		/// <summary>
		/// The spinner and placeholder are added to the shared wrapper once, in the static
		/// constructor.
		/// </summary>
		public AboutContentPage()
		{
			// The command opens a mailto URI through Device.OpenUri, so the device's default mail
			// handler takes over.
			ToolbarItems.Add(new ToolbarItem { Text = "Contact Us", Icon = "message.png", Order = ToolbarItemOrder.Primary, Command = new Command(() => {
				Device.OpenUri(new System.Uri("mailto:contact@company.example"));
			})});

			Content = _PageWrapper;
		}

		#endregion

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The static constructor leaves one child in the wrapper, and the build adds the
			// second. A page that reappears after a completed build sees a count of 2 and adds
			// nothing. If About is still null, the spinner stays and the next OnAppearing tries
			// again.
			if (Variables._SelroNexObject.About != null && _PageWrapper.Children.Count < 2)
			{
				// The placeholder is hidden rather than removed, so the wrapper's child count
				// stays at 1 until the scroll view is added at the end.
				_ActivityIndicatorPlaceholder.IsVisible = false;
				_PageFrame.Children.Add(new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 16,
					Margin = new Thickness(0)
				});

				// Each block adds three children: a 1-unit grey rule, a white stack padded by 16
				// with a bold title over the body, and a closing rule with a 16 margin below.
				// Three blocks therefore add 9 children after the spacer.
				foreach (var block in Variables._SelroNexObject.About.Blocks)
				{
					_PageFrame.Children.Add(new BoxView
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0),
						BackgroundColor = Color.FromHex("#D9D9D9"),
						HeightRequest = 1
					});
					_PageFrame.Children.Add(new StackLayout
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0),
						Padding = new Thickness(16),
						Spacing = 0,
						Orientation = StackOrientation.Vertical,
						BackgroundColor = Color.White,
						Children =
						{
							new Label
							{
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Margin = new Thickness(0,0,0,0),
								FontSize = 13,
								TextColor = Color.Black,
								FontAttributes = FontAttributes.Bold,
								LineBreakMode = LineBreakMode.WordWrap,
								Text = block.Title
							},
							new Label
							{
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Margin = new Thickness(0,16,0,0),
								FontSize = 13,
								TextColor = Color.Black,
								FontAttributes = FontAttributes.None,
								LineBreakMode = LineBreakMode.WordWrap,
								Text = block.Text
							}
						}
					});

					_PageFrame.Children.Add(new BoxView
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Margin = new Thickness(0,0,0,16),
						BackgroundColor = Color.FromHex("#D9D9D9"),
						HeightRequest = 1
					});
				}


				// Three auto-width columns with 32 between them, centered. With 48-wide icons the
				// row measures 3×48 + 2×32 = 208 units.
				var _SocialGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					Margin = new Thickness(16,16,16,32),
					Padding = new Thickness(0),
					RowSpacing = 0,
					ColumnSpacing = 32,
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Auto },
					}
				};

				// The Twitter and LinkedIn icons repeat these settings; only the image file and
				// the About property opened on tap differ.
				var _Facebook = new CachedImage
				{
					WidthRequest = 48,
					HeightRequest = 48,
					Aspect = Aspect.AspectFit,
					CacheDuration = System.TimeSpan.FromDays(3),
					CacheType = FFImageLoading.Cache.CacheType.Disk,
					DownsampleToViewSize = true,
					TransparencyEnabled = true,
					LoadingPlaceholder = null,
					ErrorPlaceholder = null,
					BackgroundColor = Color.FromHex("#EFEFF4"),
					Source = ImageSource.FromFile("facebook.png"),
				};

				var _FacebookTap = new TapGestureRecognizer();
				_FacebookTap.Tapped += (sender, e) =>
				{
					// The URL is read from About when the icon is tapped, not when the page is
					// built, so it follows whatever About holds at that moment.
					Device.OpenUri(new System.Uri(Variables._SelroNexObject.About.Facebook));
				};
				_Facebook.GestureRecognizers.Add(_FacebookTap);

				var _Twitter = new CachedImage
				{
					WidthRequest = 48,
					HeightRequest = 48,
					Aspect = Aspect.AspectFit,
					CacheDuration = System.TimeSpan.FromDays(3),
					CacheType = FFImageLoading.Cache.CacheType.Disk,
					DownsampleToViewSize = true,
					TransparencyEnabled = true,
					LoadingPlaceholder = null,
					ErrorPlaceholder = null,
					BackgroundColor = Color.FromHex("#EFEFF4"),
					Source = ImageSource.FromFile("twitter.png"),
				};

				var _TwitterTap = new TapGestureRecognizer();
				_TwitterTap.Tapped += (sender, e) =>
				{
					Device.OpenUri(new System.Uri(Variables._SelroNexObject.About.Twitter));
				};
				_Twitter.GestureRecognizers.Add(_TwitterTap);

				var _LinkedIn = new CachedImage
				{
					WidthRequest = 48,
					HeightRequest = 48,
					Aspect = Aspect.AspectFit,
					CacheDuration = System.TimeSpan.FromDays(3),
					CacheType = FFImageLoading.Cache.CacheType.Disk,
					DownsampleToViewSize = true,
					TransparencyEnabled = true,
					LoadingPlaceholder = null,
					ErrorPlaceholder = null,
					BackgroundColor = Color.FromHex("#EFEFF4"),
					Source = ImageSource.FromFile("linkedin.png"),
				};

				var _LinkedInTap = new TapGestureRecognizer();
				_LinkedInTap.Tapped += (sender, e) =>
				{
					Device.OpenUri(new System.Uri(Variables._SelroNexObject.About.LinkedIn));
				};
				_LinkedIn.GestureRecognizers.Add(_LinkedInTap);


				// The column indexes 0, 1 and 2 set the left-to-right order in the single row.
				_SocialGrid.Children.Add(_Facebook, 0, 0);
				_SocialGrid.Children.Add(_Twitter, 1, 0);
				_SocialGrid.Children.Add(_LinkedIn, 2, 0);


				_PageFrame.Children.Add(_SocialGrid);

				// The scroll view becomes the wrapper's second child, in row 0 column 0 over the
				// hidden placeholder. This also makes the count check in the guard fail on every
				// later appearance.
				_PageWrapper.Children.Add(_PageScrollView);
			}
		}

		/// <summary>
		/// This runs once, before the type is first used, so every instance shares the views
		/// created here.
		/// </summary>
		static AboutContentPage()
		{
			_PageWrapper = new Grid {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0
			};

			_ActivityIndicatorPlaceholder = new StackLayout {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0,0,0,0),
				HeightRequest = 44,
				Spacing = 0,
				Padding = new Thickness(0,0,0,0),
				Orientation = StackOrientation.Vertical,
				IsVisible = true
			};

			// Height and margin are chosen per platform. On Android, 24 plus 10 above and 10 below
			// equals the placeholder's 44; on iOS, 44 with no margin gives the same total.
			_ActivityIndicator = new ActivityIndicator {
				IsEnabled = true,
				IsRunning = true,
				IsVisible = true,
				Color = Color.FromHex("#737373"),
				HeightRequest = Device.OnPlatform<int> (iOS: 44, Android: 24, WinPhone: 0),
				Margin = Device.OnPlatform<Thickness> (
					iOS: new Thickness (0, 0, 0, 0),
					Android: new Thickness (0, 10, 0, 10),
					WinPhone: new Thickness (0, 0, 0, 0))
			};

			_PageFrame = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				Spacing = 0,
				Orientation = StackOrientation.Vertical,
			};

			_PageScrollView = new ScrollView {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				Orientation = ScrollOrientation.Vertical,
				Content = _PageFrame,
			};

			// Only the placeholder goes into the wrapper here. The scroll view is added by
			// OnAppearing once the About data exists.
			_ActivityIndicatorPlaceholder.Children.Add(_ActivityIndicator);
			_PageWrapper.Children.Add(_ActivityIndicatorPlaceholder, 0, 0);
		}
	}
}
