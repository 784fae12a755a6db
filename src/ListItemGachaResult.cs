using UnityEngine;
using UnityEngine.UI;

public class ListItemGachaResult : MonoBehaviour
{
    /// <summary>
    /// GPT
    /// </summary>
    [SerializeField]
    private Sprite gemIcon;

    /// <summary>
    /// 골드
    /// </summary>
    [SerializeField]
    private Sprite goldIcon;

    /// <summary>
    /// GPT 및 골드 관련 아이콘
    /// </summary>
    [SerializeField]
    private Image itemIcon;

    /// <summary>
    /// 피겨 이미지
    /// </summary>
    [SerializeField]
    private Image figureIcon;
    
    /// <summary>
    /// 아이템 갯수
    /// </summary>
    [SerializeField]
    private Text characterCountText;

    /// <summary>
    /// 가챠 결과 표시 리스트 엔트리를 업데이트 하는 메소드
    /// </summary>
    /// <param name="itemId">아이템 식별자</param>
    /// <param name="count">아이템 갯수</param>
    public void UpdateEntity(string itemId, int count)
    {
        // Only the exact ids "gem" and "gold" use the item icon; every other id is treated as a
        // figure id.
        if (itemId == "gem")
        {
            itemIcon.gameObject.SetActive(true);
            figureIcon.gameObject.SetActive(false);
            
            itemIcon.sprite = gemIcon;
            figureIcon.sprite = null;
        }
        else if (itemId == "gold")
        {
            itemIcon.gameObject.SetActive(true);
            figureIcon.gameObject.SetActive(false);
            
            itemIcon.sprite = goldIcon;
            figureIcon.sprite = null;
        }
        else
        {
            itemIcon.gameObject.SetActive(false);
            figureIcon.gameObject.SetActive(true);
            
            itemIcon.sprite = null;
            // Drops the first 10 characters of the id to build the sprite name; an id shorter than
            // that throws.
            figureIcon.sprite = Resources.Load<Sprite>("figure_" + itemId.Substring(10));
        }
        characterCountText.text = "x" + count;
    }

}
