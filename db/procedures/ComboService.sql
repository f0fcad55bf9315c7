-- Items of a service package: the procedure that ComboService.cs calls.

-- Adds item @ItemCode, with its times, to package @ComboID.
CREATE PROCEDURE USP_ComboService_ADD
    @ComboID varchar(50), @ItemType nvarchar(50), @ItemName nvarchar(50), @Times int, @ItemCode varchar(50)
AS
    INSERT INTO ComboService (ComboID, ItemType, ItemName, Times, ItemCode) VALUES (@ComboID, @ItemType, @ItemName, @Times, @ItemCode)
GO
