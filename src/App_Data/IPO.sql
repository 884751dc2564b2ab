-- Schema and reference rows of the IPO database (SQLite). Dates are stored as yyyy-MM-dd.
CREATE TABLE tblBidStatus (sBidStatusCode TEXT PRIMARY KEY, sBidStatus TEXT NOT NULL, nOrder INTEGER NOT NULL);
INSERT INTO tblBidStatus VALUES ('P', 'Pending', 1), ('PM', 'Pending Modified', 2), ('CF', 'Confirmed', 3),
  ('C', 'Cancelled', 4), ('REJ', 'Rejected', 5), ('CR', 'Cancellation Request', 6), ('UC', 'User Cancelled', 7),
  ('AC', 'Admin Cancelled', 8), ('EC', 'Exchange Cancelled', 9), ('CREJ', 'Cancellation Rejected', 10);

-- nUserType: 0 admin, 1 client. nStatus: 0 active, 1 suspended, 2 inactive, 3 locked.
-- sACL: one '1' or '0' a right: cancel, modify, export confirmed bids, walk-in, view.
CREATE TABLE tblUser (sUserId TEXT PRIMARY KEY, sClientName TEXT NOT NULL, sGroupId TEXT NOT NULL,
  nUserType INTEGER NOT NULL, nStatus INTEGER NOT NULL DEFAULT 0, sACL TEXT NOT NULL DEFAULT '00000');
INSERT INTO tblUser VALUES ('admin', 'Administrator', 'ADMIN', 0, 0, '11111'),
  ('C001', 'Asha Rao', 'G1', 1, 0, '00000'), ('C002', 'Ben Dsouza', 'G1', 1, 0, '00000'),
  ('C003', 'Chen Li', 'G2', 1, 0, '00000'), ('C004', 'Dina Shah', 'G2', 1, 2, '00000');

CREATE TABLE tblBond (sBondCode TEXT PRIMARY KEY, dtStartDate TEXT NOT NULL, dtEndDate TEXT NOT NULL);
INSERT INTO tblBond VALUES ('BOND-A', date('now', 'localtime', '-10 days'), date('now', 'localtime', '+10 days')),
  ('BOND-B', date('now', 'localtime', '-20 days'), date('now', 'localtime', '+5 days')),
  ('BOND-C', date('now', 'localtime', '-25 days'), date('now', 'localtime', '-2 days')),
  ('BOND-D', date('now', 'localtime', '-60 days'), date('now', 'localtime', '-40 days'));

-- nPaymentMode: 0 payment gateway, 1 cheque. bManual: a walk-in bid entered at the desk.
CREATE TABLE tblBondBid (nApplicationNo INTEGER PRIMARY KEY, sBondCode TEXT NOT NULL REFERENCES tblBond,
  nQty INTEGER NOT NULL, nPrice REAL NOT NULL, nPaymentMode INTEGER NOT NULL, sChequeNo TEXT NOT NULL DEFAULT '',
  sBidStatusCode TEXT NOT NULL REFERENCES tblBidStatus, sClientId TEXT NOT NULL REFERENCES tblUser,
  dtBidDate TEXT NOT NULL, sBrokerCode TEXT NOT NULL DEFAULT '', sSubBrokerCode TEXT NOT NULL DEFAULT '',
  sEnteredBy TEXT NOT NULL, sDPId TEXT NOT NULL DEFAULT '', sBeneficiaryId TEXT NOT NULL DEFAULT '',
  sExportFlag TEXT NOT NULL DEFAULT 'N', sConfirmFlag TEXT NOT NULL DEFAULT 'N', bExternal BOOLEAN NOT NULL DEFAULT 0,
  sConfirmationNo TEXT NOT NULL DEFAULT '', sRejectionRemarks TEXT NOT NULL DEFAULT '', bManual BOOLEAN NOT NULL DEFAULT 0);
INSERT INTO tblBondBid (nApplicationNo, sBondCode, nQty, nPrice, nPaymentMode, sChequeNo, sBidStatusCode, sClientId,
  dtBidDate, sBrokerCode, sSubBrokerCode, sEnteredBy, sDPId, sBeneficiaryId, sExportFlag, sConfirmFlag, bExternal,
  sConfirmationNo, sRejectionRemarks, bManual) VALUES
  (1001, 'BOND-A', 10, 101.5, 0, '', 'P', 'C001', date('now', 'localtime', '-9 days'), '', '', 'C001', 'IN300001', '10000001', 'N', 'N', 0, '', '', 0),
  (1002, 'BOND-A', 20, 100, 1, 'CHQ1002', 'P', 'C002', date('now', 'localtime', '-9 days'), '', '', 'C002', 'IN300001', '10000002', 'N', 'N', 0, '', '', 0),
  (1003, 'BOND-A', 5, 102.25, 0, '', 'CF', 'C003', date('now', 'localtime', '-8 days'), '', '', 'C003', 'IN300002', '10000003', 'N', 'Y', 0, 'CN1003', '', 0),
  (1004, 'BOND-A', 15, 99.75, 0, '', 'PM', 'C001', date('now', 'localtime', '-7 days'), '', '', 'C001', 'IN300001', '10000001', 'N', 'N', 0, '', '', 0),
  (1005, 'BOND-B', 30, 100, 1, 'CHQ1005', 'CF', 'C002', date('now', 'localtime', '-18 days'), '', '', 'C002', 'IN300001', '10000002', 'Y', 'Y', 0, 'CN1005', '', 0),
  (1006, 'BOND-B', 8, 98, 0, '', 'REJ', 'C003', date('now', 'localtime', '-18 days'), '', '', 'C003', 'IN300002', '10000003', 'N', 'N', 0, '', 'Price below floor', 0),
  (1007, 'BOND-B', 12, 100.5, 1, 'CHQ1007', 'P', 'C001', date('now', 'localtime', '-17 days'), '', '', 'admin', 'IN300001', '10000001', 'N', 'N', 0, '', '', 1),
  (1008, 'BOND-B', 25, 101, 0, '', 'P', 'C004', date('now', 'localtime', '-16 days'), '', '', 'C004', 'IN300003', '10000004', 'N', 'N', 0, '', '', 0),
  (1009, 'BOND-C', 40, 100, 0, '', 'P', 'C002', date('now', 'localtime', '-24 days'), '', '', 'C002', 'IN300001', '10000002', 'N', 'N', 0, '', '', 0),
  (1010, 'BOND-C', 6, 100, 0, '', 'C', 'C001', date('now', 'localtime', '-24 days'), '', '', 'C001', 'IN300001', '10000001', 'N', 'N', 0, '', '', 0),
  (1011, 'BOND-A', 50, 100.1, 1, 'CHQ1011', 'P', 'C003', date('now', 'localtime', '-6 days'), 'BRK1', 'SB01', 'SB01', 'IN300002', '10000003', 'N', 'N', 0, '', '', 0),
  (1012, 'BOND-B', 9, 100, 0, '', 'P', 'C001', date('now', 'localtime', '-15 days'), '', '', 'C001', 'IN300001', '10000001', 'N', 'N', 1, '', '', 0),
  (1013, 'BOND-D', 7, 100, 0, '', 'P', 'C001', date('now', 'localtime', '-55 days'), '', '', 'C001', 'IN300001', '10000001', 'N', 'N', 0, '', '', 0);
