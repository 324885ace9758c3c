/*
 * Handler signature that passes the sender and a new DateTime value, which may be null.
 */
using System;

namespace ZenroLin.Mobile.Controls
{
    public delegate void NullableDateTimeValueChangedEvent(object sender, DateTime? NewValue);
}
