<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="utf-8"/>
<xsl:template match="/">
<table>
<tr id="trButton"><td><a href="#" onclick="window.external.HeTongBut_Click('1')">起草合同</a></td></tr>
<tr><td><a href="#" onclick="window.external.On_click()">保存</a> <a href="#" onclick="window.external.HeTongCheck_Click()">检查</a> <a href="#" onclick="window.external.HeTongCancelCheck_Click()">取消检查</a></td></tr>
<tr><td><a href="#" onclick="window.external.sell_click()">卖方盖章</a> <a href="#" onclick="window.external.buy_click()">买方盖章</a></td></tr>
<tr><td><a href="#" onclick="window.external.HeTongBut_Click('2')">发送</a> <a href="#" onclick="window.external.HeTongBut_Click('4')">接受</a> <a href="#" onclick="window.external.HeTongBut_Click('3')">拒绝</a></td></tr>
</table>
</xsl:template>
</xsl:stylesheet>
