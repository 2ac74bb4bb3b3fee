<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<div>
<a href="#" onclick="window.external.refProductsList('B0401','asc')">按编号排序</a>
<a href="#" onclick="window.external.refProductsList('B0407','asc')">按名称排序</a>
</div>
<div id="ProductList"></div>
</xsl:template>
</xsl:stylesheet>
