// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay, written from Smartscan's callers:
// a top text, a bottom text and a flash button (which switches the camera's light, printed).
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty BottomTextProperty =
            BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty ShowFlashButtonProperty =
            BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);

        bool torch;

        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var top = new Label { HorizontalTextAlignment = TextAlignment.Center };
            top.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            var bottom = new Label { HorizontalTextAlignment = TextAlignment.Center };
            bottom.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            var flash = new Button { Text = "Flash" };
            flash.SetBinding(IsVisibleProperty, new Binding(nameof(ShowFlashButton), source: this));
            // The click only flips this overlay's own torch flag and prints it. In the library's
            // overlay, the click raises FlashButtonClicked so that the page can switch the
            // camera's light. No such event exists here.
            flash.Clicked += (s, e) =>
            {
                torch = !torch;
                Console.Out.WriteLine(torch ? "[torch on]" : "[torch off]");
            };

            Children.Add(top, 0, 0);
            Children.Add(flash, 0, 1);
            Children.Add(bottom, 0, 2);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }

        public bool ShowFlashButton
        {
            get => (bool)GetValue(ShowFlashButtonProperty);
            set => SetValue(ShowFlashButtonProperty, value);
        }
    }
}
