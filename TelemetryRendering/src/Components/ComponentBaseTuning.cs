using TelemetryRendering.Layouts;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Abstract helper class to use as a starting point for creating new components. 
    /// Handles all base attributes to reduce repetitive code.
    /// You will still need to create component-specific layout entities and generate 
    /// the component layout (i.e. set up things like gauge images, ranges etc), but 
    /// that has to be done for all components anyway.
    /// </summary>
    public abstract class ComponentBaseTuning<T> : ComponentBase<T> where T : class
    {
        public ComponentBaseTuning(PageComponent pageComponent) : base(pageComponent)
        {
        }

        /// <summary>
        /// Tuning components have no layout to build, so Elements is left as the subclass sets it.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            // Do nothing as we won't be using this
        }
    }
}
