<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><th>状态</th><th>标题</th><th>发件人</th><th>收件人</th><th>时间</th></tr>
<xsl:for-each select="NewDataSet/Table[not(C0228=1)]">
<tr onclick="window.external.ChangeTabPage('1','{C0202}')">
<td><xsl:choose><xsl:when test="C0215=0">未读</xsl:when><xsl:when test="C0215=1">已读</xsl:when><xsl:when test="C0215=2">草稿</xsl:when><xsl:when test="C0215=3">已发送</xsl:when></xsl:choose></td>
<td><xsl:value-of select="C0212"/></td><td><xsl:value-of select="C0209"/></td><td><xsl:value-of select="C0206"/></td><td><xsl:value-of select="translate(substring(C0210,1,16),'T',' ')"/></td>
<td><a href="#" onclick="window.external.DeleteMail('{C0202}')">删除</a></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
