/*
 * Edits a border as a colour and a whole-number width. It wraps a ColorButtonView and a
 * NumberButtonView, each bound two-way to this view's own SelectedColor and BorderWidth. A value
 * picked in either popup flows back into those properties and on to whatever the page binds them
 * to, and a change made from outside redraws the buttons.
 */
using Xamarin.Forms;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// A component's border: its colour (colour picker, none allowed) and its width in pixels
    /// (number pad, 0 to 32).
    /// </summary>
    public class BorderPropertyView : ContentView
    {
        #region Bindable Properties

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(BorderPropertyView), Color.Transparent, BindingMode.TwoWay);

        /// <summary>
        /// Border colour (two-way by default); transparent means none
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(BorderPropertyView), 0, BindingMode.TwoWay);

        /// <summary>
        /// Border width (two-way by default)
        /// </summary>
        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        #endregion

        public BorderPropertyView()
        {
            var colorButton = new ColorButtonView { AllowNone = true, AllowOpacity = true };
            // The explicit source ties the inner button to this view's property rather than to the
            // BindingContext, so it keeps working whatever context the page gives this view.
            colorButton.SetBinding(ColorButtonView.SelectedColorProperty, new Binding(nameof(SelectedColor), BindingMode.TwoWay, source: this));

            // MinValue and MaxValue are only passed to the number pad; a BorderWidth set through
            // the binding is shown as it is, with no clamping.
            var widthButton = new NumberButtonView
            {
                PromptTitle = "Border Width",
                MinValue = 0,
                MaxValue = 32,
                WidthRequest = 48,
                TextAlignment = TextAlignment.End,
                FontSize = 15
            };
            widthButton.SetBinding(NumberButtonView.ValueProperty, new Binding(nameof(BorderWidth), BindingMode.TwoWay, source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 8,
                Children = { colorButton, widthButton, new Label { Text = "px", VerticalOptions = LayoutOptions.Center, TextColor = Color.DarkSlateGray } }
            };
        }
    }
}
