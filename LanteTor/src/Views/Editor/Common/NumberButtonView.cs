using System;
using LanteTor.Services;
using Xamarin.Forms;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// A button showing a whole number; a tap opens the number pad
    /// (<see cref="PopupManager.SelectNumber(string, int, int)"/>) and the entered number becomes the
    /// value.
    /// </summary>
    public class NumberButtonView : ContentView
    {
        #region Bindable Properties

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(NumberButtonView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberButtonView)bindable).UpdateText());

        /// <summary>
        /// The value (two-way by default)
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(int), typeof(NumberButtonView), 0);

        /// <summary>
        /// Smallest number the pad accepts
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(int), typeof(NumberButtonView), 0);

        /// <summary>
        /// Largest number the pad accepts
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly BindableProperty PromptTitleProperty =
            BindableProperty.Create(nameof(PromptTitle), typeof(string), typeof(NumberButtonView), null);

        /// <summary>
        /// Title of the number pad
        /// </summary>
        public string PromptTitle
        {
            get { return (string)GetValue(PromptTitleProperty); }
            set { SetValue(PromptTitleProperty, value); }
        }

        public static readonly BindableProperty InvertResultProperty =
            BindableProperty.Create(nameof(InvertResult), typeof(bool), typeof(NumberButtonView), false,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberButtonView)bindable).UpdateText());

        /// <summary>
        /// The value is stored negated: the user sees and enters 400 for a value of -400 (e.g. an
        /// offset below the maximum RPM)
        /// </summary>
        public bool InvertResult
        {
            get { return (bool)GetValue(InvertResultProperty); }
            set { SetValue(InvertResultProperty, value); }
        }

        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(NumberButtonView), TextAlignment.Center,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberButtonView)bindable).UpdateAlignment());

        /// <summary>
        /// Where the text sits in the view
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(NumberButtonView), FontAttributes.None,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberButtonView)bindable)._button.FontAttributes = (FontAttributes)newValue);

        /// <summary>
        /// Font attributes of the text
        /// </summary>
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        #endregion

        /// <summary>
        /// Raised with the new value after the user enters a number
        /// </summary>
        public event EventHandler<int> Completed;

        /// <summary>
        /// Font size of the text
        /// </summary>
        public double FontSize
        {
            get { return _button.FontSize; }
            set { _button.FontSize = value; }
        }

        private readonly Button _button;

        public NumberButtonView()
        {
            _button = new Button
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.SteelBlue,
                Padding = new Thickness(4, 0),
                Margin = 0,
                FontAttributes = FontAttributes.None
            };
            _button.Clicked += Button_Clicked;

            Content = _button;
            UpdateText();
            UpdateAlignment();
        }

        private void UpdateText()
        {
            _button.Text = (InvertResult ? -Value : Value).ToString();
        }

        private void UpdateAlignment()
        {
            switch (TextAlignment)
            {
                case TextAlignment.Start:
                    _button.HorizontalOptions = LayoutOptions.Start;
                    break;
                case TextAlignment.End:
                    _button.HorizontalOptions = LayoutOptions.End;
                    break;
                default:
                    _button.HorizontalOptions = LayoutOptions.Center;
                    break;
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            int? number = await PopupManager.SelectNumber(PromptTitle, MinValue, MaxValue);
            if (number == null)
                return;

            Value = InvertResult ? -number.Value : number.Value;
            Completed?.Invoke(this, Value);
        }
    }
}
