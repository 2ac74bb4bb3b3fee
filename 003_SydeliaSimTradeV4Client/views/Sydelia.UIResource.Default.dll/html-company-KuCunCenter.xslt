<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="PageNo" select="1"/>
<xsl:template match="/">
<table>
<tr><th>商品编号</th><th>数量</th><th>来源</th></tr>
<xsl:for-each select="NewDataSet/A11[position() &gt; ($PageNo - 1) * 10 and position() &lt;= $PageNo * 10]">
<tr><td><a href="#" onclick="window.external.ShowGoods('{A1102}')"><xsl:value-of select="A1102"/></a></td><td><xsl:value-of select="A1104"/></td><td><xsl:value-of select="A1109"/></td></tr>
</xsl:for-each>
</table>
第<xsl:value-of select="$PageNo"/>页，共<xsl:value-of select="ceiling(count(NewDataSet/A11) div 10)"/>页
</xsl:template>
</xsl:stylesheet>
