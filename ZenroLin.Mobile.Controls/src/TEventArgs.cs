/*
 * Event arguments that carry one typed value for generic events.
 */
using System;

namespace ZenroLin.Mobile.Controls
{
    public class TEventArgs<T> : EventArgs
    {
        public TEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

    }
}
