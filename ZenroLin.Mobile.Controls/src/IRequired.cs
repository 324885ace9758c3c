using System;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Control that can be marked mandatory and can report whether it was filled.
    /// </summary>
    public interface IRequired
    {
        /// <summary>
        /// Whatever entry in this control - it is required
        /// </summary>
        Boolean IsRequired { get; set; }

        /// <summary>
        /// Whether the control has a value 
        /// </summary>
        Boolean HasValue { get; }

        /// <summary>
        /// The message to display when the required value is not filled in
        /// </summary>
        String RequiredMessage { get; set; }
    }
}
