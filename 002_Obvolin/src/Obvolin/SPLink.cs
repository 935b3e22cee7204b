/*
 * A clickable text link drawn on a PictureBox. HitTest tracks whether a point lies inside the
 * link's rectangle and invalidates that area when the hover state changes, so it can be redrawn.
 * DoAction invokes the supplied click handler with the link as sender. m_rcPosition starts as an
 * empty rectangle, so hits and TextWidth depend on what it holds.
 */
namespace Obvolin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	internal class SPLink
	{
		public SPLink(string strText, System.EventHandler Action, Font fText, StringFormat sfFormat)
		{
			m_strText=strText;
			m_ActionHandler=Action;
			m_rcPosition=new Rectangle();
			m_bHit=false;
			m_fText=fText;
			m_sfFormat=sfFormat;
			m_bEnabled	=	true;
			m_strFilename=string.Empty;
		}

		public string Text
		{
			get	{	return m_strText;	}
			set	{	m_strText=value;		}
		}

		/// <summary>
		/// Width comes from the stored position rectangle, so it is zero while the rectangle is
		/// empty.
		/// </summary>
		public float TextWidth	{	get {	return m_rcPosition.Width;	}}

		public bool HitTest(PointF ptfPosition, PictureBox pbDrawingSurface)
		{
			bool	bOldHit	=	m_bHit;

			m_bHit=m_rcPosition.Contains(ptfPosition);

			// Only a change of hover state triggers a repaint, and the repaint covers just the
			// link's rectangle with its coordinates truncated to int.
			if	(m_bHit != bOldHit)
			{
				pbDrawingSurface.Invalidate(new Rectangle((int) m_rcPosition.X, (int) m_rcPosition.Y, (int) m_rcPosition.Width, (int) m_rcPosition.Height));
			}
			// A disabled link still updates its hover state and repaints, but it reports no hit.
			return	m_bHit && m_bEnabled;
		}

		public void	DoAction()
		{
			if	(m_ActionHandler != null)
			{
				// The link itself is passed as sender, with empty event arguments.
				m_ActionHandler(this, new System.EventArgs());
			}
		}

		public bool Enabled
		{
			get{	return m_bEnabled;	}
			set	{	m_bEnabled = value; }
		}

		public string Filename
		{
			get	{	return m_strFilename;	}
			set	{	m_strFilename=value;	}
		}

		#region Member Variables

		private System.EventHandler	m_ActionHandler;

		private string				m_strText;

		private string				m_strFilename;

		private RectangleF			m_rcPosition;
		
		private Font				m_fText;

		private StringFormat		m_sfFormat;

		private bool				m_bHit;

		bool						m_bEnabled;
		#endregion
	} 
}
