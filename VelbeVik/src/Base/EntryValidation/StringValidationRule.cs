/*
 * Validation rule that casts any value to string and hands it to a caller-supplied function,
 * keeping a non-empty error message alongside.
 */
using System;
namespace VelbeVik.Base.EntryValidation
{
    public class StringValidationRule
        : IValidationRule<string>
    {
        public StringValidationRule(string errorMessage, Func<string, ValidationResult> validationFunc)
        {
            // Empty messages are rejected as well and are also reported as ArgumentNullException.
            if (string.IsNullOrEmpty(errorMessage))
            {
                throw new ArgumentNullException(nameof(errorMessage));
            }

            ErrorMessage = errorMessage;
            ValidationFunc = validationFunc ?? throw new ArgumentNullException(nameof(validationFunc));
        }

        public Func<string, ValidationResult> ValidationFunc { get; set; }

        public ValidationResult Validate(object valueToValidation)
        {
            // Null and non-string values both reach the function as null, so the function must
            // handle null.
            return ValidationFunc(valueToValidation as string );
        }

        #region IValidationRule<string>

        public string ErrorMessage { get; set; }

        #endregion
    }
}
