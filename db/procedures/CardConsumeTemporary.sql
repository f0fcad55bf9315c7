-- Pending consumptions (ApprovalState 0 pending, 1 posted, 2 cancelled): the procedure that CardConsumeTemporary.cs calls.

-- Cancels pending consumption @ID; answers SUCCESS, or why not when it is not pending.
CREATE PROCEDURE USP_CardConsumeTemporary_Cancel
    @ID int,
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE CardConsumeTemporary SET ApprovalState = 2, ApprovalMan = @Operator, ApprovalDate = GETDATE(), Computer = @Computer
    WHERE ID = @ID AND ApprovalState = 0
    IF @@ROWCOUNT = 0
        SELECT N'该记录不存在或已处理'
    ELSE
        SELECT 'SUCCESS'
END
GO
