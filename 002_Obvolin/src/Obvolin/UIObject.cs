/*
 * Bundles an object with the behaviour and visual style given for it at construction. All three
 * are only read afterwards through the properties.
 */
using System;

namespace Obvolin
{
	public class UIObject
	{
		private IBehaviour	m_Behaviour;
		private IVisualStyle m_VisualStyle;
		private object m_oObject;

		public UIObject(IBehaviour UIBehaviour, IVisualStyle Style, object oObject)
		{
			m_Behaviour = UIBehaviour;
			m_VisualStyle = Style;
			m_oObject = oObject;
		}

		public IBehaviour Behaviour
		{
			get
			{
				return m_Behaviour;
			}
		}
		public IVisualStyle VisualStyle
		{
			get
			{
				return m_VisualStyle;
			}
		}
		public object Object
		{
			get
			{
				return m_oObject;
			}
		}
	}
}
