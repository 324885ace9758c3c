using System;

namespace ZenroLin.Shared.Configuration
{
    /// <summary>
    /// Well-known identifiers that the device and the server share: the templates and template
    /// items the device creates or recognises work from.
    /// </summary>
    public static class SharedConfig
    {
        /// <summary>
        /// WorkItemTemplateItemGuid of the customer visit work items; a sync that brings them in
        /// counts them as modified work.
        /// </summary>
        public static Guid _CustomerVisitTemplateItemGuid
        {
            get { return new Guid("7C2C4ABC-E27A-4635-9A71-4C62C73A3B8A"); }
        }

        /// <summary>
        /// The template a new refuel entry is created from.
        /// </summary>
        public static Guid _RefuelingTemplateItemGuid
        {
            get { return new Guid("B2839CE7-952C-4CC0-BFC6-7EFAC62E409D"); }
        }

        /// <summary>
        /// The template a new weighbridge trip is created from.
        /// </summary>
        public static Guid _TripTemplateGuid
        {
            get { return new Guid("82378844-206E-40AC-8E25-38BC3BC7AFDA"); }
        }
    }
}
