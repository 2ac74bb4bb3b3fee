<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<select>
<xsl:for-each select="NewDataSet/B06">
<option value="{B0601}"><xsl:value-of select="concat(B0601, ' ', B0602)"/></option>
</xsl:for-each>
</select>
</xsl:template>
</xsl:stylesheet>
