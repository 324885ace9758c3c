namespace ZenroLin.Shared
{
    /// <summary>
    /// A lookup item
    /// </summary>
    public class XmlLookupItem
    {
        /// <summary>
        /// The lookup value.
        /// For ZenroLin mobile, the value corresponds to the mobile table column name.
        /// For ZenroLin back-office, the value corresponds to the sot column name.
        /// </summary>
        /// <value>The code.</value>
        public string Code { get; set; }

        /// <summary>
        /// The lookup item name
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// The lookup item description
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }


        /// <summary>
        /// Only for ZenroLin backend lookups. When ZenroLin must execute the build-in lookup of the backend.
        /// </summary>
        /// <value>The action.</value>
        public string Action { get; set; }

        /// <summary>
        /// The group.
        /// Sample: when there are multiple lookup pages opened, all with different group names, and a row is picked from a lookup of one lookup page,
        /// other rows of that lookup page are cleared.
        /// </summary>
        /// <value>The group.</value>
        public string GroupName { get; set; }
    }
}
