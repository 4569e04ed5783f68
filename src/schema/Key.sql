-- Empty Key.mdb of an intermediate level: its child rows SF (and Cans_Ass, from CansAss.sql).
CREATE TABLE SF (ID int, Code text COLLATE NOCASE, Description text, Ext_Code text, Path text, Note1 text, Note2 text, Note3 text, Reserved1 text, Reserved2 text, Flags int, BarCode text);
