// Stand-in for Photon PUN Classic's Photon.MonoBehaviour and Photon.PunBehaviour: MonoBehaviours with a photonView and the callbacks PUN sends by name.
using ExitGames.Client.Photon;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                    pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }
    }

    /// <summary>
    /// Declares only some of PUN's virtual callbacks; PUN's PunBehaviour also has others, such as
    /// OnCreatedRoom and OnConnectedToPhoton, which subclasses of this stub cannot override.
    /// </summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
    }
}
