-- The simulation server's rows for the data sync (SyncData.cs), in the client's schema
-- (003_SydeliaSimTradeV4Client/db/schema.sql): the company account C0001 (accounts.xml) with its bank accounts,
-- ledger, stock, businesses, documents, budgets and mail, and its partner C0101 (ABC Trading Inc., the account
-- partner); the institutions of its city map (A04, A0402 > 3, A0442
-- the building's number on the map) and the shared goods, exchange rates and world map places. Every row has its
-- sync time (the table's sync column), which the client's newest time is compared with. No loans (A10): that table
-- syncs as "nothing newer".

-- A04: the company (A0402 2, A0445 1: it may use the city map's institutions; A0447 its four scores), then the
-- institutions.
INSERT INTO A04 (A0401, A0402, A0403, A0404, A0405, A0406, A0407, A0408, A0409, A0410, A0411, A0413, A0414, A0415,
  A0418, A0422, A0425, A0426, A0430, A0431, A0432, A0435, A0437, A0438, A0439, A0440, A0442, A0443, A0445, A0447) VALUES
('C0001',2,'91310000MA1X00001','李明','021-58880001','021-58880002','上海明远进出口有限公司',
 'SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.','上海市浦东新区世纪大道100号','100 CENTURY AVENUE, PUDONG, SHANGHAI, CHINA',
 'mingyuan@example.com','200120','有限责任公司','01.gif','C0001','62170001000100010001','RMB','CN',
 1000000,0.1,0,0,1000000,'上海明远进出口有限公司','李明','2024-03-01 09:00:00','','1',1,'85,70,60,90');
INSERT INTO A04 (A0401, A0402, A0403, A0404, A0405, A0406, A0407, A0408, A0409, A0410, A0411, A0413, A0414, A0415,
  A0418, A0422, A0425, A0426, A0430, A0431, A0432, A0435, A0437, A0438, A0439, A0440, A0442, A0443, A0445, A0447) VALUES
('C0101',2,'US-EIN-12-3456789','John Smith','+1-212-5550101','+1-212-5550102','ABC Trading Inc.',
 'ABC TRADING INC.','美国纽约第五大道350号','350 FIFTH AVENUE, NEW YORK, NY, USA',
 'abc@example.com','10118','Corporation','02.gif','C0101','US0001000100010001','USD','US',
 500000,0.1,0,0,500000,'ABC Trading Inc.','John Smith','2024-03-01 09:00:00','','1',1,'80,75,70,85');
INSERT INTO A04 (A0401, A0402, A0407, A0408, A0409, A0422, A0425, A0426, A0440, A0442) VALUES
('I04',4,'中国人民保险公司上海分公司','PICC SHANGHAI BRANCH','上海市中山东一路23号','','RMB','CN','2024-02-01 08:00:00','1'),
('I05',5,'国家外汇管理局上海市分局','SAFE SHANGHAI BRANCH','上海市陆家嘴东路181号','','RMB','CN','2024-02-01 08:00:00','1'),
('I06',6,'上海出入境检验检疫局','SHANGHAI ENTRY-EXIT INSPECTION AND QUARANTINE BUREAU','上海市民生路1208号','','RMB','CN','2024-02-01 08:00:00','1'),
('I08',8,'中国银行上海市分行','BANK OF CHINA SHANGHAI BRANCH','上海市银城中路200号','62170008000000000001','RMB','CN','2024-02-01 08:00:00','1'),
('I09',9,'上海纺织品加工厂','SHANGHAI TEXTILE FACTORY','上海市闵行区剑川路88号','','RMB','CN','2024-02-01 08:00:00','1'),
('I10',10,'上海免税市场','SHANGHAI DUTY-FREE MARKET','上海市外高桥保税区1号','','RMB','CN','2024-02-01 08:00:00','1'),
('ship01',11,'中远海运集装箱运输有限公司','COSCO SHIPPING LINES CO., LTD.','上海市东大名路378号','','USD','world','2024-02-01 08:00:00','1'),
('air01',12,'东航物流货运代理有限公司','EASTERN AIR LOGISTICS CO., LTD.','上海市虹桥路2550号','','USD','world','2024-02-01 08:00:00','1'),
('I13',13,'上海海关','SHANGHAI CUSTOMS','上海市中山东一路13号','','RMB','CN','2024-02-01 08:00:00','1'),
('I14',14,'上海商品交易市场','SHANGHAI COMMODITY EXCHANGE','上海市浦电路500号','','RMB','CN','2024-02-01 08:00:00','1'),
('I15',15,'上海广告公司','SHANGHAI ADVERTISING CO.','上海市南京西路1号','','RMB','CN','2024-02-01 08:00:00','1'),
('I18',18,'上海市邮政局','SHANGHAI POST OFFICE','上海市北苏州路250号','','RMB','CN','2024-02-01 08:00:00','1'),
('I19',19,'中国国际贸易促进委员会上海分会','CCPIT SHANGHAI','上海市娄山关路33号','','RMB','CN','2024-02-01 08:00:00','1'),
('I21',21,'上海化学材料检测中心','SHANGHAI CHEMICAL TESTING CENTER','上海市龙华路1号','','RMB','CN','2024-02-01 08:00:00','1');

-- A08: bank accounts (number, currency, balance).
INSERT INTO A08 (A0801, A0802, A0803, A0804, A0806R) VALUES
('C0101','US0001000100010001','USD',500000,'2024-03-01 09:00:00'),
('C0001','62170001000100010001','RMB',1000000,'2024-03-01 09:00:00'),
('C0001','62170001000100010002','USD',50000,'2024-03-01 09:00:00');

-- A09: ledger entries.
INSERT INTO A09 (A0901, A0902, A0902R, A0915) VALUES
('C0001',1,'2024-03-01 09:00:00','2024-03-01 09:00:00'),
('C0001',2,'2024-03-02 10:30:00','2024-03-02 10:30:00');

-- A11: stock (goods B0401, quantity, origin).
INSERT INTO A11 (A1101, A1102, A1104, A1109, A1110R) VALUES
('C0001','01001',500,'国内生产','2024-03-02 11:00:00');

-- M01: businesses with partner companies: 1 an export (stage 5, five steps done), 2 an import (stage 2).
INSERT INTO M01 (M0101, M0102, M0103, M0104, M0105, M0106, M0107, M0108, M0109, M0110, M0111, M0112, M0113,
  M0119, M0127, M0138, M0159) VALUES
('C0001',1,'C0101','ABC Trading Inc.',1,2,2,'YYYYYNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',5,'','2024-03-01 10:00:00','2024-03-03 15:00:00',
 '向美国出口纯棉T恤','0',0,'R1','01.gif'),
('C0001',2,'C0102','Euro Import GmbH',1,2,1,'YYNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',2,'','2024-03-02 10:00:00','2024-03-03 16:00:00',
 '从德国进口机床','0',0,'R2','01.gif');

-- M00: documents of the businesses (M0022), M0018 the document's XML. 3 and 4 share a sync time (one page).
INSERT INTO M00 (M0001, M0002, M0004, M0005, M0008, M0011, M0012, M0013, M0014, M0016, M0017, M0018, M0021, M0022) VALUES
('C0001',1,'MY2024001',7,'2024-03-01 11:00:00',0,30,90,'A',1,'2024-03-01 11:00:00',
 CAST('<ROOT><M00><M0701>MY2024001</M0701><M0711>2024-03-01</M0711><M08><M0807>USD</M0807><M0808>5.2</M0808></M08></M00></ROOT>' AS BLOB),'Y',1),
('C0001',2,'YS2024001',2,'2024-03-01 12:00:00',1,20,0,'A',0,'2024-03-01 12:00:00',CAST('<ROOT><M00/></ROOT>' AS BLOB),'Y',1),
('C0001',3,'INV2024001',19,'2024-03-02 09:00:00',1,15,0,'A',0,'2024-03-02 09:00:00',CAST('<ROOT><M00/></ROOT>' AS BLOB),'Y',1),
('C0001',4,'PL2024001',21,'2024-03-02 09:00:00',1,15,0,'A',0,'2024-03-02 09:00:00',CAST('<ROOT><M00/></ROOT>' AS BLOB),'Y',1),
('C0001',5,'BL2024001',1,'2024-03-02 14:00:00',1,10,0,'A',0,'2024-03-02 14:00:00',CAST('<ROOT><M00/></ROOT>' AS BLOB),'Y',1),
('C0001',6,'MY2024002',7,'2024-03-02 15:00:00',1,30,0,'A',0,'2024-03-02 15:00:00',
 CAST('<ROOT><M00><M0701>MY2024002</M0701><M08><M0807>EUR</M0807><M0808>12000</M0808></M08></M00></ROOT>' AS BLOB),'Y',2),
('C0001',7,'YS2024002',2,'2024-03-03 09:00:00',1,20,0,'A',0,'2024-03-03 09:00:00',CAST('<ROOT><M00/></ROOT>' AS BLOB),'Y',2);

-- M02: the budget of business 1.
INSERT INTO M02 (M0201, M0202, M0203, M0204, M0205, M0207, M0232, M0238, M0244) VALUES
('C0001',1,'2024-03-01 12:00:00','MY2024001','USD',5.2,52000,48000,4000);

-- C02: mail (C0204 to, C0207 from, C0203 the business, C0215 1 read, C0228 1 deleted).
INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216,
  C0217, C0220, C0222, C0228) VALUES
('C0001',1,1,'C0001','李明','C0101',1,'ABC Trading Inc.','2024-03-01 10:10:00','2024-03-01 10:10:00','询盘',
 '请报纯棉T恤10000件CIF纽约价格。',1,1,0,'2024-03-01 10:10:00',0,0),
('C0001',2,1,'C0101','ABC Trading Inc.','C0001',1,'李明','2024-03-01 10:40:00','2024-03-01 10:40:00','发盘',
 '纯棉T恤每件5.20美元CIF纽约，10000件。',1,2,0,'2024-03-01 10:40:00',0,0),
('C0001',3,2,'C0001','李明','C0102',1,'Euro Import GmbH','2024-03-02 10:20:00','2024-03-02 10:20:00','收到合同',
 '合同MY2024002已发送，请确认。',0,3,0,'2024-03-02 10:20:00',0,0);

-- R01.
INSERT INTO R01 (R0101, R0102, R0110) VALUES ('C0001',1,'2024-03-01 09:00:00');

-- B04: goods (B0404 the countries that sell them, B0418 flags).
INSERT INTO B04 (B0401, B0402, B0403, B0404, B0406, B0407, B0408, B0411, B0413, B0415, B0418, B0425) VALUES
('01001','61091000','件','world','COTTON T-SHIRT','纯棉T恤','100%COTTON',5.2,0.2,50,'YNNNNNNNNNNNNNNNNNN','2024-01-01 00:00:00'),
('02001','84581100','台','CN,DE','CNC LATHE','数控车床','CNC',12000,1500,1,'YNNNNNNNNNNNNNNNNNN','2024-01-01 00:00:00'),
('03001','09021090','千克','CN','GREEN TEA','绿茶','TEA',8.5,1,20,'YNNNNNNNNNNNNNNNNNN','2024-01-01 00:00:00');

-- B11: exchange rates to RMB.
INSERT INTO B11 (B1101, B1102, B1104, B1107, B1109) VALUES
('R1','USD','RMB',7.10,'2024-01-01 00:00:00'),('R2','EUR','RMB',7.80,'2024-01-01 00:00:00'),
('R3','GBP','RMB',9.00,'2024-01-01 00:00:00');

-- B02: places on the world map.
INSERT INTO B02 (B0201, B0202, B0209, B0210, B0215, B0217, B0219, B0222) VALUES
('CN','中国',620,240,'Y','上海','2024-01-01 00:00:00','China'),
('US','美国',180,200,'Y','纽约','2024-01-01 00:00:00','United States'),
('DE','德国',400,170,'Y','汉堡','2024-01-01 00:00:00','Germany');
