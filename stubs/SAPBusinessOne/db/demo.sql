-- Stand-in for the SAP Business One demo company: a few items, a bill of materials, a work
-- center (resource), a customer and a sales order.
SET sql_mode = 'MSSQL';

INSERT INTO OADM (CompnyName, MainCurncy, SysCurrncy, DfltWhs) VALUES ('Demo Company', 'EUR', 'EUR', '01');
INSERT INTO OUSR (USERID, USER_CODE, U_NAME, SUPERUSER) VALUES (1, 'manager', 'Manager', 'Y');
INSERT INTO OITB (ItmsGrpCod, ItmsGrpNam, InvntSys) VALUES (100, 'Items', 'A');
INSERT INTO OWHS (WhsCode, WhsName) VALUES ('01', 'General Warehouse');
INSERT INTO OPLN (ListNum, ListName) VALUES (1, 'Base Price'), (2, 'Price List 2');
INSERT INTO OCRD (CardCode, CardName, CardType) VALUES ('C1000', 'Bike Shop Ltd', 'C');

INSERT INTO OITM (ItemCode, ItemName, TreeType, PrcrmntMtd, DfltWH, InvntryUom, OnHand) VALUES
  ('BIKE', 'City bike', 'P', 'M', '01', 'pcs', 2),
  ('FRAME', 'Bike frame', 'N', 'B', '01', 'pcs', 10),
  ('WHEEL', 'Wheel 28"', 'N', 'B', '01', 'pcs', 30),
  ('SCREW', 'Screw M6', 'N', 'B', '01', 'pcs', 500);
INSERT INTO OITW (ItemCode, WhsCode, OnHand) VALUES ('BIKE', '01', 2), ('FRAME', '01', 10), ('WHEEL', '01', 30), ('SCREW', '01', 500);

INSERT INTO OITT (Code, TreeType, Qauntity, ToWH) VALUES ('BIKE', 'P', 1, '01');
INSERT INTO ITT1 (Father, ChildNum, VisOrder, Code, Quantity, Warehouse, Type) VALUES
  ('BIKE', 0, 0, 'FRAME', 1, '01', 4),
  ('BIKE', 1, 1, 'WHEEL', 2, '01', 4),
  ('BIKE', 2, 2, 'SCREW', 8, '01', 4),
  ('BIKE', 3, 3, 'WC-ASSY', 1.5, '', 290);

INSERT INTO ORSC (VisResCode, ResName, ResType) VALUES ('WC-ASSY', 'Assembly work center', 'M');

INSERT INTO ORDR (DocEntry, DocNum, CANCELED, DocStatus, DocDate, DocDueDate, CardCode, CardName, ObjType)
  VALUES (1, 1, 'N', 'O', '2026-12-01', '2026-12-20', 'C1000', 'Bike Shop Ltd', '17');
INSERT INTO RDR1 (DocEntry, LineNum, VisOrder, ItemCode, Dscription, Quantity, OpenQty, WhsCode, ShipDate, Price)
  VALUES (1, 0, 0, 'BIKE', 'City bike', 5, 5, '01', '2026-12-20', 450);
-- numbering series: production orders, goods receipts, items (manual codes)
INSERT INTO NNM1 (ObjectCode, Series, SeriesName, NextNumber, IsManual) VALUES ('202', 1, 'Primary', 1, 'N'), ('59', 1, 'Primary', 1, 'N'), ('4', 1, 'Manual', 1, 'Y');
INSERT INTO ONNM (ObjectCode, DfltSeries) VALUES ('202', 1), ('59', 1), ('4', 1);
