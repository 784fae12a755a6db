/*
 * Shows a star count, a crown for the top-ranked character outside team deathmatch, and a distance
 * label over a character. Update overrides the base without calling it, so CheckTeam never runs
 * here, the same-team flag keeps its default false, and CheckVisibility still sets isVisible.
 * Which elements are enabled is decided every half second in UpdateVisibilityCoroutine. UpdateText
 * rewrites the enabled texts only when the star count or rounded distance changes, and LateUpdate
 * places the element whenever the target is inside the view angle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FloatingHUDItemStar : FloatingHUDItem
{
    private CharacterScore targetScore;
    /// <summary>
    /// CharacterState of the local Photon player's character, cached once; when it is not ALIVE,
    /// the crown and distance are hidden.
    /// </summary>
    private CharacterState local0thCharacterState;

    [SerializeField]
    private float maxDistance = 50;

    [SerializeField]
    private Text starCountText;
    [SerializeField]
    private Image crownIcon;
    [SerializeField]
    private Text distanceText;

    /// <summary>
    /// The -1 starting values differ from any non-negative count or rounded distance, which forces
    /// the first write.
    /// </summary>
    private int previousStarCount = -1;
    private int previousDistance = -1;

    [SerializeField]
    private Vector2 offset = new Vector2(0f, 0f);

    public CharacterScore TargetScore
    {
        get
        {
            return this.targetScore;
        }

        set
        {
            this.targetScore = value;
        }
    }

    /// <summary>
    /// All three elements start hidden until the coroutine's first pass enables some of them.
    /// </summary>
    void Start()
    {
        this.starCountText.enabled = false;
        this.crownIcon.enabled = false;
        this.distanceText.enabled = false;

        StartCoroutine(this.UpdateVisibilityCoroutine());
    }

    protected override void Update()
    {
        // 딜레이를 줄 필요가 있는 것들

        this.CheckVisibility();
        this.UpdateText();
    }

    void LateUpdate()
    {
        // 딜레이를 줄 필요 없는 것들
        if (this.visibilityChecker != null)
        {
            // Placement depends only on the view angle, not isVisible, so the distance label can
            // appear for targets that are not otherwise visible.
            if (!this.visibilityChecker.IsOutsideOfAngle)
            {
                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.visibilityChecker.transform.position + this.hudOffset);

                this.gameObject.transform.position = new Vector3(screenPosition.x + this.offset.x, screenPosition.y + this.offset.y, 0);
            }
            else
            {
                this.gameObject.transform.position = new Vector3(0, 10000, 0);
            }
        }
    }

    void UpdateText()
    {
        if (this.visibilityChecker == null)
        {
            return;
        }

        // For example, a CameraDistance of 23.6 rounds to 24 and is shown as "24m".
        int distance = Mathf.RoundToInt(this.visibilityChecker.CameraDistance);

        if (this.visibilityChecker.CameraDistance <= this.maxDistance)
        {
            // Inside DefaultRange the text is still refreshed when the target is not visible,
            // which matches the coroutine case that shows distance instead of stars.
            if (this.visibilityChecker.CameraDistance >= this.visibilityChecker.DefaultRange || !this.isVisible)
            {
                // maxDistance 이내이면서 LightsOn Range 보다 멀때만 표시한다.
                // LightsOn Range 보다 가깝다면 먼저 StarCountText 가 표시되어야 하고 distance 는 뒤에 표시되어야 한다.

                if (this.distanceText.enabled && previousDistance != distance)
                {
                    this.distanceText.text = distance.ToString() + "m";
                    this.previousDistance = distance;
                }
            }
        }

        // Builds one star character per point: a Star of 3 gives three stars, and 0 gives an empty
        // string.
        if (this.starCountText.enabled && this.previousStarCount != this.TargetScore.Star)
        {
            string temp = "";
            for (int i = 0; i < this.targetScore.Star; i++)
            {
                temp += "★";
            }
            this.starCountText.text = temp;
            this.previousStarCount = this.TargetScore.Star;
        }
    }

    /// <summary>
    /// The first yield skips a frame. Missing targets or no connection retry on the next frame
    /// instead of waiting half a second. The branches are tested in order: either character not
    /// alive, target in stealth, the local player's own first character, the mid distance band,
    /// closer than DefaultRange, and otherwise everything hidden.
    /// </summary>
    IEnumerator UpdateVisibilityCoroutine()
    {
        yield return -1;

        while (true)
        {
            if (this.targetScore == null || this.targetState == null || this.targetMovement == null)
            {
                yield return -1;
                continue;
            }

            if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
            {
                yield return -1;
                continue;
            }

            if (this.local0thCharacterState == null)
            {
                this.local0thCharacterState = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterState>();
            }

            if (this.targetState.CurrentState != CharacterStateType.ALIVE || this.local0thCharacterState.CurrentState != CharacterStateType.ALIVE)
            {
                // 적이 죽으면
                // 혹은 킬객이 죽으면
                // 크라운, distance 를 표시하지 않고 star 만 표시한다

                this.crownIcon.enabled = false;
                this.distanceText.enabled = false;

                if (this.isVisible)
                {
                    this.starCountText.enabled = true;
                }
                else
                {
                    this.starCountText.enabled = false;
                }
            }
            else if (this.targetMovement.IsInStealth)
            {
                // 상대가 스탤스하고 있다면 아무것도 표시하지 않는다.

                this.crownIcon.enabled = false;
                this.distanceText.enabled = false;
                this.starCountText.enabled = false;
            }
            else if (this.targetState.photonView.isMine && this.targetState.characterIndex == 0)
            {
                // 내 0번째 캐릭터라면

                if(this.targetScore.CurrentRank == 1 && RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                {
                    this.crownIcon.enabled = true;
                    this.distanceText.enabled = false;
                }
                else
                {
                    this.crownIcon.enabled = false;
                    this.distanceText.enabled = false;
                }

                this.starCountText.enabled = true;
            }
            else if (this.visibilityChecker.CameraDistance <= this.maxDistance && this.visibilityChecker.CameraDistance >= this.visibilityChecker.DefaultRange)
            {
                // distance 와 sprite 를 표시한다.
                // 새로 업데이트 되어야 한다 (새로 업데이트 되어야 하기 때문에 Coroutine 에서 실행해야한다.)

                if (this.targetScore.CurrentRank == 1 && RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                {
                    this.crownIcon.enabled = true;
                    this.distanceText.enabled = true;
                }
                else
                {
                    this.crownIcon.enabled = false;
                    this.distanceText.enabled = false;
                }

                this.starCountText.enabled = false;
            }
            else if (this.visibilityChecker.CameraDistance < this.visibilityChecker.DefaultRange)
            {
                if (this.targetScore.CurrentRank == 1 && RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
                {
                    this.crownIcon.enabled = true;

                    if (this.isVisible)
                    {
                        // distance 와 별을 교대로 표시해준다

                        this.distanceText.enabled = false;
                        this.starCountText.enabled = true;
                    }
                    else
                    {
                        this.distanceText.enabled = true;
                        this.starCountText.enabled = false;
                    }
                }
                else
                {
                    this.crownIcon.enabled = false;
                    this.distanceText.enabled = false;

                    if (this.isVisible)
                    {
                        this.starCountText.enabled = true;
                    }
                    else
                    {
                        this.starCountText.enabled = false;
                    }
                }
            }
            else
            {
                this.crownIcon.enabled = false;
                this.distanceText.enabled = false;
                this.starCountText.enabled = false;
            }

            // Texts are refreshed right after the toggles so newly enabled labels don't wait for
            // the next Update.
            this.UpdateText();

            // Half-second pause between toggle decisions; the text refresh in Update still runs
            // every frame.
            yield return new WaitForSeconds(0.5f);
        }
    }
}
