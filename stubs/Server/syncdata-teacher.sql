-- The teacher's sample rows (SimTeacher.cs; loaded after syncdata.sql): the students are the companies (A04,
-- A0402 2) C0001 and C0101. The teacher's document list shows a student's businesses whose M0110 is set
-- (Teacher.StudentYWList): here the contract number, where syncdata.sql leaves it empty. The contract of
-- business 1 carries the two parties' contract seals (M0023, M0024: "seal;text;date;text", SealFactory.GetSeal).
-- A questionnaire is a survey notice (C02, C0216 100, as MessageInfoForm reads it) with the questionnaire's
-- number in C0222 (the y0101 of WenJuan.aspx), sent to the partner (read, of no business).
UPDATE M01 SET M0110 = 'MY2024001' WHERE M0101 = 'C0001' AND M0102 = 1 AND IFNULL(M0110, '') = '';
UPDATE M01 SET M0110 = 'MY2024002' WHERE M0101 = 'C0001' AND M0102 = 2 AND IFNULL(M0110, '') = '';
UPDATE M00 SET M0023 = 'C05;上海明远进出口有限公司', M0024 = 'C05;ABC TRADING INC.'
 WHERE M0001 = 'C0001' AND M0002 = 1 AND IFNULL(M0023, '') = '';

INSERT INTO C02 (C0201, C0202, C0203, C0204, C0206, C0207, C0209, C0210, C0210R, C0212, C0213, C0215, C0216, C0220,
  C0222, C0228) VALUES
('C0101',101,0,'C0101','John Smith','T0001','王老师','2024-03-04 09:00:00','2024-03-04 09:00:00','外贸实训满意度调查',
 '请填写本学期外贸实训满意度调查问卷。',1,100,'2024-03-04 09:00:00',1,0);
