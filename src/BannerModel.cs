/*
 * Serializable set of links: a forum URL, plus a CDN URL and file name, for each of the En, Ko and
 * Ja prefixes.
 */
using System;

[Serializable]
public class BannerModel : ModelBase
{
    public string EnNanooForumURL;
    public string KoNanooForumURL;
    public string JaNanooForumURL;

    public string EnCDNURL;
    public string EnCDNFileName;

    public string KoCDNURL;
    public string KoCDNFileName;

    public string JaCDNURL;
    public string JaCDNFileName;
}
