/*
 * Keeps the chart's axes in two collections and converts image points into values on the two axes
 * currently chosen as X and Y. Horizontal, radial and axes of any other type go to the primary
 * collection and vertical axes to the secondary one. Every added axis is also registered with the
 * shared UI object manager so it gets drawn, and is unregistered again when removed. Axes can be
 * loaded from XML nodes and written back in the same shape, with empty marker elements recording
 * which axes are the current X and Y.
 */
using System.Drawing;
using System.Xml;
using Obvolin.Exceptions;

namespace Obvolin {
  /// <summary>
  /// Central Axis manager class. Responsible for management of axes
  /// and mapping points to either of the current axes.
  /// </summary>
  public class AxisManager {
    private UIObjectManager m_UIObjectManager;
    /// <summary>
    /// One behaviour and one style instance are shared by every axis this manager registers.
    /// </summary>
    private AxisBehaviour m_DefaultBehaviour;
    private AxisVisualStyle m_DefaultStyle;
    private AxisCollection m_PrimaryAxes;
    private AxisCollection m_SecondaryAxes;
    private Axis m_CurrentX;
    private Axis m_CurrentY;

    public AxisManager(UIObjectManager ObjectManager) {
      m_UIObjectManager =ObjectManager;
      m_DefaultBehaviour =new AxisBehaviour();
      m_DefaultStyle =new AxisVisualStyle();
      m_PrimaryAxes =new AxisCollection();
      m_SecondaryAxes =new AxisCollection();
    }

    public AxisManager(XmlNodeList xnlAxes, UIObjectManager ObjectManager) {
      m_UIObjectManager =ObjectManager;
      m_DefaultBehaviour =new AxisBehaviour();
      m_DefaultStyle =new AxisVisualStyle();
      m_PrimaryAxes =new AxisCollection();
      m_SecondaryAxes =new AxisCollection();
      XmlNode xnAxis;
      for(System.Collections.IEnumerator axes=xnlAxes.GetEnumerator();
        axes.MoveNext();) {
        XmlNode xnCurrent =(XmlNode)axes.Current;
        Axis NewAxis =new Axis(xnCurrent);
        AddAxis(NewAxis);
        // A node carrying an empty default-x child becomes the current X axis; if several nodes
        // carry it, the last one read wins.
        xnAxis =xnCurrent.SelectSingleNode("default-x");
        if(xnAxis!=null) CurrentX =NewAxis;
        xnAxis =xnCurrent.SelectSingleNode("default-y");
        if(xnAxis!=null) CurrentY =NewAxis;
      }
      // Both checks run after every node is read, so a list with no default-x marker (or an empty
      // list) fails here.
      if(CurrentX==null) {
        throw new DocumentParseException("Axis Manager", "there is no default x-axis");
      }
      if(CurrentY==null) {
        throw new DocumentParseException("Axis Manager", "there is no default y-axis");
      }
    }

    /// <summary>
    /// Save out the axes to the given xml file.
    /// </summary>
    /// <param name="xmlDoc"></param>
    public void Save(XmlTextWriter xmlDoc) {
      // Primary axes are written before secondary ones, so a reload adds them back in that order.
      Save(m_PrimaryAxes.GetEnumerator(), xmlDoc);
      Save(m_SecondaryAxes.GetEnumerator(), xmlDoc);
    }

    private void Save(AxisCollection.AxisCollectionEnumerator enumAxis,
          XmlTextWriter xmlDoc) {
      for(; enumAxis.MoveNext();) {
        xmlDoc.WriteStartElement("axis");
        // The type attribute is written before the marker and axis content; each axis becomes one
        // axis element carrying optional default-x/default-y markers, in the shape the XML
        // constructor reads back.
        xmlDoc.WriteAttributeString("type", enumAxis.Current.AxisType.ToString());
        if(enumAxis.Current==CurrentX) {
          xmlDoc.WriteStartElement("default-x");
          xmlDoc.WriteEndElement();
        }
        if(enumAxis.Current==CurrentY) {
          xmlDoc.WriteStartElement("default-y");
          xmlDoc.WriteEndElement();
        }

        enumAxis.Current.Save(xmlDoc);
        xmlDoc.WriteEndElement();
      }
    }

