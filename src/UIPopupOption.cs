/*
 * Shows and edits the game's option settings on four tabs: general, sound, graphic and control.
 * Labels come from LanguageManager and current values come from the OptionManager singleton.
 * OpenWithValues shows the popup, closes the character info and mailbox popups if they are up,
 * sizes and selects the tabs, and then calls Refresh. Refresh rebuilds every label and every
 * dropdown list and selects the entries that match the stored settings. The public handlers write
 * changes back to OptionManager, so the index and scale mappings in Refresh and in the handlers
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using SmartLocalization;

public class UIPopupOption : UIPopup
{
    /// <summary>
    /// OpenWithValues passes its tab index straight to OnTabButton on this component.
    /// </summary>
    [SerializeField]
    [TitleAttribute(@"Center", null, TitleAlignments.Left, true, true)]
    UITab uiTab;
    /// <summary>
    /// Needs at least four entries, filled by index 0 to 3 with the general, sound, graphic and
    /// control titles in that order.
    /// </summary>
    [SerializeField]
    List<Text> tabTitleList;

    [SerializeField]
    Text titleText;

    /// <summary>
    /// Needs a GridLayoutGroup component, because OpenWithValues sizes its cells from this rect's
    /// width.
    /// </summary>
    [SerializeField]
    RectTransform tapButtonGroup;

    [SerializeField]
    [TitleAttribute(@"General", @"Left Side", TitleAlignments.Left, true, true)]
    Text languageText;
    /// <summary>
    /// Refresh fills this list in LanguageModeType declaration order, and OnLangguageDropDown casts
    /// the selected index back to that enum.
    /// </summary>
    [SerializeField]
    Dropdown langugateDropDown;
    [SerializeField]
    Text serverText;
    [SerializeField]
    Dropdown serverDropDown;
    [SerializeField]
    Text pushNotificationText;
    [SerializeField]
    Toggle pushNotificationToggle;
    [SerializeField]
    Text connectionText;
    /// <summary>
    /// Refresh activates either this object or facebookMode, depending on whether the user info
    /// holds a Facebook id.
    /// </summary>
    [SerializeField]
    GameObject nonFacebookMode;
    [SerializeField]
    GameObject facebookMode;
    [SerializeField]
    GameObject facebookButton;
    [SerializeField]
    Text socialAuthInfoText;
    [SerializeField]
    Text changeAccountText;
    [SerializeField]
    Text warningInfoText;

    [SerializeField]
    [TitleAttribute(@"General", @"Right Side", TitleAlignments.Left, true, true)]
    Text moreGameButtonText;
    [SerializeField]
    Text rateUsButtonText;
    [SerializeField]
    Text creditsButtonText;
    [SerializeField]
    Text idValueText;
    [SerializeField]
    Text idCopyButtonText;
    [SerializeField]
    Button couponButton;
    [SerializeField]
    Text couponButtonText;
    [SerializeField]
    Button supportButton;
    [SerializeField]
    Text supportButtonText;
    /// <summary>
    /// Replaces both couponButton and supportButton when the iPhone app version equals the
    /// catalog's review version.
    /// </summary>
    [SerializeField]
    Button longSupportButton;
    [SerializeField]
    Text longSupportButtonText;
    [SerializeField]
    Text versionInfoText;
    [SerializeField]
    GameObject playLogoutButton;
    [SerializeField]
    Text playLogoutButtonText;

    [SerializeField]
    [TitleAttribute(@"Sound", null, TitleAlignments.Left, true, true)]
    Text soundFxText;
    [SerializeField]
    Text soundFxResetButtonText;
    [SerializeField]
    Slider soundFXSilder;
    [SerializeField]
    Text bgmText;
    [SerializeField]
    Text bgmResetButtonText;
    [SerializeField]
    Slider bgmSlider;
    [SerializeField]
    Text vibrationText;
    [SerializeField]
    Toggle vibrationToggle;

    [SerializeField]
    [TitleAttribute(@"Graphic", null, TitleAlignments.Left, true, true)]
    Text performanceMonitorText;
    [SerializeField]
    Toggle performanceMonitorToggle;
    [SerializeField]
    Text graphicFXText;
    /// <summary>
    /// Lists every PostEffectQualityType except UNSET, so entry indices run one below the enum's
    /// integer values.
    /// </summary>
    [SerializeField]
    Dropdown graphicFXDropDown;
    [SerializeField]
    Text frameRateText;
    /// <summary>
    /// The three entries map to frame rates -1 (auto), 30 and 60, both in Refresh and in
    /// OnFrameRateDropDown.
    /// </summary>
    [SerializeField]
    Dropdown frameRateDropDown;
    [SerializeField]
    Text resolutionText;
    /// <summary>
    /// The five entries map to 160, 200, 240, 280 and 320 DPI, in the same order in Refresh and
    /// OnResolutionDropDown.
    /// </summary>
    [SerializeField]
    Dropdown resolutionDropDown;


    [SerializeField]
    [TitleAttribute(@"Control", null, TitleAlignments.Left, true, true)]

    Text horizontalAimSpeedResetButtonText;
    [SerializeField]
    Text verticalAimSpeedResetButtonText;
    [SerializeField]
    Text horizontalAimSpeedText;
    [SerializeField]
    Text verticalAimSpeedText;
    /// <summary>
    /// The aim speed sliders show the stored speed multiplied by ten.
    /// </summary>
    [SerializeField]
    Slider horizontalAimSpeedSlider;
    [SerializeField]
    Slider verticalAimSpeedSlider;
    [SerializeField]
    Text joystickSettingText;
    [SerializeField]
    Toggle joystickSettingToggle;




    /// <summary>
    /// Opening without a tab index only logs a warning and leaves the popup closed, so callers show
    /// it through OpenWithValues.
    /// </summary>
    public override void Open()
    {
        Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(int tabID)
    {
        base.Open();

        //Character Info 팝업 닫기
        if (UnityEngine.GameObject.FindObjectOfType<UIPopupCharacterInfo>() != null && UnityEngine.GameObject.FindObjectOfType<UIPopupCharacterInfo>().gameObject.GetActive() == true)
        {
            UnityEngine.GameObject.FindObjectOfType<UIPopupCharacterInfo>().Close();
        }

        //메일 팝업 닫기
        if (UnityEngine.GameObject.FindObjectOfType<UIPopupMailBox>() != null && UnityEngine.GameObject.FindObjectOfType<UIPopupMailBox>().gameObject.GetActive() == true)
        {
            UnityEngine.GameObject.FindObjectOfType<UIPopupMailBox>().Close();
        }

        titleText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.title");
        tabTitleList[0].text = LanguageManager.Instance.GetTextValue(@"UI.Option.tab.general");
        tabTitleList[1].text = LanguageManager.Instance.GetTextValue(@"UI.Option.tab.sound");
        tabTitleList[2].text = LanguageManager.Instance.GetTextValue(@"UI.Option.tab.graphic");
        tabTitleList[3].text = LanguageManager.Instance.GetTextValue(@"UI.Option.tab.control");


        // Subtracts 30 and 70 from the group width and splits the rest evenly over the four tab
        // buttons. For example, a width of 1000 gives (1000 - 100) / 4 = 225 per cell, and the
        // height is fixed at 150.
        float btnSize = (tapButtonGroup.rect.width - 30 - 70) / 4;
        tapButtonGroup.GetComponent<GridLayoutGroup>().cellSize = new Vector2(btnSize, 150);

        // The tab is chosen before Refresh runs, and Refresh then fills the contents of all four
        // tabs whichever one is selected.
        uiTab.OnTabButton(tabID);

        Refresh();
    }

    /// <summary>
    /// After the base close, the popup reopens the main menu on the UIViewOutgameMain in the scene.
    /// The result of FindObjectOfType is used directly, so that view has to exist when the popup
    /// closes.
    /// </summary>
    public override void Close()
    {
        base.Close();
        UnityEngine.GameObject.FindObjectOfType<UIViewOutgameMain>().ShowMainMenu();
        UnityEngine.GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

    /// <summary>
    /// Clears and rebuilds each dropdown's options on every call, so calling Refresh again does not
    /// add duplicate entries.
    /// </summary>
    public override void Refresh()
    {
        languageText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.language");
        serverText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.server");
        pushNotificationText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.push_notification");
        connectionText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.connection");
        moreGameButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.more_game");
        rateUsButtonText.text = LanguageManager.Instance.GetTextValue("UI.Option.General.rate_us");
        creditsButtonText.text = LanguageManager.Instance.GetTextValue("UI.Option.General.credits");
        idCopyButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.id_copy");
        couponButtonText.text = LanguageManager.Instance.GetTextValue("UI.Option.General.coupon");
        supportButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.support");
        longSupportButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.support");
        warningInfoText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.warning");
        changeAccountText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.General.change_account");
        playLogoutButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Logout.google_play");

        langugateDropDown.ClearOptions();
        // Six enum names get fixed display names. Every other name is passed to CultureInfo, so it
        // must be a culture name .NET accepts or the constructor throws. Its native name then gets
        // an upper-case first letter, so "français" becomes "Français".
        foreach (var mode in Enum.GetValues(typeof(OptionManager.LanguageModeType)))
        {
            string itemLabel = mode.ToString();
            if (itemLabel == "zh_cht")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("繁體中文");
                langugateDropDown.options.Add(itemData);
            }
            else if (itemLabel == "zh_chs")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("简体中文");
                langugateDropDown.options.Add(itemData);
            }
            else if (itemLabel == "ms")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("Bahasa Melayu");
                langugateDropDown.options.Add(itemData);
            }
            else if (itemLabel == "es")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("Español (América Latina)");
                langugateDropDown.options.Add(itemData);
            }
            else if (itemLabel == "pt")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("Português (Brasil)");
                langugateDropDown.options.Add(itemData);
            }
            else if (itemLabel == "ja")
            {
                Dropdown.OptionData itemData = new Dropdown.OptionData("日本語");
                langugateDropDown.options.Add(itemData);
            }
            else
            {
                string itemString = new System.Globalization.CultureInfo(itemLabel).NativeName;
                char firstId = itemString.First();
                Dropdown.OptionData itemData = new Dropdown.OptionData(firstId.ToString().ToUpper() + itemString.Substring(1));
                langugateDropDown.options.Add(itemData);
            }
        }
        // Selects by the enum's integer value, which equals the list position only while
        // LanguageModeType values run 0, 1, 2 and so on in declaration order.
        langugateDropDown.value = (int)OptionManager.Instance.Language;
        langugateDropDown.RefreshShownValue();


        serverDropDown.ClearOptions();
        foreach (var mode in Enum.GetValues(typeof(OptionManager.ServerModeType)))
        {
            string itemString = "";
            // A measured ping is read from PlayerPrefs under "ping_" plus the region code. If that
            // key is absent, the entry shows only the localized server name.
            CloudRegionCode regionCode = RealtimeNetworkManager.Instance.GetRegionCodeFromServerModeType(mode.ToString());
            if (PlayerPrefs.HasKey(@"ping_" + regionCode.ToString()) == true)
            {
                int ping = PlayerPrefs.GetInt(@"ping_" + regionCode.ToString());
                string color = "";
                // A ping of 200 ms or less shows in lime, 201 to 350 ms in orange, and anything
                // higher in red. For example, 280 appends "<color=orange> (280ms)</color>" to the
                // server name as rich text.
                if (ping <= 200)
                {
                    color = @"<color=lime> (" + ping + "ms)</color>";
                }
                else if (ping > 200 && ping <= 350)
                {
                    color = @"<color=orange> (" + ping + "ms)</color>";
                }
                else
                {
                    color = @"<color=red> (" + ping + "ms)</color>";
                }
                itemString = LanguageManager.Instance.GetTextValue(@"Server." + mode.ToString()) + color;
            }
            else
            {
                itemString = LanguageManager.Instance.GetTextValue(@"Server." + mode.ToString());
            }

            Dropdown.OptionData itemData = new Dropdown.OptionData(itemString);
            serverDropDown.options.Add(itemData);
        }
        // Like the language list, the selection relies on ServerModeType values matching their
        // declaration positions.
        serverDropDown.value = (int)OptionManager.Instance.Server;
        serverDropDown.RefreshShownValue();


        // The toggle shows "on" while the stored flag IsPushOff is false, so the value is inverted
        // both here and in OnPushToggle.
        pushNotificationToggle.isOn = !OptionManager.Instance.IsPushOff;

        // An empty FaceBookId counts as no linked Facebook account.
        if (ServerNetworkManager.Instance.UserInfo.FaceBookId == "")
        {
            //fb 로그인 아닐때
            facebookMode.SetActive(false);
            nonFacebookMode.SetActive(true);
        }
        else
        {
            nonFacebookMode.SetActive(false);
            facebookMode.SetActive(true);
            socialAuthInfoText.text = "Facebook ID: " + ServerNetworkManager.Instance.UserInfo.FaceBookId;
        }


        // System.Version throws on a malformed string and compares every component, so "1.2" and
        // "1.2.0" are not equal. On iPhone, an exact match hides the coupon and short support
        // buttons and shows the long support button instead.
        Version reviewVersion = new Version(ServerNetworkManager.Instance.CatalogInfo.ReviewVersion);
        Version appVersion = new Version(Application.version);
        if (reviewVersion == appVersion && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            couponButton.gameObject.SetActive(false);
            supportButton.gameObject.SetActive(false);
            longSupportButton.gameObject.SetActive(true);
        }
        else
        {
            longSupportButton.gameObject.SetActive(false);
            supportButton.gameObject.SetActive(true);
            couponButton.gameObject.SetActive(true);
        }


        // The sign-out button is shown only while the platform Social local user is authenticated.
        if (Social.localUser.authenticated)
        {
            playLogoutButton.SetActive(true);
        }
        else
        {
            playLogoutButton.SetActive(false);
        }


        //id, version info
        idValueText.text = ServerNetworkManager.Instance.UserInfo.UniqueId;
        // The build part reads "Unknown" when OptionManager has no manifest data, as
        // RetrieveBuildName shows.
        versionInfoText.text = @"Version: " + Application.version + @" (Build " + RetrieveBuildName() + @")" + "\n Network Compatibility Version: " + RealtimeNetworkManager.Instance.Version;


        //sound
        soundFxText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Sound.sound_fx");
        soundFxResetButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Sound.sound_fx_reset");
        bgmText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Sound.bgm");
        bgmResetButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Sound.bgm_rest");
        vibrationText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Sound.vibration");
        // Volumes go into the sliders unscaled, so the sliders' ranges must match the stored
        // volume scale.
        soundFXSilder.value = (OptionManager.Instance.SoundVolume);
        bgmSlider.value = (OptionManager.Instance.BGMVolume);
        vibrationToggle.isOn = OptionManager.Instance.IsVibrationOn;


        //graphic
        performanceMonitorText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Graphic.performance_monitor");
        graphicFXText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Graphic.graphic_fx");
        frameRateText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Graphic.frame_rate");
        resolutionText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Graphic.resolution");
        performanceMonitorToggle.isOn = (OptionManager.Instance.IsPerformanceMonitorOn);

        graphicFXDropDown.ClearOptions();
        foreach (var mode in Enum.GetValues(typeof(OptionManager.PostEffectQualityType)))
        {
            // UNSET is never offered as a choice.
            if (mode.ToString() == @"UNSET") continue;

            Dropdown.OptionData itemData = new Dropdown.OptionData(mode.ToString());
            graphicFXDropDown.options.Add(itemData);
        }
        // Subtracts one to undo the skipped UNSET entry. A stored mode of 2 selects entry 1, which
        // is correct only if UNSET is the enum's first value, numbered 0.
        graphicFXDropDown.value = (int)OptionManager.Instance.PostEffectQualityMode - 1;
        graphicFXDropDown.RefreshShownValue();

        frameRateDropDown.ClearOptions();
        List<string> frameRateList = new List<string>();
        frameRateList.Add(LanguageManager.Instance.GetTextValue(@"UI.Option.Graphic.frame_auto"));
        frameRateList.Add(30 + @"f");
        frameRateList.Add(60 + @"f");

        foreach (var frameRate in frameRateList)
        {
            Dropdown.OptionData itemData = new Dropdown.OptionData(frameRate);
            frameRateDropDown.options.Add(itemData);
        }

        // A stored frame rate other than -1, 30 or 60 displays as the auto entry, but the stored
        // value is not changed.
        switch (OptionManager.Instance.TargetFrameRate)
        {
            case -1:
                frameRateDropDown.value = 0;
                break;
            case 30:
                frameRateDropDown.value = 1;
                break;
            case 60:
                frameRateDropDown.value = 2;
                break;
            default:
                frameRateDropDown.value = 0;
                break;
        }
        frameRateDropDown.RefreshShownValue();


        resolutionDropDown.ClearOptions();
        List<string> resolutionList = new List<string>();
        resolutionList.Add(@"160 DPI");
        resolutionList.Add(@"200 DPI");
        resolutionList.Add(@"240 DPI");
        resolutionList.Add(@"280 DPI");
        resolutionList.Add(@"320 DPI");

        foreach (var resolution in resolutionList)
        {
            Dropdown.OptionData itemData = new Dropdown.OptionData(resolution);
            resolutionDropDown.options.Add(itemData);
        }

        // A TargetDPI outside the five listed values leaves the dropdown's value untouched here,
        // while OnResolutionDropDown turns an unknown index into 240.
        if (OptionManager.Instance.TargetDPI == 160)
        {
            resolutionDropDown.value = 0;
        }
        else if (OptionManager.Instance.TargetDPI == 200)
        {
            resolutionDropDown.value = 1;
        }
        else if (OptionManager.Instance.TargetDPI == 240)
        {
            resolutionDropDown.value = 2;
        }
        else if (OptionManager.Instance.TargetDPI == 280)
        {
            resolutionDropDown.value = 3;
        }
        else if (OptionManager.Instance.TargetDPI == 320)
        {
            resolutionDropDown.value = 4;
        }
        resolutionDropDown.RefreshShownValue();


        //control
        horizontalAimSpeedText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Control.horizonal_aim_speed");
        verticalAimSpeedText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Control.vertical_aim_speed");
        horizontalAimSpeedResetButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Control.reset");
        verticalAimSpeedResetButtonText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Control.reset");
        joystickSettingText.text = LanguageManager.Instance.GetTextValue(@"UI.Option.Control.fix_joystick");
        // Stores speed as a fraction and displays it times ten, so a stored 0.5 shows as 5 on the
        // slider.
        horizontalAimSpeedSlider.value = (OptionManager.Instance.HorizontalAimSpeed * 10);
        verticalAimSpeedSlider.value = (OptionManager.Instance.VerticalAimSpeed * 10);
        joystickSettingToggle.isOn = OptionManager.Instance.IsJoystickLocked;
    }

    /// <summary>
    /// Stores the inverse of the toggle, matching the inversion in Refresh.
    /// </summary>
    public void OnPushToggle()
    {
        OptionManager.Instance.IsPushOff = !pushNotificationToggle.isOn;
    }

    public void OnVibrationToggle()
    {
        OptionManager.Instance.IsVibrationOn = vibrationToggle.isOn;
    }

    public void OnPerformanceMonitorToggle()
    {
        OptionManager.Instance.IsPerformanceMonitorOn = performanceMonitorToggle.isOn;
    }

    public void OnJoyStickSettingToggle()
    {
        OptionManager.Instance.IsJoystickLocked = joystickSettingToggle.isOn;
    }

    /// <summary>
    /// Slider values are stored unscaled, as Refresh reads them.
    /// </summary>
    public void OnSoundSlider(float value)
    {
        OptionManager.Instance.SoundVolume = value;
    }

    public void OnBGMSlider(float value)
    {
        OptionManager.Instance.BGMVolume = value;
    }

    /// <summary>
    /// Divides by ten to undo the scaling in Refresh, so a slider value of 7 stores 0.7.
    /// </summary>
    public void OnHorizontalAimSpeedSlider(float value)
    {
        OptionManager.Instance.HorizontalAimSpeed = value / 10;
    }

    public void OnVerticalAimSpeedSlider(float value)
    {
        OptionManager.Instance.VerticalAimSpeed = value / 10;
    }

    /// <summary>
    /// Skips the prompt when the selection already equals the stored language. If this handler is
    /// bound to the dropdown's change event, the value assignments in Refresh and in the cancel
    /// callback re-enter it, and this check makes those calls return early.
    /// </summary>
    public void OnLangguageDropDown(int id)
    {
        if(langugateDropDown.value == (int)OptionManager.Instance.Language)
        {
            return;
        }

        UIManager.Instance.ShowAlertLocalized(@"UI.Message.change_language",
        () =>
        {
            // On confirmation, the language is saved before the outgame scene reloads, so the
            // reloaded UI picks up the new language.
            OptionManager.Instance.Language = (OptionManager.LanguageModeType)id;
            SceneChangeManager.Instance.LoadOutGame(true, true);

        },
        () =>
        {
            // On cancel, the dropdown is set back to the stored language.
            langugateDropDown.value = (int)OptionManager.Instance.Language;
        });
    }

    public void OnServerDropDown(int id)
    {
        // Takes effect at once with no confirmation, casting the index by the same position rule
        // that Refresh relies on.
        OptionManager.Instance.Server = (OptionManager.ServerModeType)id;
    }

    public void OnGraphicFXDropDown(int id)
    {
        // Adds one to skip UNSET, the inverse of the subtraction in Refresh, so entry 0 stores
        // mode 1.
        OptionManager.Instance.PostEffectQualityMode = (OptionManager.PostEffectQualityType)id + 1;
    }

    /// <summary>
    /// Any index outside 0 to 2 falls back to auto (-1).
    /// </summary>
    public void OnFrameRateDropDown(int id)
    {
        switch (id)
        {
            case 0:
                OptionManager.Instance.TargetFrameRate = -1;
                break;
            case 1:
                OptionManager.Instance.TargetFrameRate = 30;
                break;
            case 2:
                OptionManager.Instance.TargetFrameRate = 60;
                break;
            default:
                OptionManager.Instance.TargetFrameRate = -1;
                break;
        }
    }

    public void OnResolutionDropDown(int id)
    {
        switch (id)
        {
            case 0:
                OptionManager.Instance.TargetDPI = 160;
                break;
            case 1:
                OptionManager.Instance.TargetDPI = 200;
                break;
            case 2:
                OptionManager.Instance.TargetDPI = 240;
                break;
            case 3:
                OptionManager.Instance.TargetDPI = 280;
                break;
            case 4:
                OptionManager.Instance.TargetDPI = 320;
                break;
            default:
                // An index outside 0 to 4 stores 240 DPI.
                OptionManager.Instance.TargetDPI = 240;
                break;
        }
    }

    public void OnFacebookButtonClick()
    {
        // The loading canvas is shown before the Facebook link starts on the OutgameController in
        // the scene.
        UIManager.Instance.ShowCanvas(@"Loading Canvas");
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().FacebookLink();
    }

    public void OnMoreGamesButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<PageOpen>().OpenMoreGames();
    }

    public void OnRateUsButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<PageOpen>().OpenReview();
    }

    public void OnAchievementButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().ShowAchievement();
    }

    public void OnLeaderboardButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().ShowLeaderBoard();
    }

    public void OnPlayLogoutButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().ExplicitSignOutSocial();
    }

    public void OnIDCoplyButtonClick()
    {
        // Copies the displayed id text, which Refresh fills from UniqueId, rather than reading the
        // user info again.
        UniClipboard.SetText(idValueText.text);
        UIManager.Instance.ShowAlertLocalized(@"UI.Message.copy_id", null, null);
    }

    public void OnNanooOpenHelpButtonClick()
    {
        UnityEngine.GameObject.FindObjectOfType<OutgameController>().ShowNanooHelp();
    }

    public void OnSoundFXResetButtonClick()
    {
        // Sound resets to the slider maximum, and both slider and setting get the same value.
        soundFXSilder.value = soundFXSilder.maxValue;
        OptionManager.Instance.SoundVolume = soundFXSilder.value;
    }

    public void OnBGMResetButtonClick()
    {
        // Background music resets to three quarters of the slider maximum, so a maximum of 1 gives
        // 0.75.
        bgmSlider.value = bgmSlider.maxValue * 0.75f;
        OptionManager.Instance.BGMVolume = bgmSlider.value;
    }

    public void OnHorizontalAimSpeedResetButtonClick()
    {
        // Resets the stored speed to 0.5 and shows it as 5 on the slider, using the same times-ten
        // scale as Refresh.
        OptionManager.Instance.HorizontalAimSpeed = 0.5f;
        horizontalAimSpeedSlider.value = 0.5f * 10;
    }

    public void OnVerticalAimSpeedResetButtonClick()
    {
        // Uses the same reset value and scale as the horizontal reset.
        OptionManager.Instance.VerticalAimSpeed = 0.5f;
        verticalAimSpeedSlider.value = 0.5f * 10;
    }

    /// <summary>
    /// Returns the manifest's build number, or "Unknown" when OptionManager has no manifest data.
    /// </summary>
    private string RetrieveBuildName()
    {
        var manifestData = OptionManager.Instance.ManifestData;
        if (manifestData == null)
            return "Unknown";
        else
            return manifestData.buildNumber;
    }
}
