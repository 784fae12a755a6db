/*
 * Serializable banner entry with an int probability, package and store ids, and a CDN URL and file
 * name for each of the En, Ko and Ja prefixes.
 */
using System;

[Serializable]
public class CrossBannerModel : ModelBase
{
    public int Probability;
    public string Package;
    public string StoreId;

    public string EnCDNURL;
    public string EnCDNFileName;

    public string KoCDNURL;
    public string KoCDNFileName;

    public string JaCDNURL;
    public string JaCDNFileName;
}
