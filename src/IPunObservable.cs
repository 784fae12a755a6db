/*
 * Contract for objects whose state passes through a PhotonStream in OnPhotonSerializeView.
 */
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
