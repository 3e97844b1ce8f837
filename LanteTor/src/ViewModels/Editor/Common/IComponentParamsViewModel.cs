namespace LanteTor.ViewModels.Editor.Common
{
    /// <summary>
    /// Marks a view model that edits a component's parameters (see <see cref="ComponentBaseViewModel"/>).
    /// </summary>
    public interface IComponentParamsViewModel
    {
    }
}
