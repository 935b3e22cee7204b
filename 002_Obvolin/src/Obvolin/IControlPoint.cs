/*
 * Gets and sets the trailing and following points for a given data point, holds one change
 * listener, reports its ControlPointBase.EType and writes itself to XML.
 */
using System.Drawing;
using System.Xml;

namespace Obvolin
{
	public interface IControlPoint
	{
		PointF GetTrailingPoint (PointF ptData);
		PointF GetFollowingPoint (PointF ptFollowing);
		void SetTrailingPoint (PointF ptData, PointF ptTrailing);
		void SetFollowingPoint (PointF ptData, PointF ptFollowing);
		void SetNotify (IChangeNotify Notify);
		IChangeNotify GetNotify ();
		ControlPointBase.EType GetControlPointType ();
		void Save(XmlTextWriter xmlDoc);
	}
}
