/*
 * Declares one parameterless Validate method that returns a bool result.
 */
namespace ZenroLin.Mobile.Controls
{
    public interface IValidate
    {
        bool Validate();
    }
}
