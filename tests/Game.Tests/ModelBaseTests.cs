using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class ModelBaseTests
    {
        [Fact]
        public void ToJsonAndFromJsonKeepFieldsAndLists()
        {
            InventoryModel saved = new InventoryModel
            {
                GemCount = 120,
                GoldCount = 3400,
                isVIPMemberEver = true,
                NextRefreshFigureShopTime = 1234567.5,
                PurchasedNormalPackageList = new List<string> { "package_starter" },
                OwnedDebrisList = new List<DebrisModel> { new DebrisModel { Id = "character_001_a", Count = 3 } },
            };

            InventoryModel loaded = (InventoryModel)new InventoryModel().FromJson(saved.ToJson());

            Assert.Equal(120, loaded.GemCount);
            Assert.Equal(3400, loaded.GoldCount);
            Assert.True(loaded.isVIPMemberEver);
            Assert.Equal(1234567.5, loaded.NextRefreshFigureShopTime);
            Assert.Equal(new[] { "package_starter" }, loaded.PurchasedNormalPackageList);
            Assert.Equal("character_001_a", loaded.OwnedDebrisList[0].Id);
            Assert.Equal(3, loaded.OwnedDebrisList[0].Count);
        }

        [Fact]
        public void FromJsonLeavesFieldsTheJsonLacks()
        {
            UserModel user = new UserModel { Nickname = "Kept", Level = 7, trophyCount = 30 };

            user.FromJson("{\"Level\":8}");

            Assert.Equal(8, user.Level);
            Assert.Equal("Kept", user.Nickname);
            Assert.Equal(30, user.trophyCount);
        }
    }
}
