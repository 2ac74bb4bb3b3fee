-- The simulation server's rows for contracts and documents (SimDocuments.cs), loaded after syncdata.sql:
-- the company C0001's business 3, an export of green tea to its partner C0101 with no contract yet (to be
-- drafted), and its budget; the partner's copies of C0001's businesses 1 and 3 (a business's two copies have
-- the same start time M0111), the copy of business 1's contract MY2024001 that C0001 has sent (waiting to be
-- accepted or refused since 2024-03-01: the '收到合同' notice), the partner's budget of business 3 and the
-- funds it accepts contracts with; the goods' package units and marks, which the contract's totals
-- (CalContractInfo) and the documents' checks read. No new document of C0001 (the sync's tests count them).

-- M01: C0001's business 3 (route R1: the insurer and the ports of B05).
INSERT INTO M01 (M0101, M0102, M0103, M0104, M0105, M0106, M0107, M0108, M0109, M0110, M0111, M0112, M0113,
  M0119, M0127, M0138, M0139, M0159) VALUES
('C0001',3,'C0101','ABC Trading Inc.',1,2,2,'YNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',1,'','2024-03-04 10:00:00',
 '2024-03-04 10:00:00','向美国出口绿茶','0',0,'R1','0','01.gif');

-- M01: the partner's copies, C0101's businesses 1 (C0001's 1) and 2 (C0001's 3), imports from C0001.
INSERT INTO M01 (M0101, M0102, M0103, M0104, M0105, M0106, M0107, M0108, M0109, M0110, M0111, M0112, M0113,
  M0119, M0127, M0138, M0139, M0159) VALUES
('C0101',1,'C0001','SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.',1,2,1,
 'YYYYNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',4,'','2024-03-01 10:00:00','2024-03-03 15:00:00',
 '从中国进口纯棉T恤','0',0,'R1','0','02.gif'),
('C0101',2,'C0001','SHANGHAI MINGYUAN IMP. & EXP. CO., LTD.',1,2,1,
 'YNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',1,'','2024-03-04 10:00:00','2024-03-04 10:00:00',
 '从中国进口绿茶','0',0,'R1','0','02.gif');

-- M00: the partner's copy of contract MY2024001 (M0011 1: it may still accept or refuse it; M0023 the seller's
-- seal).
INSERT INTO M00 (M0001, M0002, M0004, M0005, M0008, M0011, M0012, M0013, M0014, M0016, M0017, M0018, M0021, M0022,
  M0023) VALUES
('C0101',1,'MY2024001',7,'2024-03-01 10:50:00',1,0,0,'A',0,'2024-03-01 10:50:00',
 CAST('<ROOT><M00><M0701>MY2024001</M0701><M0711>2024-03-01</M0711><M08><M0807>USD</M0807><M0808>5.2</M0808></M08></M00></ROOT>' AS BLOB),
 'Y',1,'C05;上海明远进出口有限公司');

-- C02: the partner's notice that contract MY2024001 came (its time starts the offer's validity), after its two
-- mails of business 1 (syncdata-business.sql).
INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216,
  C0217, C0220, C0222, C0228) VALUES
('C0101',3,1,'C0101','John Smith','C0001',1,'上海明远进出口有限公司','2024-03-01 10:50:00','2024-03-01 10:50:00','收到合同',
 '合同MY2024001已发送，请确认。',0,3,0,'2024-03-01 10:50:00',0,0);

-- M02: the budgets of C0001's business 3 and of the partner's copy (M0205 the currency, M0207 the unit price,
-- M0208 the quantity, M0232 the income and M0238 the cost, in M0205).
INSERT INTO M02 (M0201, M0202, M0203, M0204, M0205, M0206, M0207, M0208, M0209, M0210, M0232, M0238, M0244) VALUES
('C0001',3,'2024-03-04 12:00:00','','USD','03001',8.5,2000,17000,800,17000,15000,2000),
('C0101',2,'2024-03-04 12:00:00','','USD','03001',8.5,2000,17000,900,20000,17000,3000);

-- A04: the partner's funds (A0431, in its currency A0425).
UPDATE A04 SET A0431 = 500000 WHERE A0401 = 'C0101';

-- B04: the goods' marks (B0409), units of measure and package units (singular, Chinese, plural), the package's
-- gross weight (B0413), net weight (B0415) and volume (B0422).
UPDATE B04 SET B0409 = 'N/M', B0410 = 'PIECE', B0410C = '件', B0410S = 'PIECES', B0412 = 'CARTON', B0412C = '箱',
  B0412S = 'CARTONS', B0422 = 0.05 WHERE B0401 = '01001';
UPDATE B04 SET B0409 = 'N/M', B0410 = 'SET', B0410C = '台', B0410S = 'SETS', B0412 = 'CASE', B0412C = '箱',
  B0412S = 'CASES', B0422 = 2.5 WHERE B0401 = '02001';
UPDATE B04 SET B0409 = 'N/M', B0410 = 'KILOGRAM', B0410C = '千克', B0410S = 'KILOGRAMS', B0412 = 'BAG', B0412C = '袋',
  B0412S = 'BAGS', B0422 = 0.04 WHERE B0401 = '03001';
