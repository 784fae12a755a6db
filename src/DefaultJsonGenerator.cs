using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the records of a new user. ServerNetworkManager saves them, after drawing the first daily
/// quest into CurrentQuest and adding the catalog's initial heroes to the inventory.
/// </summary>
public class DefaultJsonGenerator : MonoBehaviour
{
    public UserModel GenerateDefaultUserData(string authKey)
    {
        UserModel userModel = new UserModel();
        userModel.UniqueId = authKey;
        userModel.FaceBookId = "";
        userModel.LastParticipatedSeason = 0;
        userModel.Level = 1;
        userModel.Exp = 0;
        // An empty nickname keeps the nickname popup open until the user chooses one.
        userModel.Nickname = "";
        // The neutral flag until the user picks a country.
        userModel.FlagIndex = FlagDataManager.Instance.GetFlagResourceListCount() - 1;
        userModel.CharacterStatList = new List<StatModel>();
        userModel.isAgreeGDPR = false;
        userModel.newbieRoomProgress = 0;
        userModel.playCountForAds = 0;
        userModel.trophyCount = 0;
        return userModel;
    }

    public InventoryModel GenerateDefaultInventoryModel()
    {
        CatalogModel catalog = ServerNetworkManager.Instance.CatalogInfo;
        double now = (System.DateTime.Now.ToLocalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds;

        InventoryModel inventoryModel = new InventoryModel();
        inventoryModel.FreeRespawnTicket = 0;

        // The first daily quest starts at once, as RenewDailyQuest starts the later ones.
        inventoryModel.CurrentQuest = new QuestModel();
        inventoryModel.IsQuestActive = true;
        inventoryModel.IsAvailableQuestTimeShorten = false;
        inventoryModel.CurrentQuestGetTime = now;
        inventoryModel.NextQuestReceiveTime = -1;

        inventoryModel.CharacterSlotSize = catalog != null && catalog.InitialCharacterIdList != null ? catalog.InitialCharacterIdList.Count : 0;
        inventoryModel.PurchasedNormalPackageList = new List<string>();
        inventoryModel.PurchasedCharacterList = new List<CharacterInstanceModel>();
        inventoryModel.OwnedDebrisList = new List<DebrisModel>();
        inventoryModel.MyFigureShopList = new List<MyFigureShopModel>();
        return inventoryModel;
    }
}
