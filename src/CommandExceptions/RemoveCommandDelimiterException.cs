/*
 * Wraps a given string value as a serializable setting named "removeCommandDelimiter".
 */
namespace CommandExceptions
{
  using System;
  using si;

  [Serializable]
  internal class RemoveCommandDelimiterException : StringSetting
  {
    public RemoveCommandDelimiterException(string value)
      : base("removeCommandDelimiter", value)
    {
    }
  }
}
