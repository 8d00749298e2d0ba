namespace commun
{
    /// <summary>
    /// classe définissant diverses variables qui peuvent être utilisées dans de multiples classes
    /// </summary>
    public class OUniGlob
    {
        /// <summary>
        /// Writing ends lines with a bare carriage return while reading splits on line feed, so the
        /// two are not symmetric.
        /// </summary>
        public static string sEOLWrite = "\r";
        public static string sEOLRead = "\n";
    }
}
