-- Group prices: the procedure that GroupPrice.cs calls.

-- Approves or rejects (@ApprovalState) the pending group-price bill @BillNo;
-- answers 'SUCCESS', or a message when no such bill awaits approval.
CREATE PROCEDURE USP_CardConsumeTemporary_Approve
    @BillNo nvarchar(50), @ApprovalState int, @ApprovalMan varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE CardConsumeTemporary SET ApprovalState = @ApprovalState, ApprovalMan = @ApprovalMan, ApprovalDate = GETDATE(), Computer = @Computer
    WHERE BillNo = @BillNo AND ApprovalState = 0 AND IsUndo = 0
    IF @@ROWCOUNT = 0
        SELECT N'单据不存在或已审批'
    ELSE
        SELECT 'SUCCESS'
END
GO
