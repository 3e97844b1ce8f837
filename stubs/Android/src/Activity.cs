// Stand-in for Android.App's Activity and ActivityAttribute (Mono.Android), the members LanteTor.Droid's
// MainActivity uses and overrides. The host plays Android's part: it creates the activity and
// runs its lifecycle through the Perform* host hooks (create, start, resume; pause when the app
// is left), presses back, and sees through IsFinishing when the activity has finished.
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Marks an activity and its manifest settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        /// <summary>
        /// The activity's title.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// The activity's icon resource.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// The activity's theme resource.
        /// </summary>
        public string Theme { get; set; }

        /// <summary>
        /// The configuration changes the activity handles itself instead of being recreated.
        /// </summary>
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        /// <summary>
        /// The activity's window.
        /// </summary>
        public Window Window { get; } = new Window();

        /// <summary>
        /// Host hook: the view last set as the activity's content.
        /// </summary>
        public View ContentView { get; private set; }

        /// <summary>
        /// Whether the activity has finished (Finish was called).
        /// </summary>
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Host hook: creates the activity (OnCreate).
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Host hook: the activity becomes visible (OnStart).
        /// </summary>
        public void PerformStart()
        {
            OnStart();
        }

        /// <summary>
        /// Host hook: the activity comes to the front (OnResume).
        /// </summary>
        public void PerformResume()
        {
            OnResume();
        }

        /// <summary>
        /// Host hook: the activity leaves the front (OnPause).
        /// </summary>
        public void PerformPause()
        {
            OnPause();
        }

        /// <summary>
        /// Called when the activity is created.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Called when the activity becomes visible.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Called when the activity comes to the front.
        /// </summary>
        protected virtual void OnResume()
        {
        }

        /// <summary>
        /// Called when the activity leaves the front.
        /// </summary>
        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// Called with the answer to a permission request.
        /// </summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>
        /// Called when the user presses back; with nothing to go back to, the activity finishes.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Sets view as the activity's content; it joins the window's view tree.
        /// </summary>
        public virtual void SetContentView(View view)
        {
            Attach(view);
        }

        /// <summary>
        /// Sets view as the activity's content, placed by @params.
        /// </summary>
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Attach(view);
        }

        /// <summary>
        /// Ends the activity.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        private void Attach(View view)
        {
            view.ViewTreeObserver = Window.DecorView.ViewTreeObserver;
            ContentView = view;
        }
    }
}
