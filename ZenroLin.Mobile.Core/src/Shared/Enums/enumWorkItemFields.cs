namespace ZenroLin.Shared.Enums
{
    /// <summary>
    /// Column names of the WorkItems table, used as field and parameter names.
    /// </summary>
    public enum enumWorkItemFields
    {
        WorkItemGuid
    }
}
