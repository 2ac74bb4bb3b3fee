<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:param name="ImgTopFileName"/>
<xsl:param name="ImgUseFileName"/>
<xsl:template match="/">
<img src="{$ImgTopFileName}"/><img src="{$ImgUseFileName}"/>
<xsl:variable name="b" select="/*[M0102] | /*/M01"/>
<table>
<tr><td>业务编号</td><td><xsl:value-of select="$b/M0102"/></td><td>建立日期</td><td><xsl:value-of select="$b/M0111"/></td></tr>
<tr><td>对方编号</td><td><xsl:value-of select="$b/M0103"/></td><td>对方名称</td><td><xsl:value-of select="$b/M0104"/></td></tr>
<tr><td>进出口</td><td><xsl:if test="$b/M0107=1">进口</xsl:if><xsl:if test="$b/M0107=2">出口</xsl:if></td><td>阶段</td><td><xsl:value-of select="$b/A1504"/></td></tr>
</table>
<input type="button" value="选择合同" onclick="window.external.btnSelect_Click()"/>
<table>
<tr><th>单据</th><th>单据编号</th><th></th><th></th></tr>
<xsl:for-each select="/*/danju">
<tr><td><xsl:value-of select="danjuName"/></td><td><xsl:value-of select="danjuNo"/></td>
<td><a href="#" onclick="window.external.btnMod_Click('{M0001}','{M0002}')">查看</a></td>
<td><a href="#" onclick="window.external.btnRemove_Click('{M0001}','{M0002}')">移除</a></td></tr>
</xsl:for-each>
</table>
<input type="button" value="添加单据" onclick="window.external.btnAdd_Click()"/>
<input type="button" value="办理" onclick="window.external.BusinessTreatment(1)"/>
<input type="button" value="帮助" onclick="window.external.help()"/>
</xsl:template>
</xsl:stylesheet>
