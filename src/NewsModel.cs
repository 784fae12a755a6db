/*
 * Serializable news entry pairing a title with its URL.
 */
using System;

[Serializable]
public class NewsModel : ModelBase
{
	public string Title;
	public string NewsURL;
}
