<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<xsl:variable name="flags" select="NewDataSet/M01/M0108"/>
<xsl:variable name="stage" select="NewDataSet/M01/M0109"/>
<div>业务 <xsl:value-of select="concat(NewDataSet/M01/M0102, ' ', NewDataSet/M01/M0104)"/>，当前阶段 <xsl:value-of select="$stage"/>，最近记录 <xsl:value-of select="NewDataSet/R01/R0110"/></div>
<table>
<tr><th>步骤</th><th>名称</th><th>完成</th></tr>
<xsl:for-each select="NewDataSet/A15">
<tr><td><xsl:value-of select="A1505"/></td><td><xsl:value-of select="A1504"/><xsl:if test="A1505 = $stage">（当前）</xsl:if></td>
<td><xsl:choose><xsl:when test="substring($flags, A1505, 1) = 'Y'">已完成</xsl:when><xsl:otherwise>未完成</xsl:otherwise></xsl:choose></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
