/*
 * A three-button Pass, Caution and Fail selector whose chosen state is the two-way bindable int
 * SelectedState. Each button carries its state number as CommandParameter. Pressing a button sets
 * SelectedState, whose change callback recolors the buttons and raises SelectedStateChanged. The
 * numbers are 1 for Pass, 2 for Fail and 3 for Caution, even though Caution sits in the middle, so
 * bindings must use these numbers and not the visual order.
 */
using Xamarin.Forms;
using System;
using System.Linq;

namespace Selvenor.Smartscan.Ui.Controls
{
    public class TriState : ContentView
    {
        public static readonly BindableProperty SelectedStateProperty =
            BindableProperty.Create("SelectedState", typeof(int), typeof(TriState), 0, BindingMode.TwoWay, null, OnSelectedStateChanged);
      
        public int SelectedState
        {
            get
            {
                return (int)GetValue(SelectedStateProperty);
            }
            set
            {
                SetValue(SelectedStateProperty, value);
            }
        }

        /// <summary>
        /// Raised with the new state after the buttons have been recolored.
        /// </summary>
        public event EventHandler<int> SelectedStateChanged;
        /// <summary>
        /// Text color of unselected buttons, and the border color when one is requested.
        /// </summary>
        readonly Color tintColor = Color.Gray;

        /// <summary>
        /// All buttons share one handler; the state number is boxed into CommandParameter and later
        /// unboxed both by the command and by the lookup in ApplyState.
        /// </summary>
        private Button CreateButton(string text, int value)
        {
            return new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderRadius = 0,
                BorderWidth = 0,
                Text = text,
                TextColor = tintColor,
                BackgroundColor = Color.Transparent,
                Command = new Command(ExecuteButtonCommand),
                CommandParameter = value
            };
        }


        /// <summary>
        /// Background of an unselected button, taken from a freshly created button during
        /// InitializeComponents.
        /// </summary>
        Color defaultColor;
        
        private static void OnSelectedStateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var triState = (TriState)bindable;
            // Values arrive boxed, so this reference check does not treat two equal ints as the
            // same.
            if (oldvalue == newvalue)
            {
                return;
            }

            // A value outside 1 to 3 changes no colors but still raises SelectedStateChanged.
            triState.ApplyState((int)newvalue);
            if(triState.SelectedStateChanged != null)
            {
                triState.SelectedStateChanged(triState, (int)newvalue);
            }
        }

        private void ExecuteButtonCommand(object o)
        {
            var state = (int)o;
            this.SelectedState = state;

        }
        
        public TriState()
        {
            InitializeComponents();
            // The property defaults to 0, so a new control takes the first branch and sets 1
            // (Pass). That goes through the change callback, which colors the buttons before any
            // subscriber can attach.
            if (this.SelectedState < 1 || this.SelectedState > 3)
            {
                this.SelectedState = 1;
            }
            else
            {
                ApplyState(this.SelectedState);
            }
        }

        private void InitializeComponents()
        {
            var passBtn = CreateButton("Pass", 1);
            var cautionBtn = CreateButton("Caution", 3);
            var failBtn = CreateButton("Fail", 2);
            // Captured before any state is applied, so it is the button's initial background.
            this.defaultColor = passBtn.BackgroundColor;
            
            var statesLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(1),
                Spacing = 1,
                Children =
                {
                    passBtn,
                    cautionBtn,
                    failBtn
                }
            };

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(0, 0);
            Content = statesLayout;
        }

        /// <summary>
        /// For 1, 2 or 3, exactly one button is colored as selected and the other two are reset;
        /// other values are ignored.
        /// </summary>
        private void ApplyState(int state)
        {
            switch (state)
            {
                case 1:
                    ApplyState(1, true);
                    ApplyState(2, false);
                    ApplyState(3, false);
                    break;
                case 2:
                    ApplyState(1, false);
                    ApplyState(2, true);
                    ApplyState(3, false);
                    break;
                case 3:
                    ApplyState(1, false);
                    ApplyState(2, false);
                    ApplyState(3, true);
                    break;
            }
        }

        private void ApplyState(int state, bool isSelected, bool setBorderColor = false)
        {
            // Finds the button by unboxing its CommandParameter; First throws if no button has
            // that number, which cannot occur for the 1 to 3 passed by the overload above.
            var btn = ((StackLayout)Content).Children.Cast<Button>().First(b => (int)b.CommandParameter == state);
            if (isSelected)
            {
                if (state == 1)//pass
                {
                    btn.BackgroundColor = Color.Green;
                }
                else if (state == 2)//fail
                {
                    btn.BackgroundColor = Color.Red;
                }
                else if (state == 3)//caution
                {
                    btn.BackgroundColor = Color.FromHex("ffbf00");
                }
                // Selected buttons get white text on their state color; unselected ones go back to
                // tintColor text on defaultColor.
                btn.TextColor = Color.White;
            }
            else
            {
                btn.BackgroundColor = this.defaultColor;
                btn.TextColor = tintColor;
            }

            // The border color is only changed when asked; the buttons are created with
            // BorderWidth 0.
            if (setBorderColor)
            {
                btn.BorderColor = tintColor;
            }
        }
    }
}
