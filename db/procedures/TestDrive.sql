-- Test-drive cards: the procedures that TestDrive.cs calls.

-- Answers 1 when the test-drive card exists, else 0.
CREATE PROCEDURE USP_TestDrive_Exists
    @CardNo varchar(30)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM TestDrive WHERE CardNo = @CardNo)
        SELECT 1
    ELSE
        SELECT 0
END
GO

-- Adds a test-drive card for a member (dates as text, 'null' for none); answers a message, with 成功 on success.
CREATE PROCEDURE USP_TestDrive_ADD
    @MemberID varchar(50),
    @CardNo varchar(90),
    @State int,
    @Creator varchar(50),
    @BeginDate varchar(20),
    @EndDate varchar(20)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM TestDrive WHERE CardNo = @CardNo)
    BEGIN
        SELECT N'试驾卡号已存在'
        RETURN
    END
    INSERT INTO TestDrive (MemberID, CardNo, [State], Creator, CreateTime, BeginDate, EndDate)
    VALUES (CAST(@MemberID AS int), @CardNo, @State, @Creator, GETDATE(), CAST(NULLIF(@BeginDate, 'null') AS datetime), CAST(NULLIF(@EndDate, 'null') AS datetime))
    SELECT N'新增成功'
END
GO

-- Changes the test-drive card @OldCardNo (its number too); answers a message.
CREATE PROCEDURE USP_TestDrive_Update
    @MemberID varchar(50),
    @CardNo varchar(30),
    @State int,
    @Modifier varchar(50),
    @BeginDate datetime,
    @EndDate datetime,
    @OldCardNo varchar(30),
    @Computer varchar(50)
AS
BEGIN
    IF @CardNo <> @OldCardNo AND EXISTS (SELECT 1 FROM TestDrive WHERE CardNo = @CardNo)
    BEGIN
        SELECT N'试驾卡号已存在'
        RETURN
    END
    UPDATE TestDrive SET MemberID = CAST(@MemberID AS int), CardNo = @CardNo, [State] = @State, Modifier = @Modifier, ModifyTime = GETDATE(),
        BeginDate = @BeginDate, EndDate = @EndDate
    WHERE CardNo = @OldCardNo
    IF @@ROWCOUNT = 0
        SELECT N'试驾卡不存在'
    ELSE
        SELECT N'修改成功'
END
GO

-- Deletes a test-drive card; RETURN 0 when it was deleted, 1 when there was none.
CREATE PROCEDURE USP_TestDrive_Delete
    @CardNo varchar(30)
AS
BEGIN
    DELETE FROM TestDrive WHERE CardNo = @CardNo
    IF @@ROWCOUNT = 0
        RETURN 1
    RETURN 0
END
GO

-- Reads one test-drive card.
CREATE PROCEDURE UP_TestDrive_GetModel
    @CardNo varchar(30)
AS
BEGIN
    SELECT * FROM TestDrive WHERE CardNo = @CardNo
END
GO
