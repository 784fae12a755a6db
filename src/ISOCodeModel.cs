/*
 * Serializable pair of an ISO code and its country name.
 */
using System;
using UnityEngine;

[Serializable]
public class ISOCodeModel : ModelBase
{
	public string ISOCode;
	public string CountryName;
}
