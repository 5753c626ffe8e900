/*
 * A Picker whose selection can be bound by value instead of by item. ValueField names a property
 * that is read by reflection from each item, and SelectedValue is a two-way bindable property
 * holding that property's value. Picking a row sets SelectedValue from the chosen item. Setting
 * SelectedValue looks up the first item whose property equals it and selects that item. TextField
 * only sets the binding used to display each row.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selvenor.Smartscan.Ui.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindablePicker : Picker
    {
        private string textField;
        public BindablePicker()
        {
            InitializeComponent();

            this.SelectedIndexChanged += this.OnSelectedIndexChanged;
        }

        public string TextField
        {
            get { return this.textField; }
            set
            {
                this.textField = value;
                // A null or empty name leaves any existing ItemDisplayBinding in place instead of
                // clearing it.
                if (!string.IsNullOrEmpty(this.textField))
                {
                    this.ItemDisplayBinding = new Binding(this.textField);
                }
            }
        }

        public string ValueField { get; set; }

        public static readonly BindableProperty SelectedValueProperty =
           BindableProperty.Create("SelectedValue", typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay, null, OnSelectedValueChanged);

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
        /// Returns the position of the first item whose ValueField value equals value, or -1 when
        /// ItemsSource is null, empty or has no match.
        /// </summary>
        private int FindIndexByValue(object value)
        {
            if (ItemsSource == null)
            {
                return -1;
            }

            var count = ItemsSource.Count;
            if (count <= 0)
            {
                return -1;
            }

            // The property is looked up once on the first item's runtime type with
            // GetDeclaredProperty, which finds only properties declared on that type itself; the
            // same PropertyInfo is then applied to every item.
            var valuePropertyInfo = this.ValueField == null ? null : this.ItemsSource[0].GetType().GetTypeInfo().GetDeclaredProperty(this.ValueField);

            var index = 0;
            for (; index < count; index++)
            {
                var item = this.ItemsSource[index];
                var itemValue = valuePropertyInfo == null ? null : valuePropertyInfo.GetValue(item, null);
                // Without a ValueField every item's value is null, so only a null value matches.
                if (Equals(itemValue, value))
                {
                    break;
                }
            }

            // Reaching count means the loop ended without a match.
            if (index >= count)
            {
                return -1;
            }

            return index;
        }

        /// <summary>
        /// Same search as FindIndexByValue, but yields the matching item itself, or null when there
        /// is none.
        /// </summary>
        private object FindItemByValue(object value)
        {
            if (ItemsSource == null)
            {
                return null;
            }

            var count = ItemsSource.Count;
            if (count <= 0)
            {
                return null;
            }

            var valuePropertyInfo = this.ValueField == null ? null : this.ItemsSource[0].GetType().GetTypeInfo().GetDeclaredProperty(this.ValueField);

            var index = 0;
            for (; index < count; index++)
            {
                var item = this.ItemsSource[index];
                var itemValue = valuePropertyInfo == null ? null : valuePropertyInfo.GetValue(item, null);
                if (Equals(itemValue, value))
                {
                    break;
                }
            }

            if (index >= count)
            {
                return null;
            }

            return this.ItemsSource[index];
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection (-1), or an index past the displayed items, maps to a null
            // SelectedValue.
            if (this.SelectedIndex < 0
                || this.SelectedIndex > this.Items.Count - 1)
            {
                SelectedValue = null;
                return;
            }

            var selectedItem = this.ItemsSource[this.SelectedIndex];
            // Here the property is looked up on the selected item's own type on each change;
            // without a ValueField the value is null.
            var selectedValue = ValueField == null ? null : selectedItem.GetType().GetTypeInfo().GetDeclaredProperty(this.ValueField).GetValue(selectedItem, null);
            SelectedValue = selectedValue;
        }

        private static void OnSelectedValueChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var picker = (BindablePicker)bindable;
            // A value with no matching item gives null, which clears the selection below.
            var item = picker.FindItemByValue(newvalue);

            // Reference comparison; assigning SelectedItem moves the selected index, which runs
            // OnSelectedIndexChanged and writes SelectedValue again, so an unchanged item is not
            // reassigned.
            if (picker.SelectedItem == item)
            {
                return;
            }

            picker.SelectedItem = item;
        }
    }
}
