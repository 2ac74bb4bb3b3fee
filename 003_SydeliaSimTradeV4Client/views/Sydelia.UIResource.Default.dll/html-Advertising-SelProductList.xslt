<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><th>商品编号</th><th>英文名称</th><th>中文名称</th></tr>
<xsl:for-each select="NewDataSet/B04">
<tr><td><a href="#" onclick="window.external.btnselProduct_Click('{B0401}')"><xsl:value-of select="B0401"/></a></td><td><xsl:value-of select="B0406"/></td><td><xsl:value-of select="B0407"/></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
