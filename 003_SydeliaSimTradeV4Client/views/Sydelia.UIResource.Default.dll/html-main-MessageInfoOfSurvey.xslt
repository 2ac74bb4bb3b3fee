<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/C02">
<h3><xsl:value-of select="C0212"/></h3>
<p>发信人：<xsl:value-of select="C0209"/>　时间：<xsl:value-of select="sC0210"/></p>
<pre><xsl:value-of select="C0213"/></pre>
<xsl:choose>
<xsl:when test="sC0222=0"><a href="#" onclick="window.external.StartSurvey('{C0203}')">参加调查</a></xsl:when>
<xsl:otherwise>您已完成此调查。</xsl:otherwise>
</xsl:choose>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
