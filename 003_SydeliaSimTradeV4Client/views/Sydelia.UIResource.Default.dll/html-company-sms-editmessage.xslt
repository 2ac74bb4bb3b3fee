<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="mailHelpUrl"/>
<xsl:template match="/">
<xsl:for-each select="(root|NewDataSet)/Table[1]">
<table>
<tr><td>标题</td><td><input id="C0212" type="text" value="{C0212}"/></td></tr>
<tr><td>类型</td><td><select id="C0216"><option value="-1">请选择</option><option value="1">询盘</option><option value="2">发盘</option><option value="3">还盘</option><option value="4">接受</option><option value="26">通知装运</option><option value="50">指定运输公司</option><option value="99">其它</option></select></td></tr>
<tr><td>优先级</td><td><select id="C0217"><option value="0">高</option><option value="1">普通</option><option value="2">低</option></select></td></tr>
<tr><td colspan="2"><textarea id="C0213"><xsl:value-of select="C0213"/></textarea></td></tr>
</table>
<a href="{$mailHelpUrl}" target="_blank">贸易函电范本</a>
<a href="#" onclick="window.external.Save(C0212.value,C0217.value,C0216.value,C0213.value,'saved')">保存</a>
<a href="#" onclick="window.external.Send(C0212.value,C0217.value,C0216.value,C0213.value,'sent')">发送</a>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
