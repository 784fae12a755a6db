/*
 * Serializable pairing of a banner texture with its forum URL.
 */
using System;
using UnityEngine;

[Serializable]
public class BannerWithImageModel : ModelBase
{
    public Texture2D BannerImage;
    public string NanooForumURL;
}
