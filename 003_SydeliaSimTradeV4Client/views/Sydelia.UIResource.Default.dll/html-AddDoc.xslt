<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<xsl:for-each select="NewDataSet/A14">
<tr><td><xsl:value-of select="A1402"/></td><td><xsl:value-of select="A1403"/></td>
<td><a href="#" onclick="window.external.Ok('{A1401}','{A1402}')">添加</a></td></tr>
</xsl:for-each>
</table>
<a href="#" onclick="window.external.Exit()">关闭</a>
</xsl:template>
</xsl:stylesheet>
