/*
 * Forwards a file name to the native trific routine (cdecl) and returns its status plus two 64-bit
 * out values.
 */
using System;
using System.Runtime.InteropServices;

public class CTrier 
{
	[DllImport("trific.dll" , CallingConvention=CallingConvention.Cdecl)] 
	static extern Int32 trific( string sNomFicSSP , out UInt64 dNbLigTT ,out UInt64 dNbLigFilt) ;

    public Int32 LanceTri(string sNomFicSSP,out UInt64 dNbLigTT, out UInt64 dNbLigFilt)
	{
        return trific(sNomFicSSP, out dNbLigTT, out dNbLigFilt);
	}
}
