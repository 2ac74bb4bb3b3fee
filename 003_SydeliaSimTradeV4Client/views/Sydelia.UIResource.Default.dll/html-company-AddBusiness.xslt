<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><td>建立日期</td><td><input id="M0111" type="text" value="{Root/M0111}"/></td></tr>
<tr><td>业务类型</td><td><select id="M0107"><option value="0">请选择</option><option value="1">进口</option><option value="2">出口</option></select></td></tr>
<tr><td>对方公司编号</td><td><input id="M0103" type="text" value="{Root/M0103}"/><a href="#" onclick="window.external.btnCheck_Click(M0103.value)">查找</a></td></tr>
<tr><td>对方公司名称</td><td><input id="M0104" type="text" readonly="readonly" value="{Root/M0104}"/><img id="mface"/></td></tr>
<tr><td>业务说明</td><td><textarea id="M0113"><xsl:value-of select="Root/M0113"/></textarea></td></tr>
</table>
<input id="A0406" type="hidden"/><input id="A0408" type="hidden"/><input id="A0410" type="hidden"/>
<a href="#" onclick="window.external.btnAdd_Click(M0103.value,M0104.value,M0107.value,M0111.value,M0113.value)">建立业务</a>
<a href="#" onclick="window.external.btnCancel_Click()">取消</a>
</xsl:template>
</xsl:stylesheet>
