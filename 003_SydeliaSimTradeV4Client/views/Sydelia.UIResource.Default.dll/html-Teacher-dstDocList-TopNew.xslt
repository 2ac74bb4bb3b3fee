<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<select id="selYW" onchange="window.external.onselChange(this.value)">
<option value="">请选择业务</option>
<xsl:for-each select="NewDataSet/M01">
<option value="{M0102}"><xsl:value-of select="M0102"/>　<xsl:value-of select="M0110"/>　<xsl:value-of select="M0104"/>（<xsl:if test="M0107=1">进口</xsl:if><xsl:if test="M0107=2">出口</xsl:if>，阶段<xsl:value-of select="M0109"/>）</option>
</xsl:for-each>
</select>
</xsl:template>
</xsl:stylesheet>
