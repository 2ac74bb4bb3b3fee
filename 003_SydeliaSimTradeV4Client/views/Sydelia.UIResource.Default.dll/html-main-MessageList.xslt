<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<div>
<a href="#" onclick="window.external.MessageTypeChange(0,'YN')">系统信息</a> |
<a href="#" onclick="window.external.MessageTypeChange(1,'YN')">问卷调查</a> |
<a href="#" onclick="window.external.MessageTypeChange(2,'YN')">其他信息</a>
（<a href="#" onclick="window.external.MessageTypeChange(0,'YN')">未读</a>
<a href="#" onclick="window.external.MessageTypeChange(0,'NY')">已读</a>
<a href="#" onclick="window.external.MessageTypeChange(0,'YY')">全部</a>）
</div>
<div id="MessageList"></div>
<div id="MessageInfoList"></div>
</xsl:template>
</xsl:stylesheet>
