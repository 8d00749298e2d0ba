/*
 * Exception type that OLog and OAnoSej throw to wrap lower-level failures with a French message.
 * Its constructors forward the message and inner exception to the Exception base.
 */
using System;
using System.Runtime.CompilerServices;

namespace commun {
    public class OException : Exception {
        #region Constructeur
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OException()
            : base() {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OException(string message)
            : base(message) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OException(string message, Exception inner)
            : base(message, inner) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OException(string message, Exception inner, string Context)
            : base(message, inner) {
        }

        #endregion
    }
}
