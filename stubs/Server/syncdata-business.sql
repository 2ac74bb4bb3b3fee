-- The business area's rows for the data sync (SyncData.cs, after syncdata.sql): the partner company C0101's side
-- of C0001's business 1 (SimBusiness.cs: a business has the same number on both sides), an import for C0101,
-- and its copies of that business's two mails (mail 1 sent by C0101, mail 2 received and read).
INSERT INTO M01 (M0101, M0102, M0103, M0104, M0105, M0106, M0107, M0108, M0109, M0110, M0111, M0112, M0113,
  M0119, M0127, M0138, M0159) VALUES
('C0101',1,'C0001','上海明远进出口有限公司',1,2,1,'YYYYYNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',5,'','2024-03-01 10:00:00',
 '2024-03-03 15:00:00','从中国进口纯棉T恤','0',0,'R1','01.gif');

INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216,
  C0217, C0220, C0222, C0228) VALUES
('C0101',1,1,'C0001','李明','C0101',1,'ABC Trading Inc.','2024-03-01 10:10:00','2024-03-01 10:10:00','询盘',
 '请报纯棉T恤10000件CIF纽约价格。',3,1,0,'2024-03-01 10:10:00',0,0),
('C0101',2,1,'C0101','ABC Trading Inc.','C0001',1,'李明','2024-03-01 10:40:00','2024-03-01 10:40:00','发盘',
 '纯棉T恤每件5.20美元CIF纽约，10000件。',1,2,0,'2024-03-01 10:40:00',0,0);
