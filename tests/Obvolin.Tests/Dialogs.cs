using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obvolin.Tests
{
	/// <summary>
	/// Test helper: while in use, answers each modal dialog that opens over the given window with
	/// the callback (which may fill in and close it), and records the captions of those shown.
	/// </summary>
	internal class Dialogs : IDisposable
	{
		private Timer m_Timer = new Timer();
		private Func<Form, bool> m_Answer;
		public List<string> Shown = new List<string>();
		public List<string> Texts = new List<string>();

		/// <summary>Answer returns true once it has closed the dialog; null closes every dialog.</summary>
		public Dialogs(Func<Form, bool> Answer)
		{
			m_Answer = Answer;
			m_Timer.Interval = 100;
			m_Timer.Tick += OnTick;
			m_Timer.Start();
		}

		private void OnTick(object sender, EventArgs e)
		{
			foreach (Form f in new List<Form>(EnumerateForms()))
			{
				if (!f.Modal || !f.Visible)
					continue;
				Shown.Add(f.Text);
				foreach (Control c in f.Controls)
					Texts.Add(c.Text);
				// Mono's message box draws its text itself
				System.Reflection.FieldInfo fiMessage = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if (fiMessage != null)
					Texts.Add((string)fiMessage.GetValue(f));
				if (m_Answer == null || !m_Answer(f))
					f.Close();
			}
		}

		/// <summary>Pumps the calling thread's messages until a dialog has been seen, for at most ten seconds.</summary>
		public void WaitForOne()
		{
			for (int nTry = 0; nTry < 100 && Shown.Count == 0; nTry++)
			{
				System.Threading.Thread.Sleep(100);
				Application.DoEvents();
			}
		}

		private static IEnumerable<Form> EnumerateForms()
		{
			foreach (Form f in Application.OpenForms)
				yield return f;
		}

		public void Dispose()
		{
			m_Timer.Stop();
			m_Timer.Dispose();
		}
	}
}
