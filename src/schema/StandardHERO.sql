-- Empty standard workbook: each sheet is a table named <sheet>$, every cell text; Settings$ holds the rows the export updates.
CREATE TABLE [Settings$] ([COLONNA1] text,[COLONNA2] text,[COLONNA3] text,[COLONNA4] text,[COLONNA5] text,[COLONNA6] text,[COLONNA7] text,[COLONNA8] text,[COLONNA9] text,[COLONNA10] text,[COLONNA11] text,[COLONNA12] text,[COLONNA13] text,[COLONNA14] text,[COLONNA15] text);
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Level Structure');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Level1 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Level2 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Level3 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Level4 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Formula');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Base Quantity Conversion Factor');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Key1 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Key2 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Key3 Name');
INSERT INTO [Settings$] ([COLONNA1]) VALUES ('Maximum number of colorants');
CREATE TABLE [Colorants$] ([Code] text, [Description] text, [SpecificWeight(g/ml)] text, [R] text, [G] text, [B] text);
CREATE TABLE [Bases$] ([Code] text, [Description] text, [SpecificWeight(g/ml)] text);
CREATE TABLE [Cans$] ([Code] text, [Description] text, [Capacity ml] text);
CREATE TABLE [Formulas$] ([Level1] text, [Level2] text, [Level3] text, [Key1] text, [Key2] text, [Key3] text, [Base] text, [Base_Qty] text, [Col1] text,[Col2] text,[Col3] text,[Col4] text,[Col5] text,[Col6] text,[Col7] text,[Col8] text,[Col9] text,[Col10] text,[Col11] text,[Col12] text,[Qty1] text,[Qty2] text,[Qty3] text,[Qty4] text,[Qty5] text,[Qty6] text,[Qty7] text,[Qty8] text,[Qty9] text,[Qty10] text,[Qty11] text,[Qty12] text, [R] text, [G] text, [B] text, [Note1] text, [Note2] text, [Note3] text);
