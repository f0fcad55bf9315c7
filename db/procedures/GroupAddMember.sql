-- Members in customer groups: the procedures that GroupAddMember.cs and CardInfo.cs call.

-- Puts a member into a group (once); answers the MemberID, which GroupAddMember.Add keeps in its model.
CREATE PROCEDURE GroupAddMember_ADD
    @GroupID int,
    @MemberID int
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM GroupAddMember WHERE GroupID = @GroupID AND MemberID = @MemberID)
        INSERT INTO GroupAddMember (GroupID, MemberID) VALUES (@GroupID, @MemberID)
    RETURN @MemberID
END
GO

-- Takes a member out of a group.
CREATE PROCEDURE GroupAddMember_Delete
    @GroupID int,
    @MemberID int
AS
BEGIN
    DELETE FROM GroupAddMember WHERE GroupID = @GroupID AND MemberID = @MemberID
END
GO
