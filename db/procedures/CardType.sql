-- Card types: the procedures that CardType.cs calls.

-- Adds card type @TypeCode; RETURNs the number of rows added (1).
CREATE PROCEDURE UP_CardType_ADD
    @TypeCode int, @CardTypeName nvarchar(50), @CardLevel nvarchar(50), @CardMoney int, @CardUpMoney int, @YearFee decimal(18,2),
    @DiscountByYearFee bit, @PeriodOfValidity int, @YearFeeIntegral int, @CardUpDeductIntegral int, @CardUpOweIntegral int,
    @CardUpConsuMoney int, @POVUnit nvarchar(2), @CardUpInMoney int, @CardUpInMoney2 int, @OneTimeConsumeIntegral int
AS
BEGIN
    INSERT INTO CardType (TypeCode, CardTypeName, CardLevel, CardMoney, CardUpMoney, YearFee, DiscountByYearFee, PeriodOfValidity,
        YearFeeIntegral, CardUpDeductIntegral, CardUpOweIntegral, CardUpConsuMoney, POVUnit, CardUpInMoney, CardUpInMoney2, OneTimeConsumeIntegral)
    VALUES (@TypeCode, @CardTypeName, @CardLevel, @CardMoney, @CardUpMoney, @YearFee, @DiscountByYearFee, @PeriodOfValidity,
        @YearFeeIntegral, @CardUpDeductIntegral, @CardUpOweIntegral, @CardUpConsuMoney, @POVUnit, @CardUpInMoney, @CardUpInMoney2, @OneTimeConsumeIntegral)
    RETURN @@ROWCOUNT
END
GO

-- Changes card type @TypeCode.
CREATE PROCEDURE UP_CardType_Update
    @TypeCode int, @CardTypeName nvarchar(50), @CardLevel nvarchar(50), @CardMoney int, @CardUpMoney int, @YearFee decimal(18,2),
    @DiscountByYearFee bit, @PeriodOfValidity int, @YearFeeIntegral int, @CardUpDeductIntegral int, @CardUpOweIntegral int,
    @CardUpConsuMoney int, @POVUnit nvarchar(2), @CardUpInMoney int, @CardUpInMoney2 int, @OneTimeConsumeIntegral int
AS
    UPDATE CardType SET CardTypeName = @CardTypeName, CardLevel = @CardLevel, CardMoney = @CardMoney, CardUpMoney = @CardUpMoney,
        YearFee = @YearFee, DiscountByYearFee = @DiscountByYearFee, PeriodOfValidity = @PeriodOfValidity, YearFeeIntegral = @YearFeeIntegral,
        CardUpDeductIntegral = @CardUpDeductIntegral, CardUpOweIntegral = @CardUpOweIntegral, CardUpConsuMoney = @CardUpConsuMoney,
        POVUnit = @POVUnit, CardUpInMoney = @CardUpInMoney, CardUpInMoney2 = @CardUpInMoney2, OneTimeConsumeIntegral = @OneTimeConsumeIntegral
    WHERE TypeCode = @TypeCode
GO

-- Deletes card type @TypeCode.
CREATE PROCEDURE UP_CardType_Delete
    @TypeCode int
AS
    DELETE FROM CardType WHERE TypeCode = @TypeCode
GO

-- Reads card type @TypeCode.
CREATE PROCEDURE UP_CardType_GetModel
    @TypeCode int
AS
    SELECT * FROM CardType WHERE TypeCode = @TypeCode
GO
