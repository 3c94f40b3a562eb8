/*
 * Holds a call's result code and messages, built only through OK, Error or the exception
 * constructor, since the full constructor is private.
 */
using System;

namespace SoldeVex.Utilities
{
  /// <summary>
  /// Result of a call: OK, or an error with its messages.
  /// </summary>
  public class ReturnCode
  {
    public enum retCodes { OK, Error }

    private ReturnCode(retCodes code, params string[] messages)
    {
      Code = code;
      Messages = messages;
    }

    public ReturnCode(Exception exception)
      : this(retCodes.Error, exception.Message)
    {
    }

    /// <summary>
    /// Each read builds a new instance, and its Messages is an empty array, not null.
    /// </summary>
    public static ReturnCode OK { get { return new ReturnCode(retCodes.OK); } }

    public static ReturnCode Error(string message)
    {
      return new ReturnCode(retCodes.Error, message);
    }

    public retCodes Code { get; private set; }
    public string[] Messages { get; private set; }
  }
}
