// Stand-in for the third-party ColorButton control (only the members frmAxisEditor uses): a
// button filled with its colour; a click opens a ColorDialog to choose another.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ColorButton
{
	public class ColorButton : Button
	{
		private Color m_Color = Color.Transparent;

		/// <summary>Caption of the "automatic colour" choice; empty for none.</summary>
		public string Automatic { get; set; }

		/// <summary>Caption of the full colour picker.</summary>
		public string MoreColors { get; set; }

		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; Invalidate(); }
		}

		protected override void OnClick(EventArgs e)
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = m_Color;
				dlg.FullOpen = true;
				if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
					Color = dlg.Color;
			}
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			Rectangle rc = ClientRectangle;
			rc.Inflate(-4, -4);
			using (SolidBrush br = new SolidBrush(m_Color))
				pevent.Graphics.FillRectangle(br, rc);
			pevent.Graphics.DrawRectangle(Pens.Black, rc);
		}
	}
}
