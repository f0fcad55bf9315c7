/*
 * Runs a plain select against each view name the data access layer reads, under connection type 1,
 * and expects a table back for every one. Both spellings, View_CardInfo and VIEW_CardInfo, are
 * listed.
 */
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    [Collection("db")]
    public class DatabaseTests
    {
        [Fact]
        public void EveryViewTheDataAccessLayerReadsAnswers()
        {
            Login("1");
            foreach (string view in new[]
            {
                "View_Member", "View_MemberCateringIndustry", "View_CardInfo", "VIEW_CardInfo", "View_ActivityDetail", "VIEW_CardInMoney",
                "View_RestoreGiven", "VIEW_CardUpgrade", "VIEW_CardIntegralAdjust", "VIEW_EmployeeInfo", "View_CardConsume", "View_CardConsumeDetail",
                "View_CardConsumeCateringIndustry", "View_ServiceItem", "View_ServiceItemClothing", "View_ServiceItemTrainingCourse", "View_ServiceItem_baobao",
            })
                Assert.NotNull(Sql("select * from " + view));
        }
    }
}
