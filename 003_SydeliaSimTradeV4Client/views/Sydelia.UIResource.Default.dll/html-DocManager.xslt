<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><td><input type="checkbox" id="chkDir" checked="checked"/>可修改的单据 <input type="checkbox" id="chkUO" checked="checked"/>已提交的单据 <a href="#" onclick="chk_Click()">刷新</a></td></tr>
<tr><td><a href="#" onclick="window.external.NewDoc()">添加单据</a></td></tr>
</table>
<div id="DocList"></div>
</xsl:template>
</xsl:stylesheet>
