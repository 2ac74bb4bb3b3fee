-- The market's rows for the stand-in simulation server (SimMarket.cs), loaded after syncdata.sql.
-- B07 and C03 are the server's own tables (the client neither holds nor syncs them): B07 the goods of each
-- country's factories and market, C03 the adverts and market information placed at an advertising company.

-- B07: per country (B0701, A0426) and goods (B0702, B0401): the factories' stock and price (B0704, B0708, for
-- buying) and how much the market still takes and at what price (B0710, B0714, for selling); prices in the
-- country's money.
CREATE TABLE B07 (B0701 TEXT COLLATE NOCASE, B0702 TEXT COLLATE NOCASE, B0704 INTEGER, B0708 DOUBLE, B0710 INTEGER,
  B0714 DOUBLE, PRIMARY KEY (B0701, B0702));
INSERT INTO B07 (B0701, B0702, B0704, B0708, B0710, B0714) VALUES
('CN','01001',100000,30,5000,45),
('CN','02001',50,85000,10,98000),
('CN','03001',20000,60,2000,80);

-- C03: C0301 the company, C0302 its number, C0303 the advertising company (A0401), C0304 the kind (2 an advert,
-- 3 and 4 market information), C0305 title, C0306 text, C0307, C0308 the goods (B0401), C0309 when.
CREATE TABLE C03 (C0301 TEXT COLLATE NOCASE, C0302 INTEGER, C0303 TEXT COLLATE NOCASE, C0304 TEXT COLLATE NOCASE,
  C0305 TEXT COLLATE NOCASE, C0306 TEXT COLLATE NOCASE, C0307 TEXT COLLATE NOCASE, C0308 TEXT COLLATE NOCASE,
  C0309 DATETIME, PRIMARY KEY (C0301, C0302));

-- X05: what the advertising company (A0402 15) charges for each kind of C0304.
INSERT INTO X05 (X0501, X0502, X0504, X0508) VALUES
('15',2,2000,'公司广告'),('15',3,500,'国际市场信息'),('15',4,300,'国内市场信息');

-- A11: lathes imported under business 2, which the company may sell on the market (A1109 not '国内生产').
INSERT INTO A11 (A1101, A1102, A1104, A1109, A1110R) VALUES
('C0001','02001',5,'德国进口,2','2024-03-03 10:00:00');
