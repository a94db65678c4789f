using System.Globalization;
using System.Windows.Controls;

using TimberFrame.Framework.BaseFramework.Localization;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Class implements validation of a value within the min and max range
    /// </summary>
    public class MinMaxValidationRule : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        /// <summary>
        /// Validates input value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns>Correct or incorrect value validation result</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = ValidationResult.ValidResult;
            // Null or empty text is never parsed and stays at 0. It therefore passes only when Min
            // is at most 0 and Max is at least 0.
            double doubleValue = 0;

            try
            {
                // Input that is not a string makes this cast throw. The catch then reports it as
                // an invalid value.
                if (((string)value) != null)
                {
                    if (((string)value).Length > 0)
                        doubleValue = double.Parse((string)value);
                }
            }
            catch (System.Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            // Both bounds are inclusive. With Min 10 and Max 100, the values 10 and 100 pass and
            // 9.9 fails.
            if ((doubleValue < Min) || (doubleValue > Max))
            {
                return new ValidationResult(false,
                  "Please enter value in the range: " + Min.ToString() + " - " + Max.ToString() + ".");
            }

            return result;
        }
    }
}
