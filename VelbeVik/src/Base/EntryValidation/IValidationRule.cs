/*
 * Rule that validates an untyped value and carries an error message.
 */
using System;

namespace VelbeVik.Base.EntryValidation
{
    public interface IValidationRule
    {
        string ErrorMessage { get; set; }
        ValidationResult Validate(Object valueToValidation);
    }
}
