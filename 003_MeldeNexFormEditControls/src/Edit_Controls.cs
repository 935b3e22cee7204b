using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;

namespace MeldeNex.Form.EditControls
{
  /// <summary>
  /// Text box that validates double value as user types in
  /// </summary>
  [DesignerCategory("Code")]
  public class DoubleBox : TextBox
  {
    private TextDouble.NumberStyles m_Style;
    private CancelEventHandler Customized_Validating;

    /// <summary>
    /// number style
    /// </summary>
    [Description("Customize the validation number style.")]
    [Category("Appearance")]
    [DefaultValue(TextDouble.NumberStyles.Number | TextDouble.NumberStyles.AllowExponent | TextDouble.NumberStyles.AllowConstants | TextDouble.NumberStyles.AllowDecimalPoint)]
    public TextDouble.NumberStyles Style
    {
      get { return m_Style; }
      set { m_Style = value; }
    }

    /// <summary>
    /// constructor, attach a validating event handler
    /// </summary>
    public DoubleBox() 
      : base()
    {
      // Keep this value equal to the DefaultValue attribute on Style. The designer then treats the
      // default as unchanged and does not write it to the form code.
      m_Style = TextDouble.NumberStyles.Number | TextDouble.NumberStyles.AllowExponent | TextDouble.NumberStyles.AllowConstants | TextDouble.NumberStyles.AllowDecimalPoint;
      base.Validating += new CancelEventHandler(DoubleBox_Validating);
    }

    /// <summary>
    /// default text validating method, it could be cancelled by customized method
    /// </summary>
    private void DoubleBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // A custom handler runs first. If it sets Cancel, the built-in number check is skipped. If
      // it does not, the result of the built-in check replaces whatever Cancel it left.
      if( Customized_Validating != null )
      {
        Customized_Validating( sender, e );
        if( e.Cancel )
          return;
      }
      
      // Only spaces and tabs are trimmed here. Other whitespace is left for the parse step to
      // accept or reject.
      string strValue = Text.Trim( " \t".ToCharArray());

      // Cancelling keeps focus in the box until the trimmed text parses under the current Style.
      e.Cancel = !TextDouble.CanParse( strValue, m_Style, CultureInfo.CurrentCulture );
    }

    /// <summary>
    /// customized validating event handler.
    /// </summary>
    /// <remarks>if set e.Cancel, the default validating handler will not be called</remarks>
    public event System.ComponentModel.CancelEventHandler Validating
    {
      // Synchronized accessors lock on this instance while a handler is added or removed.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add{ Customized_Validating += value; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove { Customized_Validating -= value; }
    }

    /// <summary>
    /// the parsed value
    /// </summary>
    public TextDouble Value
    {
      get
      {
        TextDouble txt;
        // Each read parses the text again. Nothing is cached, so the result always reflects the
        // current Text.
        if( TextDouble.TryParse( Text.Trim( " \t".ToCharArray()), m_Style, CultureInfo.CurrentCulture, out txt ) )
          return txt;
        else
        {
          string strErr = string.Format( "'{0}' is not a valid double value", Text );
          // Reading Value while the text is invalid throws. Check IsValid first to avoid the
          // exception.
          throw new System.InvalidCastException( strErr );
        }
      }
      set
      {
        // Only the text is copied across. The double is recomputed from it on the next read.
        Text = value.Text;
      }
    }

