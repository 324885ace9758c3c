namespace ZenroLin.Mobile.Enums
{
    /// <summary>
    /// Defines the type of template - whether it is server or client based
    /// </summary>
    public enum enumWorkItemTemplateTypes
    {
        /// <summary>
        /// The template is a server based work item template
        /// </summary>
        Server = 0x01,
        /// <summary>
        /// The template is a client/device based work item template
        /// </summary>
        Client = 0x02,
        /// <summary>
        /// The template is a specialized work item template that can be executed on both the server and the client
        /// </summary>
        Both = 0x03
    }
}
