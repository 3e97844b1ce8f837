// Stand-in for Android.Views' View, ViewGroup and ViewTreeObserver (Mono.Android), the members LanteTor.Droid's
// MainActivity uses. A view set as an activity's content joins the window's view tree and shares
// its ViewTreeObserver, whose focus listeners hear each focus change in the window (the host moves
// the focus when it types into a field). SystemUiVisibility of the window's decor view says which
// system bars show; the activity takes the bars it shows from the screen it lays pages out on.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public class View
    {
        private StatusBarVisibility _systemUiVisibility;

        /// <summary>
        /// The observer of the view tree the view is in.
        /// </summary>
        public ViewTreeObserver ViewTreeObserver { get; internal set; } = new ViewTreeObserver();

        /// <summary>
        /// Which system bars the window hides (SystemUiFlags), read and set as a whole.
        /// </summary>
        public StatusBarVisibility SystemUiVisibility
        {
            get { return _systemUiVisibility; }
            set
            {
                bool bChanged = _systemUiVisibility != value;
                _systemUiVisibility = value;
                if (bChanged)
                    SystemUiVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when SystemUiVisibility changes.
        /// </summary>
        internal event EventHandler SystemUiVisibilityChanged;
    }

    public class ViewGroup : View
    {
        /// <summary>
        /// How a view is placed in its parent; no member of it is used here.
        /// </summary>
        public class LayoutParams
        {
        }
    }

    public sealed class ViewTreeObserver
    {
        private readonly List<IOnGlobalFocusChangeListener> _focusListeners = new List<IOnGlobalFocusChangeListener>();

        /// <summary>
        /// Told of each focus change in the view tree.
        /// </summary>
        public interface IOnGlobalFocusChangeListener
        {
            /// <summary>
            /// The focus moved from oldFocus to newFocus (either may be null).
            /// </summary>
            void OnGlobalFocusChanged(View oldFocus, View newFocus);
        }

        /// <summary>
        /// Adds a listener for focus changes in the view tree.
        /// </summary>
        public void AddOnGlobalFocusChangeListener(IOnGlobalFocusChangeListener listener)
        {
            _focusListeners.Add(listener);
        }

        /// <summary>
        /// Host hook: tells the listeners that the focus moved from oldFocus to newFocus.
        /// </summary>
        public void DispatchOnGlobalFocusChange(View oldFocus, View newFocus)
        {
            foreach (IOnGlobalFocusChangeListener listener in _focusListeners.ToArray())
                listener.OnGlobalFocusChanged(oldFocus, newFocus);
        }
    }
}
