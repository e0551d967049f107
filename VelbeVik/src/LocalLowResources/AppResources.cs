/*
 * Exposes the entries of an embedded string resource set as static properties, each property
 * looking up the entry whose name is the property's own name in the current Culture. All
 * properties share one ResourceManager, which is created on first use from the assembly that
 * contains this class. Changing Culture affects every later read, because no value is cached.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace VelbeVik.LocalLowResources
{
    /// <summary>
    /// The strings of AppResources.resx; each value is the label key that the callers localize.
    /// </summary>
    public class AppResources
    {
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Built once, on the first read of any property, and reused afterwards. The base name must
        /// match the embedded resource's full name; otherwise GetString throws
        /// MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("VelbeVik.LocalLowResources.AppResources", typeof(AppResources).GetTypeInfo().Assembly));

        /// <summary>
        /// Null unless set, in which case ResourceManager.GetString uses the thread's
        /// CurrentUICulture. It is read on every property get, so a new value applies to the next
        /// lookup.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof keeps the lookup key equal to the property name, so renaming a property also
        /// changes the key, and the resx entry must be renamed to match. GetString returns null
        /// when there is no entry of that name.
        /// </summary>
        public static string Show_More => ResourceManager.GetString(nameof(Show_More), Culture);

        public static string EFinder_ProductHeaderButton => ResourceManager.GetString(nameof(EFinder_ProductHeaderButton), Culture);

        public static string Dashboard_NoNetwork => ResourceManager.GetString(nameof(Dashboard_NoNetwork), Culture);

        public static string Settings_About_Text => ResourceManager.GetString(nameof(Settings_About_Text), Culture);

        public static string Settings_About_FurtherQuestions_Text => ResourceManager.GetString(nameof(Settings_About_FurtherQuestions_Text), Culture);

        public static string Settings_About_CEO_Title => ResourceManager.GetString(nameof(Settings_About_CEO_Title), Culture);

        public static string Settings_About_CEO_Text => ResourceManager.GetString(nameof(Settings_About_CEO_Text), Culture);

        public static string Settings_About_Address_Text => ResourceManager.GetString(nameof(Settings_About_Address_Text), Culture);

        public static string Settings_About_Phone_Title => ResourceManager.GetString(nameof(Settings_About_Phone_Title), Culture);

        public static string Settings_About_Phone_Text => ResourceManager.GetString(nameof(Settings_About_Phone_Text), Culture);

        public static string Settings_Contact_Support_Button => ResourceManager.GetString(nameof(Settings_Contact_Support_Button), Culture);

        public static string Settings_Contact_TechnicalService_Button => ResourceManager.GetString(nameof(Settings_Contact_TechnicalService_Button), Culture);

        public static string Settings_Contact_Superuser_Button => ResourceManager.GetString(nameof(Settings_Contact_Superuser_Button), Culture);

        public static string Settings_Contact_Servicedesk_Button => ResourceManager.GetString(nameof(Settings_Contact_Servicedesk_Button), Culture);

        public static string Settings_Contact_SendFeedback_Button => ResourceManager.GetString(nameof(Settings_Contact_SendFeedback_Button), Culture);
    }
}
