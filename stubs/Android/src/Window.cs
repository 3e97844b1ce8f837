// Stand-in for Android.Views' Window, WindowManagerLayoutParams and the flag enums (Mono.Android),
// the members LanteTor.Droid's MainActivity uses; the flag numbers are Android's. The window's flags and its
// decor view's SystemUiVisibility say whether the status bar and the navigation bar show; the
// activity lays pages out in the screen less the bars that show.
using System;

namespace Android.Views
{
    public class Window
    {
        private WindowManagerLayoutParams _attributes = new WindowManagerLayoutParams();

        public Window()
        {
            DecorView.SystemUiVisibilityChanged += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The window's top view, which holds the content.
        /// </summary>
        public View DecorView { get; } = new View();

        /// <summary>
        /// The window's settings; changes to the object take effect when it is set back.
        /// </summary>
        public WindowManagerLayoutParams Attributes
        {
            get { return new WindowManagerLayoutParams { Flags = _attributes.Flags }; }
            set
            {
                _attributes = new WindowManagerLayoutParams { Flags = value.Flags };
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the window's flags or its decor view's system UI flags change.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// Sets flags in the window's settings.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes = new WindowManagerLayoutParams { Flags = _attributes.Flags | flags };
        }

        /// <summary>
        /// Whether the status bar shows: not while the window is fullscreen.
        /// </summary>
        internal bool ShowsStatusBar
        {
            get
            {
                var flags = (SystemUiFlags)DecorView.SystemUiVisibility;
                return !_attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen) && !flags.HasFlag(SystemUiFlags.Fullscreen);
            }
        }

        /// <summary>
        /// Whether the navigation bar shows: not while the decor view hides it.
        /// </summary>
        internal bool ShowsNavigationBar
        {
            get { return !((SystemUiFlags)DecorView.SystemUiVisibility).HasFlag(SystemUiFlags.HideNavigation); }
        }
    }

    public class WindowManagerLayoutParams
    {
        /// <summary>
        /// The window's flags.
        /// </summary>
        public WindowManagerFlags Flags { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x0400,
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 0x0002,
        Fullscreen = 0x0004,
        LayoutStable = 0x0100,
        LayoutHideNavigation = 0x0200,
        LayoutFullscreen = 0x0400,
        ImmersiveSticky = 0x1000,
    }

    /// <summary>
    /// The type of View.SystemUiVisibility; MainActivity reads and sets it as SystemUiFlags.
    /// </summary>
    public enum StatusBarVisibility
    {
    }
}
