<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="headimg"/>
<xsl:param name="method"/>
<xsl:param name="methodimg"/>
<xsl:param name="bBuy" select="1"/>
<xsl:template match="/">
<table>
<tr><th>商品编号</th><th>商品名称</th><th>单位</th><th><xsl:if test="$bBuy=1">可购数量</xsl:if><xsl:if test="$bBuy=0">收购数量</xsl:if></th><th>单价</th></tr>
<xsl:for-each select="NewDataSet/B07">
<tr><td><a href="#" onclick="window.external.ShowGoods('{B0702}')"><xsl:value-of select="B0702"/></a></td><td><xsl:value-of select="B0407"/></td><td><xsl:value-of select="B0403"/></td>
<xsl:if test="$bBuy=1"><td><xsl:value-of select="B0704"/></td><td><xsl:value-of select="B0708"/></td></xsl:if>
<xsl:if test="$bBuy=0"><td><xsl:value-of select="B0710"/></td><td><xsl:value-of select="B0714"/></td></xsl:if></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
