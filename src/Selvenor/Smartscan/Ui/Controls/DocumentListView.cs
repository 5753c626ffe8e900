/*
 * A ListView subclass that adds nothing to ListView's own behavior.
 */
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Controls
{
	public class DocumentListView : ListView
	{
		public DocumentListView ()
		{
		}
	}
}
