/*
 * Shows the conference programme as a grouped, pull-to-refresh list of sessions with a busy
 * indicator over it, and builds a speaker detail page for a tapped row. A single static ListView
 * is created when the type is first used, from two static templates, and is bound to
 * Variables._ProgramPageList. Each page instance then wires that list's tap, select and refresh
 * handlers. A pull-to-refresh runs DownloadData, which replaces the shared feed, saves it with the
 * liked rows as one JSON object, and hides the indicator. A private _isClicked flag is shared by
 * the row tap and the My Program toolbar command, so only one navigation push runs at a time.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;

using Plugin.Share;

using RestSharp;

using Newtonsoft.Json;


namespace TalbeNo
{
	/// <summary>
	/// Programme page: a grouped list of sessions by track, with a busy indicator shown until the
	/// feed is loaded. Tapping a row builds and pushes a detail page, and the toolbar opens My
	/// Program modally.
	/// </summary>
	public class ProgramContentPage : ContentPage
	{
		#region INTERFACE CONTROLS
		/// <summary>
		/// Single-cell root grid. The list and the indicator placeholder both sit in cell 0,0, and
		/// the one added later is drawn on top.
		/// </summary>
		private Grid _PageWrapper;
		
		/// <summary>
		/// Wraps the spinner and overlays the list until data is known to exist. It is hidden by
		/// OnAppearing when a feed is already loaded, or by a successful DownloadData.
		/// </summary>
		private StackLayout _ActivityIndicatorPlaceholder;
		private ActivityIndicator _ActivityIndicator;

        public ProgramContentPage()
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

			_ActivityIndicatorPlaceholder = new StackLayout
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

            // The platform values are chosen in the order iOS, Android, other. On Android the 24
            // height plus 10 above and 10 below gives 44, which matches the placeholder's
            // HeightRequest.
            _ActivityIndicator = new ActivityIndicator
            {
                IsEnabled = true,
                IsRunning = true,
                IsVisible = true,
                Color = Color.FromHex("#737373"),

                HeightRequest = Device.OnPlatform(44, 24, 0),
                Margin = Device.OnPlatform(new Thickness(0, 0, 0, 0), new Thickness(0, 10, 0, 10), new Thickness(0, 0, 0, 0))
            };

			_ActivityIndicatorPlaceholder.Children.Add(_ActivityIndicator);

			//ADD THE LIST VIEW AND ACTIVITY INDICATOR
            _PageWrapper.Children.Add(_ListView, 0, 0);

			// Clearing the selection removes the row highlight after every pick. Clearing it
			// raises ItemSelected again with null, and this handler only sets null again, so it
			// does not loop.
			_ListView.ItemSelected += (sender, e) => { _ListView.SelectedItem = null; };
            // Pull-to-refresh is the only trigger for DownloadData on this page. DownloadData must
            // call EndRefresh on each of its paths, or the spinner at the top of the list keeps
            // turning.
            _ListView.RefreshCommand = new Command(DownloadData);
            // Builds the whole detail page in code for the tapped row. The result is a scroll view
            // over a grey stack that holds, in order: a white speaker block, two 1px dividers, a
            // white session block, and a closing divider.
            _ListView.ItemTapped += async (sender, e) =>
			{
				var item = e.Item as ProgramRow;

				// Rows with an empty or null speaker Name get no detail page, so tapping them does
				// nothing.
				if (string.IsNullOrEmpty(item.Name)) return;

				//MAIN STACK
				var _MainStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0, 0, 0, 16),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.FromHex("#EFEFF4")
				};

				//INNER STACK
				var _InnerStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0, 0, 0, 16),
					Spacing = 2,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.White
				};
				// The inner stack is added before it is filled. Children added later still appear,
				// because the layout holds the same object.
				_MainStack.Children.Add(_InnerStack);

				//SCROLL VIEW
				var _ScrollView = new ScrollView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					Orientation = ScrollOrientation.Vertical,

					Content = _MainStack
				};

				//SPEAKER PHOTO BACKGROUND
				var _SpeakerPhotoBckg = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 16),
					Padding = new Thickness(0),
					Spacing = 0,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.White
				};

				//SPEAKER PHOTO
				_SpeakerPhotoBckg.Children.Add(new CachedImage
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
					BackgroundColor = Color.White,
					FadeAnimationEnabled = true,
					RetryCount = 10,
					RetryDelay = 3,
					Source = ImageSource.FromUri(new System.Uri(item.Photo)),
					Margin = new Thickness(0, 0, 0, 0)
				});

				// The photo block is first in the white speaker section, followed by the name, the
				// role and the bio labels.
				_InnerStack.Children.Add(_SpeakerPhotoBckg);

				//SPEAKER NAME
				_InnerStack.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(16, 0, 16, 0),
					FontSize = 13,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.Name
				});

				//SPEAKER ROLE
				_InnerStack.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(16, 0, 16, 0),
					FontSize = 13,
					TextColor = Color.Gray,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.Role
				});

				//SPEAKER BIO
				_InnerStack.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(16, 14, 16, 0),
					FontSize = 13,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.None,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.Bio
				});

				//DIVIDER
				_MainStack.Children.Add(new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 16),
					BackgroundColor = Color.FromHex("#D9D9D9"),
					HeightRequest = 1
				});

				// This divider and the one above it frame the gap before the session block. The
				// first one's 16 bottom margin leaves grey space between the two lines.
				_MainStack.Children.Add(new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					BackgroundColor = Color.FromHex("#D9D9D9"),
					HeightRequest = 1
				});

				// The session block is laid out like the speaker block: a bold title, then the
				// grey time and place, then the description with a 14 top gap.
				StackLayout _SessionRow = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Padding = new Thickness(16, 16, 16, 16),
					Spacing = 2,
					Orientation = StackOrientation.Vertical,
					BackgroundColor = Color.White
				};

				_SessionRow.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0),
					FontSize = 13,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.Title
				});

				_SessionRow.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0),
					FontSize = 13,
					TextColor = Color.Gray,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.TimeAndPlace
				});

				_SessionRow.Children.Add(new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 14, 0, 0),
					FontSize = 13,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.None,
					LineBreakMode = LineBreakMode.WordWrap,
					Text = item.Description
				});

				_MainStack.Children.Add(_SessionRow);

				_MainStack.Children.Add(new BoxView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					BackgroundColor = Color.FromHex("#D9D9D9"),
					HeightRequest = 1
				});
								
				// Built for every tap that passes the Name check, even if the _isClicked guard
				// below then drops it.
				var _SecondPage = new ContentPage
				{
					Title = "Speaker Details",
					BackgroundColor = Color.FromHex("#EFEFF4"),
					Content = _ScrollView
				};			

				// The share text wraps item.Description in a fixed phrase and hashtag, and opens
				// the platform share sheet through Plugin.Share.
				_SecondPage.ToolbarItems.Add(new ToolbarItem
				{
					Text = "Share",
					Icon = "upload.png",
					Order = ToolbarItemOrder.Primary,
					Command = new Command(async () =>
					{
						await CrossShare.Current.Share("Can't wait for " + item.Description + " at #SelroNexLT!", "Share");
					})
				});

                //If another item is selected while we wait for the async function then we could get crashes...
                if (_isClicked) return;
                // The flag is set before the await and cleared after it. A second tap, or the My
                // Program button, arriving while the push is still animating returns early instead
                // of pushing a second page.
                _isClicked = true;

                await Navigation.PushAsync(_SecondPage);

                _isClicked = false;
            };

			// Added after the list into the same cell, so the indicator is drawn above the list
			// while it is visible.
			_PageWrapper.Children.Add(_ActivityIndicatorPlaceholder, 0, 0);

			ToolbarItems.Add(new ToolbarItem
			{
				Text = "My Program",
				Icon = "goodquality.png",
				Order = ToolbarItemOrder.Primary,
                Command = new Command(async () =>
				{
					// Uses the same _isClicked flag as the row tap, so a modal open and a detail
					// push cannot overlap.
					if (_isClicked) return;
					_isClicked = true;
					// Wrapped in its own NavigationPage so the modal has a title bar styled purple
					// with white text.
					await Navigation.PushModalAsync(new NavigationPage(new MyProgramContentPage()
					{
						Title = "My Program",
						BackgroundColor = Color.White,
						Padding = new Thickness(0)
					})
					{
						BarBackgroundColor = Color.FromHex("#642d90"),
						BarTextColor = Color.White
					});
					_isClicked = false;
				})
			});

            Content = _PageWrapper;
        }

		/// <summary>
		/// Covers the case where a feed already exists, for example one loaded before this page
		/// appears. The spinner is then hidden without waiting for a refresh.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// With no feed yet, the placeholder stays visible until DownloadData succeeds.
			if (Variables._SelroNexObject.Feed == null) return;

			_ActivityIndicatorPlaceholder.IsVisible = false;
		}		

		/// <summary>
		/// A static template, used by every row through the RecycleElement strategy. Each row's
		/// values must therefore come from bindings, not from values captured when the cell is
		/// built. The four columns are: the time (fixed 50 wide), a thumbnail over a pipe, the
		/// title and speaker text taking the rest of the width, and the like icon.
		/// </summary>
		static DataTemplate _ItemTemplate = new DataTemplate(() =>
		{
			//MAIN STACK
			var _MainStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Padding = new Thickness(0, 0, 0, 0),
				Margin = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.White
			};

			//INNER GRID
			var _InnerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0,

				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						// Auto columns size to their content. Only the third (star) column absorbs
						// the remaining width, so long titles wrap there.
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					}
				}
			};

			//TIME
			var _Time = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 50,
				Margin = new Thickness(16, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.None,
				LineBreakMode = LineBreakMode.NoWrap
			};
			_Time.SetBinding(Label.TextProperty, "Time");
			// The time sits in column 0. The pipe and the thumbnail below share column 1, so the
			// 2px purple line runs behind the centred avatar.
			_InnerGrid.Children.Add(_Time, 0, 0);

			//PIPE
			_InnerGrid.Children.Add(new BoxView
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = 2,
				BackgroundColor = Color.FromHex("#4f1d7d"),
				Margin = new Thickness(0, 0, 0, 0)
			}, 1, 0);

			//THUMBNAIL
			var _Grid = new Grid
			{
				HeightRequest = 32,
				VerticalOptions = LayoutOptions.Center,
				RowSpacing = 0,
				ColumnSpacing = 0,
				Padding = new Thickness(0),
				Margin = new Thickness(16, 0, 16, 0)
			};

			var _Circle = new CircleImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				BorderColor = Color.FromHex("#4f1d7d"),
				BorderThickness = 2,
				WidthRequest = 32,
				HeightRequest = 32
			};
			// The 32px circle, with its 2px border, frames a 28px photo. That leaves a 2px ring
			// whose fill colour comes from the row's BackgroundColor.
			_Circle.SetBinding(CircleImage.FillColorProperty, "BackgroundColor");
			_Grid.Children.Add(_Circle, 0, 0);

			//THUMBNAIL
			var _Thumbnail = new CachedImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 28,
				WidthRequest = 28,
				Aspect = Aspect.AspectFill,
				CacheDuration = TimeSpan.FromDays(3),
				CacheType = FFImageLoading.Cache.CacheType.Disk,
				DownsampleToViewSize = true,
				TransparencyEnabled = false,
				LoadingPlaceholder = null,
				ErrorPlaceholder = null,
				FadeAnimationEnabled = true,
				Transformations = new List<ITransformation>
				{
					new CircleTransformation()
				},
				TransformPlaceholders = true,
				RetryCount = 10,
				RetryDelay = 3
			};
			// Photo is bound as the image source. The CircleTransformation, applied to
			// placeholders as well, crops it round to fit inside the ring.
			_Thumbnail.SetBinding(CachedImage.SourceProperty, "Photo");
			_Grid.Children.Add(_Thumbnail, 0, 0);

			_InnerGrid.Children.Add(_Grid, 1, 0);

			//LEFT SIDE
			var _LeftSide = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 2,
				Padding = new Thickness(0, 16, 0, 16),
				Margin = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.White
			};


			//EVENT
			var _Event = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.WordWrap
			};
			_Event.SetBinding(Label.TextProperty, "Title");
			_LeftSide.Children.Add(_Event);

			//SPEAKER
			var _Speaker = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.Gray,
				LineBreakMode = LineBreakMode.WordWrap
			};
			_Speaker.SetBinding(Label.TextProperty, "NameAndRole");
			_LeftSide.Children.Add(_Speaker);

			_InnerGrid.Children.Add(_LeftSide, 2, 0);

			//THUMBS UP OR NOT
			var _ThumbsStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 0,
				Padding = new Thickness(0),
				Margin = new Thickness(0),
				Orientation = StackOrientation.Vertical
			};
			// Rows whose ThumbIsVisible is false hide the like icon and its tap target completely.
			_ThumbsStack.SetBinding(StackLayout.IsVisibleProperty, "ThumbIsVisible");

            // The row id is stored in ClassId so the shared tap handler can tell which row was
            // tapped. Because cells are recycled, it reads the id from the view at tap time.
            _ThumbsStack.SetBinding(StackLayout.ClassIdProperty, "RowId");

			var _ThumbIcon = new CircleImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(19, 7, 19, 7),
				WidthRequest = 18,
				HeightRequest = 18
			};
			// LikedOrNot supplies the icon source, so the liked and not-liked images are switched
			// by data, not by code here.
			_ThumbIcon.SetBinding(Xamarin.Forms.Image.SourceProperty, "LikedOrNot");
			_ThumbsStack.Children.Add(_ThumbIcon);

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				StackLayout stackLayout = s as StackLayout;
				// The sender is the StackLayout the recognizer is attached to, so the cast matches
				// that layout.
				string id = stackLayout.ClassId;

				// Convert.ToInt32 turns the bound id text back into a number. For example, a
				// ClassId of "12" passes 12 to Helper.LikeMeOrNot.
				Helper.LikeMeOrNot(Convert.ToInt32(id));
			};
			_ThumbsStack.GestureRecognizers.Add(tapGestureRecognizer);

			_InnerGrid.Children.Add(_ThumbsStack, 3, 0);
			_MainStack.Children.Add(_InnerGrid);

			return new ViewCell { View = _MainStack };
		});

        /// <summary>
        /// Guards both navigation paths against overlapping pushes. It is true only while a push is
        /// awaited.
        /// </summary>
        private bool _isClicked;

        /// <summary>
        /// async void, because it runs as the list's RefreshCommand and nothing awaits it.
        /// Exceptions outside the try block are not caught here.
        /// </summary>
        private async void DownloadData()
		{
			// This is a GET to the "selronex" resource on the shared client's base address.
			RestRequest request = new RestRequest("selronex", Method.GET);
			request.RequestFormat = DataFormat.Json;

            // Uses the shared RestClient from Variables, so the base address and client settings
            // come from there.
            IRestResponse response = await Variables._RestClient.ExecuteTaskAsync(request);
                           
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
				_ListView.EndRefresh();
				// A network-level failure (timed out, aborted or error) is reported as a
				// connection problem. Any other non-OK result, such as a completed request with a
				// 500 status, gets the generic message instead.
				if(response.ResponseStatus == ResponseStatus.TimedOut || response.ResponseStatus == ResponseStatus.Aborted || response.ResponseStatus == ResponseStatus.Error)
				{
					await DisplayAlert("SelroNex", "Not connected to the Internet. Please check your connection and try again.", "OK");
				}
				else
				{
					await DisplayAlert("SelroNex", "Sorry we ran into a problem.", "OK");
				}
            }
			else
			{
				try
				{
					//SET THE MAIN RESPONSE OBJECT
                    // The previous feed is replaced outright by the deserialised response.
                    Variables._SelroNexObject = JsonConvert.DeserializeObject<SelroNexObject>(response.Content);

					//SAVE DATA
					OfflineObject obj = new OfflineObject();
					// The timestamp, feed and liked rows are saved together, so a later offline
					// load gets the programme and the user's likes as one consistent snapshot.
					obj.TimeStamp = DateTime.Now;
					obj.SelroNexObject = Variables._SelroNexObject;
					obj.LikedProgramRows = Variables._LikedProgramRows;

					// Saving happens before the lists are rebuilt. A failure in either step lands
					// in the catch below, and the indicator stays visible.
					await FileHelper.SaveDataObject(JsonConvert.SerializeObject(obj));

					// Rebuilds the bound collections from the new feed. The ListView only shows
					// changes made to the collection instance it was given at type initialisation.
					Helper.TransformToObservableCollections();

					//END LIST VIEW REFRESHING
					_ListView.EndRefresh();
					// Hidden only here on the download path, after a successful parse, save and
					// rebuild. A failed refresh leaves the indicator in place.
					_ActivityIndicatorPlaceholder.IsVisible = false;
				}
				catch (Exception ex)
				{
					_ListView.EndRefresh();
					// Any parse, save or transform error is shown to the user as its raw exception
					// message.
					await DisplayAlert("SelroNex", ex.Message, "OK");
				}
			}
		}

		#region LIST VIEW & INFO
		/// <summary>
		/// Static, so one list and its bindings are shared by every instance of this page.
		/// </summary>
		private static ListView _ListView;
		/// <summary>
		/// Group header for one track. A yellow 32px badge holds the short hall name, and the long
		/// track name is shown in the column beside it.
		/// </summary>
		private static DataTemplate _HeaderTemplate = new DataTemplate(() =>
		{
            var _MainStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(16, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.White
            };

			var _InnerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 16,
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						// The badge column fits the badge. ColumnSpacing 16 separates it from the
						// star column holding the track name.
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					}
				}
			};

			//THUMBNAIL
			var _Circle = new CircleImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 0),
				WidthRequest = 32,
				HeightRequest = 32,
				FillColor = Color.FromHex("#ffde15")
			};
			_InnerGrid.Children.Add(_Circle, 0, 0);

			//HALL NUMBER
			var _HallNumber = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 15,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.NoWrap,
			};
			_HallNumber.SetBinding(Label.TextProperty, "ShortRowName");
			// The hall number shares cell 0,0 with the yellow circle and is centred over it.
			// The track name fills the star column beside it.
			_InnerGrid.Children.Add(_HallNumber, 0, 0);

            var _TrackName = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 15,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.NoWrap,
            };
            _TrackName.SetBinding(Label.TextProperty, "LongRowName");
            _InnerGrid.Children.Add(_TrackName, 1, 0);
            
			_MainStack.Children.Add(_InnerGrid);
			
			// The header height is set explicitly because HasUnevenRows is on: 60 on iOS and
			// Android, 0 on other platforms.
			return new ViewCell { View = _MainStack, Height = Device.OnPlatform(60, 60, 0) };
		});
		#endregion
		#endregion

		/// <summary>
		/// The static field initialisers for _ItemTemplate and _HeaderTemplate run before this
		/// body, so both templates exist when the list is built.
		/// </summary>
		static ProgramContentPage()
		{
			// ItemsSource captures the collection held by Variables._ProgramPageList at this
			// moment. Later reassigning that variable to a different collection would not reach
			// this list; only changes inside the same collection do.
			_ListView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				IsPullToRefreshEnabled = true,
				IsGroupingEnabled = true,
				ItemTemplate = _ItemTemplate,
				GroupHeaderTemplate = _HeaderTemplate,
				ItemsSource = Variables._ProgramPageList
			};
		}
	}
}
