<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/Table[1]">
<table>
<tr><td>标题</td><td><xsl:value-of select="C0212"/></td></tr>
<tr><td>发件人</td><td><xsl:value-of select="C0209"/></td></tr>
<tr><td>收件人</td><td><xsl:value-of select="C0206"/></td></tr>
<tr><td>时间</td><td><xsl:value-of select="translate(substring(C0210,1,16),'T',' ')"/></td></tr>
<tr><td>类型</td><td><xsl:value-of select="C0216"/></td></tr>
<tr><td>优先级</td><td><xsl:value-of select="C0217"/></td></tr>
<tr><td colspan="2"><pre><xsl:value-of select="C0213"/></pre></td></tr>
</table>
<a href="#" onclick="window.external.DeleteMail('{C0202}')">删除</a>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
