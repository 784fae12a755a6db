// Stand-in for Photon PUN Classic's PhotonTransformView and its position/rotation models and controls: the owner writes its transform, a remote copy moves toward what it read.
using System;
using UnityEngine;

[Serializable]
public class PhotonTransformViewPositionModel
{
    public bool SynchronizeEnabled = true;
    public bool TeleportEnabled = true;
    public float TeleportIfDistanceGreaterThan = 3f;
    public float InterpolateMoveTowardsSpeed = 1f;
    public bool DrawErrorGizmo = true;
}

[Serializable]
public class PhotonTransformViewRotationModel
{
    public bool SynchronizeEnabled;
    public float InterpolateRotateTowardsSpeed = 180f;
}

public class PhotonTransformViewPositionControl
{
    private readonly PhotonTransformViewPositionModel model;
    private Vector3 networkPosition;
    private Vector3 synchronizedSpeed = Vector3.zero;
    private double receivedAt;

    public PhotonTransformViewPositionControl(PhotonTransformViewPositionModel model)
    {
        this.model = model;
    }

    /// <summary>
    /// turnSpeed is ignored in this stub, while PUN Classic keeps it next to the speed.
    /// </summary>
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        synchronizedSpeed = speed;
    }

    public Vector3 GetNetworkPosition()
    {
        return networkPosition;
    }

    private Vector3 GetExtrapolatedPositionOffset()
    {
        return synchronizedSpeed * (float)(PhotonNetwork.time - receivedAt);
    }

    /// <summary>
    /// This stub has one mode: it always extrapolates by the received speed times the elapsed time,
    /// then either teleports or moves at a fixed speed. PUN Classic picks interpolation and
    /// extrapolation by options, with extrapolation off by default.
    /// </summary>
    public Vector3 UpdatePosition(Vector3 currentPosition)
    {
        Vector3 target = networkPosition + GetExtrapolatedPositionOffset();
        if (model.TeleportEnabled && Vector3.Distance(currentPosition, target) > model.TeleportIfDistanceGreaterThan)
            return target;
        return Vector3.MoveTowards(currentPosition, target, model.InterpolateMoveTowardsSpeed * Time.deltaTime);
    }

    public void OnPhotonSerializeView(Vector3 currentPosition, PhotonStream stream, PhotonMessageInfo info)
    {
        if (!model.SynchronizeEnabled)
            return;
        if (stream.isWriting)
        {
            // The speed is always sent here, while PUN Classic sends it only when an option
            // synchronizes values.
            stream.SendNext(currentPosition);
            stream.SendNext(synchronizedSpeed);
            networkPosition = currentPosition;
        }
        else
        {
            networkPosition = (Vector3)stream.ReceiveNext();
            synchronizedSpeed = (Vector3)stream.ReceiveNext();
            receivedAt = info.timestamp;
        }
    }
}

public class PhotonTransformViewRotationControl
{
    private readonly PhotonTransformViewRotationModel model;
    private Quaternion networkRotation = Quaternion.identity;

    internal PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
    {
        this.model = model;
    }

    internal Quaternion GetNetworkRotation()
    {
        return networkRotation;
    }

    internal Quaternion GetRotation(Quaternion currentRotation)
    {
        return Quaternion.RotateTowards(currentRotation, networkRotation, model.InterpolateRotateTowardsSpeed * Time.deltaTime);
    }

    internal void OnPhotonSerializeView(Quaternion currentRotation, PhotonStream stream, PhotonMessageInfo info)
    {
        if (!model.SynchronizeEnabled)
            return;
        if (stream.isWriting)
        {
            stream.SendNext(currentRotation);
            networkRotation = currentRotation;
        }
        else
            networkRotation = (Quaternion)stream.ReceiveNext();
    }
}

/// <summary>
/// This stub synchronizes no scale, unlike PUN Classic's view, which also has a scale model.
/// </summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour, IPunObservable
{
    public PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();
    public PhotonTransformViewRotationModel m_RotationModel = new PhotonTransformViewRotationModel();
    private PhotonTransformViewPositionControl m_PositionControl;
    private PhotonTransformViewRotationControl m_RotationControl;
    private PhotonView m_PhotonView;
    private bool m_ReceivedNetworkUpdate;
    private bool m_firstTake;

    private void Awake()
    {
        m_PhotonView = GetComponent<PhotonView>();
        m_PositionControl = new PhotonTransformViewPositionControl(m_PositionModel);
        m_RotationControl = new PhotonTransformViewRotationControl(m_RotationModel);
    }

    private void OnEnable()
    {
        m_firstTake = true;
    }

    private void Update()
    {
        if (m_PhotonView == null || m_PhotonView.isMine || !PhotonNetwork.connected || !m_ReceivedNetworkUpdate)
            return;
        if (m_PositionModel.SynchronizeEnabled)
            transform.localPosition = m_PositionControl.UpdatePosition(transform.localPosition);
        if (m_RotationModel.SynchronizeEnabled)
            transform.localRotation = m_RotationControl.GetRotation(transform.localRotation);
    }

    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        m_PositionControl.SetSynchronizedValues(speed, turnSpeed);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        m_PositionControl.OnPhotonSerializeView(transform.localPosition, stream, info);
        m_RotationControl.OnPhotonSerializeView(transform.localRotation, stream, info);
        if (!stream.isReading)
            return;
        m_ReceivedNetworkUpdate = true;
        if (!m_firstTake)
            return;
        m_firstTake = false;
        if (m_PositionModel.SynchronizeEnabled)
            transform.localPosition = m_PositionControl.GetNetworkPosition();
        if (m_RotationModel.SynchronizeEnabled)
            transform.localRotation = m_RotationControl.GetNetworkRotation();
    }
}
