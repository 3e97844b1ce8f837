using System;
using LanteTor.Services;
using Xamarin.Forms;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// A swatch of the selected colour; a tap opens the colour picker
    /// (<see cref="PopupManager.SelectColor(Color, bool, bool)"/>) and the picked colour becomes the
    /// selected colour.
    /// </summary>
    public class ColorButtonView : ContentView
    {
        #region Bindable Properties

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(ColorButtonView), Color.Transparent, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ColorButtonView)bindable).UpdateSwatch());

        /// <summary>
        /// The colour (two-way by default); transparent means none
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly BindableProperty AllowNoneProperty =
            BindableProperty.Create(nameof(AllowNone), typeof(bool), typeof(ColorButtonView), false);

        /// <summary>
        /// The picker offers "no colour"
        /// </summary>
        public bool AllowNone
        {
            get { return (bool)GetValue(AllowNoneProperty); }
            set { SetValue(AllowNoneProperty, value); }
        }

        public static readonly BindableProperty AllowOpacityProperty =
            BindableProperty.Create(nameof(AllowOpacity), typeof(bool), typeof(ColorButtonView), false);

        /// <summary>
        /// The picker lets the colour be part transparent
        /// </summary>
        public bool AllowOpacity
        {
            get { return (bool)GetValue(AllowOpacityProperty); }
            set { SetValue(AllowOpacityProperty, value); }
        }

        #endregion

        private readonly Button _button;

        public ColorButtonView()
        {
            _button = new Button
            {
                BorderColor = Color.Gray,
                BorderWidth = 1,
                CornerRadius = 4,
                Padding = 0,
                Margin = new Thickness(2),
                WidthRequest = 40,
                HeightRequest = 28,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            _button.Clicked += Button_Clicked;

            Content = _button;
            UpdateSwatch();
        }

        private void UpdateSwatch()
        {
            // "None" shows as an empty white swatch with a cross, as the picker previews it
            bool bNone = SelectedColor.A == 0;
            _button.BackgroundColor = bNone ? Color.White : SelectedColor;
            _button.TextColor = Color.Gray;
            _button.Text = bNone ? "\u2715" : "";
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The picker starts from white when there is no colour yet
            Color initial = SelectedColor == Color.Transparent ? Color.White : SelectedColor;

            Color? color = await PopupManager.SelectColor(initial, AllowNone, AllowOpacity);
            if (color == null)
                return;

            SelectedColor = color.Value;
        }
    }
}
