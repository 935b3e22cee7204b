using System;
using System.IO;
using System.Windows.Forms;

using MeldeNex.Registration;

namespace Obvolin
{
	public partial class frmApp
	{
		partial void InitializeRegistrationCommands()
		{
			mnuHelp.MenuItems.AddRange(new MenuItem[] {
				new MenuItem("-"),
				new MenuItem("&About Obvolin...", new EventHandler(OnHelpAbout)) });
			this.Shown += new EventHandler(OnFirstShown);
		}

		/// <summary>The reminder shows once, when the window first appears.</summary>
		private void OnFirstShown(object sender, EventArgs e)
		{
			frmRemind.do_(this, OnJustRegistered, true);
		}

		/// <summary>Called back after a registration: the start page is rebuilt to thank the user.</summary>
		private void OnJustRegistered()
		{
			m_bRecentlyRegistered = true;
			frmRemind.for_ = RegistrationManager.GSN(Application.UserAppDataRegistry);
			if (!IsDocumentOpen)
				ShowStartPage();
		}

		private void OnHelpAbout(object sender, EventArgs e)
		{
			using (About dlgAbout = new About())
			{
				dlgAbout.ShowDialog(this);
			}
			// About can enter or clear the registration: the stored serial and the start page follow it
			frmRemind.for_ = RegistrationManager.GSN(Application.UserAppDataRegistry);
			if (!IsDocumentOpen)
				ShowStartPage();
		}

		internal void OnVisitPurchase(object sender, EventArgs e)
		{
			// The order page comes from the program's information file when there is one
			if (File.Exists(Path.ChangeExtension(Application.ExecutablePath, "xml")))
				RegistrationManager.RegisterOnline();
			else
				MeldeNex.Shell.WebBrowser.ShowUrl(new Uri(WebsiteLinks.BuyPage));
		}

		internal void OnRegister(object sender, EventArgs e)
		{
			if (RegistrationManager.PromptForRegistration(11))
				OnJustRegistered();
		}
	}
}
