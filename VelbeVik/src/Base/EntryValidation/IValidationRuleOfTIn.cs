/*
 * Typed rule variant whose validation logic is supplied as a replaceable delegate.
 */
using System;

namespace VelbeVik.Base.EntryValidation
{
    public interface IValidationRule<TIn> : IValidationRule
    {
        Func<TIn, ValidationResult> ValidationFunc { get; set; }
    }
}
