<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><th>单据编号</th><th>单据类型</th><th>状态</th></tr>
<xsl:for-each select="NewDataSet/M00">
<tr><td><xsl:value-of select="M0004"/></td><td><xsl:value-of select="M0005"/></td><td><xsl:if test="M0011=1">可修改</xsl:if><xsl:if test="M0011=0">已提交</xsl:if></td>
<td><a href="#" onclick="window.external.UpdateDoc('{M0002}','{M0004}','{M0005}','{M0011}')">打开</a></td>
<td><a href="#" onclick="window.external.DelDoc('{M0002}')">删除</a></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
