/*
 * Builds the child objects of the shop and ranking popups and registers factories for the shop's
 * list items. Each part is created under a popup or one of its tab contents, then handed to Wire
 * with the name of the field it fills. Button callbacks are given as method-name strings to
 * Clickable and ButtonField. The order of ShopTabs fixes which content index each list lands
 * under. The normal package item looks up the plus icon and reward items by their prefab names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The shop and ranking popups' tabs and lists, and the shop's list item prefabs.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Order matters: contents[0] is Package and contents[4] is Gold, and a tab's position is
        /// the index its button reports, so reordering moves lists between tabs.
        /// </summary>
        private static readonly string[] ShopTabs = { "Package", "Figure", "Item", "Gem", "Gold" };

        /// <summary>Five tabs (package, figure, item, gem, gold), each a content object that holds its lists.</summary>
        private static void BuildShop(UIPopupShop shop, OutgameController controller)
        {
            Transform group = Ui("~tapButtonGroup", shop.transform, typeof(GridLayoutGroup)).transform;
            UITab tab = Ui("~uiTab", shop.transform, typeof(UITab)).GetComponent<UITab>();
            List<UITab.TabButton> buttons = new List<UITab.TabButton>();
            List<Transform> contents = new List<Transform>();
            List<Text> titles = new List<Text>();
            foreach (string name in ShopTabs)
            {
                // contents.Count is read before this tab's content is added below, so it equals
                // the tab's own index: 0 for Package through 4 for Gold.
                GameObject button = Clickable(group, shop, "OnTapButtonClicked", contents.Count, name + " Tab").gameObject;
                Text title = Ui("~tapTitleText", button.transform, typeof(Text)).GetComponent<Text>();
                buttons.Add(new UITab.TabButton { background = button.GetComponent<Image>(), text = title });
                titles.Add(title);
                contents.Add(Ui(name + " Content", shop.transform).transform);
            }
            // buttons and contents are filled in the same loop, so a button's index is also the
            // index of its content.
            Wire(tab, "tabButtons", buttons);
            Wire(tab, "tabContents", contents);
            Wire(shop, "uiTab", tab);
            Wire(shop, "tapButtonGroup", group);
            Wire(shop, "tapTitleText", titles);

            // Both package lists sit in the same Package content.
            ShopPart(shop, "packageListParentTransform", contents[0]);
            ShopPart(shop, "packageSandboxListParentTransform", contents[0]);
            ShopPart(shop, "figureListParentTransform", contents[1]);
            ShopPart(shop, "remainFigureRefreshTimeText", contents[1], typeof(Text));
            Clickable(contents[1], shop, "OnFigureShopRefresh");
            // The gacha list goes to the controller rather than the shop, together with the
            // ListItemGacha prefab registered in RegisterShopPrefabs.
            Transform gachaList = Ui("~gachaListParentTransform", contents[1]).transform;
            Wire(controller, "gachaListParentTransform", gachaList);
            Wire(controller, "listItemGachaPrefab", Prefab("ListItemGacha"));
            ShopPart(shop, "boosterListParentTransform", contents[2]);
            foreach (string field in new[] { "adsLeftTimeText", "unlimitedRespawnText", "respawnTicketText", "figure2xText", "gold2xText" })
                ShopPart(shop, field, contents[2], typeof(Text));
            // The overlay's transform is kept so its text can be created inside it.
            Transform overlay = ShopPart(shop, "vipOverlay", contents[2]);
            ShopPart(shop, "vipOverlayText", overlay, typeof(Text));
            ShopPart(shop, "gemListParentTransform", contents[3]);
            ShopPart(shop, "goldListParentTransform", contents[4]);
            // The three texts sit under the Package, Gem and again the Package content, in that
            // list order.
            List<Text> noItemTexts = new List<Text>
            {
                Ui("~noItemText", contents[0], typeof(Text)).GetComponent<Text>(),
                Ui("~noItemText", contents[3], typeof(Text)).GetComponent<Text>(),
                Ui("~noItemText", contents[0], typeof(Text)).GetComponent<Text>(),
            };
            Wire(shop, "noItemTextList", noItemTexts);
        }

        /// <summary>A part of a popup named after its field, under its tab's content.</summary>
        private static Transform ShopPart(Component popup, string field, Transform parent, System.Type component = null)
        {
            // The object takes the field's name with a "~" prefix; for example,
            // "gemListParentTransform" becomes "~gemListParentTransform".
            GameObject go = component == null ? Ui("~" + field, parent) : Ui("~" + field, parent, component);
            // With no component type the field gets the Transform, otherwise the component of that
            // type; the cast to object gives both branches of the conditional one type.
            Wire(popup, field, component == null ? (object)go.transform : go.GetComponent(component));
            // The transform is returned so callers can nest parts inside it, as with vipOverlay
            // and lastRankingButton.
            return go.transform;
        }

        /// <summary>Three tabs: the world and region tabs show the same table with their own rows; the hall of fame its own.</summary>
        private static void BuildRanking(UIPopupRanking ranking)
        {
            // World and Region share this one table, and each fills it with its own rows.
            Transform table = Ui("Ranking Content", ranking.transform).transform;
            Transform hallOfFame = Ui("Hall Of Fame Content", ranking.transform).transform;
            List<UIPopupRanking.TabButton> buttons = new List<UIPopupRanking.TabButton>();
            foreach (string name in new[] { "World", "Region", "Hall Of Fame" })
            {
                // buttons.Count is the tab index here too: World 0, Region 1, Hall Of Fame 2.
                GameObject button = Clickable(ranking.transform, ranking, "OnTabButton", buttons.Count, name + " Tab").gameObject;
                buttons.Add(new UIPopupRanking.TabButton
                {
                    background = button.GetComponent<Image>(),
                    icon = Ui("Icon", button.transform, typeof(Image)).GetComponent<Image>(),
                    button = button.GetComponent<Button>(),
                });
            }
            Wire(ranking, "tabButtons", buttons);
            // Indices 0 and 1 both map to the shared table, and index 2 maps to the hall of fame.
            Wire(ranking, "tabContents", new List<Transform> { table, table, hallOfFame });
            // Four rank background sprites; the figure shop item reuses the same set for its
            // grades.
            Wire(ranking, "backgroundColorList", Sprites("rank background", 4));

            foreach (string field in new[] { "titleText", "lastSeasonRankingTitleText", "firstSeasonRankingInfoText", "noLastRankingText", "myRankingTitleText" })
                ShopPart(ranking, field, table, typeof(Text));
            ShopPart(ranking, "lastRankingProfileListParentTransform", table);
            ShopPart(ranking, "rankingProfileListParentTransform", table);
            Transform lastRankingButton = ShopPart(ranking, "lastRankingButton", table, typeof(Button));
            ShopPart(ranking, "lastSeasonRankingShowButtonText", lastRankingButton, typeof(Text));
            // Two alternative subtrees hold the player's own row, one without data and one with
            // it; both are wired as GameObjects.
            Transform without = Ui("~withoutDataFormat", table).transform;
            Wire(ranking, "withoutDataFormat", without.gameObject);
            ShopPart(ranking, "noMyRankingText", without, typeof(Text));
            Transform with = Ui("~withDataFormat", table).transform;
            Wire(ranking, "withDataFormat", with.gameObject);
            foreach (string field in new[] { "rankNumber", "nickname", "kdaInfo", "score" })
                ShopPart(ranking, field, with, typeof(Text));
            ShopPart(ranking, "usedCharacter", with, typeof(Image));
            ShopPart(ranking, "usedCharacterBackgroundImage", with, typeof(Image));

            ShopPart(ranking, "hallOfFameTitleText", hallOfFame, typeof(Text));
            ShopPart(ranking, "top5RankingProfileListParentTransform", hallOfFame);
            // The left and right buttons sit only under the hall of fame content.
            ButtonField(ranking, "leftButton", ranking, "OnLeftButtonClicked", null, hallOfFame);
            ButtonField(ranking, "rightButton", ranking, "OnRightButtonClicked", null, hallOfFame);
        }

        /// <summary>The shop's list items that need more than the fill gives: a titled ad button, the grade and price icons.</summary>
        private static void RegisterShopPrefabs()
        {
            // Each registration stores a lambda, so every call builds a fresh, unparented item.
            Engine.RegisterPrefab("ListItemGem", () =>
            {
                GameObject item = Ui("ListItemGem", null, typeof(ListItemGem));
                ListItemGem gem = item.GetComponent<ListItemGem>();
                ButtonField(gem, "purchaseButton", gem, "OnPurchaseButton");
                // ButtonField returns the button, and the ad button's text is created inside it.
                Ui("Text", ButtonField(gem, "adButton", gem, "OnAdButton").transform, typeof(Text));
                return item;
            });
            Engine.RegisterPrefab("ListItemFigureShop", () =>
            {
                GameObject item = Ui("ListItemFigureShop", null, typeof(ListItemFigureShop));
                ListItemFigureShop figure = item.GetComponent<ListItemFigureShop>();
                // Hidden until the entry's layout shows one: a sold-out entry shows neither.
                ButtonField(figure, "button", figure, "OnPurchaseButton").gameObject.SetActive(false);
                ButtonField(figure, "iconButton", figure, "OnPurchaseButton").gameObject.SetActive(false);
                // The price icon list holds two sprites.
                Wire(figure, "gradeImageList", Sprites("rank background", 4));
                Wire(figure, "buttonIconImageList", Sprites("price icon", 2));
                return item;
            });
            Engine.RegisterPrefab("ListItemGacha", () =>
            {
                GameObject item = Ui("ListItemGacha", null, typeof(ListItemGacha));
                ListItemGacha gacha = item.GetComponent<ListItemGacha>();
                ButtonField(gacha, "button", gacha, "OnGachaButton");
                ButtonField(gacha, "iconButton", gacha, "OnGachaButton");
                // Besides its two gacha buttons, the item has a third clickable that opens its
                // info.
                Clickable(item.transform, gacha, "OnGachaInfoButton");
                return item;
            });
            Engine.RegisterPrefab("ListItemPlusIcon", () => Ui("ListItemPlusIcon", null, typeof(Image)));
            // This item refers to the reward and plus icon items by name, so those names must
            // match their registrations.
            Engine.RegisterPrefab("ListItemNormalPackage", () =>
            {
                GameObject item = Ui("ListItemNormalPackage", null, typeof(ListItemNormalPackage));
                ListItemNormalPackage package = item.GetComponent<ListItemNormalPackage>();
                Clickable(item.transform, package, "OnPurchaseButton");
                Wire(package, "listItemNormalPackageRewardPrefab", Prefab("ListItemNormalPackageReward"));
                Wire(package, "listItemPlusIconPrefab", Prefab("ListItemPlusIcon"));
                Wire(package, "itemIconList", Sprites("reward icon", 3));
                return item;
            });
            Engine.RegisterPrefab("ListItemSubscriptionPackage", () =>
            {
                GameObject item = Ui("ListItemSubscriptionPackage", null, typeof(ListItemSubscriptionPackage));
                Clickable(item.transform, item.GetComponent<ListItemSubscriptionPackage>(), "OnPurchaseButton");
                List<GameObject> rewards = new List<GameObject>();
                List<Text> rewardTexts = new List<Text>();
                // Six reward slots, each with its own text; both lists are filled together, so
                // index i in one matches index i in the other.
                for (int i = 0; i < 6; i++)
                {
                    GameObject reward = Ui("~rewardList", item.transform);
                    rewards.Add(reward);
                    rewardTexts.Add(Ui("~rewardTextList", reward.transform, typeof(Text)).GetComponent<Text>());
                }
                Wire(item.GetComponent<ListItemSubscriptionPackage>(), "rewardList", rewards);
                Wire(item.GetComponent<ListItemSubscriptionPackage>(), "rewardTextList", rewardTexts);
                return item;
            });
        }
    }
}
