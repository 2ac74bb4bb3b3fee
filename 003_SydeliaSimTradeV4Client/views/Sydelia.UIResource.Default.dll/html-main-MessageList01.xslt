<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<xsl:choose>
<xsl:when test="Root/DataType=0">系统信息</xsl:when>
<xsl:when test="Root/DataType=1">问卷调查</xsl:when>
<xsl:otherwise>其他信息</xsl:otherwise>
</xsl:choose>
第<xsl:value-of select="Root/PageNum"/>页，共<xsl:value-of select="Root/PageCount"/>页
<a href="#" onclick="window.external.PageChange(0)">首页</a>
<a href="#" onclick="window.external.PageChange(1)">上一页</a>
<a href="#" onclick="window.external.PageChange(2)">下一页</a>
<a href="#" onclick="window.external.PageChange(3)">尾页</a>
</xsl:template>
</xsl:stylesheet>
