using System;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    /// <summary>
    /// A video view. Decoding and drawing belong to the platform (the host), which reports what the
    /// player is doing through <see cref="ReportStatus"/>; each report raises UpdateStatus. With no
    /// video decoder the host reports nothing and the status stays NotReady.
    /// </summary>
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ResourceVideoSource), typeof(VideoPlayer), null);

        /// <summary>
        /// The video to play
        /// </summary>
        public ResourceVideoSource Source
        {
            get { return (ResourceVideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), true);

        /// <summary>
        /// Start playing as soon as the source is loaded
        /// </summary>
        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public static readonly BindableProperty AreTransportControlsEnabledProperty =
            BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoPlayer), true);

        /// <summary>
        /// Show the platform's play/pause controls
        /// </summary>
        public bool AreTransportControlsEnabled
        {
            get { return (bool)GetValue(AreTransportControlsEnabledProperty); }
            set { SetValue(AreTransportControlsEnabledProperty, value); }
        }

        private static readonly BindablePropertyKey StatusPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);

        public static readonly BindableProperty StatusProperty = StatusPropertyKey.BindableProperty;

        /// <summary>
        /// What the player is doing, as last reported by the platform
        /// </summary>
        public VideoStatus Status
        {
            get { return (VideoStatus)GetValue(StatusProperty); }
        }

        /// <summary>
        /// Raised each time the platform reports the status
        /// </summary>
        public event EventHandler UpdateStatus;

        /// <summary>
        /// Asks the platform to pause (raised by <see cref="Pause"/>)
        /// </summary>
        public event EventHandler PauseRequested;

        /// <summary>
        /// Asks the platform to stop (raised by <see cref="Stop"/>)
        /// </summary>
        public event EventHandler StopRequested;

        /// <summary>
        /// Pauses playback
        /// </summary>
        public void Pause()
        {
            PauseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops playback
        /// </summary>
        public void Stop()
        {
            StopRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Platform hook: the player's status now
        /// </summary>
        public void ReportStatus(VideoStatus status)
        {
            SetValue(StatusPropertyKey, status);
            UpdateStatus?.Invoke(this, EventArgs.Empty);
        }
    }
}
