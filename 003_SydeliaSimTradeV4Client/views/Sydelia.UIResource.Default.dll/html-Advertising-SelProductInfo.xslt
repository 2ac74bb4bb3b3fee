<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="imgpath"/>
<xsl:template match="/">
<table>
<xsl:for-each select="NewDataSet/B04">
<tr><td><img src="{$imgpath}/{B0401}S.jpg"/></td><td><xsl:value-of select="B0401"/></td><td><xsl:value-of select="B0407"/></td><td><xsl:value-of select="B0406"/></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
