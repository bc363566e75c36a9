/*
 * An up/down text control that holds an optional Int32 kept within Minimum and Maximum. The value
 * lives in the base control's Data, which the nested factory builds from the typed text, so text
 * that is not an integer leaves Int32Value null. The up and down buttons step the value by
 * Increment, and the result is clamped into range. UpdateButtonState runs again on each value,
 * text, enabled or read-only change, so a button is enabled only when there is a value, the
 * control is editable and that direction still has room.
 */
using System;
using Cytera.Mesa.Gui.DataReference;

namespace Cytera.Mesa.Gui.Controls
{
    public class Int32TextControl : UpDownTextControl
    {
        private int _Maximum;
        private int _Minimum;
        private int _Increment;

        public Int32TextControl()
        {
            // Data is kept through display items, shown as the number's text and read from it.
            DataDisplayItemFactory = new Int32DataDisplayItemFactory();
            // The value is cleared before the bounds are set, so the clamping in the Maximum and
            // Minimum setters finds no value and leaves it alone.
            Int32Value  = null;
            Maximum = Int32.MaxValue;
            Minimum = Int32.MinValue;
            Increment = 1;

            // The bound setters refresh the buttons only when they clamp a value, so the buttons
            // are set once here after both bounds are in place.
            UpdateButtonState();
        }

        public int? Int32Value
        {
            get
            {
                // Any Data that is not a boxed int reads as null, the same as no value.
                return Data as int?;
            }

            set
            {
                Data = value;
                UpdateButtonState();
            }
        }

        public int Maximum
        {
            get
            {
                return _Maximum;
            }

            set
            {
                // Assigning the current Maximum again does nothing and raises no event.
                if (_Maximum != value)
                {
                    _Maximum = value;

                    // Lowering Maximum below the current value moves the value down through the
                    // Int32Value setter, which also refreshes the buttons; for example, value 15
                    // with Maximum set to 10 becomes 10.
                    if (Int32Value.HasValue && (Int32Value > _Maximum))
                        Int32Value = _Maximum;

                    OnMaximumChanged(EventArgs.Empty);
                }
            }
        }

        public int Minimum
        {
            get
            {
                return _Minimum;
            }

            set
            {
                if (_Minimum != value)
                {
                    _Minimum = value;

                    // Raising Minimum above the current value moves the value up in the same way.
                    if (Int32Value.HasValue && (Int32Value < _Minimum))
                        Int32Value = _Minimum;

                    OnMinimumChanged(EventArgs.Empty);
                }
            }
        }

        public int Increment
        {
            get { return _Increment; }

            set
            {
                // OnUp adds Increment and OnDown subtracts it, so a negative Increment swaps the
                // two directions.
                if (_Increment != value)
                {
                    _Increment = value;
                    OnIncrementChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Notifies the participants that the Maximum value has changed.
        /// </summary>
        public event EventHandler MaximumChanged;

        /// <summary>
        /// Notifies the participants that the Minimum value has changed.
        /// </summary>
        public event EventHandler MinimumChanged;

        /// <summary>
        /// Notifies the participants that the Increment value has changed.
        /// </summary>
        public event EventHandler IncrementChanged;

        protected virtual void OnMaximumChanged(EventArgs e)
        {
            if (MaximumChanged != null)
            {
                MaximumChanged(this, e);
            }
        }

        protected virtual void OnMinimumChanged(EventArgs e)
        {
            if (MinimumChanged != null)
            {
                MinimumChanged(this, e);
            }
        }

        protected virtual void OnIncrementChanged(EventArgs e)
        {
            if (IncrementChanged != null)
            {
                IncrementChanged(this, e);
            }
        }

        protected virtual void UpdateButtonState()
        {
            // With no value both buttons stay off, whatever the bounds are.
            bool enabled = Int32Value.HasValue && Enabled && !ReadOnly;

            // Each button turns off at its bound, so with value 10 and Maximum 10 only the down
            // button stays enabled.
            UpButton.Enabled = enabled && (Int32Value < Maximum);
            DownButton.Enabled = enabled && (Int32Value > Minimum);
        }

        /// <summary>
        /// The buttons are refreshed before the base handling runs.
        /// </summary>
        protected override void OnReadOnlyChanged(EventArgs e)
        {
            UpdateButtonState();
            base.OnReadOnlyChanged (e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Each text edit can change or clear the parsed value, so the buttons are checked
            // again.
            UpdateButtonState();
            base.OnTextChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            UpdateButtonState();
            base.OnEnabledChanged(e);
        }

        protected override void OnUp(EventArgs e)
        {
            AdjustInt32Value(Increment);
            base.OnUp (e);
        }

        protected override void OnDown(EventArgs e)
        {
            AdjustInt32Value(-Increment);
            base.OnDown (e);
        }

        protected virtual void AdjustInt32Value(int adjustment)
        {
            // With no value, both buttons leave the text unchanged.
            if (Int32Value == null)
                return;

            // The sum is clamped to Minimum and Maximum, so value 8 with Increment 5 and Maximum 10
            // becomes 10; the sum is taken as a long so Int32.MaxValue plus 1 cannot wrap.
            long sum = (long)Int32Value.Value + adjustment;
            Int32Value = (int)Math.Max(Minimum, Math.Min(Maximum, sum));

            // Clears the selection after a step and puts the caret at the start of the text.
            SelectionLength = 0;
            SelectionStart = 0;
        }
    
        /// <summary>
        /// Reads a typed number back as an Int32; other text gives no data.
        /// </summary>
        private class Int32DataDisplayItemFactory : DefaultDataDisplayItemFactory
        {
            public Int32DataDisplayItemFactory() : base(new ReflectionDataDisplayStrategy(null, null, -1, null, null))
            {
            }

            public override object GetDataForText(string text)
            {
                int value;
                // Empty text, non-numeric text and out-of-range text such as "3000000000" give
                // null rather than an error.
                return int.TryParse(text, out value) ? (object)value : null;
            }
        }
    }
}
