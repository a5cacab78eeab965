/*
 * Shows a modal page that lists the rows in Variables._LikedProgramRows. A shared item template
 * draws each row as a time, a coloured divider with a round photo, a title with name and role
 * text, and a yellow circle holding a hall number. The constructor stacks the list and an
 * empty-state label in one grid cell. OnAppearing rebinds the list and shows the label only when
 * there are no rows, and a Close toolbar button pops the modal page.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;


namespace TalbeNo
{
	public class MyProgramContentPage : ContentPage
	{
		/// <summary>
		/// Single-cell grid, so the list and the message can overlap.
		/// </summary>
		Grid _PageWrapper;
        Label _TextMessage;

        /// <summary>
        /// The template is static and built once in the static constructor; each instance of this
        /// page builds its own ListView from it.
        /// </summary>
        static DataTemplate _ItemTemplate;
		ListView _ListView;
		/// <summary>
		/// Set while a close is in progress, so repeated taps do not start a second PopModalAsync.
		/// </summary>
		private bool _isClicked = false;

		public MyProgramContentPage()
		{
			_PageWrapper = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				Padding = new Thickness(0, 0, 0, 0),
				RowSpacing = 0,
				ColumnSpacing = 0
			};

			_TextMessage = new Label()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 13,
				TextColor = Color.FromHex("#737373"),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.None,
				LineBreakMode = LineBreakMode.NoWrap,
				IsVisible = false,
				Text = "Nothing to follow..."
			};


			//close
			ToolbarItems.Add(new ToolbarItem
			{
				Text = "Close",
				Icon = "delete.png",
				Order = ToolbarItemOrder.Primary,
				Command = new Xamarin.Forms.Command(async () =>
							{
								// A tap that arrives while the earlier pop is still awaited
								// returns here.
								if (_isClicked)
									return;

								_isClicked = true;

								await this.Navigation.PopModalAsync();

								// Reset after the pop completes, leaving the button usable if the
								// page is shown again.
								_isClicked = false;

							})
			});

			// RecycleElement reuses cells while scrolling, so every cell must get its content from
			// bindings rather than from per-item code.
			_ListView = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				SeparatorColor = Color.Transparent,
				ItemTemplate = _ItemTemplate,
				ItemsSource = Variables._LikedProgramRows
			};

			_PageWrapper.Children.Add(_ListView, 0, 0);


			// Clearing the selection at once means rows never stay highlighted and the same row
			// can be tapped again.
			_ListView.ItemSelected += (sender, e) =>
			{
				((ListView)sender).SelectedItem = null;
			};

			// Added after the list into the same cell, so when visible it draws on top of the
			// list.
			_PageWrapper.Children.Add(_TextMessage, 0, 0);




			this.Content = _PageWrapper;
		}

		/// <summary>
		/// Runs before the first instance constructor, so the template already exists when the
		/// constructor builds the ListView.
		/// </summary>
		static MyProgramContentPage()
		{
			_ItemTemplate = new DataTemplate(() =>
			{
				StackLayout _ViewWrapper;Grid _AllTalksWrapper;Label _Time; BoxView _Divider;

				CircleImage _RoomTopicLogo;StackLayout _RoomTopic;Label _RoomTopicTitle;Label _RoomTopicDesc;CircleImage _LikeHallWrapper;Label _LikeHallNumber;

				
		
				_ViewWrapper = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 0,
					Padding = new Thickness(0, 0, 0, 0),
					Margin = new Thickness(0, 0, 0, 0),
					BackgroundColor = Color.White
				};

				// Four columns: the time and the divider sized to content, the topic text taking
				// the remaining width, and the hall badge sized to content.
				_AllTalksWrapper = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(0, 0, 0, 0),
					RowSpacing = 0,
					ColumnSpacing = 0,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};

				_Time = new Label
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
				// Each binding path is resolved against the row object, so row items need Time,
				// BackgroundColor, Photo, Title, NameAndRole and HallNumber properties; a missing
				// one leaves its target at the default value.
				_Time.SetBinding(Label.TextProperty, "Time");

				_AllTalksWrapper.Children.Add(_Time, 0, 0);



				_Divider = new BoxView
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					WidthRequest = 2,
					BackgroundColor = Color.FromHex("#4f1d7d"),
					Margin = new Thickness(0, 0, 0, 0)
				};

				_AllTalksWrapper.Children.Add(_Divider, 1, 0);

				_RoomTopicLogo = new CircleImage
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BorderColor = Color.FromHex("#4f1d7d"),
					BorderThickness = 2,
					WidthRequest = 32,
					HeightRequest = 32,
					Margin = new Thickness(16, 0, 16, 0),

				};
				_RoomTopicLogo.SetBinding(CircleImage.FillColorProperty, "BackgroundColor");
				_RoomTopicLogo.SetBinding(Image.SourceProperty, "Photo");

				// Placed in column 1 with the divider, so the circle is centred over the vertical
				// line and its 16-unit side margins widen that column.
				_AllTalksWrapper.Children.Add(_RoomTopicLogo, 1, 0);

				_RoomTopic = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 2,
					Padding = new Thickness(0, 16, 0, 16),
					Margin = new Thickness(0, 0, 0, 0),
					BackgroundColor = Color.White
				};

				_RoomTopicTitle = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0),
					FontSize = 13,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap
				};
				_RoomTopicTitle.SetBinding(Label.TextProperty, "Title");

				_RoomTopicDesc = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0, 0, 0, 0),
					FontSize = 13,
					TextColor = Color.Gray,
					LineBreakMode = LineBreakMode.WordWrap
				};
				_RoomTopicDesc.SetBinding(Label.TextProperty, "NameAndRole");

				_RoomTopic.Children.Add(_RoomTopicTitle);
				_RoomTopic.Children.Add(_RoomTopicDesc);




				// Column 2 is the star column, so the title and description wrap within whatever
				// width the other three columns leave.
				_AllTalksWrapper.Children.Add(_RoomTopic, 2, 0);

				_LikeHallWrapper = new CircleImage
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(16, 0, 16, 0),
					WidthRequest = 32,
					HeightRequest = 32,
					FillColor = Color.FromHex("#ffde15")
				};


				_AllTalksWrapper.Children.Add(_LikeHallWrapper, 3, 0);
				_LikeHallNumber = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = 15,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.NoWrap
				};
				_LikeHallNumber.SetBinding(Label.TextProperty, "HallNumber");
				
				// Shares column 3 with the yellow circle and is added after it, so the number is
				// drawn centred on top of the circle.
				_AllTalksWrapper.Children.Add(_LikeHallNumber, 3, 0);

				_ViewWrapper.Children.Add(_AllTalksWrapper);

				// A new ViewCell and view tree is created each time the template is instantiated;
				// the static template itself holds no views.
				return new ViewCell
				{
					View = _ViewWrapper
				};
			});

		}
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Reassigning the source on each appearance picks up whatever collection object
			// Variables holds now, even if it was replaced after the page was built.
			_ListView.ItemsSource = Variables._LikedProgramRows;

			// An empty collection shows the "Nothing to follow..." label over the empty list; any
			// rows hide it.
			if (Variables._LikedProgramRows.Count > 0)
			{
				this._TextMessage.IsVisible = false;
			}else
			{
				this._TextMessage.IsVisible = true;
			}
		}
	}
}
