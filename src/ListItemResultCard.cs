/*
 * Fills one result-card row from a stat string and a character id. It sets the stat text and loads
 * a portrait sprite. It reads the level from ServerNetworkManager.Instance's purchased characters
 * and the rank from its balance data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SmartLocalization;

public class ListItemResultCard : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> thumbnailBackgroundList;

    [SerializeField]
    private Text resultStatValueText; 

    [SerializeField]
    private Image charcterImage;

    [SerializeField]
    private Image charcterBackgroundImage;

    [SerializeField]
    private Text characterLevelText;

    public void UpdateEntity(string statInfo, string characterId)
    {
        resultStatValueText.text = statInfo;
        // The portrait resource name is "portrait_" plus the id with its first ten characters
        // removed, so ids must be at least ten characters long.
        charcterImage.sprite = Resources.Load<Sprite>("portrait_" + characterId.Substring(10));

        if (ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.Exists(n=>n.Id== characterId))
        {
            characterLevelText.text = ServerNetworkManager.Instance.UserInventory.PurchasedCharacterList.First(n => n.Id == characterId).Level.ToString();
        }else
        {
            // Characters that are not in the purchased list show level 1.
            characterLevelText.text = "1";
        }


        CharacterModel character = ServerNetworkManager.Instance.BalanceInfo.CharacterList.FirstOrDefault(n => n.Id == characterId);
        if(character != null)
        {
            // RankType is cast to an index into thumbnailBackgroundList, so every rank value needs
            // a sprite at that position. Characters missing from the balance data use entry 0.
            charcterBackgroundImage.sprite = thumbnailBackgroundList[(int)character.RankType];
        }
        else
        {
            charcterBackgroundImage.sprite = thumbnailBackgroundList[0];
        }
    }

    

   
}
