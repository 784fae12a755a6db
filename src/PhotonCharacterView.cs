/*
 * Keeps a character's health and match stats in sync over Photon: the writing side sends the
 * public fields in OnPhotonSerializeView and other clients read them back. Reads must follow the
 * exact order and types of the writes. isTurret must also hold the same value on both ends,
 * because turrets send only the four HP fields and a mismatch would misalign every later value.
 */
using UnityEngine;

public class PhotonCharacterView : MonoBehaviour, IPunObservable
{
	[SerializeField]
	private bool isTurret;

	public int HP;
	public int MaxHP;
	public int AdditionalHP;
	public int MaxAdditionalHP;

	public int WeaponIndex;

	public int Score;
	public int KillCount;
	public int TotalKillCount;
	public int DieCount;
	public int TotalDieCount;
	public int AssistCount;
	public float EXP;
	public int Star;

	#region PunRPC

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
			stream.SendNext(HP);
			stream.SendNext(MaxHP);
			stream.SendNext(AdditionalHP);
			stream.SendNext(MaxAdditionalHP);
			// The remaining nine values are skipped entirely for turrets, on both the write side
			// and the read side.
			if (!isTurret) {
				stream.SendNext(WeaponIndex);
				stream.SendNext(Score);
				stream.SendNext(KillCount);
				stream.SendNext(TotalKillCount);
				stream.SendNext(DieCount);
				stream.SendNext(TotalDieCount);
				stream.SendNext(AssistCount);
				stream.SendNext(EXP);
				stream.SendNext(Star);
			}
		} else {
			HP = (int)stream.ReceiveNext();
			MaxHP = (int)stream.ReceiveNext();
			AdditionalHP = (int)stream.ReceiveNext();
			MaxAdditionalHP = (int)stream.ReceiveNext();
			if (!isTurret) {
				WeaponIndex = (int)stream.ReceiveNext();
				Score = (int)stream.ReceiveNext();
				KillCount = (int)stream.ReceiveNext();
				TotalKillCount = (int)stream.ReceiveNext();
				DieCount = (int)stream.ReceiveNext();
				TotalDieCount = (int)stream.ReceiveNext();
				AssistCount = (int)stream.ReceiveNext();
				// EXP is the only float in the stream, so it is unboxed as float to match the
				// float that was sent.
				EXP = (float)stream.ReceiveNext();
				Star = (int)stream.ReceiveNext();
			}
		}
	}

	#endregion
}
