-- Join (secondary) cards: the procedures that CardInfoJoin.cs calls.

-- Removes the link of join card @JoinCard to main card @MainCard.
CREATE PROCEDURE UP_CardInfoJoin_Delete
    @MainCard nvarchar(50),
    @JoinCard nvarchar(50)
AS
    DELETE FROM CardInfoJoin WHERE MainCard = @MainCard AND JoinCard = @JoinCard
GO

-- The link of join card @JoinCard to main card @MainCard.
CREATE PROCEDURE UP_CardInfoJoin_GetModel
    @MainCard nvarchar(50),
    @JoinCard nvarchar(50)
AS
    SELECT MainCard, JoinCard, IsLoss FROM CardInfoJoin WHERE MainCard = @MainCard AND JoinCard = @JoinCard
GO
