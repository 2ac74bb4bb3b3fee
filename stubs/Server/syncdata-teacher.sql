-- The teacher's sample rows (SimTeacher.cs; loaded after syncdata.sql): the students are the companies (A04,
-- A0402 2) C0001 and C0101. The teacher's document list shows a student's businesses whose M0110 is set
-- (Teacher.StudentYWList): here the contract number, where syncdata.sql leaves it empty. The contract of
-- business 1 carries the two parties' contract seals (M0023, M0024: "seal;text;date;text", SealFactory.GetSeal).
-- The questionnaires are the survey notices (C02, C0216 100, as MessageInfoForm reads them; the questionnaire's
-- number, the y0101 of WenJuan.aspx, in C0203): the message centre's rows have one (syncdata-communication.sql).
UPDATE M01 SET M0110 = 'MY2024001' WHERE M0101 = 'C0001' AND M0102 = 1 AND IFNULL(M0110, '') = '';
UPDATE M01 SET M0110 = 'MY2024002' WHERE M0101 = 'C0001' AND M0102 = 2 AND IFNULL(M0110, '') = '';
UPDATE M00 SET M0023 = 'C05;上海明远进出口有限公司', M0024 = 'C05;ABC TRADING INC.'
 WHERE M0001 = 'C0001' AND M0002 = 1 AND IFNULL(M0023, '') = '';
