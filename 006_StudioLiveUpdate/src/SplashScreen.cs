/*
 * Wraps a SplashScreenWindow. The constructor keeps the product code, Show turns it into the logo
 * and creates the window hidden, and Message is passed to the window, whose setter decides whether
 * the window is visible.
 */
namespace StudioLiveUpdate
{
    class SplashScreen
    {
        SplashScreenWindow ssw;
        private string _application;
        private string _element;

        public SplashScreen(string application)
        {
            _application = application;
            ssw = new SplashScreenWindow();
        }

        public string Message
        {
            get
            {
                return ssw.Message;
            }
            set
            {
                ssw.Message = value;
            }
        }
        // this is how we show our splash
        public void Show()
        {
            ShowSplash();
        }

        void ShowSplash()
        {
            ssw.AISName = _application;
            ssw.Show();
            // The form is shown and then hidden at once, so it appears only when a later Message
            // produces a non-empty label.
            ssw.Visible = false;
        }

        // this is how we close the splash
        public void Close()
        {
            ssw.Close();

        }
    }
}
