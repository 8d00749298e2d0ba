<?xml version="1.0" encoding="utf-8"?>
<!-- Feuille de style du rapport général (log\Rapport.xml) : une section par rapport. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/RAPPORT">
    <html>
      <head><title>Rapport général</title></head>
      <body>
        <h1>Rapport général</h1>
        <xsl:for-each select="LOG">
          <h2><xsl:value-of select="NOM" /></h2>
          <pre><xsl:value-of select="CONT" /></pre>
          <xsl:for-each select="FICERR">
            <p><a href="{.}"><xsl:value-of select="@name" /></a></p>
          </xsl:for-each>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
