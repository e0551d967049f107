namespace DRAVEVIO.DRASALIN.Common.Resources
{
    /// <summary>
    /// Keys of translated texts, each equal to its name.
    /// </summary>
    public static class AppStrings
    {
        public const string Save_Button_Title = "Save_Button_Title";
        public const string Cancel_Button = "Cancel_Button";
    }
}
