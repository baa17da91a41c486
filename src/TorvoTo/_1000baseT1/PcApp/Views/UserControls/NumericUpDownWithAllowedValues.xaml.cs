using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TorvoTo._1000baseT1.PcApp.Views.UserControls
{
    /// <summary>
    /// Numeric up/down control that restricts Value to a set of allowed values.
    /// </summary>
    public class NumericUpDownWithAllowedValues : NumericUpDown
    {
        /// <summary>
        /// A null or empty list falls back to the base control's plain Min/Max limiting and
        /// stepping.
        /// </summary>
        public static readonly DependencyProperty AllowedValuesProperty = DependencyProperty.Register(nameof(AllowedValues), typeof(int[]), typeof(NumericUpDownWithAllowedValues), new PropertyMetadata(AllowedValuesPropertyChanged));

        /// <summary>
        /// Adjusts valid values to closest possible value from AllowedValues.
        /// </summary>
        /// <param name="newValue">New value to be set.</param>
        protected override void ValuePropertyChanged(int newValue)
        {
            var allowedValues = AllowedValues;
            if (allowedValues == null || !allowedValues.Any())
            {
                base.ValuePropertyChanged(newValue);
                return;
            }

            // Min/Max clamping happens first, then the result snaps to the nearest allowed value.
            // The snapped value can lie outside Min/Max when no allowed value is inside them.
            int clampedValue = MinValue < MaxValue ? Math.Clamp(newValue, MinValue, MaxValue) : newValue;
            // OrderBy is stable, so on a tie the earlier array entry wins. Example: allowed {10,
            // 20} and value 15 give 10.
            var adjustedValue = allowedValues.Select(x => new { AllowedValue = x, Delta = Math.Abs(x - clampedValue) }).OrderBy(x => x.Delta).Select(x => x.AllowedValue).First();

            // Compared with the requested value, so a snapped value is assigned and re-enters this
            // handler. The second pass finds it already allowed and updates the text.
            if (adjustedValue != newValue)
            {
                Value = adjustedValue;
            }
            else
            {
                NUDTextBox.Text = Hexadecimal ? adjustedValue.ToString("X") : adjustedValue.ToString();
                InvokeValueChanged();
            }
        }

        /// <summary>
        /// Handler for AllowedValues changes.
        /// </summary>
        /// <param name="newValue">New value to be set.</param>
        protected virtual void AllowedValuesPropertyChanged(int[]? newValue)
        {
            // Re-snaps the current Value against the new list.
            ValuePropertyChanged(Value);
        }

        /// <summary>
        /// Static method to call virtual AllowedValues property changed.
        /// </summary>
        /// <param name="d">Property sender.</param>
        /// <param name="e">Event data containing the new value to be set.</param>
        private static void AllowedValuesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownWithAllowedValues)d).AllowedValuesPropertyChanged((int[]?)e.NewValue);
        }

        /// <summary>
        /// Getter/Setter for AllowedValues property.
        /// </summary>
        public int[]? AllowedValues
        {
            get => (int[]?)GetValue(AllowedValuesProperty);
            set => SetValue(AllowedValuesProperty, value);
        }

        /// <summary>
        /// Event handler for up button click event. Increments Value according to AllowedValues.
        /// </summary>
        protected override void NUDButtonUp_Click(object sender, RoutedEventArgs e)
        {
            var allowedValues = AllowedValues;
            if (allowedValues == null || !allowedValues.Any())
            {
                base.NUDButtonUp_Click(sender, e);
                return;
            }

            // Steps follow array order, not numeric order, so Up only increases Value when the
            // array is ascending. At the last entry, or if Value is not in the array, the click
            // does nothing.
            int currentIndex = Array.IndexOf(allowedValues, Value);
            if (currentIndex != -1)
            {
                if (currentIndex != allowedValues.Length - 1)
                {
                    Value = allowedValues[currentIndex + 1];
                }
            }
        }

        /// <summary>
        /// Event handler for down button click event. Decrements Value according to AllowedValues.
        /// </summary>
        protected override void NUDButtonDown_Click(object sender, RoutedEventArgs e)
        {
            var allowedValues = AllowedValues;
            if (allowedValues == null || !allowedValues.Any())
            {
                base.NUDButtonDown_Click(sender, e);
                return;
            }

            // At the first entry, or if Value is not in the array, the click does nothing.
            int currentIndex = Array.IndexOf(allowedValues, Value);
            if (currentIndex != -1)
            {
                if (currentIndex != 0)
                {
                    Value = allowedValues[currentIndex - 1];
                }
            }
        }
    }
}
