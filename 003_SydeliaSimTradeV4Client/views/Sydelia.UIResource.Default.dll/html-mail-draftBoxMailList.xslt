<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<div>草稿箱</div>
<table>
<xsl:for-each select="NewDataSet/Table">
<tr onclick="window.external.ChangeTabPage('1','{C0202}')"><td><xsl:value-of select="C0212"/></td><td><xsl:value-of select="C0209"/></td><td><xsl:value-of select="C0206"/></td><td><xsl:value-of select="translate(substring(C0210,1,16),'T',' ')"/></td></tr>
</xsl:for-each>
</table>
</xsl:template>
</xsl:stylesheet>
