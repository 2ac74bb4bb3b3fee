<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/M01">
<table>
<tr><td>业务编号</td><td><xsl:value-of select="M0102"/></td></tr>
<tr><td>对方</td><td><xsl:value-of select="concat(M0103, ' ', M0104)"/></td></tr>
<tr><td>进出口</td><td><xsl:if test="M0107=1">进口</xsl:if><xsl:if test="M0107=2">出口</xsl:if></td></tr>
<tr><td>阶段</td><td><xsl:value-of select="concat(M0109, ' ', A1504)"/></td></tr>
<tr><td>建立日期</td><td><xsl:value-of select="M0111"/></td></tr>
<tr><td>业务说明</td><td><xsl:value-of select="M0113"/></td></tr>
</table>
</xsl:for-each>
<table>
<tr><th>单据编号</th><th>单据</th><th>日期</th><th>状态</th></tr>
<xsl:for-each select="NewDataSet/M00">
<tr><td><xsl:value-of select="M0004"/></td><td><xsl:value-of select="A1403"/></td><td><xsl:value-of select="M0008"/></td>
<td><xsl:if test="M0011=0">已发送</xsl:if><xsl:if test="M0011=1">可修改</xsl:if></td></tr>
</xsl:for-each>
</table>
<a href="#" onclick="window.external.ChangePage('4')">单据管理</a>
</xsl:template>
</xsl:stylesheet>
