/*
 * Shows, in the Picture element, the image of a MediaFile bound to that element, read from the
 * file's stream.
 */
namespace Selvenor.Smartscan.Ui.Views
{
	using Plugin.Media.Abstractions;

	using Xamarin.Forms;

	public partial class DocumentAddPage : ContentPage
	{
		public DocumentAddPage()
		{
			this.InitializeComponent();
		}

		public DocumentAddPage(object viewModel)
			: this()
		{
			this.BindingContext = viewModel;
		}

		private void Picture_OnBindingContextChanged(object sender, System.EventArgs e)
		{
			// Returns early if the Picture field is not yet assigned.
			if (this.Picture == null)
			{
				return;
			}

			var mediaFile = this.Picture.BindingContext as MediaFile;
			if (mediaFile == null)
			{
				return;
			}

			// The delegate defers opening the stream until the image source loads it.
			this.Picture.Source = ImageSource.FromStream(() => mediaFile.GetStream());
		}
	}
}
