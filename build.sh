#!/usr/bin/env bash
# Installe ce qui manque (mono-complete, xvfb, gcc), construit tout dans out/ : projets .NET,
# DLL natives de stubs/ (gcc), puis la signature sys/agraf-ssr.sig des fichiers installés.
set -e
cd "$(dirname "$0")"
manque=""
command -v mono >/dev/null 2>&1 || manque="$manque mono-complete"
command -v Xvfb >/dev/null 2>&1 || manque="$manque xvfb"
command -v gcc  >/dev/null 2>&1 || manque="$manque gcc"
if [ -n "$manque" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $manque >/dev/null
fi
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
make -s -C stubs OUT=../out
if [ -f out/AGRAF-SSR.exe ]; then
  # Même liste et même ordre que OFrmPp.CalculVersionAGRAF, même algorithme (ControlIntegrite.dll).
  (cd out && csharp -r:ControlIntegrite.dll -e '
    string[] t = { "AGRAF-SSR.exe", "ANO1.dll", "tables/caracrrf.tab", "tables/codegeog.tab", "QuateviaBDLib.dll",
      "atihutils.dll", "atihzip.dll", "QuateviaZipLib64.dll", "QuateviaZipLib.dll", "tables/ccamcssr.tab",
      "tables/tabragme.tab", "tables/tarbregn.tab", "ControlIntegrite.dll", "tables/diag10sr.tab", "genrha.dll",
      "GestionArchivePOP.dll", "Quatevia.Commun.ParametrageRepertoire.dll", "Quatevia.ePOP3.dll",
      "Quatevia.ePOP3.Interface.Client.dll", "Quatevia.Network.dll", "Quatevia.Tools.dll",
      "Quatevia.Windows.Forms.dll", "leclcssr.dll", "libCtlRHS.dll", "magiclib.dll", "crcmagic.dll", "nosem.dll",
      "sortsol.dll", "trific.dll", "verifCRC.dll", "ZipLib64.dll", "CtrlCompSSR.dll", "LinqBridge.dll",
      "sys/ref/hosp_fact.sch", "sys/ref/hosp_pmsi.sch", "sys/ref/srhab.sch" };
    System.IO.File.WriteAllText("sys/agraf-ssr.sig", "<agraf-ssr signature=\"" + UtilPOP.ControlIntegrite.CalculVersion(t) + "\" />\r\n");')
fi
