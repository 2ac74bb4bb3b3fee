<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="imgpath"/>
<xsl:template match="/">
<xsl:for-each select="NewDataSet/B04">
<div><img src="{$imgpath}/{B0401}S.jpg"/> <xsl:value-of select="B0401"/> <xsl:value-of select="B0407"/> <xsl:value-of select="B0406"/></div>
</xsl:for-each>
</xsl:template>
</xsl:stylesheet>
