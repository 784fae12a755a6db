/*
 * Serializable settings holding a maintenance flag, per-language server check URLs, per-platform
 * AdMob keys, and lists of banners and cross banners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NanooInfoModel : ModelBase 
{
    public bool IsUnderContruction;
    public string EnServerCheckURL;
    public string KoServerCheckURL;
    public string JaServerCheckURL;

    public string AdmobiOSKey;
    public string AdmobAndroidKey;

    public List<BannerModel> BannerList;
    public List<CrossBannerModel> CrossBannerList;
}
