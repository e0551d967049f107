/*
 * Holds one validation outcome; IsValid defaults to false.
 */
namespace VelbeVik.Base.EntryValidation
{
    public class ValidationResult
    {
        public bool IsValid { get; set; }
    }
}
