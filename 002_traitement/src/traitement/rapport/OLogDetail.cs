/*
 * Keeps a label and log text together with a list of OLogLien entries, and Dispose clears its own
 * strings and then those of every entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace traitement.rapport
{
  /// <summary>
  /// Derives from List&lt;OLogLien&gt;, so entries are added and enumerated on the instance itself;
  /// Dispose must be called explicitly.
  /// </summary>
  public class OLogDetail : List<OLogLien>
  {
    public string sLib = String.Empty;
    public string sLog = String.Empty;
    #region constructor
    /// <summary>
    /// Construction de OLogDetail
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public OLogDetail()
    {
      sLib = String.Empty;
      sLog = String.Empty;
    }
    /// <summary>
    /// Construction de OLogDetail
    /// </summary>
    /// <param name="sLibSommaire"></param>
    /// <param name="sLogContent"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public OLogDetail(string sLibSommaire, string sLogContent)
    {
      // Arguments are stored as given, so a null argument leaves the field null rather than empty.
      sLib = sLibSommaire;
      sLog = sLogContent;
    }
    #endregion
    #region Dispose
    /// <summary>
    /// Destruction de OLogDetail
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      sLib = null;
      sLog = null;
      // Entries stay in the list, so Count is unchanged after Dispose.
      foreach (OLogLien itempattern in this)
      {
        itempattern.Dispose();
      }//EndForeach
    }
    #endregion
  }
}
