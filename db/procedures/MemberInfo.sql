-- Members: the procedure that MemberInfo.cs calls.

-- The members attending the activity.
CREATE PROCEDURE Attendee_Sel
    @ActivityID int
AS
SELECT A.ActivityID, M.MemberID, M.FirstName, M.LastName, M.Mobile
FROM Attendee A INNER JOIN Member M ON A.MemberID = M.MemberID
WHERE A.ActivityID = @ActivityID
GO
