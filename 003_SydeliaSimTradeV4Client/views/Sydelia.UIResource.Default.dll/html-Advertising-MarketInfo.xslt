<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<div>信息类型 <select id="C0304"><option value="3">国际市场信息</option><option value="4">国内市场信息</option></select>
<input type="button" value="选择商品" onclick="window.external.btnSelProduct_Click(document.getElementById('C0304').value)"/></div>
<div id="ProductDiv"></div>
<div>标题 <input type="text" id="C0305"/></div>
<div>内容 <textarea id="C0306"></textarea></div>
<input type="button" value="发布" onclick="window.external.btnSave_Click(document.getElementById('C0304').value,document.getElementById('C0305').value,document.getElementById('C0306').value)"/>
</xsl:template>
</xsl:stylesheet>