    /// <summary>
    /// is the current text valid.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return TextDouble.CanParse( Text.Trim( " \t".ToCharArray()), m_Style, CultureInfo.CurrentCulture );
      }
    }

  }

  /// <summary>
  /// A class holds both string and double value
  /// </summary>
  public class TextDouble
  {
    private double m_dValue;
    private string m_strValue;
    
    /// <summary>
    /// validation double value string style
    /// </summary>
    [FlagsAttribute]
    public enum NumberStyles
    {
      /// <summary>
      /// "-30.1", "(1.2)"
      /// </summary>
      Number             = 1 << 0, 
      
      /// <summary>
      /// "2.3e+10"
      /// </summary>
      AllowExponent      = 1 << 1,       
      
      /// <summary>
      /// "2.88"
      /// </summary>
      AllowDecimalPoint  = 1 << 2, 
      
      /// <summary>
      /// "NaN"
      /// </summary>
      AllowNaN           = 1 << 3, 
      
      /// <summary>
      /// "+Inf"
      /// </summary>
      AllowPInf          = 1 << 4, 
      
      /// <summary>
      /// "-Inf"
      /// </summary>
      AllowNInf          = 1 << 5, 
      
      /// <summary>
      /// "pi", "e", "pi/2", "2pi"
      /// </summary>
      AllowConstants        = 1 << 6, 

      /// <summary>
      /// "+2.3e10" with white space around it, as System.Globalization.NumberStyles.Float
      /// </summary>
      Float              = 1 << 7,

      /// <summary>
      /// "+2", "-2"
      /// </summary>
      AllowLeadingSign   = 1 << 8,

      /// <summary>
      /// " 2"
      /// </summary>
      AllowLeadingWhite  = 1 << 9,

      /// <summary>
      /// "2 "
      /// </summary>
      AllowTrailingWhite = 1 << 10,
    }
    
    /// <summary>
    /// default constructor, 0
    /// </summary>
    public TextDouble()
    {
      // The default instance holds zero, with text "0" so that text and value agree.
      m_dValue = 0.0;
      m_strValue = "0";
    }
    
    /// <summary>
    /// copy constructor
    /// </summary>
    public TextDouble( TextDouble src )
    {
      // Strings are immutable, so sharing the reference keeps the copy independent.
      m_strValue = src.m_strValue;
      m_dValue = src.m_dValue;
    }
    
    /// <summary>
    /// constructor
    /// </summary>
    public TextDouble( string strValue, double dValue )
    {
      m_strValue = strValue;
      m_dValue = dValue;
    }

    /// <summary>
    /// formatted string in orginal style
    /// </summary>
    /// <returns>formatted string</returns>
    public override string ToString()
    {
      return m_strValue;
    }

    /// <summary>
    /// a static try parse method
    /// </summary>
    public static bool TryParse( string strValue, NumberStyles Style, CultureInfo Culture, out double dValue )
    {
      // Constants are looked up before numeric parsing, as an exact, case-sensitive key match. For
      // example, "pi/2" yields about 1.5708, while "PI" or " pi" is not a constant.
      if( (Style & NumberStyles.AllowConstants) == NumberStyles.AllowConstants && TryParseConstant( strValue, out dValue ))
        return true;
        
      bool bOk = double.TryParse( strValue, Convert( Style ), Culture, out dValue);
      
      if( bOk )
      {
        // Each of these lines keeps success only when its flag is set or the parsed value is not
        // that special value. With AllowNaN unset, a NaN result turns into a failure.
        bOk &= (Style & NumberStyles.AllowNaN) == NumberStyles.AllowNaN || !double.IsNaN( dValue );
        bOk &= (Style & NumberStyles.AllowPInf) == NumberStyles.AllowPInf || !double.IsPositiveInfinity(dValue);
        bOk &= (Style & NumberStyles.AllowNInf) == NumberStyles.AllowNInf || !double.IsNegativeInfinity(dValue);
      }
      
      return bOk;
    }

    /// <summary>
    /// a static try parse method
    /// </summary>
    public static bool TryParse( string strValue, NumberStyles Style, CultureInfo Culture, out TextDouble v )
    {
      double dv;
      // The stored text is strValue exactly as passed in. Value.Text therefore returns the trimmed
      // text, not the raw box contents.
      bool bOk = TryParse( strValue, Style, Culture, out dv );
      // On failure the out value is null, not a zero TextDouble.
      v = bOk ? new TextDouble( strValue, dv ) : null;
      return bOk;
    }

    /// <summary>
    /// is string valid
    /// </summary>
    public static bool CanParse( string strValue, NumberStyles Style, CultureInfo Culture )
    {
      if( (Style & NumberStyles.AllowConstants) == NumberStyles.AllowConstants && IsConstant( strValue ) )
        return true;

      // The same check as TryParse, so that NaN and infinity are refused unless the style allows them
      double dValue;
      return TryParse( strValue, Style, Culture, out dValue);
    }
    
    /// <summary>
    /// description about what the style is allowed
    /// </summary>
    public static string DescribeValid( NumberStyles Style, CultureInfo Culture )
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // These samples are always listed, whatever the style flags.
      sb.Append( "1.2, 1.4e-4");
      if( (Style & NumberStyles.AllowNaN) == NumberStyles.AllowNaN )
      {
        sb.Append(", ");
        sb.Append(Culture.NumberFormat.NaNSymbol);
      }
      if( (Style & NumberStyles.AllowPInf) == NumberStyles.AllowPInf )
      {
        sb.Append(", ");
        sb.Append(Culture.NumberFormat.PositiveInfinitySymbol);
      }
      if( (Style & NumberStyles.AllowNInf) == NumberStyles.AllowNInf )
      {
        sb.Append(", ");
        sb.Append(Culture.NumberFormat.NegativeInfinitySymbol);
      }
      
      if((Style & NumberStyles.AllowConstants) == NumberStyles.AllowConstants)
      {
        Hashtable hc = GetConstants();
        // Hashtable enumeration order is not defined, so the constants may be listed in any order.
        foreach( object obj in hc.Keys )
        {
          sb.Append(", ");
          sb.Append( obj.ToString() );
        }
      }

      return sb.ToString();
    }
    
    /// <summary>
    /// value
    /// </summary>
    public double Value { get{ return m_dValue; } }
    
    /// <summary>
    /// formatted string in orginal style
    /// </summary>
    public string Text { get { return m_strValue; } }
    
    /// <summary>
    /// is a constant, "pi" "e"
    /// </summary>
    public static bool IsConstant( string strValue )
    {
      Hashtable htConstants = GetConstants();
      return htConstants.Contains( strValue );
    }

    private static bool TryParseConstant( string strValue, out double dValue )
    {
      Hashtable htConstants = GetConstants();
      
      if( htConstants.Contains( strValue ))
      {
        dValue = (double)htConstants[ strValue ];
        return true;
      }
      dValue = 0.0;
      return false;
    }
    
    /// <summary>
    /// Only Number, AllowExponent and AllowDecimalPoint map to framework styles. The NaN and
    /// infinity flags are handled after parsing instead. The framework Number style also allows
    /// leading and trailing whitespace, a leading or trailing sign and group separators. So
    /// "1,234.5" parses to 1234.5 under a culture that uses a comma as the group separator.
    /// </summary>
    private static System.Globalization.NumberStyles Convert(NumberStyles s)
    {
      System.Globalization.NumberStyles stls = System.Globalization.NumberStyles.None;
      
      if( (s & NumberStyles.Number) == NumberStyles.Number )
        stls |= System.Globalization.NumberStyles.Number;
      
      if( (s & NumberStyles.AllowExponent) == NumberStyles.AllowExponent )
        stls |= System.Globalization.NumberStyles.AllowExponent;
        
      if( (s & NumberStyles.AllowDecimalPoint) == NumberStyles.AllowDecimalPoint )
        stls |= System.Globalization.NumberStyles.AllowDecimalPoint;

      if( (s & NumberStyles.Float) == NumberStyles.Float )
        stls |= System.Globalization.NumberStyles.Float;

      if( (s & NumberStyles.AllowLeadingSign) == NumberStyles.AllowLeadingSign )
        stls |= System.Globalization.NumberStyles.AllowLeadingSign;

      if( (s & NumberStyles.AllowLeadingWhite) == NumberStyles.AllowLeadingWhite )
        stls |= System.Globalization.NumberStyles.AllowLeadingWhite;

      if( (s & NumberStyles.AllowTrailingWhite) == NumberStyles.AllowTrailingWhite )
        stls |= System.Globalization.NumberStyles.AllowTrailingWhite;
        
      return stls;
    }

    private static Hashtable s_htConstants;
    /// <summary>
    /// The table is built on the first call and then shared by all callers. Keys are strings and
    /// values are boxed doubles, which the cast in TryParseConstant relies on.
    /// </summary>
    private static Hashtable GetConstants()
    {
      if( s_htConstants != null )
        return s_htConstants;

      s_htConstants = new Hashtable();
      
      s_htConstants.Add("pi", Math.PI );
      s_htConstants.Add("e", Math.E );
      // For example, "2pi" is about 6.2832. Each multiple needs its own exact key, so "5pi" is not
      // recognised.
      s_htConstants.Add("2pi", 2*Math.PI);
      s_htConstants.Add("3pi", 3*Math.PI);
      s_htConstants.Add("4pi", 4*Math.PI);

      s_htConstants.Add("pi/2", Math.PI/2);
      s_htConstants.Add("pi/3", Math.PI/3);
      s_htConstants.Add("pi/4", Math.PI/4);

      return s_htConstants;
    }

  }
}
