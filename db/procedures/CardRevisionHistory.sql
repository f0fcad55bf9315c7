-- Card history: the procedure that CardRevisionHistory.cs calls.

-- Lists the history rows (with the card's customer name) that meet the caller's condition @Where, oldest first.
CREATE PROCEDURE USP_CardRevisionHistory_GetList
    @Where varchar(1000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(max)
    SET @sql = N'SELECT * FROM (SELECT CardRevisionHistory.*, CardInfo.CustomerName FROM CardRevisionHistory LEFT JOIN CardInfo ON CardInfo.CardNo = CardRevisionHistory.CardNo) AS History'
    IF ISNULL(@Where, '') <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    SET @sql = @sql + N' ORDER BY CreateDate, ID'
    EXEC sp_executesql @sql
END
GO
