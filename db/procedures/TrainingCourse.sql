-- Training courses: the procedures that TrainingCourse.cs calls.

-- Adds a course under the caller's ID; answers a message.
CREATE PROCEDURE USP_TrainingCourse_Add
    @ID varchar(50),
    @ItemCode nvarchar(50),
    @OID int,
    @Teacher varchar(50),
    @Address varchar(300),
    @TrainingTime datetime,
    @Price decimal(18,2),
    @Remark varchar(300),
    @Operator varchar(50),
    @Computer varchar(50),
    @EndTime datetime,
    @ActivityName nvarchar(50)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM TrainingCourse WHERE ID = @ID)
    BEGIN
        SELECT N'课程编号已存在'
        RETURN
    END
    INSERT INTO TrainingCourse (ID, ItemCode, OID, Teacher, Address, TrainingTime, EndTime, Price, Remark, Operator, ActivityName)
    VALUES (@ID, @ItemCode, @OID, @Teacher, @Address, @TrainingTime, @EndTime, @Price, @Remark, @Operator, @ActivityName)
    SELECT N'添加成功'
END
GO

-- Changes a course; answers a message.
CREATE PROCEDURE USP_TrainingCourse_Update
    @ID varchar(50),
    @ItemCode nvarchar(50),
    @OID int,
    @Teacher varchar(50),
    @Address varchar(300),
    @TrainingTime datetime,
    @Price decimal(18,2),
    @Remark varchar(300),
    @Operator varchar(50),
    @Computer varchar(50),
    @EndTime datetime,
    @ActivityName nvarchar(50)
AS
BEGIN
    UPDATE TrainingCourse SET ItemCode = @ItemCode, OID = @OID, Teacher = @Teacher, Address = @Address, TrainingTime = @TrainingTime,
        EndTime = @EndTime, Price = @Price, Remark = @Remark, Operator = @Operator, ActivityName = @ActivityName
    WHERE ID = @ID
    IF @@ROWCOUNT = 0
        SELECT N'课程不存在'
    ELSE
        SELECT N'修改成功'
END
GO

-- Lists the courses that meet the caller's condition (all when it is empty).
CREATE PROCEDURE USP_TrainingCourse_GetList
    @Where varchar(1000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(2000)
    SET @sql = N'SELECT * FROM TrainingCourse'
    IF LTRIM(RTRIM(ISNULL(@Where, ''))) <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    EXEC sp_executesql @sql
END
GO

-- Deletes a course; answers a message.
CREATE PROCEDURE USP_TrainingCourse_Del
    @ID varchar(50),
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    DELETE FROM TrainingCourse WHERE ID = @ID
    IF @@ROWCOUNT = 0
        SELECT N'课程不存在'
    ELSE
        SELECT N'删除成功'
END
GO
