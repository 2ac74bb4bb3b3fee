-- The business area's rows for the data sync (SyncData.cs, after syncdata.sql): the partner company C0101's
-- copies of the two mails of C0001's business 1 (mail 1 sent by C0101, mail 2 received and read); its side of
-- that business (SimBusiness.cs: a business has the same number on both sides) is in syncdata-documents.sql.
INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0208, C0209, C0210, C0210R, C0212, C0213, C0215, C0216,
  C0217, C0220, C0222, C0228) VALUES
('C0101',1,1,'C0001','李明','C0101',1,'ABC Trading Inc.','2024-03-01 10:10:00','2024-03-01 10:10:00','询盘',
 '请报纯棉T恤10000件CIF纽约价格。',3,1,0,'2024-03-01 10:10:00',0,0),
('C0101',2,1,'C0101','ABC Trading Inc.','C0001',1,'李明','2024-03-01 10:40:00','2024-03-01 10:40:00','发盘',
 '纯棉T恤每件5.20美元CIF纽约，10000件。',1,2,0,'2024-03-01 10:40:00',0,0);