    /// <summary>
    /// Add a new axis to the axis manager. Adds the axis as a UI Object due to
    /// the fact that axes are drawn on the UI drawing surface.
    /// </summary>
    /// <param name="NewAxis">Axis to add to the manager.</param>
    public void AddAxis(Axis NewAxis) {
      switch(NewAxis.AxisType) {
      case Axis.EAxis.Horizontal: m_PrimaryAxes.Add(NewAxis); break;
      case Axis.EAxis.Radial: m_PrimaryAxes.Add(NewAxis); break;
      case Axis.EAxis.Vertical: m_SecondaryAxes.Add(NewAxis); break;
      default: m_PrimaryAxes.Add(NewAxis); break;
      }
      m_UIObjectManager.AddObject(m_DefaultBehaviour, m_DefaultStyle, NewAxis);
    }

    public void RemoveAxis(Axis ToRemove) {
      // Anything not in the primary collection is assumed to be secondary.
      if(m_PrimaryAxes.Contains(ToRemove)) m_PrimaryAxes.Remove(ToRemove);
      else m_SecondaryAxes.Remove(ToRemove);
      m_UIObjectManager.RemoveObject(ToRemove);
      // The current X or Y is cleared when its axis goes, so ImageToCurrentAxis needs a new
      // current axis before it can be used again.
      if(ToRemove==m_CurrentX) m_CurrentX =null;
      if(ToRemove==m_CurrentY) m_CurrentY =null;
    }

    public void RemoveAll() {
      // The UI objects are removed while the collections still hold the axes, which is why both
      // clears come afterwards.
      for(AxisCollection.AxisCollectionEnumerator iterator =m_PrimaryAxes.GetEnumerator();
        iterator.MoveNext();) {
        m_UIObjectManager.RemoveObject(iterator.Current);
      };
      for(AxisCollection.AxisCollectionEnumerator iterator =m_SecondaryAxes.GetEnumerator();
        iterator.MoveNext();) {
        m_UIObjectManager.RemoveObject(iterator.Current);
      };
      m_PrimaryAxes.Clear();
      m_SecondaryAxes.Clear();
      m_CurrentX =m_CurrentY =null;
    }

    /// <summary>
    /// Accessor for the current X-axis.
    /// </summary>
    public Axis CurrentX {
      get {
        return m_CurrentX;
      }

      set {
        m_CurrentX =value;
      }
    }

    /// <summary>
    /// Accessor for the current Y-axis.
    /// </summary>
    public Axis CurrentY {
      get {
        return m_CurrentY;
      }

      set {
        m_CurrentY =value;
      }
    }

    public AxisCollection PrimaryAxes {
      get {
        return m_PrimaryAxes;
      }
    }

    public AxisCollection SecondaryAxes {
      get {
        return m_SecondaryAxes;
      }
    }

    public PointF ImageToCurrentAxis(PointF ptImage) {
      // Each coordinate is projected by one current axis given the other as reference, so both
      // CurrentX and CurrentY must be set; a null one makes the call throw.
      float fX =CurrentX.ProjectImageValue(CurrentY, ptImage);
      float fY =CurrentY.ProjectImageValue(CurrentX, ptImage);
      return new PointF(fX, fY);
    }

    public Axis FindAxisById(int nId) {
      // Primary axes are searched before secondary ones and the first id match is returned; null
      // means no axis has that id.
      for(AxisCollection.AxisCollectionEnumerator iterator =m_PrimaryAxes.GetEnumerator();
        iterator.MoveNext();) {
        if(iterator.Current.Id==nId) return iterator.Current;
      }
      for(AxisCollection.AxisCollectionEnumerator iterator =m_SecondaryAxes.GetEnumerator();
        iterator.MoveNext();) {
        if(iterator.Current.Id==nId) return iterator.Current;
      }
      return null;
    }
  }
}
