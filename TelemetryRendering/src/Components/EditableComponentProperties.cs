namespace TelemetryRendering.Components
{
    using System;
    using System.ComponentModel;
    using TelemetryRendering.Layouts;
    using TelemetryRendering.Layouts.ComponentParams;

    /// <summary>
    /// Exposes basic details about a component so its properties can be shown on a UI
    /// </summary>
    public class EditableComponentProperties
    {
        #region Public Properties

        /// <summary>
        /// Keeps track of the component unique ID
        /// </summary>
        [Browsable(false)]
        public Guid ComponentID { get; set; }

        /// <summary>
        /// Gets or Sets the horizontal position in the layout unit of measure
        /// </summary>
        [Category("Location")]
        public int X { get; set; }

        /// <summary>
        /// Gets or Sets the vertical position in the layout unit of measure
        /// </summary>
        [Category("Location")]
        public int Y { get; set; }

        /// <summary>
        /// Gets or Sets the component width in the layout unit of measure
        /// </summary>
        [Category("Size")]
        public int Width { get; set; }

        /// <summary>
        /// Gets or Sets the component height in the layout unit of measure
        /// </summary>
        [Category("Size")]
        public int Height { get; set; }

        /// <summary>
        /// Gets or Sets the value indicating if this element should not be shown
        /// </summary>
        [Category("Properties")]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or Sets the value indicating what this component should anchor to
        /// </summary>
        [Category("Properties")]
        public Anchor Anchor { get; set; }

        /// <summary>
        /// Gets the component specific parameters
        /// </summary>
        [Browsable(false)]
        public object ComponentParams { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a instance of ComponentProperties
        /// </summary>
        /// <param name="componentID">The specific ID of the component</param>
        public EditableComponentProperties(Guid componentID)
        {
            ComponentID = componentID;
        }

        #endregion
    }
}
