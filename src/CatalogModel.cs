/*
 * Serializable shop and catalog configuration: version strings, an ad chance, free respawn-ticket
 * and free-gem values, reset-ticket settings, the figure shop, gacha and goods lists, package
 * lists by kind, character unlock prices and initial character ids. SuccessionRespawnPrice is the
 * only field with an initial value (15); all others start at their type's defaults.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CatalogModel : ModelBase
{
    public string MinVersion;
    public string ReviewVersion;

    public float StartIngameAdsPossibility;

    public int MaximumFreeTrialRespawnTicket;
    public int RewardFreeTrialRespawnTicket;

    public int FreeGemReward;
    public double FreeGemRefreshTime;

    public int SuccessionRespawnPrice = 15;

    public ResetTicketModel ResetTicket;
    public FigureItemShopModel FigureItemShopInfo;

    public List<GachaModel> GachaList;
    public List<GoodsModel> GoodsList;

    public List<PackageModel> NormalPackageList;
    public List<PackageModel> SandboxPackageList;
    public List<SubscriptionPackageModel> SubscriptionPackageList;
    public List<PackageModel> VIPPackageList;

    public List<CharacterUnlockInfoModel> CharacterUnlockInfoList;

    public int PremiumUnlockLevelValue;
    public List<string> InitialCharacterIdList;
}
