using System.Windows.Forms;
using Xunit;

namespace Obvolin.Tests
{
	public class StartTests
	{
		[Fact]
		public void WindowComesUpOnTheStartPage()
		{
			using (frmApp App = new frmApp(new string[0]))
			{
				using (new Dialogs(null))
					App.Show();
				Application.DoEvents();
				Assert.Equal("Obvolin", App.Text);
				Assert.False(App.IsDocumentOpen);
				Assert.Null(App.GetSeriesManager());
				// The start page is drawn on the display surface without a document
				using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(App.Width, App.Height))
					App.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, App.Width, App.Height));
			}
		}
	}
}
