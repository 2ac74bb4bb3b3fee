<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="PageNo" select="1"/>
<xsl:template match="/">
<table>
<tr><th>业务编号</th><th>对方编号</th><th>对方名称</th><th>进出口</th><th>阶段</th><th>建立日期</th></tr>
<xsl:for-each select="NewDataSet/M01[position() &gt; ($PageNo - 1) * 10 and position() &lt;= $PageNo * 10]">
<tr><td><xsl:value-of select="M0102"/></td><td><xsl:value-of select="M0103"/></td><td><xsl:value-of select="M0104"/></td>
<td><xsl:if test="M0107=1">进口</xsl:if><xsl:if test="M0107=2">出口</xsl:if></td><td><xsl:value-of select="A1504"/></td><td><xsl:value-of select="substring(M0111,1,10)"/></td>
<td><a href="#" onclick="window.external.btnSelect_Click('{M0101}','{M0102}')">选择</a></td></tr>
</xsl:for-each>
</table>
第<xsl:value-of select="$PageNo"/>页，共<xsl:value-of select="ceiling(count(NewDataSet/M01) div 10)"/>页
</xsl:template>
</xsl:stylesheet>
