/*
 * Wraps a single button so that it shows the selected item's text and lets the user pick another
 * item. Setting SelectedItem, whether by code, by binding or by a pick, refreshes the button text
 * through the property-changed callback. A tap builds an action sheet from ItemsSource, writes the
 * chosen value back to SelectedItem and then raises SelectedItemChanged. The alignment and font
 * properties are forwarded to the inner button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanteTor.Models;
using LanteTor.Services;
using Xamarin.Forms;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// A button showing the selected item; a tap opens an action sheet of the items
    /// (<see cref="PopupManager.ShowActionSheet(ContentView, string, string, List{SelectableAction})"/>)
    /// and the chosen one becomes the selected item.
    /// </summary>
    public class ActionButtonView : ContentView
    {
        #region Bindable Properties

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ActionButtonView), null);

        /// <summary>
        /// Items offered; each is shown by its ToString()
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so a user pick flows back to the bound source. The callback only
        /// runs when the value actually changes.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ActionButtonView), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ActionButtonView)bindable).UpdateText());

        /// <summary>
        /// The selected item (two-way by default)
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ActionButtonView), null);

        /// <summary>
        /// Title of the action sheet
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The callback does not run for the Center default, which is why the constructor calls
        /// UpdateAlignment itself.
        /// </summary>
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(ActionButtonView), TextAlignment.Center,
                propertyChanged: (bindable, oldValue, newValue) => ((ActionButtonView)bindable).UpdateAlignment());

        /// <summary>
        /// Where the text sits in the view
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// The button already starts with FontAttributes.None, matching this default, so the
        /// constructor needs no sync for it.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(ActionButtonView), FontAttributes.None,
                propertyChanged: (bindable, oldValue, newValue) => ((ActionButtonView)bindable)._button.FontAttributes = (FontAttributes)newValue);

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
        /// Raised after the user picks an item (not when the selection is set by code or binding)
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Font size of the text
        /// </summary>
        public double FontSize
        {
            // FontSize is a plain property backed by the button, not a bindable one, so it cannot
            // be bound on this view.
            get { return _button.FontSize; }
            set { _button.FontSize = value; }
        }

        private readonly Button _button;

        public ActionButtonView()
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
            // UpdateText is not called here, so the button shows no item text until SelectedItem
            // changes from its null default.
            UpdateAlignment();
        }

        private void UpdateText()
        {
            // Both a null item and an item whose ToString returns null show as an empty string.
            _button.Text = SelectedItem?.ToString() ?? "";
        }

        private void UpdateAlignment()
        {
            // Start and End map to the matching layout options. Any other value, including Center,
            // centres the button.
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
            if (ItemsSource == null)
                return;

            // ItemsSource is enumerated again on every tap, so changes to the collection appear
            // the next time the sheet opens. Null items are kept and labelled with an empty
            // string.
            var actions = ItemsSource.Cast<object>().Select(item => new SelectableAction(item, item?.ToString() ?? "")).ToList();
            if (actions.Count == 0)
                return;

            var selected = await PopupManager.ShowActionSheet(this, Title, null, actions);
            // A null result ends the tap with no change and no event.
            if (selected == null)
                return;

            // The text refresh runs before the event is raised. The event is still raised when the
            // same item is picked again, even though the property callback does not run.
            SelectedItem = selected.Value;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
