CREATE TABLE Users (sUserId text PRIMARY KEY, sGroupId text, sPassword text, sUserUniqueId text, bOdinUser boolean, bAdmin boolean, nProducts int[]);
CREATE TABLE Messages (sMsgCode text PRIMARY KEY, sMsgValue text);
CREATE TABLE ExchangeMaster (nExchangeCode int PRIMARY KEY, sExchangeName text, bClientAllowed boolean);
CREATE TABLE AMCs (sAMCCode text PRIMARY KEY, sAMCName text, sMandateFolioNo text);
CREATE TABLE Schemes (nSchemeCode int PRIMARY KEY, sAMCCode text, sSchemeName text, sPlanName text, sOptionName text, sNAV text, dtNAVDate text, sRTACode text);
CREATE TABLE Folios (sUserId text, sAMCCode text, sFolioNo text, sAccountNo text, sBankId text, sAllocationMode text, sHoldingMode text, PRIMARY KEY (sUserId, sAMCCode));
CREATE TABLE Holdings (sUserId text, nSchemeCode int, sFolioNo text, nUnits numeric);
CREATE TABLE Orders (nOrderNo serial PRIMARY KEY, sUserId text, sGroupId text, sAdminWAUserId text, nSchemeCode int, sTransactionType text, nAmount numeric, nUnits numeric, nExchangeCode int, nPrice numeric,
    sAllocationMode text, sFolioNo text, sClientIPAddress text, sServerIPAddress text, sStatus text, sLoginThruOdin text, dtOrderDate timestamp DEFAULT now());

INSERT INTO Users VALUES ('admin', 'ADMIN', md5('admin123'), 'U900', false, true, '{}'), ('C1', 'G1', md5('client123'), 'U101', true, false, '{1}'),
    ('C2', 'G1', md5('client123'), 'U102', false, false, '{1}'), ('C3', 'G2', md5('client123'), 'U103', false, false, '{1}'), ('C4', 'G2', md5('client123'), 'U104', false, false, '{2}');
INSERT INTO Messages VALUES ('WA287', 'Client Id does not exist in this group'), ('WA291', 'Client is not allowed to trade in Mutual Funds');
INSERT INTO ExchangeMaster VALUES (1, 'BSE', true), (2, 'NSE', true), (3, 'MFSS', false);
INSERT INTO AMCs VALUES ('A1', 'Alpha Mutual Fund', 'N'), ('A2', 'Beta Mutual Fund', 'Y');
INSERT INTO Schemes VALUES (1, 'A1', 'Alpha Equity Fund', 'Regular', 'Growth', '12.3456', '01-12-2026', 'CAMS'), (2, 'A2', 'Beta Debt Fund', 'Direct', 'Dividend', '25.5000', '01-12-2026', 'KARVY');
INSERT INTO Folios VALUES ('C1', 'A1', 'F1001', '50100', 'HDFC', 'P', 'SINGLE'), ('C2', 'A1', 'F2001', '50200', 'ICICI', 'D', 'JOINT'), ('C3', 'A1', 'F3001', '50300', 'SBI', 'P', 'SINGLE');
INSERT INTO Holdings VALUES ('C1', 1, 'F1001', 100.5), ('C2', 1, 'F2001', 80), ('C3', 1, 'F3001', 50);
