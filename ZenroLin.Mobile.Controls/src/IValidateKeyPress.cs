/*
 * Declares a settable NonNumberEntered flag and a settable MappedKey string.
 */
namespace ZenroLin.Mobile.Controls
{
    public interface IValidateKeyPress
    {
        bool NonNumberEntered { get; set; }
        string MappedKey { get; set; }
    }
}
