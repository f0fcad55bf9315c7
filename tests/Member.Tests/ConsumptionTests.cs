using System.Data;
using System.Linq;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    [Collection("db")]
    public class ConsumptionTests
    {
        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void IntegralAdjustTypesAreAddedChangedAndDeleted(string connectionType)
        {
            Login(connectionType);
            var types = new IntegralAdjustType();
            var model = new MemberModel.IntegralAdjustType { TypeName = "生日积分" + connectionType, Integral = 0, Remark = "r" };

            types.AddAdjustType(ref model);

            Assert.True(model.TypeID > 0);
            DataRow added = types.GetAdjustType().Rows.Cast<DataRow>().Single(r => (int)r["TypeID"] == model.TypeID);
            Assert.Equal("生日积分" + connectionType, added["TypeName"]);
            Assert.Equal(System.DBNull.Value, added["Integral"]);

            model.Integral = 50;
            Assert.Equal("0", types.UpdateAdjustType(model));
            Assert.Equal(50, Scalar("select Integral from IntegralAdjustType where TypeID=" + model.TypeID));

            Assert.Equal("0", types.DeleteAdjustType(model.TypeID));
            Assert.Null(Scalar("select TypeID from IntegralAdjustType where TypeID=" + model.TypeID));
        }
    }
}
