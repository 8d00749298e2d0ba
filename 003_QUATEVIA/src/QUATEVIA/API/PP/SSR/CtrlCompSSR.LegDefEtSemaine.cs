/*
 * Writes a semicolon-separated file of errors grouped by stay and sequence, and compares a
 * year-and-week pair with the week of an entry date. WriteLegDef_File reads the shared _INFOS_ERR
 * list along with _finess, _period and _year, and overwrites _legDef_file with one line per group.
 * ComparerAnneeSemaineEntAvecSemaineRHS relies on commun.AppelDllExternes.CalculNumSem to turn the
 * date into one combined year-and-week number.
 */
namespace QUATEVIA.API.PP.SSR
{
  public partial class CtrlCompSSR
  {
    private void WriteLegDef_File()
    {
      // The false argument overwrites any existing file instead of appending, and the finally
      // block closes the writer even if writing fails.
      System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(_legDef_file, false, System.Text.Encoding.Default);
      try
      {
        try
        {
          // Errors that share a stay number, RHS sequence and RHA sequence form one group, and
          // each group becomes one output line.
          var query1 = System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(System.Linq.Enumerable.GroupBy(_INFOS_ERR, (global::CtrlCompSSR.COMMUN.ErreurSSR err) => new
          {
            err.sNumSej,
            err.iNumSeqRHS,
            err.sNumSeqRHA
          }), err => err));
          var query = System.Linq.Enumerable.OrderBy(query1, err => err.Key.sNumSej);
          // Groups are sorted by stay number, then by RHS sequence.
          foreach (var group in System.Linq.Enumerable.ThenBy(query, err => err.Key.iNumSeqRHS))
          {
            // For example, period 3 gives "03", RHS sequence 5 gives "005" and RHA "12" is
            // right-aligned to seven characters. The last field is the group's error count.
            streamWriter.Write("{0};{1};{2};{3};{4};{5}", new object[] {_finess, _period.ToString().PadLeft(2, System.Convert.ToChar("0")), _year, group.Key.sNumSeqRHA.PadLeft(7, System.Convert.ToChar(" ")), group.Key.iNumSeqRHS.ToString("000"), System.Linq.Enumerable.Count<global::CtrlCompSSR.COMMUN.ErreurSSR>(group)});
            // The error codes follow in code order, each after a semicolon, so the number of
            // fields varies from line to line.
            foreach (global::CtrlCompSSR.COMMUN.ErreurSSR err in System.Linq.Enumerable.OrderBy<global::CtrlCompSSR.COMMUN.ErreurSSR, string>(group, delegate(global::CtrlCompSSR.COMMUN.ErreurSSR e)
            {
              return e.sCode_Err;
            }))
            {
              streamWriter.Write(";{0}", err.sCode_Err);
            }
            streamWriter.WriteLine();
          }
        }
        catch (System.Exception ex1)
        {
          // The caught exception is kept as inner exception, wrapped under a file-specific
          // message.
          throw new System.Exception("GENERATION FICHIER DEFINITIF LEG" + System.Environment.NewLine + ex1.Message, ex1);
        }
      }
      finally
      {
        if (streamWriter != null)
        {
          streamWriter.Close();
        }
      }
    }
    
    private int ComparerAnneeSemaineEntAvecSemaineRHS(string DateEntree, int NumSem, string AnneeSem)
    {
      int iResultat = 0;
      try
      {
        {
          int sem = commun.AppelDllExternes.CalculNumSem(DateEntree);
          // Digits 0-3 are read as the year and digits 4-5 as the week, so 202407 gives year 2024,
          // week 7. A result shorter than six digits makes Substring throw.
          int SemEnt = System.Convert.ToInt32(sem.ToString().Substring(4, 2));
          int AnneeEnt = System.Convert.ToInt32(sem.ToString().Substring(0, 4));
          // The year is compared before the week. The result is 1 when the given year-week is
          // later than the entry week, -1 when earlier and 0 when equal.
          if ((System.Convert.ToInt32(AnneeSem) > AnneeEnt))
          {
            iResultat = 1;
          }
          else
          {
            if ((System.Convert.ToInt32(AnneeSem) < AnneeEnt))
            {
              iResultat = -1;
            }
            else
            {
              if ((System.Convert.ToInt32(AnneeSem) == AnneeEnt))
              {
                if ((NumSem > SemEnt))
                {
                  iResultat = 1;
                }
                else
                {
                  if ((NumSem < SemEnt))
                  {
                    iResultat = -1;
                  }
                  else
                  {
                    if ((NumSem == SemEnt))
                    {
                      iResultat = 0;
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
      return iResultat;
    }
  }
}
