<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="imgpath"/>
<xsl:param name="method"/>
<xsl:param name="methodimg"/>
<xsl:param name="hidetoolbar" select="0"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/B04">
<table>
<tr><td rowspan="6"><img src="{$imgpath}/{B0401}_01_01.jpg"/></td><th>商品编号</th><td><xsl:value-of select="B0401"/></td></tr>
<tr><th>中文名称</th><td><xsl:value-of select="B0407"/></td></tr>
<tr><th>英文名称</th><td><xsl:value-of select="B0406"/></td></tr>
<tr><th>海关编码</th><td><xsl:value-of select="B0402"/></td></tr>
<tr><th>规格</th><td><xsl:value-of select="B0408"/></td></tr>
<tr><th>销售单位</th><td><xsl:value-of select="B0403"/></td></tr>
</table>
<xsl:if test="$hidetoolbar=0">
<div>数量 <input type="text" id="goodsCount"/> <input type="button" value="确定" onclick="{$method}"/></div>
</xsl:if>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
