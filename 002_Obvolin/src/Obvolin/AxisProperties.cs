/*
 * Holds an axis's label, colour, min and max values, and scale type. It checks that a logarithmic
 * scale is chosen only when both limits are above zero, and it raises LabelChanged whenever Label
 * is set. The copying constructor gives edit dialogs and undo actions an independent copy of the
 * settings.
 */
namespace Obvolin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using MeldeNex.Form.EditControls;

	public class AxisProperties
	{

		public enum EScale
		{
			Linear	=	0,
			Log10,
			LogE
		}

		public AxisProperties()
		{
			m_Colour	=	Color.Red;
			m_Scale		=	EScale.Linear;
			// The default range of 0.0 to 1.0 fails the log check, so setting Scale to Log10 or
			// LogE on a new instance throws until MinValue is raised above zero.
			m_tdMinValue=	new TextDouble("0.0", 0.0);
			m_tdMaxValue=	new TextDouble("1.0", 1.0);
			m_strLabel	=	"New axis";
		}

		public AxisProperties(AxisProperties	src)
		{
			// This constructor performs a deep copy of the axis properties from src
			m_Colour	=	src.m_Colour;
			m_Scale		=	src.m_Scale;

			// New TextDouble instances are created so the copy does not share the min and max
			// objects with src; LabelChanged subscribers are not carried over.
			m_tdMinValue=	new TextDouble(src.m_tdMinValue);
			m_tdMaxValue=	new TextDouble(src.m_tdMaxValue);

			m_strLabel	=	src.m_strLabel;
		}

		#region Properties

		public string Label
		{
			get
			{
				return m_strLabel;
			}
			set
			{
				// The event fires on every assignment, even when the label has not changed.
				m_strLabel=value;
				NotifyLabelChanged();
			}
		}

		public TextDouble MinValue
		{
			get
			{
				return m_tdMinValue;
			}
			set
			{
				// The log range check lives only in the Scale setter, so replacing MinValue or
				// MaxValue here does not re-check an axis that already uses a log scale.
				m_tdMinValue=value;
			}
		}

		public TextDouble MaxValue
		{
			get
			{
				return m_tdMaxValue;
			}
			set
			{
				m_tdMaxValue=value;
			}
		}

		/// <summary>
		/// Accepted text formats for axis limits include float notation, a decimal point, a leading
		/// sign and surrounding whitespace.
		/// </summary>
		public static TextDouble.NumberStyles	AxisNumberStyle
		{
			get{return	TextDouble.NumberStyles.Float	|
				TextDouble.NumberStyles.AllowDecimalPoint		|
				TextDouble.NumberStyles.AllowLeadingSign		|
				TextDouble.NumberStyles.AllowLeadingWhite		|
				TextDouble.NumberStyles.AllowTrailingWhite;}
		}

		public Color Color
		{
			get
			{
				return m_Colour;
			}
			set
			{
				m_Colour=value;
			}
		}

		public EScale Scale
		{
			get
			{
				return	m_Scale;
			}
			set
			{
				// With min 0.0 and max 1.0, choosing Log10 throws an ArgumentException and m_Scale
				// keeps its old value; with min 1 and max 100 it is accepted. A limit of exactly
				// zero is rejected as well as a negative one.
				if	(value != EScale.Linear)
				{
					// Must check range
					if	(m_tdMinValue.Value <= 0.0 || m_tdMaxValue.Value <= 0.0)
					{
						throw new System.ArgumentException("Log scale not permitted for negative axis ranges", "Scale");
					}
				}
				m_Scale	=	value;
			}
		}

		public string ScaleDescription
		{
			// Returns the enum member name, for example "LogE".
			get {return m_Scale.ToString();}
		}
		#endregion
		#region Member Variables

		private string			m_strLabel;
		private TextDouble		m_tdMinValue;
		private TextDouble		m_tdMaxValue;
		private EScale			m_Scale;
		private Color			m_Colour;
		#endregion
		#region Event Sinks
		public event LabelChangedDelegate LabelChanged;
		#endregion
		#region Delegates
		public delegate void	LabelChangedDelegate(AxisProperties sender);
		#endregion
		#region Private Methods
		private	void	NotifyLabelChanged()
		{
			// The null check handles the case where nobody has subscribed.
			if	(LabelChanged != null)
			{
				LabelChanged(this);
			}
		}
		#endregion
	}
}
