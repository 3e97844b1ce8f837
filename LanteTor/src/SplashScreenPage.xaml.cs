/*
 * Plays a splash video and then goes to the login page. The portrait video is used when the
 * platform screen is taller than it is wide. Navigation starts either when the video pauses after
 * it has played or when a 30-second one-shot timer fires, and both paths go through StartMainPage,
 * which posts the login call to the main thread. The timer is created each time the page appears
 * and is stopped and disposed when it disappears.
 */
using LanteTor.Helpers;
using System;
using System.ComponentModel;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    [DesignTimeVisible(false)]
    public partial class SplashScreenPage : ContentPage
    {
        private System.Timers.Timer _timer;
        private bool _bIsTimerStop;
        private bool _bHasPlayed;

        public SplashScreenPage()
        {
            InitializeComponent();

            string sVideoPath = "LanteTor_Splash.mp4";

            if (App.PlatformScreenHeight > App.PlatformScreenWidth)
            {
                sVideoPath = "LanteTor_Splash_Portrait.mp4";
            }

            videoPlayer.Source = new FormsVideoLibrary.ResourceVideoSource() { Path = sVideoPath };
            videoPlayer.AutoPlay = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _timer = new System.Timers.Timer(TimeSpan.FromSeconds(30).TotalMilliseconds);
            _timer.Elapsed += _timer_Elapsed;
            // AutoReset false makes the timer fire once, so the 30 seconds act as a single time
            // limit for the splash.
            _timer.AutoReset = false;
            _timer.Start();
        }

        protected override void OnDisappearing()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Elapsed -= _timer_Elapsed;
                _timer.Dispose();
                _timer = null;
            }

            base.OnDisappearing();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The flag is set before pausing, so the status handler ignores the pause this
                // causes instead of navigating again.
                _bIsTimerStop = true;
                videoPlayer.Pause();
                videoPlayer.Stop();
            }
            catch (Exception)
            {
            }
            StartMainPage();
        }

        private void StartMainPage()
        {
            _timer?.Stop();

            // Elapsed is raised on a thread-pool thread, so navigation is posted to the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
				await AppNav.Login();
            });
        }

        private void VideoPlayer_UpdateStatus(object sender, EventArgs e)
        {
            FormsVideoLibrary.VideoPlayer videoViewer = (sender as FormsVideoLibrary.VideoPlayer);

            // A pause counts as the video ending only after it has played and only when the timer
            // did not cause the pause.
            if (videoViewer.Status == FormsVideoLibrary.VideoStatus.Playing)
            {
                _bHasPlayed = true;
            }
            else if (videoViewer.Status == FormsVideoLibrary.VideoStatus.Paused && !_bIsTimerStop && _bHasPlayed)
            {
                videoPlayer.Stop();
                StartMainPage();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // used to prevent Back Button causing issues or SplashScreen to crash.

            return true;
        }
    }
}
