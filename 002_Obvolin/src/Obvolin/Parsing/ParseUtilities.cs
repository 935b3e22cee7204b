using System;
using System.Globalization;
using Obvolin.Exceptions;

namespace Obvolin.Parsing
{
  /// <summary>
  /// This utility class exists to contain all the quick functions that I was writing multiple
  /// times throughout the code. For example, I was writing Parse float calls and catching the
  /// exception everywhere, so I now have a ParseFloat() function in here and use that instead.
  /// </summary>
  public class ParseUtilities
  {
    /// <summary>
    /// Safely parses a single float and wraps any possible exception with useful information
    /// to be passed up by the calling functions until it hits the List window or the Message box.
    /// With the new list-view warning system, this shouldn't be called often... but it's still used
    /// when parsing floats from files.
    /// </summary>
    /// <param name="strValue">float (in string form) to be parsed</param>
    /// <param name="strDescription">description of the value being parsed to be used in the error message</param>
    /// <exception cref="DocumentParseException">thrown if there's a parsing error</exception>
    /// <returns>parsed float value</returns>
    public static float ParseFloat(string strValue, string strDescription)
    {
      // FormatException and OverflowException (out-of-range text) are wrapped. ArgumentNullException
      // for null passes out unchanged.
      try
      {
        // InvariantCulture makes "." the decimal separator whatever the user's locale, so a file
        // reads the same on every machine.
        return float.Parse(strValue, CultureInfo.InvariantCulture);
      }
      catch(Exception fe) when (fe is FormatException || fe is OverflowException)
      {
        // With the description "X origin" and the text "abc", the message reads "X origin
        // value='abc'".
        string strExceptionMessage = string.Format("{0} value='{1}'", strDescription, strValue);

        throw new DocumentParseException(strExceptionMessage, fe);
      }
    }

    /// <summary>
    /// Safely parses a single integer and wraps any possible exception with useful information
    /// to be passed up by the calling functions until it hits the List window or the Message box.
    /// With the new list-view warning system, this shouldn't be called often... but it's still used
    /// when parsing integers from files.
    /// </summary>
    /// <param name="strValue">integer (in string form) to be parsed</param>
    /// <param name="strDescription">description of the value being parsed to be used in the error message</param>
    /// <exception cref="DocumentParseException">thrown if there's a parsing error</exception>
    /// <returns>parsed integer value</returns>
    public static int ParseInt(string strValue, string strDescription)
    {
      // As in ParseFloat, FormatException and OverflowException are wrapped, so "99999999999" is
      // reported as a DocumentParseException.
      try
      {
        // No culture is passed, so the current culture's rules apply here, unlike in ParseFloat.
        return int.Parse(strValue);
      }
      catch (Exception fe) when (fe is FormatException || fe is OverflowException)
      {
        string strExceptionMessage = string.Format("{0} value='{1}'", strDescription, strValue);

        throw new DocumentParseException(strExceptionMessage, fe);
      }
    }
  }
}
