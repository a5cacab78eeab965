using Xamarin.Forms;

namespace TalbeNo
{
    /// <summary>
    /// The start of the app. The phone platform sets the screen size and the bar height before it
    /// creates App; the pages read them.
    /// </summary>
    public class App : Application
    {
        public static double ScreenWidth;
        public static double ScreenHeight;
        public static double TopBarHeight;

        public App()
        {
            // Social comes first: its first appearance loads the data the other tabs show.
            MainPage = new TabbedPage
            {
                Children =
                {
                    Tab(new SocialContentPage(), "Social"),
                    Tab(new ProgramContentPage(), "Program"),
                    Tab(new SpeakersContentPage(), "Speakers"),
                    Tab(new PartnersContentPage(), "Partners"),
                    Tab(new AboutContentPage(), "About")
                }
            };
        }

        /// <summary>
        /// Each tab gets its own NavigationPage, so its page can push details and show toolbar
        /// items, with the same purple bar as the modals.
        /// </summary>
        static NavigationPage Tab(ContentPage page, string title)
        {
            page.Title = title;
            return new NavigationPage(page)
            {
                Title = title,
                BarBackgroundColor = Color.FromHex("#642d90"),
                BarTextColor = Color.White
            };
        }
    }
}
