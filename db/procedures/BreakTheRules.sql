-- Traffic violations: the procedure that BreakTheRules.cs calls.

-- Lists the violations that meet the caller's condition (all when it is empty).
CREATE PROCEDURE USP_BreakTheRules_GetList
    @Where varchar(max) = ''
AS
BEGIN
    DECLARE @sql nvarchar(max)
    SET @sql = N'SELECT * FROM BreakTheRules'
    IF ISNULL(@Where, '') <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    EXEC sp_executesql @sql
END
GO
