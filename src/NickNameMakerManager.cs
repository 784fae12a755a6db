/*
 * Builds a random capitalised nickname from head and tail word lists parsed from the
 * nick_name_list text resource, which is loaded on the first MakeNickName call. A random head word
 * is always used, with its first letter upper-cased. A random tail word, also capitalised, is
 * appended only when one fits within twelve characters in total.
 */
using UnityEngine;
using System.Collections.Generic;

public class NickNameMakerManager : MonoBehaviour
{
	static NickNameMakerManager instance;
	public static NickNameMakerManager Instance
	{
		get
		{
			if( instance == null )
				instance = GameObject.FindObjectOfType<NickNameMakerManager>();
			return instance;
		}
	}

	NickNameModel nickNameModel;

	void Init()
	{
		TextAsset nickNameList = Resources.Load<TextAsset>( "nick_name_list" );
		if( nickNameList != null )
			nickNameModel = new NickNameModel().FromJson( nickNameList.text ) as NickNameModel;
	}

	public string MakeNickName()
	{
		if( nickNameModel == null )
			Init();

		string nickName = "";

		nickName = nickNameModel.HeadWordList[ Random.Range( 0, nickNameModel.HeadWordList.Count ) ];
		string firstAlpha = nickName[ 0 ].ToString().ToUpper();
		nickName = firstAlpha + nickName.Substring( 1, nickName.Length - 1 );


		List<string> avalibleWordList = new List<string>();
		foreach( string word in nickNameModel.TailWordList)
		{
			// Room left is 12 minus the head length, e.g. a seven-letter head admits tail words of
			// up to five letters; a head of twelve or more admits none and is returned alone.
			if( word.Length <= 12 - nickName.Length )
				avalibleWordList.Add( word );
		}

		if( avalibleWordList.Count != 0 )
		{
			string additionalWord = avalibleWordList[ Random.Range( 0, avalibleWordList.Count ) ];
			firstAlpha = additionalWord[ 0 ].ToString().ToUpper();
			nickName = nickName + firstAlpha + additionalWord.Substring( 1, additionalWord.Length - 1 );
		}

		return nickName;
	}
}
