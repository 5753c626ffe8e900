/*
 * A Picker with the same value-based selection as BindablePicker, built without XAML. It differs
 * in that it drives selection through SelectedIndex instead of SelectedItem. Picking a row copies
 * the item's ValueField property into the two-way SelectedValue. Setting SelectedValue finds the
 * first matching item's index and assigns it, and -1 clears the picker when nothing matches.
 */
using System;
using Xamarin.Forms;
using System.Reflection;

namespace Selvenor.Smartscan.Ui.Controls
{
    public class BindablePickerCS : Picker
    {
        public BindablePickerCS()
        {
            this.SelectedIndexChanged += this.OnSelectedIndexChanged;
        }

        private string textField;
        public string TextField
        {
            get { return this.textField; }
            set
            {
                this.textField = value;
                if (!string.IsNullOrEmpty(this.textField))
                {
                    this.ItemDisplayBinding = new Binding(this.textField);
                }
            }
        }

        public string ValueField { get; set; }

        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create("SelectedValue", typeof(object), typeof(BindablePickerCS), null, BindingMode.TwoWay, null, OnSelectedValueChanged);

        public object SelectedValue
        {
            get
            {
                return base.GetValue(SelectedValueProperty);
            }

            set
            {
                base.SetValue(SelectedValueProperty, value);
            }
        }

        /// <summary>
        /// Returns the first index whose ValueField value equals value, or -1 for a null or empty
        /// ItemsSource or no match.
        /// </summary>
        private int FindIndexByValue(object value)
        {
            if (this.ItemsSource == null)
            {
                return -1;
            }

            var count = this.ItemsSource.Count;
            if (count <= 0)
            {
                return -1;
            }

            // Resolved once from the first item's runtime type with GetDeclaredProperty, so only
            // properties declared directly on that type are found.
            var valuePropertyInfo = this.ValueField == null ? null : this.ItemsSource[0].GetType().GetTypeInfo().GetDeclaredProperty(this.ValueField);

            var index = 0;
            for (; index < count; index++)
            {
                var item = this.ItemsSource[index];
                var itemValue = valuePropertyInfo == null ? null : valuePropertyInfo.GetValue(item, null);
                // Object.Equals compares by value, so a boxed 5 matches another boxed 5.
                if(Equals(itemValue, value))
                {
                    break;
                }
            }

            if (index >= count)
            {
                return -1;
            }

            return index;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // No selection (-1) or an index past the displayed items clears SelectedValue.
            if (this.SelectedIndex < 0
                || this.SelectedIndex > this.Items.Count - 1)
            {
                SelectedValue = null;
                return;
            }

            var selectedItem = this.ItemsSource[this.SelectedIndex];
            // Without a ValueField every selection produces a null SelectedValue.
            var selectedValue = ValueField == null ? null : selectedItem.GetType().GetTypeInfo().GetDeclaredProperty(this.ValueField).GetValue(selectedItem, null);
            SelectedValue = selectedValue;
        }

        private static void OnSelectedValueChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Both values are objects, so == compares references; boxed value types such as two
            // equal ints still differ here and proceed.
            if (oldvalue == newvalue)
            {
                return;
            }

            var picker = (BindablePickerCS)bindable;
            // Assigning SelectedIndex runs OnSelectedIndexChanged, which reads the found item's
            // value and assigns SelectedValue again.
            picker.SelectedIndex = picker.FindIndexByValue(newvalue);
        }
    }
}
