<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="mailHelpUrl"/>
<xsl:template match="/">
<div>
<a href="#" onclick="window.external.UpdateMailList('1')">本业务邮件</a>
<a href="#" onclick="window.external.UpdateMailList('2')">全部邮件</a>
<a href="#" onclick="window.external.UpdateMailList('3')">草稿箱</a>
<a href="#" onclick="window.external.ChangeTabPage('2','')">撰写新邮件</a>
<a href="{$mailHelpUrl}" target="_blank">贸易函电范本</a>
</div>
<div id="msglist"></div>
<div id="readmsg"></div>
</xsl:template>
</xsl:stylesheet>
