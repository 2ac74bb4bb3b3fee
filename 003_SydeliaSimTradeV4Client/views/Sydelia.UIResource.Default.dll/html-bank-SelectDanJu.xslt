<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><th></th><th>单据</th><th>单据编号</th><th>状态</th></tr>
<xsl:for-each select="Root/danju">
<tr><td><input type="checkbox" name="danju" value="{@id}"><xsl:if test="IsSelect=1"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if></input></td>
<td><xsl:value-of select="danjuName"/></td><td><xsl:value-of select="danjuNo"/></td>
<td><xsl:if test="M0011=0">已发送</xsl:if></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
