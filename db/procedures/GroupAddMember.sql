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

-- The next group number: the largest GroupID + 1.
CREATE PROCEDURE GroupAddMember_GetMaxId
AS
SELECT ISNULL(MAX(GroupID), 0) + 1 FROM GroupAddMember
GO

-- RETURN 1 when the member is in the group, else 0.
CREATE PROCEDURE GroupAddMember_Exists
    @GroupID int,
    @MemberID int
AS
BEGIN
    IF EXISTS (SELECT 1 FROM GroupAddMember WHERE GroupID = @GroupID AND MemberID = @MemberID)
        RETURN 1
    RETURN 0
END
GO

-- Moves the member into group @GroupID.
CREATE PROCEDURE GroupAddMember_Update
    @GroupID int,
    @MemberID int
AS
UPDATE GroupAddMember SET GroupID = @GroupID WHERE MemberID = @MemberID
GO

-- The member's group.
CREATE PROCEDURE GroupAddMember_GetModel
    @MemberID int
AS
SELECT GroupID, MemberID FROM GroupAddMember WHERE MemberID = @MemberID
GO
