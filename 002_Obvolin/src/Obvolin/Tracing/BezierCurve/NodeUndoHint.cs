/*
 * Carries a series segment, an integer position and a data point, set once in the constructor and
 * exposed through read-only properties.
 */
namespace Obvolin.Tracing.BezierCurve
{
    public class NodeUndoHint
    {
        private SeriesSegment m_Segment;
        private int m_nPosition;
        private DataPoint m_Node;

        public NodeUndoHint(SeriesSegment Segment, int nPosition, DataPoint Node)
        {
            m_Segment = Segment;
            m_nPosition = nPosition;
            m_Node = Node;
        }

        public SeriesSegment Segment
        {
            get { return m_Segment; }
        }

        public int Position
        {
            get { return m_nPosition; }
        }

        public DataPoint Node
        {
            get { return m_Node; }
        }
    }
}
