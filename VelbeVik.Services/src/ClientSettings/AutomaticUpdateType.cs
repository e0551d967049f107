namespace VelbeVik.Services.ClientSettings
{
    /// <summary>
    ///     It should not be renamed because it's serialized to the database.
    /// </summary>
    public enum AutomaticUpdateType
    {
        /// <summary>
        /// Members are stored by name, so renaming one breaks settings already saved.
        /// </summary>
        Disabled,
        OnlyContent,
        ContentAndDocuments,
        ApplicationOnly,
        Off = Disabled,
        None = Disabled,
        Manual = Disabled,
        ContentOnly = OnlyContent,
        AppAndContent = ContentAndDocuments
    }
}
