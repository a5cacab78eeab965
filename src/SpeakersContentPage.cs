/*
 * Shows a list of speakers bound to a shared global collection. A spinner covers the list until
 * feed data exists. Tapping a row builds a detail page in code and pushes it. Pull-to-refresh
 * fetches JSON through the shared RestSharp client and replaces the global feed object. It then
 * saves an offline snapshot with a time stamp and the liked rows, and calls
 * Helper.TransformToObservableCollections. One _isClicked flag is shared by the row tap and the
 * Map toolbar button, so a second navigation is ignored while one is running. Rows come from a
 * static template that binds Photo, Name, Role and SeparatorHeight.
 */
using System;

using Xamarin.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using RestSharp;


namespace TalbeNo
{
    public class SpeakersContentPage : ContentPage
    {
        /// <summary>
        /// Single-cell grid that holds both the list and the spinner placeholder in cell (0,0), so
        /// the two overlap.
        /// </summary>
        Grid _PageWrapper;
        /// <summary>
        /// Wraps the spinner. It starts visible and is hidden by OnAppearing once a feed exists, or
        /// by a successful download.
        /// </summary>
        StackLayout _ActivityIndicatorPlaceholder;
        ActivityIndicator _ActivityIndicator;
        ListView _ListView;
        /// <summary>
        /// Navigation guard shared by the row-tap handler and the Map toolbar command. It is set
        /// before awaiting a push and cleared after the push completes.
        /// </summary>
        bool _isClicked;

        /// <summary>
        /// Builds the whole view tree and wires its handlers. The order of the Children.Add calls
        /// on the wrapper decides which view is drawn on top.
        /// </summary>
        public SpeakersContentPage()
        {        

            _PageWrapper = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            _ActivityIndicatorPlaceholder = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,0,0,0),
                HeightRequest = 44,
                Spacing = 0,
                Padding = new Thickness(0,0,0,0),
                Orientation = StackOrientation.Vertical,
                IsVisible = true
            };

            _ActivityIndicator = new ActivityIndicator
            {
                IsEnabled = true,
                IsRunning = true,
                IsVisible = true,
                Color = Color.FromHex("#737373"),
                HeightRequest = Device.OnPlatform(44,24, 0),
                Margin = Device.OnPlatform(new Thickness(0,0,0,0),new Thickness(0,10,0,10), new Thickness(0,0,0,0))

            };

