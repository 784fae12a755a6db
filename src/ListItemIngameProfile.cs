/*
 * Shows one character card in the respawn screen's selection list and handles choosing or
 * unlocking that character. UpdateEntity keeps a reference to the CharacterModel and sets the
 * badges, level, name, rank background and portrait from the flags passed in. Selecting the card
 * hands its id to UIViewRespawnHUD and refreshes the list. Unlocking pauses the lobby countdown,
 * asks for confirmation and plays a rewarded ad. A finished ad respawns with this character, and a
 * cancel or a failed ad resumes the countdown.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// 재소환 화면에서 인게임 캐릭터 변경 어답터에 적용되는 엔트리 뷰 클래스
/// </summary>
public class ListItemIngameProfile : MonoBehaviour
{
    // 보유하고 있는 피겨 인스턴스 1 개를 레퍼런싱
    private CharacterModel referencedCharacter;

    [SerializeField] private GameObject selectedBadge;
    [SerializeField] private GameObject newBadge;
    /// <summary>
    /// Portraits are looked up by sprite name, while backgrounds are indexed by rank.
    /// </summary>
    [SerializeField] private List<Sprite> portraitImageList;
    [SerializeField] private List<Sprite> backgroundColorList;
    [SerializeField] private Image profileBackground;
    [SerializeField] private Image heroProfilePic;
    [SerializeField] private Text heroLevelText;
    [SerializeField] private Text heroNameText;
    /// <summary>
    /// Tint applied to the portrait of a character the player does not own.
    /// </summary>
    [SerializeField] private Color unpurchasedProfileColor;
    [SerializeField] private GameObject unLockObject;
    [SerializeField] private GameObject unavailableObject;
    [SerializeField] private Button selectButton;

    /// <summary>
    /// 재소환 화면의 프로필 리스트 엔트리를 업데이트 하는 메소드
    /// </summary>
    /// <param name="characterModel">캐릭터 식별자</param>
    /// <param name="isLock">잠김 여부</param>
    /// <param name="isSelected">선택된 캐릭터 표시 여부</param>
    /// <param name="isPurchased">획득한 캐릭터 여부</param>
    /// <param name="isNew">신규 캐릭터 여부</param>
    public void UpdateEntity(CharacterModel characterModel, bool isLock, bool isSelected, bool isPurchased, bool isNew)
    {
        referencedCharacter = characterModel;

        // Clears both overlays first, and the isLock and isPurchased checks below turn them back
        // on as needed.
        unLockObject.gameObject.SetActive(false);
        unavailableObject.gameObject.SetActive(false);

        if (isNew)
        {
            newBadge.SetActive(true);
        }
        else
        {
            newBadge.SetActive(false);
        }

        if (isPurchased)
        {
            // Owned characters show their level from the matching inventory entry, and other
            // characters show level 1.
            heroLevelText.text = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList
                .First(n => n.Id == referencedCharacter.Id).Level.ToString();
        }
        else
        {
            heroLevelText.text = "1";
        }

        heroNameText.text = (LanguageManager.Instance.GetTextValue("Hero.Name.Last." + referencedCharacter.Id));

        profileBackground.sprite = backgroundColorList[(int)characterModel.RankType];

        if (isLock)
        {
            unLockObject.SetActive(true);
        }
        else
        {
            unLockObject.SetActive(false);
        }

        if (isSelected)
        {
            selectedBadge.SetActive(true);
        }
        else
        {
            selectedBadge.SetActive(false);
        }

        if (isPurchased)
        {
            unavailableObject.SetActive(false);
        }
        else
        {
            // Unowned cards are tinted, covered and made unclickable so they cannot be chosen for
            // respawn.
            heroProfilePic.color = unpurchasedProfileColor;
            unavailableObject.SetActive(true);
            selectButton.interactable = false;
        }

        // Matches "portrait_" plus the id without its first ten characters, and leaves the sprite
        // null when no name matches.
        heroProfilePic.sprite = portraitImageList.FirstOrDefault(n => n.name == "portrait_" + characterModel.Id.Substring(10));
    }

    /// <summary>
    /// 프로필 단일 선택시 선택된 캐릭터로 재소환 버튼 업데이트 기능
    /// </summary>
    public void SelectProfile()
    {
        UIViewRespawnHUD.Instance.SetRespawnCharacter(referencedCharacter.Id);

        // Refreshing the list moves the selected badge to the newly chosen character.
        UIViewRespawnHUD.Instance.RefreshCharacterSelectList();
    }

    /// <summary>
    /// 캐릭터 잠금 해제 버튼 클릭
    /// </summary>
    public void UnlockButtonClick()
    {
        // Pausing stops the respawn timer while the confirmation dialog and the ad are open.
        UIViewRespawnHUD.Instance.PauseLobbyCountdown();

        UIManager.Instance.ShowAlertLocalized(
            "UI.Message.unlock_character",
            () =>
            {
                UIManager.Instance.ShowCanvas("Loading Canvas");
                // Set before the ad and cleared in OnShowUnlockAds, whatever the result.
                RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(true);
                InterstitialRewardedManager.Instance.ShowAds("free_unlock_character_ingame", OnShowUnlockAds);
            },
            () =>
            {
                // Declining the unlock resumes the countdown that was paused above.
                UIViewRespawnHUD.Instance.ResumeLobbyCountdown();
            });
    }

    /// <summary>
    /// 캐릭터 긴금 해제 리워드 광고 보여주기
    /// </summary>
    private void OnShowUnlockAds(ShowResult showResult)
    {
        UIManager.Instance.HideCanvas("Loading Canvas");

        RealtimeNetworkManager.Instance.SetDisconnectTimeForAds(false);

        switch (showResult)
        {
            case ShowResult.Finished:
                CharacterUnlockSuccess();
                break;

            case ShowResult.Failed:
            default:
                UIManager.Instance.ShowAlertLocalized("UI.Message.no_ad_avail");
                // 광고가 없는 경우 리스폰 타이머 다시 시작
                UIViewRespawnHUD.Instance.ResumeLobbyCountdown();
                break;
        }
    }

    /// <summary>
    /// 캐릭터 잠금해제 성공했을 때의 처리
    /// </summary>
    private void CharacterUnlockSuccess()
    {
        UIViewRespawnHUD.Instance.SetRespawnCharacter(referencedCharacter.Id);

        // The countdown paused for the ad is not resumed here, because this path respawns at once
        // with the unlocked character.
        UIViewRespawnHUD.Instance.OnRespawnButtonClicked();
    }
}
