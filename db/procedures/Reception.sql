-- Card claims: the procedure that Reception.cs calls.

-- Cancels (deletes) a claim; answers a message.
CREATE PROCEDURE USP_Reception_Cancel
    @ID varchar(50),
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    DELETE FROM Reception WHERE ID = @ID
    IF @@ROWCOUNT = 0
        SELECT N'领用记录不存在'
    ELSE
        SELECT N'取消成功'
END
GO
