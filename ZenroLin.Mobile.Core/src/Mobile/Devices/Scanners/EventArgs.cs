using System;

namespace ZenroLin.Mobile.Devices.Scanners
{
    /// <summary>
    /// Event data that carries a single value, such as a scanner status text or a barcode that
    /// was not found.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
