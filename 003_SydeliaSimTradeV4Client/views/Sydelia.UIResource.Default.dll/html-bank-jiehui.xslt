<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr><th>账号</th><th>币种</th><th>可结汇金额</th></tr>
<xsl:for-each select="NewDataSet/A08">
<tr><td><xsl:value-of select="A0802"/></td><td><xsl:value-of select="A0803"/></td><td><xsl:value-of select="A08041"/></td></tr>
</xsl:for-each>
</table>
结汇账号 <select id="A0802"><xsl:for-each select="NewDataSet/A08[A0802!='']"><option value="{A0802}"><xsl:value-of select="A0802"/></option></xsl:for-each></select>
结汇金额 <input type="text" id="Money"/>
<input type="button" value="结汇" onclick="window.external.btnJieHui_Click('&lt;r&gt;&lt;A0802&gt;'+A0802.value+'&lt;/A0802&gt;&lt;Money&gt;'+Money.value+'&lt;/Money&gt;&lt;/r&gt;')"/>
</xsl:template>
</xsl:stylesheet>
