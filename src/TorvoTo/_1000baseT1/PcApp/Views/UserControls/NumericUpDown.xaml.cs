using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TorvoTo._1000baseT1.PcApp.Views.UserControls
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// All three properties default to 0. Each change goes through a static callback to a
        /// virtual handler, so derived controls can replace the limiting.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(NumericUpDown), new PropertyMetadata(ValuePropertyChanged));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(int), typeof(NumericUpDown), new PropertyMetadata(MinValuePropertyChanged));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(int), typeof(NumericUpDown), new PropertyMetadata(MaxValuePropertyChanged));

        /// <summary>
        /// true to express Value in hexadecimals.
        /// </summary>
        public bool Hexadecimal { get; set; }

        /// <summary>
        /// Handler for Value changes to enforce limiter and update the textbox.
        /// </summary>
        /// <param name="newValue">New value to be set.</param>
        protected virtual void ValuePropertyChanged(int newValue)
        {
            // Limits apply only when MinValue < MaxValue. With both at the default 0, or Min >=
            // Max, any value passes. Example: Min 0, Max 10, new value 15 gives 10.
            int clampedValue = MinValue < MaxValue ? Math.Clamp(newValue, MinValue, MaxValue) : newValue;

            // Assigning the clamped number re-enters this handler. That nested call passes the
            // check and is the one that updates the text and raises ValueChanged, so each happens
            // once.
            if (clampedValue != newValue)
            {
                Value = clampedValue;
            }
            else
            {
                // Hex text is uppercase with no prefix, e.g. 255 shows as "FF". Setting Text
                // triggers TextChanged, which parses back the same number. An unchanged Value
                // raises no callback, so the loop stops.
                NUDTextBox.Text = Hexadecimal ? clampedValue.ToString("X") : clampedValue.ToString();
                // Also raised when a limit change re-checks a Value that stays the same.
                InvokeValueChanged();
            }
        }

        /// <summary>
        /// Static method to call virtual Value property changed.
        /// </summary>
        /// <param name="d">Property sender.</param>
        /// <param name="e">Event data containing the new value to be set.</param>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).ValuePropertyChanged((int)e.NewValue);
        }

        /// <summary>
        /// Getter/Setter for Value property.
        /// </summary>
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Handler for MinValue changes.
        /// </summary>
        /// <param name="newValue">New value to be set.</param>
        protected virtual void MinValuePropertyChanged(int newValue)
        {
            // A new limit re-checks the current Value. The new limit itself is read back through
            // MinValue.
            ValuePropertyChanged(Value);
        }

        /// <summary>
        /// Static method to call virtual MinValue property changed.
        /// </summary>
        /// <param name="d">Property sender.</param>
        /// <param name="e">Event data containing the new value to be set.</param>
        private static void MinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).MinValuePropertyChanged((int)e.NewValue);
        }

        /// <summary>
        /// Getter/Setter for MinValue property.
        /// </summary>
        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Handler for MaxValue changes.
        /// </summary>
        /// <param name="newValue">New value to be set.</param>
        protected virtual void MaxValuePropertyChanged(int newValue)
        {
            // A new limit re-checks the current Value. The new limit itself is read back through
            // MaxValue.
            ValuePropertyChanged(Value);
        }

        /// <summary>
        /// Static method to call virtual MaxValue property changed.
        /// </summary>
        /// <param name="d">Property sender.</param>
        /// <param name="e">Event data containing the new value to be set.</param>
        private static void MaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).MaxValuePropertyChanged((int)e.NewValue);
        }

        /// <summary>
        /// Getter/Setter for MaxValue property.
        /// </summary>
        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Event handler for Value changed event.
        /// </summary>
        public event EventHandler? ValueChanged;

        public NumericUpDown()
        {
            InitializeComponent();
            // Callbacks do not run for a property's default value. Without this call the box would
            // start without text.
            ValuePropertyChanged(Value);
        }

        /// <summary>
        /// Invokes Value changed event.
        /// </summary>
        protected void InvokeValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event handler for up button click event. Increments Value.
        /// </summary>
        protected virtual void NUDButtonUp_Click(object sender, RoutedEventArgs e)
        {
            // Limits are applied afterwards by ValuePropertyChanged. Without limits, incrementing
            // int.MaxValue in an unchecked context wraps to int.MinValue.
            Value++;
        }

        /// <summary>
        /// Event handler for down button click event. Decrements Value.
        /// </summary>
        protected virtual void NUDButtonDown_Click(object sender, RoutedEventArgs e)
        {
            Value--;
        }

        /// <summary>
        /// Event handler for keydown events on the Value text field. Activates the button when the corresponding key is pressed while the box has focus.
        /// </summary>
        private void NUDTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Up)
            {
                // Raising Click runs the same handler as a mouse click. set_IsPressed is
                // non-public and reached by reflection. The ! assumes the method exists.
                NUDButtonUp.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                typeof(Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(NUDButtonUp, new object[] { true }); // Mark the button as pressed to update its animation.
            }
            if (e.Key == System.Windows.Input.Key.Down)
            {
                NUDButtonDown.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                typeof(Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(NUDButtonDown, new object[] { true }); // Mark the button as pressed to update its animation.
            }
        }

        /// <summary>
        /// Event handler for keyup events on the Value text field. Releases the button when the corresponding key is released while the box has focus.
        /// </summary>
        private void NUDTextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Mirrors the key-down handling. Without it the button would stay shown as pressed.
            if (e.Key == System.Windows.Input.Key.Up)
            {
                typeof(Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(NUDButtonUp, new object[] { false }); // Unmark the button as pressed to update its animation.
            }
            if (e.Key == System.Windows.Input.Key.Down)
            {
                typeof(Button).GetMethod("set_IsPressed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(NUDButtonDown, new object[] { false }); // Unmark the button as pressed to update its animation.
            }
        }

        /// <summary>
        /// Event handler for textchanged on the Value text field. Convert text into Value when possible.
        /// </summary>
        private void NUDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int newValue = Value;
            // Empty text keeps the current Value. Because Value does not change, the text is not
            // rewritten and the box stays empty.
            if (NUDTextBox.Text != "")
            {
                if (Hexadecimal)
                {
                    // Parsed as Int64 and then clamped to the int range. Where the limits allow
                    // negative values, eight digits with the top bit set are read as the int's
                    // own bits, as Value is written: "FFFFFFFF" is -1. Otherwise it is 4294967295,
                    // which becomes 2147483647. HexNumber does not accept a "0x" prefix, so such
                    // text is rejected.
                    if (Int64.TryParse(NUDTextBox.Text, NumberStyles.HexNumber, null, out Int64 longValue))
                    {
                        newValue = longValue is > Int32.MaxValue and <= UInt32.MaxValue && (MinValue < 0 || MinValue >= MaxValue)
                            ? (int)longValue
                            : (int)Math.Clamp(longValue, Int32.MinValue, Int32.MaxValue);
                    }
                    else
                    {
                        newValue = Value;
                    }
                }
                else
                {
                    // TryParse leaves 0 in newValue on failure, so the current Value is restored.
                    // Decimal text outside the int range also fails.
                    if (!Int32.TryParse(NUDTextBox.Text, out newValue))
                    {
                        newValue = Value;
                    }
                }
            }

            // Rejected text leaves Value unchanged, which raises no callback, so the box keeps the
            // text as typed. Accepted text outside the limits is clamped, and the box is
            // rewritten.
            Value = newValue;
        }
    }
}
