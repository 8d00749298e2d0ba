/*
 * Error records keyed by stay number, RHA and RHS sequence numbers and error code, plus a per-line
 * error count; Liste tests membership by comparing those four fields instead of by reference.
 */
using System;
using System.Collections.Generic;

namespace CtrlCompSSR.COMMUN
{
    public class ErreurSSR
    {
        public string sNumSej;
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sCode_Err;

        /// <summary>
        /// Compares the four fields by value with string and int equality, so two separately
        /// created errors with identical fields match.
        /// </summary>
        public static bool Equals(ErreurSSR A, ErreurSSR B)
        {
            if ((A.sNumSej == B.sNumSej) && (A.iNumSeqRHS == B.iNumSeqRHS) &&
                (A.sNumSeqRHA == B.sNumSeqRHA) && (A.sCode_Err == B.sCode_Err))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Nombre d'erreurs d'une ligne RHA (n° RHA et n° de RHS), pour sa réécriture.
    /// </summary>
    public class CodeErreurRHA
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sIndicateur;
        public int iNbErreur;
    }

    public class Liste : List<ErreurSSR>
    {
        /// <summary>
        /// Hides List.Contains rather than overriding it, so a call made through a
        /// List&lt;ErreurSSR&gt; reference falls back to reference equality.
        /// </summary>
        public bool Contains(ErreurSSR A)
        {
            foreach (ErreurSSR e in this)
                if (ErreurSSR.Equals(A, e))
                    return true;
            return false;
        }
    }

}
