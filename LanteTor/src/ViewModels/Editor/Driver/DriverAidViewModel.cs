/*
 * Edits one driver aid: whether it is visible, and a display name looked up in the rendering
 * library's string resources. The constructor stores the params object and calls LoadParams, so
 * the properties are filled as soon as the object exists. SaveParams writes back into that same
 * object.
 */
using System;
using System.Text;
using Xamarin.Forms;

using LanteTor.Models;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Views.Editor.Driver;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components.Driver;

namespace LanteTor.ViewModels.Editor.Driver
{
    public class DriverAidViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// Returns the same params instance given to the constructor, so a parent can collect it
        /// after SaveParams has updated it.
        /// </summary>
        public DriverAidParams ComponentParams { get => _componentParams; }

        public DriverAidViewModel(DriverAidParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Driver Aid Properties";

            LoadParams();
        }

        private DriverAidParams _componentParams;

        // Properties

        private bool _bVisible;
        public bool Visible
        {
            get => _bVisible;
            set { SetProperty(ref _bVisible, value); }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set { SetProperty(ref _name, value); }
        }

        // Methods

        public override void LoadParams()
        {
            Visible = _componentParams.Visible;
            // The resource key is the enum type name, an underscore and the aid's Type, as in
            // DriverAidType_X for Type X. Name is only shown here, because SaveParams does not
            // write it back.
            Name = TelemetryRendering.Strings.ResourceManager.GetString($"{nameof(DriverAidType)}_{_componentParams.Type}");
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _componentParams.Visible = Visible;
        }
    }
}
