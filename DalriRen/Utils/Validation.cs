/*
 * Rejects a bound value as a required field when it is null or its string form is empty; any other
 * value passes.
 */
namespace DalriRen.Utils
{
    using System.Globalization;
    using System.Windows.Controls;

    class Validation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || value.ToString().Length <= 0)
                return new ValidationResult(false, "Required Field Validation");


            return new ValidationResult(true, null);
        }
    }
}
