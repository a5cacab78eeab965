// Stand-in for the phone platform (what Android's MainActivity and the Xamarin.Forms renderers do
// for the app), which can't be had here: it sets the platform hooks, creates App, sends appearing
// to the pages that come into view, answers alerts and shows the screen as text. It draws nothing.
// Commands: tab <name>, tap <n>, tool <text>, back, pull, show (quit and the end of input stop).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using RestSharp;
using TalbeNo;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
	public class Phone
	{
		readonly UiThread _ui = new UiThread();
		readonly Dictionary<int, Action> _targets = new Dictionary<int, Action>();
		readonly List<ListView> _lists = new List<ListView>();
		List<Page> _shown = new List<Page>();
		App _app;

		public string Start()
		{
			SynchronizationContext.SetSynchronizationContext(_ui);
			Xamarin.Forms.Device.PlatformServices = new PlatformServices(_ui);
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				Console.WriteLine("alert: " + alert.Title + ": " + alert.Message + " [" + alert.Cancel + "]");
				alert.SetResult(false);
			});

			// The setting SELRONEX_API points the app at an event API on this machine.
			var api = Environment.GetEnvironmentVariable("SELRONEX_API");
			if (!string.IsNullOrEmpty(api))
				Variables._RestClient = new RestClient(api);

			App.ScreenWidth = 360;
			App.ScreenHeight = 640;
			App.TopBarHeight = 56;
			_app = new App();
			_app.SendStart();
			return Settle();
		}

		public string Run(string command)
		{
			var words = command.Split(new[] { ' ' }, 2);
			var arg = words.Length > 1 ? words[1] : string.Empty;
			Action action = null;
			try
			{
				switch (words[0])
				{
					case "tab":
						var tabs = (TabbedPage)_app.MainPage;
						var tab = tabs.Children.First(page => page.Title == arg);
						action = () => tabs.CurrentPage = tab;
						break;
					case "tap":
						action = _targets[int.Parse(arg)];
						break;
					case "tool":
						action = ((IMenuItemController)_shown.SelectMany(page => page.ToolbarItems).First(item => item.Text == arg)).Activate;
						break;
					case "back":
						var navigation = _shown.OfType<NavigationPage>().Last();
						if (navigation.StackDepth > 1)
							action = () => navigation.PopAsync();
						else if (_app.MainPage.Navigation.ModalStack.Count > 0)
							action = () => _app.MainPage.Navigation.PopModalAsync();
						break;
					case "pull":
						// As the platform's pull to refresh: only where the list allows it.
						var list = _lists.First(l => l.IsPullToRefreshEnabled && ((IListViewController)l).RefreshAllowed);
						action = () =>
						{
							list.IsRefreshing = true;
							((IListViewController)list).SendRefreshing();
						};
						break;
					case "show":
						break;
					default:
						Console.WriteLine("unknown command: " + command);
						break;
				}
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is KeyNotFoundException || ex is FormatException)
			{
				Console.WriteLine("not on this screen: " + command);
			}
			// Input reaches the app on its UI thread, as a platform delivers it.
			if (action != null)
				_ui.Post(_ => action(), null);
			return Settle();
		}

		/// <summary>
		/// Sends appearing to the pages that came into view and runs the UI thread's work until the
		/// handlers are done, again while that changes what is in view; then gives the screen.
		/// </summary>
		string Settle()
		{
			_ui.RunPending(TimeSpan.FromSeconds(10));
			for (int i = 0; i < 10 && ShowPages(); i++)
				_ui.RunPending(TimeSpan.FromSeconds(10));
			return Screen();
		}

		bool ShowPages()
		{
			var chain = new List<Page>();
			for (var page = _app.MainPage.Navigation.ModalStack.LastOrDefault() ?? _app.MainPage; page != null;
				page = (page as IPageContainer<Page>)?.CurrentPage)
				chain.Add(page);
			if (chain.SequenceEqual(_shown))
				return false;

			foreach (var page in _shown.Except(chain).Reverse())
				page.SendDisappearing();
			var appearing = chain.Except(_shown).ToList();
			foreach (var page in appearing)
				page.IsPlatformEnabled = true;
			foreach (var page in appearing)
				page.SendAppearing();
			_shown = chain;
			return true;
		}

		string Screen()
		{
			_targets.Clear();
			_lists.Clear();
			var lines = new List<string>();
			var tabs = (TabbedPage)_app.MainPage;
			if (tabs.Navigation.ModalStack.Count == 0)
				lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? "*" + tab.Title : tab.Title)));
			var current = _shown.Last();
			lines.Add("title: " + current.Title);
			lines.Add("toolbar: " + string.Join(" | ", _shown.SelectMany(page => page.ToolbarItems).Select(item => item.Text)));
			if (current is ContentPage content && content.Content != null)
				Walk(content.Content, lines);
			return string.Join(Environment.NewLine, lines) + Environment.NewLine;
		}

		/// <summary>
		/// Adds what a visible element shows; a view with a tap gesture becomes one numbered part.
		/// </summary>
		void Walk(Element element, List<string> parts)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap == null)
			{
				Show(element, parts);
				return;
			}
			var number = Number(() => tap.SendTapped((View)element));
			var inner = new List<string>();
			Show(element, inner);
			parts.Add(number + string.Join(" | ", inner));
		}

		void Show(Element element, List<string> parts)
		{
			switch (element)
			{
				case Label label:
					if (!string.IsNullOrEmpty(label.Text))
						parts.Add(label.Text);
					break;
				case CircleImage circle:
					if (circle.FillColor != Color.Transparent)
						parts.Add("circle " + circle.FillColor.ToHex());
					AddSource(circle.Source, parts);
					break;
				case Image image:
					AddSource(image.Source, parts);
					break;
				case CachedImage cached:
					AddSource(cached.Source, parts);
					break;
				case WebView web:
					parts.Add((web.Source as UrlWebViewSource)?.Url);
					break;
				case ActivityIndicator indicator:
					if (indicator.IsRunning)
						parts.Add("loading");
					break;
				case ListView list:
					_lists.Add(list);
					// As the platform's refresh spinner over a list.
					if (list.IsRefreshing)
						parts.Add("refreshing");
					Rows(list, parts);
					break;
				default:
					foreach (var child in ((IElementController)element).LogicalChildren)
						Walk(child, parts);
					break;
			}
		}

		static void AddSource(ImageSource source, List<string> parts)
		{
			if (source is FileImageSource file)
				parts.Add(file.File);
			else if (source is UriImageSource uri)
				parts.Add(uri.Uri.ToString());
		}

		/// <summary>
		/// Each row is built from the list's own template with the item as binding context, as a
		/// renderer does, and tapping it sends the list's row-tapped notification.
		/// </summary>
		void Rows(ListView list, List<string> parts)
		{
			if (list.ItemsSource == null)
				return;
			var groupIndex = 0;
			foreach (var item in list.ItemsSource)
			{
				if (!list.IsGroupingEnabled)
				{
					var index = groupIndex++;
					parts.Add(Row(list.ItemTemplate, item, cell => list.NotifyRowTapped(index, cell)));
					continue;
				}
				parts.Add("# " + Row(list.GroupHeaderTemplate, item, null));
				var group = groupIndex++;
				var inGroup = 0;
				foreach (var row in (IEnumerable)item)
				{
					var index = inGroup++;
					parts.Add(Row(list.ItemTemplate, row, cell => list.NotifyRowTapped(group, index, cell)));
				}
			}
		}

		string Row(DataTemplate template, object item, Action<Cell> tapped)
		{
			var cell = (ViewCell)template.CreateContent();
			cell.BindingContext = item;
			var number = tapped == null ? string.Empty : Number(() => tapped(cell));
			var inner = new List<string>();
			Walk(cell.View, inner);
			return number + string.Join(" | ", inner);
		}

		string Number(Action action)
		{
			_targets.Add(_targets.Count + 1, action);
			return "[" + _targets.Count + "] ";
		}
	}

	/// <summary>
	/// The one UI thread: posted work runs in order on the thread that pumps it. Async void methods
	/// report their start and end here, so RunPending knows when the handlers are done.
	/// </summary>
	class UiThread : SynchronizationContext
	{
		readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
		readonly Thread _thread = Thread.CurrentThread;
		int _running;

		public bool IsCurrent => Thread.CurrentThread == _thread;

		public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

		public override void Send(SendOrPostCallback d, object state) => d(state);

		public override SynchronizationContext CreateCopy() => this;

		public override void OperationStarted() => Interlocked.Increment(ref _running);

		public override void OperationCompleted() => Interlocked.Decrement(ref _running);

		public void RunPending(TimeSpan bound)
		{
			var until = DateTime.UtcNow + bound;
			while (_work.TryTake(out var work, Volatile.Read(ref _running) > 0 ? 20 : 0) || (Volatile.Read(ref _running) > 0 && DateTime.UtcNow < until))
			{
				try
				{
					work?.Invoke();
				}
				catch (Exception ex)
				{
					// On a phone this ends the app; here it is shown and the session goes on.
					Console.WriteLine("crash: " + ex.GetType().Name + ": " + ex.Message);
				}
			}
		}
	}

	class PlatformServices : IPlatformServices
	{
		readonly UiThread _ui;

		public PlatformServices(UiThread ui)
		{
			_ui = ui;
		}

		public bool IsInvokeRequired => !_ui.IsCurrent;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Xamarin.Forms.Device.Android;

		public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);

		public Ticker CreateTicker() => new StillTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

		public Color GetNamedColor(string name) => Color.Default;

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("The phone stand-in loads no images.");

		public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

		public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);

		public void StartTimer(TimeSpan interval, Func<bool> callback) =>
			Task.Delay(interval).ContinueWith(_ => _ui.Post(__ => { if (callback()) StartTimer(interval, callback); }, null));

		public void QuitApplication() => Environment.Exit(0);
	}

	/// <summary>
	/// Animations would run on this; nothing is drawn here, so it never ticks.
	/// </summary>
	class StillTicker : Ticker
	{
		protected override void EnableTimer() { }

		protected override void DisableTimer() { }
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>
	/// The app's own store: a real folder beside its local storage.
	/// </summary>
	class Store : IIsolatedStorageFile
	{
		readonly string _root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
			Environment.SpecialFolderOption.DoNotVerify), "SelroNex", "store");

		string Full(string path) => Path.Combine(_root, path);

		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
			Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
	}
}
