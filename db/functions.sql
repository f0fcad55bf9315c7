-- Scalar functions the DAL's SQL text calls.
-- A table whose ID is varchar is keyed by the branch's OrgID followed by a running number:
-- the DAL writes '<OrgID>'+[dbo].[fn_GetMaxNum]('CardRevisionHistory',<OrgID>).
-- These functions give the next free running number of that table and branch, as text,
-- one above the highest number the branch's IDs hold (1 for the first).

-- Running number of 3 digits (more once a branch passes 999).
CREATE FUNCTION dbo.fn_GetMaxNum (@TableName varchar(50), @OID int)
RETURNS varchar(20)
AS
BEGIN
    DECLARE @Prefix varchar(20), @Num int
    SET @Prefix = CAST(@OID AS varchar(20))
    IF @TableName = 'CardRevisionHistory'
        SELECT @Num = MAX(CAST(SUBSTRING(ID, LEN(@Prefix) + 1, 20) AS int))
        FROM CardRevisionHistory
        WHERE OID = @OID AND LEFT(ID, LEN(@Prefix)) = @Prefix AND LEN(ID) > LEN(@Prefix)
    ELSE
        RETURN NULL
    SET @Num = ISNULL(@Num, 0) + 1
    IF @Num > 999
        RETURN CAST(@Num AS varchar(20))
    RETURN RIGHT('000' + CAST(@Num AS varchar(20)), 3)
END
GO

-- Running number of 6 digits.
CREATE FUNCTION dbo.fn_GetMaxNum6 (@TableName varchar(50), @OID int)
RETURNS varchar(20)
AS
BEGIN
    DECLARE @Prefix varchar(20), @Num int
    SET @Prefix = CAST(@OID AS varchar(20))
    IF @TableName = 'IniPresent'
        SELECT @Num = MAX(CAST(RIGHT(ID, 6) AS int))
        FROM IniPresent
        WHERE LEFT(ID, LEN(@Prefix)) = @Prefix AND LEN(ID) = LEN(@Prefix) + 6
    ELSE
        RETURN NULL
    SET @Num = ISNULL(@Num, 0) + 1
    RETURN RIGHT('000000' + CAST(@Num AS varchar(20)), 6)
END
GO
