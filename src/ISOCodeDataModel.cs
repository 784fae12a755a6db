/*
 * Serializable wrapper around a list of ISOCodeModel entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ISOCodeDataModel : ModelBase
{
	public List<ISOCodeModel> ISOCodeDataList;

	public ISOCodeDataModel()
	{
	}
}
