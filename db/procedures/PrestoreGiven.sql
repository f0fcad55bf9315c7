-- Recharge-gift plans: the procedure that PrestoreGiven.cs calls.

-- The valid, unexpired plans that card @CardNo may use: those of the card's branch and those for every branch (OID 0).
CREATE PROCEDURE GetProposalByCardNo
    @CardNo varchar(50)
AS
    SELECT Proposal.* FROM Proposal INNER JOIN CardInfo ON CardInfo.CardNo = @CardNo AND Proposal.OID IN (0, CardInfo.OID)
    WHERE Proposal.IsValid = 1 AND (Proposal.ProposalEndDate IS NULL OR Proposal.ProposalEndDate >= CONVERT(varchar(10), GETDATE(), 23))
GO
