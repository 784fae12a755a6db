using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The country flags shown beside nicknames and in rankings. The countries come from the
/// "iso_code_list" text asset and each flag sprite from "Flags/" plus the ISO code. The last entry
/// is the neutral flag: it stands for no known country and is not offered in the flag selection.
/// </summary>
public class FlagDataManager : Singleton<FlagDataManager>
{
    private const string ISOCodeListName = "iso_code_list";
    private const string NeutralISOCode = "ZZ";

    private ISOCodeDataModel isoCodeData;
    private readonly List<Sprite> flagResourceList = new List<Sprite>();

    private void Init()
    {
        if (isoCodeData != null)
        {
            return;
        }

        TextAsset isoCodeList = Resources.Load<TextAsset>(ISOCodeListName);
        if (isoCodeList != null)
        {
            isoCodeData = new ISOCodeDataModel().FromJson(isoCodeList.text) as ISOCodeDataModel;
        }
        if (isoCodeData == null || isoCodeData.ISOCodeDataList == null || isoCodeData.ISOCodeDataList.Count == 0)
        {
            Debug.LogError("FlagDataManager.Init: the ISO code list is missing or empty");
            isoCodeData = new ISOCodeDataModel();
            isoCodeData.ISOCodeDataList = new List<ISOCodeModel> { new ISOCodeModel { ISOCode = NeutralISOCode, CountryName = "Unknown" } };
        }

        flagResourceList.Clear();
        foreach (ISOCodeModel item in isoCodeData.ISOCodeDataList)
        {
            flagResourceList.Add(Resources.Load<Sprite>("Flags/" + item.ISOCode));
        }
    }

    /// <summary>
    /// An index outside the list (an old or damaged record) gives the neutral flag.
    /// </summary>
    private int ValidIndex(int flagIdx)
    {
        Init();
        if (flagIdx < 0 || flagIdx >= isoCodeData.ISOCodeDataList.Count)
        {
            return isoCodeData.ISOCodeDataList.Count - 1;
        }
        return flagIdx;
    }

    public string GetISOCode(int flagIdx)
    {
        int index = ValidIndex(flagIdx);
        return isoCodeData.ISOCodeDataList[index].ISOCode;
    }

    public Sprite GetFlagResource(int flagIdx)
    {
        int index = ValidIndex(flagIdx);
        return flagResourceList[index];
    }

    public int GetFlagResourceListCount()
    {
        Init();
        return flagResourceList.Count;
    }

    /// <summary>
    /// The flag of the country where the region's servers stand, for players whose country is not
    /// known (bots take the flag of the server they play on).
    /// </summary>
    public int GetFlagIdxByServer(CloudRegionCode regionCode)
    {
        Init();
        string isoCode;
        switch (regionCode)
        {
            case CloudRegionCode.asia: isoCode = "SG"; break;
            case CloudRegionCode.au: isoCode = "AU"; break;
            case CloudRegionCode.cae: isoCode = "CA"; break;
            case CloudRegionCode.eu: isoCode = "NL"; break;
            case CloudRegionCode.@in: isoCode = "IN"; break;
            case CloudRegionCode.jp: isoCode = "JP"; break;
            case CloudRegionCode.kr: isoCode = "KR"; break;
            case CloudRegionCode.ru: isoCode = "RU"; break;
            case CloudRegionCode.rue: isoCode = "RU"; break;
            case CloudRegionCode.sa: isoCode = "BR"; break;
            case CloudRegionCode.us: isoCode = "US"; break;
            case CloudRegionCode.usw: isoCode = "US"; break;
            default: isoCode = NeutralISOCode; break;
        }

        int index = isoCodeData.ISOCodeDataList.FindIndex(n => n.ISOCode == isoCode);
        return ValidIndex(index);
    }
}
