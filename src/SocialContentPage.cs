/*
 * Shows a scrolling feed in a list bound to Variables._SocialFeedPageList, and opens a tapped
 * row's link in an in-app web view page. On first appearance the page tries to restore a saved
 * snapshot through FileHelper and uses its feed only when the snapshot is under two days old;
 * otherwise it calls DownloadData. DownloadData fetches the feed with a GET through the shared
 * RestSharp client and stores it in Variables._SelroNexObject. It then writes a fresh timestamped
 * snapshot back and calls Helper.TransformToObservableCollections. Pull-to-refresh runs the same
 * method, and a loading indicator covers the list until a feed is in place.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using RestSharp;

namespace TalbeNo
{
    public class SocialContentPage : ContentPage
    {
        /// <summary>
        /// Single-cell grid that holds both the list and the loading placeholder in cell 0,0, so
        /// the placeholder can sit on top of the list.
        /// </summary>
        Grid _PageWrapper = new Grid()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 0, 0),
            Padding = new Thickness(0, 0, 0, 0),
            RowSpacing = 0, ColumnSpacing = 0
        };

        StackLayout _ActivityIndicatorPlaceholder = new StackLayout
        {
            HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 0, 0), HeightRequest = 44, Spacing = 0, Padding = new Thickness(0, 0, 0, 0), 
            Orientation = StackOrientation.Vertical, IsVisible = true
        };
        /// <summary>
        /// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so the
        /// spinner is 44 high on iOS, 24 with a vertical margin of 10 on Android, and 0 on Windows
        /// Phone.
        /// </summary>
        ActivityIndicator _ActivityIndicator = new ActivityIndicator
        {
            IsEnabled = true, IsRunning = true, IsVisible = true, Color = Xamarin.Forms.Color.FromHex("#737373"),
            HeightRequest = Device.OnPlatform<int>(44, 24, 0), Margin = Device.OnPlatform<Thickness>(new Thickness(0, 0, 0, 0),
            new Thickness(0, 10, 0, 10), new Thickness(0, 0, 0, 0))
        };
        /// <summary>
        /// RecycleElement reuses row cells as they scroll, so each row's look must come only from
        /// the bindings in _ItemTemplate and not from state set once per cell.
        /// </summary>
        ListView _ListView = new ListView(ListViewCachingStrategy.RecycleElement)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Xamarin.Forms.Color.White,
            HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, IsPullToRefreshEnabled = true,
            ItemsSource = Variables._SocialFeedPageList, ItemTemplate = _ItemTemplate
        };
        /// <summary>
        /// Static, so it is initialized before the instance field _ListView that refers to it. The
        /// factory runs once per cell the list creates.
        /// </summary>
        private static DataTemplate _ItemTemplate = new DataTemplate(() =>
        {
            // Round 32x32 avatar cached on disk for three days, with no placeholders while loading
            // or on error.
            var profileImage = new CachedImage() {
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 32,
                WidthRequest = 32,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(3),
                CacheType = CacheType.Disk,
                DownsampleToViewSize = true,
                TransparencyEnabled = false,
                LoadingPlaceholder = null,
                ErrorPlaceholder = null,
                BackgroundColor = Xamarin.Forms.Color.White, FadeAnimationEnabled = true, Transformations = new List<ITransformation>() { new CircleTransformation() }, RetryCount = 10, RetryDelay = 3
            };
            profileImage.SetBinding(CachedImage.SourceProperty, "ProfileImageUrl");

            var screenNameLabel = new Label { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin=new Thickness(0,0,0,0), 
                FontSize=13, TextColor=Xamarin.Forms.Color.Black, FontAttributes= FontAttributes.Bold, LineBreakMode=LineBreakMode.WordWrap
            };
            screenNameLabel.SetBinding(Label.TextProperty, "ScreenName");

            var createdAtLabel = new Label { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin=new Thickness(0,0,0,0), 
                FontSize=13, TextColor=Xamarin.Forms.Color.Gray, LineBreakMode=LineBreakMode.WordWrap
            };
            createdAtLabel.SetBinding(Label.TextProperty, "CreatedAt");

            var sourceLabel = new Label { 
                HorizontalOptions = LayoutOptions.End,
                Margin=new Thickness(0,0,0,0), 
                FontSize=13, TextColor=Xamarin.Forms.Color.Gray, LineBreakMode=LineBreakMode.WordWrap
            };
            sourceLabel.SetBinding(Label.TextProperty, "Source");

            // Media block height is half the screen width, so a width of 360 gives 180, and the
            // image inside gets the same height.
            var mediaWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = Math.Round(App.ScreenWidth / 2),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.FromHex("#D9D9D9")
            };
            // Rows without media hide the whole block through the item's MediaVisibility value.
            mediaWrapper.SetBinding(VisualElement.IsVisibleProperty, "MediaVisibility");

            var mediaImage = new CachedImage() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = Math.Round(App.ScreenWidth / 2),
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(3),
                CacheType = CacheType.Disk,
                DownsampleToViewSize = true,
                TransparencyEnabled = false,
                LoadingPlaceholder = null,
                ErrorPlaceholder = null,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#D9D9D9"), FadeAnimationEnabled = true, RetryCount = 10, RetryDelay = 3
            };
            mediaImage.SetBinding(CachedImage.SourceProperty, "MediaUrl");
            mediaWrapper.Children.Add(mediaImage);

            var textLabel = new Label { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize=13, TextColor=Xamarin.Forms.Color.Black, LineBreakMode=LineBreakMode.WordWrap
            };
            textLabel.SetBinding(Label.TextProperty, "Text");
            // The text margin comes from the item too, so each row can space its text differently
            // depending on whether media is shown.
            textLabel.SetBinding(View.MarginProperty, "MediaMargin");

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16, 0, 16, 0),
                BackgroundColor = Color.FromHex("#D9D9D9")
            };
            // The separator's height is bound per item, which lets a row set it to change or drop
            // its divider line.
            separator.SetBinding(VisualElement.HeightRequestProperty, "SeparatorHeight");

            return new ViewCell()
            {
                View = new StackLayout
                {
                   HorizontalOptions = LayoutOptions.FillAndExpand,
                   Orientation = StackOrientation.Vertical,
                   Spacing = 0,
                   Padding = new Thickness(0, 16, 0, 0),
                   Margin = new Thickness(0, 0, 0, 0),
                   BackgroundColor = Xamarin.Forms.Color.White,
                            Children = {
                            new StackLayout {
                                // Header row: avatar, then a column with name and time, then the
                                // source label at the right edge, with 16 units of space below
                                // before the media.
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 32,
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 0,
                                Padding = new Thickness(0, 0, 0, 0),
                                Margin = new Thickness(16, 0, 16, 16),
                                    Children = {
                                        profileImage,
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            Orientation = StackOrientation.Vertical,
                                            Spacing = 0,
                                            Padding = new Thickness(8, 0, 0, 0),
                                            Margin=new Thickness(0,0,0,0),
                                            Children = { 
                                                screenNameLabel,
                                                createdAtLabel
                                           }
                                        },
                                        sourceLabel
                                    }
                            },
                            mediaWrapper,
                            textLabel,
                            separator
                       } //inner StackLayout Children
                }   //Viewcell.View
            }; //Viewcell in DataTemplate
        }); //DataTemplate

        /// <summary>
        /// Set while a browser page is being pushed, so repeated taps do not stack several pages.
        /// </summary>
        bool _isClicked = false;
        /// <summary>
        /// Makes the restore-or-download work in OnAppearing run only once for each page instance,
        /// even though the page appears again after every pop back to it.
        /// </summary>
        bool AlreadyAppearing = false;
        
        public SocialContentPage ()
		{
            
            // The placeholder is added to the grid after the list at the end of the constructor,
            // so it is drawn above the list.
            _ActivityIndicatorPlaceholder.Children.Add(_ActivityIndicator);
            _PageWrapper.Children.Add(_ListView, 0, 0);
            _ListView.ItemSelected += (sender, e) =>
            {
                // Clears the selection so no row stays highlighted. Setting null raises
                // ItemSelected again, and the handler just sets null again.
                _ListView.SelectedItem = null;
            };

            //Reload ListView
            _ListView.RefreshCommand = new Command(DownloadData);

            // Builds a page with a web view for the tapped item's Link and a toolbar button that
            // hands the same link to the device's URI handler.
            _ListView.ItemTapped += async (sender, e) =>
            {
                var item = e.Item as SocialFeedPageList;
                WebView _WebView = new WebView()
                {
                    HorizontalOptions= LayoutOptions.FillAndExpand,
                    VerticalOptions= LayoutOptions.FillAndExpand,
                    Source = new Xamarin.Forms.UrlWebViewSource { Url = item.Link },
                };

                Grid _Wrapper = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 0, ColumnSpacing = 0
                };

                _Wrapper.Children.Add(_WebView, 0, 0);

                ContentPage _ContentPage = new ContentPage()
                {
                    Title = "Internal Browser",
                    BackgroundColor = Xamarin.Forms.Color.White, Content = _Wrapper,
                    
                };

                _ContentPage.ToolbarItems.Add(new ToolbarItem
                            {
                                Text = "Open",
                                Icon = "domain.png",
                                Order = ToolbarItemOrder.Primary,
                                Command = new Command(
                                    execute: () => {
                                        Device.OpenUri(new Uri(item.Link));
                                    }
                                )
                            });

                // The page is built before this check, but only the first tap pushes it. Any tap
                // that arrives while that push is awaited returns here.
                if (_isClicked) { return; } _isClicked = true;

                await Navigation.PushAsync(_ContentPage);

                // Cleared only after the push finishes, so the next tap can open a new page.
                _isClicked = false;
            };
            NavigationPage.SetBackButtonTitle(this, "Back");
            // Added last so the loading placeholder overlays the list in the same cell until it is
            // hidden.
            _PageWrapper.Children.Add(_ActivityIndicatorPlaceholder, 0, 0);
            Content = _PageWrapper;
        }

        protected async override void OnAppearing()
        {
            // The base call comes before the guard, so it runs on every appearance, while the
            // loading below runs only once.
            base.OnAppearing();
            if (AlreadyAppearing) { return; }
            AlreadyAppearing = true;

            //Try to restore offline objects.
            if (Variables._OfflineObject.SelroNexObject == null)
            {
                string json = await FileHelper.ReadDataObject();

                if (!string.IsNullOrEmpty(json))
                    try
                    {
                        OfflineObject os = JsonConvert.DeserializeObject<OfflineObject>(json);
                        // Copies the snapshot fields into a new object held in
                        // Variables._OfflineObject.
                        Variables._OfflineObject = new OfflineObject
                        {
                            SelroNexObject = os.SelroNexObject,
                            LikedProgramRows = os.LikedProgramRows,
                            TimeStamp = os.TimeStamp
                        };
                        // Liked rows are restored whatever the age of the snapshot; only the feed
                        // is subject to the age check below.
                        Variables._LikedProgramRows = new List<LikedProgramRows>();
                        foreach (var likedProgramRow in os.LikedProgramRows)
                        {
                            Variables._LikedProgramRows.Add(likedProgramRow);
                        }
                        // For example, a snapshot saved 1.5 days ago passes the check, while one
                        // saved 2.5 days ago leaves the in-memory feed as it was.
                        double ageInDays = (DateTime.Now - os.TimeStamp).TotalDays;
                        if (os.SelroNexObject.Feed != null && ageInDays < 2)
                        {
                            Variables._SelroNexObject = os.SelroNexObject;
                            Helper.TransformToObservableCollections();
                        }
                    }
                    catch (Exception) { }
            }

            // A missing feed (no usable snapshot) triggers a download; with a feed in place the
            // spinner is hidden right away.
            if (Variables._SelroNexObject.Feed == null)
            {
                DownloadData();
            }
            else
            {
                _ActivityIndicatorPlaceholder.IsVisible = false;
            }
        }

        /// <summary>
        /// async void, because it serves both as the pull-to-refresh Command action and as a direct
        /// call from OnAppearing; callers cannot await it.
        /// </summary>
        async void DownloadData()
		{
            // The relative resource "selronex" is resolved against the base URL of the shared
            // Variables._RestClient.
            var request = new RestRequest("selronex", Method.GET);
            request.RequestFormat = DataFormat.Json;
            IRestResponse response = await Variables._RestClient.ExecuteTaskAsync(request);

            // Every branch calls EndRefresh, because a pull-to-refresh gesture keeps the list's
            // refresh spinner running until it is ended. On the failure paths the loading
            // placeholder is left as it is.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                _ListView.EndRefresh();
                // These statuses mean the request did not complete, which is reported as a
                // connection problem. A completed request with a non-OK status, such as 500, gets
                // the generic message.
                if (response.ResponseStatus == ResponseStatus.Aborted 
                    || response.ResponseStatus == ResponseStatus.Error 
                    || response.ResponseStatus == ResponseStatus.TimedOut) {
                    await DisplayAlert("SelroNex", "Not connected to the Internet. Please check your connection and try again.", "OK");
                } else {
                    await DisplayAlert("SelroNex", "Sorry we ran into a problem.", "OK");
                }
            } else {
                try
                {
                    // Replaced by the deserialized value; if deserialization throws, the previous
                    // data stays in its place.
                    Variables._SelroNexObject = JsonConvert.DeserializeObject<SelroNexObject>(response.Content);

                    //Save serializeable offline object
                    OfflineObject os = new OfflineObject();
                    // This timestamp is what OnAppearing later compares against the two-day limit.
                    os.TimeStamp = DateTime.Now;
                    os.SelroNexObject = Variables._SelroNexObject;
                    // The current liked rows are saved with the feed, so a later restore brings
                    // both back.
                    os.LikedProgramRows = Variables._LikedProgramRows;
                    await FileHelper.SaveDataObject(JsonConvert.SerializeObject(os));

                    // Runs only after the save succeeds. If saving throws, the new feed is already
                    // in Variables._SelroNexObject, but this step is skipped and the exception
                    // message is shown.
                    Helper.TransformToObservableCollections();
                    _ListView.EndRefresh();
                    // Hiding the placeholder uncovers the list once data is ready.
                    _ActivityIndicatorPlaceholder.IsVisible = false;
                }
                catch (Exception ex) {
                    _ListView.EndRefresh();
                    await DisplayAlert("SelroNex", ex.Message, "OK");
                }
            }
		}        
    }
}
