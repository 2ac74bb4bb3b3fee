<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="CountryName"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/A04">
<div><img src="{A0415}"/><xsl:value-of select="A0415"/></div>
<table>
<tr><td>CountryName </td><td><xsl:value-of select="$CountryName"/><xsl:text> </xsl:text></td></tr>
<xsl:for-each select="*[name() != 'A0415']">
<tr><td><xsl:value-of select="name()"/><xsl:text> </xsl:text></td><td><xsl:value-of select="."/><xsl:text> </xsl:text></td></tr>
</xsl:for-each>
</table>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
