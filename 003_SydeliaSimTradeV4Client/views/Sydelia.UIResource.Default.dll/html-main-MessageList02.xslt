<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<xsl:for-each select="NewDataSet/C02">
<tr><td><xsl:value-of select="C0202"/></td>
<td><a href="#" onclick="window.external.ReadMessageInfo('{C0202}')"><xsl:value-of select="C0212"/></a></td>
<td><xsl:value-of select="C0209"/></td><td><xsl:value-of select="M0110"/></td><td><xsl:value-of select="sC0210"/></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
