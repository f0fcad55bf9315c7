using System.Data;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    [Collection("db")]
    public class CardTests
    {
        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ChinaCityListsTheCitiesTheCallerAsksFor(string connectionType)
        {
            Login(connectionType);
            Exec("delete from ChinaCity where CityPostCode like '97%'; insert into ChinaCity(CityName,CityPostCode,CitySimple) values('测试省','970000',null); insert into ChinaCity(CityName,CityPostCode,CitySimple) values('测试市','970100','测试')");

            DataTable cities = new ChinaCity().GetList("select CityName from ChinaCity where CityPostCode like '97%' and right(CityPostCode,2)='00' and CitySimple is not null");

            Assert.Single(cities.Rows);
            Assert.Equal("测试市", cities.Rows[0]["CityName"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ForegroundLooksUpCardsByCode(string connectionType)
        {
            Login(connectionType);
            Exec("delete from CardInfo where CardNo='FG" + connectionType + "'; insert into CardInfo(CardNo,MemberID,ICCardID) values('FG" + connectionType + "',-42,'IC" + connectionType + "')");
            var foreground = new ucSAForeground();

            Assert.Equal("FG" + connectionType, foreground.CardNoSelByCode("select CardNo from CardInfo where ICCardID='IC" + connectionType + "'"));
            Assert.Equal("-42", foreground.MemberIDSelByCode("select MemberID from CardInfo where CardNo='FG" + connectionType + "'"));
            Assert.Equal("", foreground.CardNoSelByCode("select CardNo from CardInfo where ICCardID='none'"));
            DataSet both = foreground.DataSel("select CardNo from CardInfo where CardNo='FG" + connectionType + "'; select MemberID from CardInfo where CardNo='FG" + connectionType + "'");
            Assert.Equal(2, both.Tables.Count);
            Assert.Equal(-42, both.Tables[1].Rows[0][0]);
        }
    }
}
