using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace Obvolin.Tracing.Axis
{
    /// <summary>
    /// Manages an axis collection, providing high-level axis management functions.
    /// </summary>
    public class AxisManager
    {
        private UIObjectManager m_UIObjectManager;

        #region AXES

        // ----------------------------------------
        // AXES
        // ----------------------------------------

        private AxisCollection m_PrimaryAxes;
        private AxisCollection m_SecondaryAxes;

        private Axis m_CurrentX;
        private Axis m_CurrentY;

        #endregion

        /// <summary>
        /// Initializes a new empty axis manager.
        /// </summary>
        /// <param name="ObjectManager">Reference to the UI object manager.</param>
        public AxisManager(UIObjectManager ObjectManager)
        {
            // Save arguments
            m_UIObjectManager = ObjectManager;

            // Initialize collections.
            m_PrimaryAxes = new AxisCollection();
            m_SecondaryAxes = new AxisCollection();
        }

		/// <summary>
		/// Initializes a new axis manager from a list of XML axis nodes.
		/// </summary>
		/// <param name="xnlAxes">An XML node list of axis nodes.</param>
        /// <param name="ObjectManager">Reference to the UI object manager.</param>
        public AxisManager(XmlNodeList xnlAxes, UIObjectManager ObjectManager)
		{			
            // Save arguments
            m_UIObjectManager = ObjectManager;

            // Initialize collections.
            m_PrimaryAxes = new AxisCollection();
            m_SecondaryAxes = new AxisCollection();

			// X and Y stay null until a default axis is found,
			// so we can determine if they have been set or not.
			XmlNode xnDefaultX;
			XmlNode xnDefaultY;
						
			// Every axis node is added. If several carry default-x or default-y, the last one
			// wins.
			IEnumerator xnAxes = xnlAxes.GetEnumerator();
			while ( xnAxes.MoveNext() )
			{
				XmlNode xnAxis = (XmlNode) xnAxes.Current;

				Axis NewAxis = new Axis(xnAxis);
				AddAxis(NewAxis);

				// Markers are detected by existence only; their content is ignored.
				xnDefaultX = xnAxis.SelectSingleNode("default-x");
				if ( xnDefaultX != null ) m_CurrentX = NewAxis;
				xnDefaultY = xnAxis.SelectSingleNode("default-y");
				if ( xnDefaultY != null ) m_CurrentY = NewAxis;
			}

			// A document needs both markers, which may be on the same axis.
			if ( m_CurrentX == null ) throw new Exceptions.DocumentParseException("Axis Manager", "there is no default x-axis");
			if ( m_CurrentY == null ) throw new Exceptions.DocumentParseException("Axis Manager", "there is no default y-axis");
		}

        /// <summary>
        /// Saves the axis collection to the specified XML document.
        /// </summary>
        /// <param name="xmlDoc">XML document to save to.</param>
        public void Save(XmlTextWriter xmlDoc)
        {
            // Primary axes first
            Save(m_PrimaryAxes.GetEnumerator(), xmlDoc);

            // Then secondaries
            Save(m_SecondaryAxes.GetEnumerator(), xmlDoc);
        }

        /// <summary>
        /// Saves all axes within the enumerator to an XML document.
        /// </summary>
        /// <param name="enumAxis">An axis collection enumerator pointing to axes to save.</param>
        /// <param name="xmlDoc">XML document to save to.</param>
        private void Save(AxisCollection.AxisCollectionEnumerator enumAxis, XmlTextWriter xmlDoc)
        {
   			// Primary axes are written first. On load, AddAxis sorts them again by type, so file
   			// order does not decide the collection.
   			while ( enumAxis.MoveNext() )
            {
                xmlDoc.WriteStartElement("axis");
                xmlDoc.WriteAttributeString("type", enumAxis.Current.AxisType.ToString() );

                // Markers are written as empty elements before the axis's own content, and one
                // axis may carry both.
                if ( enumAxis.Current == m_CurrentX )
                {
                    xmlDoc.WriteStartElement("default-x");
                    xmlDoc.WriteEndElement();
                }
                if ( enumAxis.Current == m_CurrentY )
                {
                    xmlDoc.WriteStartElement("default-y");
                    xmlDoc.WriteEndElement();
                }
                enumAxis.Current.Save(xmlDoc);
                xmlDoc.WriteEndElement();
            }
        }

        /// <summary>
		/// Adds a new axis to the collection.
		/// </summary>
		/// <param name="NewAxis">A new Axis object.</param>
		public void AddAxis(Axis NewAxis)
		{
			// Vertical axes go to the secondary collection; Horizontal, Radial and every other
			// type go to the primary one.
			switch ( NewAxis.AxisType )
			{
                case Axis.EAxis.Horizontal: m_PrimaryAxes.Add(NewAxis); break;
                case Axis.EAxis.Radial: m_PrimaryAxes.Add(NewAxis); break;
                case Axis.EAxis.Vertical: m_SecondaryAxes.Add(NewAxis); break;
				default: m_PrimaryAxes.Add(NewAxis); break;
			}

            // Every added axis is also registered with the UI object manager; RemoveAxis and
            // RemoveAll undo that registration.
            m_UIObjectManager.AddObject( NewAxis );
		}

		public void RemoveAxis(Axis ToRemove)			
		{
            if (m_PrimaryAxes.Contains(ToRemove))
                m_PrimaryAxes.Remove(ToRemove);
            else m_SecondaryAxes.Remove(ToRemove);
            m_UIObjectManager.RemoveObject( ToRemove);

			// CurrentX or CurrentY may become null here. The XML constructor rejects a document
			// without both markers, so a new default must be set before saving.
			if ( ToRemove == m_CurrentX ) m_CurrentX = null;
			if ( ToRemove == m_CurrentY ) m_CurrentY = null;
		}

		/// <summary>
		/// Removes everything from the list.
		/// </summary>
		public void RemoveAll()
		{
			// Axes are unregistered before the collections are cleared. As in RemoveAxis, CurrentX
			// and CurrentY become null until new ones are set.
			AxisCollection.AxisCollectionEnumerator AxisEnum = m_PrimaryAxes.GetEnumerator();
			while ( AxisEnum.MoveNext() )
			{
				m_UIObjectManager.RemoveObject( AxisEnum.Current );
			}

			AxisEnum = m_SecondaryAxes.GetEnumerator();
			while ( AxisEnum.MoveNext() )
			{
				m_UIObjectManager.RemoveObject( AxisEnum.Current );
			}

			m_PrimaryAxes.Clear();
			m_SecondaryAxes.Clear();
			m_CurrentX = m_CurrentY = null;
		}

		/// <summary>
		/// This axis gives the value of X for the graph.
		/// e.g. The Time axis.
		/// </summary>
		public Axis CurrentX
		{
			get { return m_CurrentX; }
			set { m_CurrentX = value; }
		}

		/// <summary>
		/// This is the default axis for the graph
		/// e.g. The dependent variable axis minus time.
		/// </summary>
		public Axis CurrentY
		{
			get { return m_CurrentY; }
			set { m_CurrentY = value; }
		}

		public AxisCollection PrimaryAxes
		{
			get { return m_PrimaryAxes; }
		}

		public AxisCollection SecondaryAxes
		{
			get { return m_SecondaryAxes; }
		}

		public Axis FindAxisById(int nId)
		{
			// Primary axes are searched first. Returns null when no axis has the id.
			AxisCollection.AxisCollectionEnumerator AxisEnum = m_PrimaryAxes.GetEnumerator();
			while ( AxisEnum.MoveNext() )
			{
				if ( AxisEnum.Current.Id == nId ) return AxisEnum.Current;
			}
			AxisEnum = m_SecondaryAxes.GetEnumerator();
			while ( AxisEnum.MoveNext() )
			{
				if ( AxisEnum.Current.Id == nId ) return AxisEnum.Current;
			}
			return null;
		}

		/// <summary>
		/// Marks all axes as inactive, used by binding manager
		/// to determine which axes need to be deleted on document parse.
		/// </summary>
		internal void MarkInactive()
		{
			// Only clears the flag; nothing is removed here.
			foreach ( Axis objAxis in m_PrimaryAxes )
			{
				objAxis.Active = false;
			}

			foreach ( Axis objAxis in m_SecondaryAxes )
			{
				objAxis.Active = false;
			}
		}
    }
}
