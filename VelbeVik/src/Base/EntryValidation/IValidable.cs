using System.Collections.Generic;

namespace VelbeVik.Base.EntryValidation
{
    /// <summary>
    /// Element supported in validation system
    /// </summary>
    public interface IValidable
    {
        /// <summary>
        /// Each rule returns its own ValidationResult; Validate reduces them to a bool.
        /// </summary>
        IList<IValidationRule> ValidationRules { get; }
        bool Validate();
    }
}