            // RecycleElement reuses cells, so every per-row value must come through bindings in
            // _ItemTemplate. HasUnevenRows lets rows size to their content. ItemsSource takes the
            // collection instance that Variables._SpeakersPageList refers to at construction time.
            _ListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                ItemsSource = Variables._SpeakersPageList,
                ItemTemplate = _ItemTemplate

            };

            _ActivityIndicatorPlaceholder.Children.Add(_ActivityIndicator);              
            _PageWrapper.Children.Add(_ListView, 0, 0);


            // Clearing the selection stops the tapped row from staying highlighted. The null
            // assignment raises ItemSelected again with a null item, which only sets null again.
            _ListView.ItemSelected += (sender, e) =>
            {
                _ListView.SelectedItem = null;
            };

            // Pulling to refresh runs DownloadData, which calls EndRefresh on every path.
            _ListView.RefreshCommand = new Command(DownloadData);
            // Builds a new detail page from the tapped item on every tap. The _isClicked check
            // comes only after the page is built, so an ignored tap still builds a page and drops
            // it.
            _ListView.ItemTapped += async (sender, e) =>
            {
                // The tapped object is expected to be a SpeakersPageList; its members are read
                // directly below.
                var item = e.Item as SpeakersPageList;

                // Grey outer column. It holds the white card with photo, name, role and bio, then
                // two 1-pixel lines, the white talk card, and a closing line. The grey shows
                // through in the margins between them.
                var mainStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,0,0,0),
                    Padding = new Thickness(0,0,0,16),
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.FromHex("#EFEFF4")
                };

                var innerStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 16),
                    Spacing = 2,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White
                };

                mainStack.Children.Add(innerStack);

                // Scrolls the whole detail column, so long bio or description text stays
                // reachable.
                var scroll = new ScrollView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,0,0,0),
                    Padding = new Thickness(0, 0, 0, 0),
                    Orientation = ScrollOrientation.Vertical,
                    Content = mainStack
                };


                var photoBackground = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 16),
                    Padding = new Thickness(0,0, 0, 0),
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White
                };

                // Large header photo. Its height is 0.8 times App.ScreenWidth, for example 375
                // gives 300. new Uri needs Photo to be a non-null absolute URI string, otherwise
                // the constructor throws. Images stay in the disk cache for three days.
                photoBackground.Children.Add(new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = App.ScreenWidth * 0.8,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(3),
                    CacheType = FFImageLoading.Cache.CacheType.Disk,
                    DownsampleToViewSize = true,
                    TransparencyEnabled = false,
                    LoadingPlaceholder = null,
                    ErrorPlaceholder = null,
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.White,
                    FadeAnimationEnabled = true,
                    RetryCount = 10,
                    RetryDelay = 3,               
                    Source = ImageSource.FromUri(new Uri(item.Photo))

                });

                innerStack.Children.Add(photoBackground);

                // Name in bold, then the role in gray below it. Both use a 16-point side margin to
                // line up with the bio.
                innerStack.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(16, 0, 16, 0),
                    FontSize = 13,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.Name

                });

                innerStack.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(16, 0, 16, 0),
                    FontSize = 13,
                    TextColor = Color.Gray,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.Role
                });

                // The 14-point top margin separates the bio from the name and role lines.
                innerStack.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(16, 14, 16, 0),
                    FontSize = 13,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.None,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.Bio
                });


                // The 16-point bottom margin between this line and the next leaves a grey band
                // between the two white cards.
                mainStack.Children.Add(new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,0,0,16),
                    BackgroundColor = Color.FromHex("#D9D9D9"),
                    HeightRequest = 1
                });

                mainStack.Children.Add(new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.FromHex("#D9D9D9"),
                    HeightRequest = 1
                });

                // White card for the talk: topic in bold, time and place in gray, then the
                // description.
                var description = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(16,16,16,16),
                    Spacing = 2,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White
                };

                description.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    FontSize = 13,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.Topic

                });

                description.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    FontSize = 13,
                    TextColor = Color.Gray,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.TimeAndPlace

                });

                description.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 14, 0, 0),
                    FontSize = 13,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.None,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = item.Description

                });

                mainStack.Children.Add(description);

                mainStack.Children.Add(new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.FromHex("#D9D9D9"),
                    HeightRequest = 1
                });

                // The detail page uses the same grey background, so the gaps between cards match
                // the page.
                ContentPage _SpeakerDetailPage = new ContentPage()
                {
                    Title = "Speaker Details",
                    BackgroundColor = Color.FromHex("#EFEFF4"),
                    Content = scroll
                };

                // The Share command captures this tap's item, so each detail page shares its own
                // topic.
                _SpeakerDetailPage.ToolbarItems.Add(new ToolbarItem()
                {
                    Text = "Share",
                    Icon = "upload.png",
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(async() =>
                    {
                        // The share text uses only the talk topic. A null Topic gives "Can't wait
                        // for  at #SelroNexLT!".
                        await Plugin.Share.CrossShare.Current.Share("Can't wait for " + item.Topic + " at #SelroNexLT!", "Share");
                    })
                });

                // Stops a second push while an earlier one on this page or the Map button is still
                // being awaited.
                if (_isClicked)
                {
                    return;
                }
                _isClicked = true;

                await Navigation.PushAsync(_SpeakerDetailPage);


                // The flag is cleared only after PushAsync completes, so taps made during the push
                // animation are ignored.
                _isClicked = false;

            };

            // Added after the list into the same cell, so the spinner is drawn above the list
            // until it is hidden.
            _PageWrapper.Children.Add(_ActivityIndicatorPlaceholder, 0, 0);

            // Map opens the venue page as a modal inside its own NavigationPage so it gets a bar
            // with a title. It uses the same _isClicked guard as row taps.
            ToolbarItems.Add(new ToolbarItem()
            {
                Text = "Map",
                Icon = "map.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async() =>
                {
                    if (_isClicked)
                    {
                        return;
                    }
                    _isClicked = true;

                    await Navigation.PushModalAsync(
                        new NavigationPage(
                            new VenueContentPage()
                            {
                                Title = "Venue",
                                BackgroundColor = Color.White,              
                                Padding = new Thickness(0)
                            })
                        {
                            // Bar colors are set on the modal's own NavigationPage, because the
                            // modal does not use this page's navigation bar.
                            BarBackgroundColor = Color.FromHex("#642d90"),
                            BarTextColor = Color.White
                        }
                     );
                  
                    _isClicked = false;
                })

            });

           

            // Only the wrapper grid becomes the page content; the list and spinner reach the
            // screen through it.
            Content = _PageWrapper;
        }

        /// <summary>
        /// Hides the spinner only when a feed has already been loaded. It reads Feed through
        /// Variables._SelroNexObject, which must be non-null here. It never shows the spinner again
        /// and starts no download.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Variables._SelroNexObject.Feed != null)
            {
                _ActivityIndicatorPlaceholder.IsVisible = false;            
            }

        }

        /// <summary>
        /// Runs from the pull-to-refresh command. Fetches the feed and treats any status other than
        /// 200 as a failure, including other 2xx codes. On success it replaces the global object,
        /// saves the offline snapshot, rebuilds collections, and hides both the refresh indicator
        /// and the spinner.
        /// </summary>
        private async void DownloadData()
        {
            // The resource path is relative to the base address configured on
            // Variables._RestClient.
            var request = new RestRequest("selronex");
            request.RequestFormat = RestSharp.DataFormat.Json;

            var response = await Variables._RestClient.ExecuteTaskAsync(request);

            // EndRefresh runs before the alert is awaited, so the pull indicator stops while the
            // message is shown.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                _ListView.EndRefresh();
                // Error, TimedOut and Aborted mean no HTTP response was received, so the alert
                // reports a connection problem. Any other status with a non-200 code gets the
                // generic message.
                if (response.ResponseStatus == RestSharp.ResponseStatus.Error || response.ResponseStatus == RestSharp.ResponseStatus.TimedOut || response.ResponseStatus == RestSharp.ResponseStatus.Aborted)
                {
                    await DisplayAlert("SelroNex", "Not connected to the Internet. Please check your connection and try again.", "OK");
                }
                else
                {
                    await DisplayAlert("SelroNex", "Sorry we ran into a problem.", "OK");
                }

                return;
            }

            try
            {
                // If deserialization throws, the global object still holds the previous feed.
                Variables._SelroNexObject = Newtonsoft.Json.JsonConvert.DeserializeObject<SelroNexObject>(response.Content);

                // The offline snapshot pairs the new feed with the current liked rows and stamps
                // it with local time.
                var offlineObject = new OfflineObject();
                offlineObject.TimeStamp = DateTime.Now;
                offlineObject.SelroNexObject = Variables._SelroNexObject;
                offlineObject.LikedProgramRows = Variables._LikedProgramRows;

                // The snapshot is saved before the collections are rebuilt, so a failure in the
                // rebuild still leaves the new data on disk.
                await FileHelper.SaveDataObject(Newtonsoft.Json.JsonConvert.SerializeObject(offlineObject));

                // Runs after the global object has been replaced, so the rebuild works from the
                // newly downloaded feed.
                Helper.TransformToObservableCollections();

                _ListView.EndRefresh();

                // Hiding the spinner here covers the first load, when OnAppearing found no feed.
                _ActivityIndicatorPlaceholder.IsVisible = false;


            }
            catch (Exception ex)
            {
                // Exceptions from parsing, saving or rebuilding are shown with their raw message.
                // The refresh ends; the spinner stays visible.
                _ListView.EndRefresh();
                await DisplayAlert("SelroNex", ex.Message, "OK");

            }

        }

        /// <summary>
        /// Static template shared by every instance of the page; the factory runs once for each
        /// cell the list creates. Each row is a three-column grid: auto-width photo, a star column
        /// for text, and an auto-width chevron. A separator sits below the grid.
        /// </summary>
        static DataTemplate _ItemTemplate = new DataTemplate(() =>
        {
            var cellLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BackgroundColor = Color.White              
            };

            var grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 16,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
            };

            // Chevron image from a local file, placed in column 2 of row 0 at half opacity.
            grid.Children.Add(new CachedImage()
            {
                WidthRequest = 12,
                HeightRequest = 12,
                Aspect = Aspect.AspectFit,
                CacheDuration = TimeSpan.FromDays(3),
                CacheType = FFImageLoading.Cache.CacheType.Disk,
                DownsampleToViewSize = true,
                TransparencyEnabled = false,
                LoadingPlaceholder = null,
                ErrorPlaceholder = null,             
                BackgroundColor = Color.White,
                Source = ImageSource.FromFile("forward.png"),
                Opacity = 0.5,
            }, 2, 0);
            

            // 80 by 80 photo with a RoundedTransformation(32) applied. Its source is set by
            // binding rather than in the initializer, so a recycled cell takes the new row's
            // photo.
            var photo = new CachedImage
            {
                WidthRequest = 80,
                HeightRequest = 80,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(3),
                CacheType = FFImageLoading.Cache.CacheType.Disk,
                DownsampleToViewSize = true,
                TransparencyEnabled = false,
                LoadingPlaceholder = null,
                ErrorPlaceholder = null,                  
                BackgroundColor = Color.White,
                FadeAnimationEnabled = true,
                RetryCount = 10,
                RetryDelay = 3,
                Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation> { new RoundedTransformation(32) }
            };
            // Binds to the row's Photo property, the same value the detail page passes to new Uri.
            photo.SetBinding(CachedImage.SourceProperty, "Photo");
            grid.Children.Add(photo, 0, 0);


            var textLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            // Bold name over a gray role, stacked 2 points apart and centred vertically against
            // the photo.
            var nameLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 13,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            textLayout.Children.Add(nameLabel);

            var roleLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 13,
                TextColor = Color.Gray,              
                LineBreakMode = LineBreakMode.WordWrap
            };
            roleLabel.SetBinding(Label.TextProperty, "Role");
            textLayout.Children.Add(roleLabel);

            // The text stack goes into the star column, so it takes the width left between the
            // photo and the chevron.
            grid.Children.Add(textLayout, 1, 0);

            cellLayout.Children.Add(grid);

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16, 0, 16, 0),
                BackgroundColor = Color.FromHex("#D9D9D9")
            };
            // The separator's height comes from each row's SeparatorHeight, so its thickness is
            // set row by row by the data.
            separator.SetBinding(BoxView.HeightRequestProperty, "SeparatorHeight");
            cellLayout.Children.Add(separator);

            // The cell's view is built fully before it is returned. Only the bound properties
            // change when the cell is reused.
            return new ViewCell()
            {
                View = cellLayout
            };
        });      

    }
}
