-- The rows the code needs to exist: the settings the DAL reads, the running numbers, the opinion types.

-- Settings (SysSeting.KeyWord) read by the DAL.
INSERT INTO SysSeting (KeyWord, [Value]) VALUES ('BreakTheRulesMessages', '')
INSERT INTO SysSeting (KeyWord, [Value]) VALUES ('MergeIniGivenMoneyAndPricipal', '0')
INSERT INTO SysSeting (KeyWord, [Value]) VALUES ('GivenPrincipal', '')
INSERT INTO SysSeting (KeyWord, [Value]) VALUES ('TimeLong', '60')
INSERT INTO SysSeting (KeyWord, [Value]) VALUES ('MoneyToIntegral', '1')
GO

-- Running numbers read by CardInfo.Untread (branch 1, the head office).
INSERT INTO TableRunningNumber (TableName, OID, RunningNumber) VALUES ('CardInMoney', 1, 1)
GO

-- Opinion types listed by OpinionType_Sel.
INSERT INTO OpinionType (TypeName) VALUES (N'投诉')
INSERT INTO OpinionType (TypeName) VALUES (N'建议')
INSERT INTO OpinionType (TypeName) VALUES (N'表扬')
INSERT INTO OpinionType (TypeName) VALUES (N'咨询')
GO
