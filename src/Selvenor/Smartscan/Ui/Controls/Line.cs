using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Controls
{
    /// <summary>
    /// A control to display a dark and a lighter line (to simulate a 1/2 point line) adhering to iOS defaults for display as a divider line
    /// </summary>
    public class Line : ContentView
    {
        public Line ()
        {
            this.InitializeComponents();
        }

        private void InitializeComponents ()
        {
            var straightLine = new BoxView {Color = Color.White, HeightRequest = 1};
            var onePixelLine = new BoxView{ Color = Color.Gray, HeightRequest = 1, Opacity = 0.5};

            // Spacing 0 keeps the two 1-unit strips touching, giving a 2-unit divider with the
            // white strip above the half-transparent gray one.
            var containerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    straightLine,
                    onePixelLine
                }
            };

            Content = containerStack;
        }
    }
}
