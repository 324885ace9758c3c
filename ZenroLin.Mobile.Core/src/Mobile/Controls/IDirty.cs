namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Interface for custom controls that can be dirty
    /// </summary>
    public interface IDirty
    {
        /// <summary>
        /// Tells a hosting step whether the control holds unsaved changes.
        /// </summary>
        bool IsDirty { get; }
    }
}
