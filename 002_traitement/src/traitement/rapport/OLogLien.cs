using System;
using System.Runtime.CompilerServices;
namespace traitement.rapport
{
  /// <summary>
  /// Plain holder for one sub-entry's label and log text; it implements no IDisposable, so nothing
  /// calls Dispose automatically.
  /// </summary>
  public class OLogLien
  {
    public string sLib = String.Empty;
    public string sLog = String.Empty;
    #region constructor
    /// <summary>
    /// Construction de OLogLien
    /// </summary>
    /// <param name="sLibLink"></param>
    /// <param name="sLogLink"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public OLogLien(string sLibLink, string sLogLink)
    {
      sLib = sLibLink;
      sLog = sLogLink;
    }
    #endregion
    #region Dispose
    /// <summary>
    /// Destruction de OLogLien
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // After this both fields are null, not empty, so readers must check for null.
      sLib = null;
      sLog = null;
    }
    #endregion
  }
}
