<?xml version="1.0" encoding="utf-8"?>
<!-- The page at the stream base path: every value of the Information document that the service builds. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/Information">
    <html>
      <head><title>Bon.StreamService</title></head>
      <body>
        <h1>Bon.StreamService</h1>
        <xsl:apply-templates select="Node" />
      </body>
    </html>
  </xsl:template>
  <xsl:template match="Node[Node]">
    <fieldset>
      <legend><xsl:value-of select="@name" /></legend>
      <xsl:apply-templates select="Node" />
    </fieldset>
  </xsl:template>
  <xsl:template match="Node">
    <div>
      <b><xsl:value-of select="@name" /></b>:
      <xsl:choose>
        <xsl:when test="@name = 'StreamUrl'"><a href="{.}"><xsl:value-of select="." /></a></xsl:when>
        <xsl:otherwise><xsl:value-of select="." /></xsl:otherwise>
      </xsl:choose>
    </div>
  </xsl:template>
</xsl:stylesheet>
