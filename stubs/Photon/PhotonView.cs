// Stand-in for Photon PUN Classic's PhotonView: the network identity of an object in the local room (id, owner, instantiation data, RPCs, observed components).
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    internal const int MaxViewIds = 1000;

    public int ownerId;
    public byte group;
    public int instantiationId;
    public bool isRuntimeInstantiated;
    public ViewSynchronization synchronization;
    public List<Component> ObservedComponents = new List<Component>();
    [SerializeField] private int viewIdField;
    private object[] instantiationDataField;
    private bool registered;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            // PUN Classic registers the view only when its old id was 0; this stub also
            // unregisters the old id and registers any new nonzero one once Awake has run.
            if (value == viewIdField && (registered || !didAwake))
                return;
            if (registered)
                PhotonNetwork.UnregisterView(this);
            viewIdField = value;
            if (didAwake && value != 0)
                PhotonNetwork.RegisterView(this);
        }
    }

    public bool didAwake { get; private set; }

    public object[] instantiationData
    {
        get
        {
            if (instantiationDataField == null)
                instantiationDataField = PhotonNetwork.FetchInstantiationData(instantiationId);
            return instantiationDataField;
        }
        set { instantiationDataField = value; }
    }

    private bool isSceneView
    {
        get { return CreatorActorNr == 0; }
    }

    private int CreatorActorNr
    {
        get { return viewIdField / MaxViewIds; }
    }

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    private bool isOwnerActive
    {
        get { return ownerId != 0 && owner != null; }
    }

    /// <summary>True for the local player's objects, and for scene objects (or those whose owner left) on the master client.</summary>
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
    }

    internal bool Registered
    {
        get { return registered; }
        set { registered = value; }
    }

    private void Awake()
    {
        didAwake = true;
        // PUN Classic's Awake leaves a viewID of 0 as it is; here a scene view gets an allocated
        // id.
        if (viewIdField == 0 && !isRuntimeInstantiated)
            viewIdField = PhotonNetwork.AllocateSceneViewID();
        if (viewIdField != 0)
            PhotonNetwork.RegisterView(this);
    }

    private void OnDestroy()
    {
        PhotonNetwork.ViewDestroyed(this);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
    }

    internal static PhotonView Get(Component component)
    {
        return component.GetComponentInParent<PhotonView>();
    }

    public override string ToString()
    {
        return string.Format("View ({3}){0} on {1} {2}", viewIdField, gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, group);
    }
}
