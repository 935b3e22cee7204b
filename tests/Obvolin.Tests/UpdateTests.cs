/*
 * Exercises the update client against a Python HTTP server started per test on a free loopback
 * port, with a copy of the program's information file rewritten to name that port. Each test works
 * in its own temporary folder: it starts a server, or leaves none running to get a refused
 * connection, and then runs a check, download, install or dialog step. Dispose kills the server
 * and deletes the folder. The install test runs the copied msiexec by switching the working
 * directory and then waits for its log, and the schedule test uses a unique current-user registry
 * key that is removed afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MeldeNex.Setup.AutoUpdater;
using Xunit;

namespace Obvolin.Tests
{
	/// <summary>
	/// Runs alone: the install test changes the working directory (where Mono's msiexec.exe is
	/// looked for) and runs a message loop whose end raises Application.ApplicationExit.
	/// </summary>
	[CollectionDefinition("Update", DisableParallelization = true)]
	public class UpdateCollection
	{
	}

	/// <summary>
	/// The update jobs against the stand-in update server (stubs/update-server) on 127.0.0.1,
	/// with the program's own information file (002_Obvolin/Obvolin.xml) pointed at it.
	/// </summary>
	[Collection("Update")]
	public class UpdateTests : IDisposable
	{
		/// <summary>
		/// The change text handed to the server and expected back from the check.
		/// </summary>
		private const string mc_strChanges = "Axis export fixed.";

		private readonly string m_strDir;
		private Process m_Server;

		public UpdateTests()
		{
			// The "N" format gives 32 hex digits without dashes; a new GUID per test keeps runs
			// from sharing files.
			m_strDir = Path.Combine(Path.GetTempPath(), "obvolin-update-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_strDir);
		}

		public void Dispose()
		{
			if (m_Server != null)
			{
				// WaitForExit after Kill makes sure the server has gone before its folder is
				// deleted.
				m_Server.Kill();
				m_Server.WaitForExit();
			}
			Directory.Delete(m_strDir, true);
		}

		private static string RepoPath(string strPath)
		{
			// Walks up from the test binaries' folder to the first folder holding "stubs"; TrimEnd
			// makes GetDirectoryName return the parent. If no folder up the tree has one,
			// GetDirectoryName yields null and Path.Combine throws.
			string strDir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(strDir, "stubs")))
				strDir = Path.GetDirectoryName(strDir.TrimEnd(Path.DirectorySeparatorChar));
			return Path.Combine(strDir, strPath);
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free port, which is read and released at once; it is
			// used both to start a server and as a port with no listener.
			TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			int nPort = ((IPEndPoint)Listener.LocalEndpoint).Port;
			Listener.Stop();
			return nPort;
		}

		/// <summary>The program's information file beside a program folder, its update URL on nPort.</summary>
		private void WritePad(int nPort)
		{
			string strPad = File.ReadAllText(RepoPath("002_Obvolin/Obvolin.xml"));
			// Only the address text is swapped; the rest of the file is kept as it is.
			File.WriteAllText(Path.Combine(m_strDir, "Obvolin.xml"), strPad.Replace("127.0.0.1:8765", "127.0.0.1:" + nPort));
		}

		/// <summary>Starts the stand-in server announcing 2.1.0 with the bytes as its download; returns its port.</summary>
		private int StartServer(byte[] abInstaller)
		{
			// The served copy sits in its own subfolder, apart from the download destination in
			// m_strDir.
			string strInstaller = Path.Combine(m_strDir, "served", "ObvolinSetup.msi");
			Directory.CreateDirectory(Path.GetDirectoryName(strInstaller));
			File.WriteAllBytes(strInstaller, abInstaller);
			int nPort = FreePort();
			ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", string.Format(
				"\"{0}\" --installer \"{1}\" --port {2} --version 2.1.0 --changes \"{3}\"",
				RepoPath("stubs/update-server/update_server.py"), strInstaller, nPort, mc_strChanges));
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			m_Server = Process.Start(psi);
			// Blocks until the server prints its first line, so no check starts before it listens.
			m_Server.StandardOutput.ReadLine();		// "Serving ..." once it listens
			WritePad(nPort);
			return nPort;
		}

		private ApplicationUpdateManager Check(out bool bUpdateAvailable)
		{
			ApplicationUpdateManager Manager = new ApplicationUpdateManager(false);
			bUpdateAvailable = Manager.CheckForUpdates(m_strDir, "Obvolin.xml");
			return Manager;
		}

		[Fact]
		public void CheckReportsNewerVersionAndChanges()
		{
			StartServer(new byte[] { 1, 2, 3 });
			bool bUpdateAvailable;
			ApplicationUpdateManager Manager = Check(out bUpdateAvailable);
			Assert.True(bUpdateAvailable);
			Assert.Equal("2.1.0", Manager.NewVersion);
			Assert.Equal(mc_strChanges, Manager.GetProgramChangeInfo());
		}

		[Fact]
		public void DownloadCompletesToTheFile()
		{
			// Seed 11 makes the 300000 bytes the same on every run.
			byte[] abInstaller = new byte[300000];
			new Random(11).NextBytes(abInstaller);
			StartServer(abInstaller);
			bool bUpdateAvailable;
			ApplicationUpdateManager Manager = Check(out bUpdateAvailable);
			// The destination file is named by the check's NewFilename.
			string strDestination = Path.Combine(m_strDir, Manager.NewFilename);

			Assert.True(Manager.DownloadUpdate(null, strDestination));
			Assert.Equal(abInstaller, File.ReadAllBytes(strDestination));
		}

		[Fact]
		public void InstallAtExitHandsTheFileToMsiexec()
		{
			string strInstaller = Path.Combine(m_strDir, "ObvolinSetup.msi");
			File.WriteAllBytes(strInstaller, new byte[] { 1, 2, 3 });
			// The msiexec copy goes beside the installer, in the folder that becomes the working
			// directory.
			File.Copy(RepoPath("stubs/msiexec/msiexec.exe"), Path.Combine(m_strDir, "msiexec.exe"));
			string strLog = Path.Combine(m_strDir, "msiexec.log");
			string strOldDirectory = Environment.CurrentDirectory;
			Environment.CurrentDirectory = m_strDir;
			try
			{
				// As the main window does: install now closes it, and the end of the program's
				// message loop raises Application.ApplicationExit
				UpdateInfo Info = new UpdateInfo();
				using (Form frmHost = new Form())
				{
					// The host closes on ApplicationExit, and Application.Run returns once it has
					// closed.
					Info.ApplicationExit += delegate { frmHost.Close(); };
					frmHost.Load += delegate { Info.RegisterInstallOnAppExit(strInstaller, true, "2.1.0", mc_strChanges); };
					Application.Run(frmHost);
				}
				// Polls every 100 ms for up to about 10 seconds, since msiexec writes its log as a
				// separate process.
				for (int nWait = 0; nWait < 100 && !File.Exists(strLog); nWait++)
					Thread.Sleep(100);
			}
			finally
			{
				Environment.CurrentDirectory = strOldDirectory;
			}
			Assert.Contains(string.Format("msiexec /i {0} TARGETDIR=", strInstaller), File.ReadAllText(strLog));
		}

		[Fact]
		public void CheckWithServerStoppedReportsNoUpdate()
		{
			// Nothing listens on this port, so the check must report no update rather than throw.
			WritePad(FreePort());
			bool bUpdateAvailable;
			Check(out bUpdateAvailable);
			Assert.False(bUpdateAvailable);
		}

		[Fact]
		public void CheckResultForAClosedDialogIsDropped()
		{
			WritePad(FreePort());
			frmCheckUpdate dlgCheck = new frmCheckUpdate("Obvolin", "2.0", new UpdateInfo(), m_strDir, "Obvolin.xml");
			using (new Dialogs(null))
				dlgCheck.ShowDialog();
			// A check that ends after the dialog was closed, before or after it is disposed, reports
			// to it as its own check does
			ApplicationUpdateManager.AsyncCheckForUpdates Check = ModalHelper.Field<ApplicationUpdateManager.AsyncCheckForUpdates>(dlgCheck, "m_AsyncCheck");
			// The completion handler is run with a fresh check's result once after the dialog is
			// closed and once after it is disposed; the test passes if neither call throws.
			ModalHelper.Call(dlgCheck, "UpdateCheckComplete", Check.BeginInvoke(m_strDir, "Obvolin.xml", null, null));
			dlgCheck.Dispose();
			ModalHelper.Call(dlgCheck, "UpdateCheckComplete", Check.BeginInvoke(m_strDir, "Obvolin.xml", null, null));
		}

		[Fact]
		public void WhatsNewThatNoBrowserCanOpenIsReported()
		{
			string strPath = Environment.GetEnvironmentVariable("PATH");
			// With PATH pointing only at the temporary folder, no browser can be started and a
			// "Web Browser" box must appear.
			Environment.SetEnvironmentVariable("PATH", m_strDir);
			try
			{
				WritePad(FreePort());
				using (frmCheckUpdate dlgCheck = new frmCheckUpdate("Obvolin", "2.0", new UpdateInfo(), m_strDir, "Obvolin.xml"))
				using (Dialogs Answers = new Dialogs(null))
				{
					// The change link is set directly, since no check has run.
					dlgCheck.GetType().GetField("m_uriChangeInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dlgCheck, new Uri("http://localhost/changes.htm"));
					ModalHelper.Call(dlgCheck, "OnWhatsNewLinkClicked", null, null);
					// Waits for the box before checking what was shown.
					Answers.WaitForOne();
					Assert.Equal(new string[] { "Web Browser" }, Answers.Shown);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", strPath);
			}
		}

		[Fact]
		public void DownloadEndReportsSuccessAndFailure()
		{
			int nPort = StartServer(new byte[] { 1, 2, 3 });
			// The served installer, then the same from a port where no server listens
			foreach (int nFrom in new int[] { nPort, FreePort() })
			{
				AsyncFileDownload Download = new AsyncFileDownload(new Uri(string.Format("http://127.0.0.1:{0}/dl/ObvolinSetup.msi", nFrom)), Path.Combine(m_strDir, "ObvolinSetup.msi"));
				bool? bSuccess = null;
				Download.EndDownload += delegate(bool b) { bSuccess = b; };
				Download.BeginFileDownload();
				// Waits up to 10 seconds for the download to finish.
				Assert.True(Download.CompletedEvent.WaitOne(10000));
				Assert.Equal(nFrom == nPort, bSuccess);
			}
		}

		[Fact]
		public void DoubleClickOnAStatusWithoutATimer()
		{
			using (Form frmHost = new Form())
			{
				UpdateDetectorUI Detector = new UpdateDetectorUI(frmHost, null);
				using (Graphics g = frmHost.CreateGraphics())
					Detector.CompleteSetup(g, frmHost.Font);
				// Passes if the double-click completes without throwing.
				Detector.OnDoubleClick(frmHost);
			}
		}

		[Fact]
		public void SavedScheduleIsReadBack()
		{
			string strKey = @"Software\Obvolin.Tests\" + Guid.NewGuid().ToString("N");
			try
			{
				using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(strKey))
				{
					UpdateInfo Saved = new UpdateInfo(DateTime.Today, 7);
					// Scheduling from today with a 7-day interval means the next update is not due
					// yet.
					Saved.ScheduleNextUpdate();
					Saved.Save(Key);

					UpdateInfo Loaded = new UpdateInfo();
					Loaded.Load(Key);
					Assert.Equal(7, Loaded.UpdateInterval);
					Assert.False(Loaded.UpdateDue);
				}
			}
			finally
			{
				// Runs in finally, so the test key is removed even when an assertion fails.
				Registry.CurrentUser.DeleteSubKeyTree(strKey);
			}
		}
	}
}
