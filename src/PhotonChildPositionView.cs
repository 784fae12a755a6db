/*
 * Keeps targetTransform's local position in sync over Photon through a
 * PhotonTransformViewPositionControl built in Awake from m_PositionModel. OnPhotonSerializeView
 * passes the current local position to the control for both writing and reading. On the first read
 * after each enable, it snaps the transform straight to the network position. After that, Update
 * on views this client does not own moves the transform each frame through the control. Nothing
 * moves until at least one update has arrived.
 */
using UnityEngine;

/// <summary>
/// Turret 의 위치 및 Turret hp bar 의 위치 동기화.
/// </summary>
public class PhotonChildPositionView : MonoBehaviour, IPunObservable
{
	[SerializeField]
	public PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();

	[SerializeField] private Transform targetTransform;

	PhotonTransformViewPositionControl m_PositionControl;

	PhotonView m_PhotonView;
	private bool m_ReceivedNetworkUpdate;
	private bool m_firstTake;

	void Awake ()
	{
		m_PhotonView = GetComponent<PhotonView>();
		// Built from m_PositionModel at this point, so serialized model settings are in place
		// before the control reads them.
		m_PositionControl = new PhotonTransformViewPositionControl(m_PositionModel);
	}

	void OnEnable()
	{
		// Reset on every enable so that the first packet after re-enabling snaps the position
		// instead of interpolating from a stale one.
		m_firstTake = true;
	}

	void Update()
	{
		// Owned views are the source of the position, so only remote copies, and only while
		// connected, are driven here.
		if (m_PhotonView == null || m_PhotonView.isMine || !PhotonNetwork.connected)
		{
			return;
		}
		
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		if (m_PositionModel.SynchronizeEnabled == false || !m_ReceivedNetworkUpdate)
		{
			return;
		}

		// The control turns the current local position into the next one each frame, using the
		// buffered network data.
		targetTransform.localPosition = m_PositionControl.UpdatePosition(targetTransform.localPosition);
	}

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		// Passes speed and turn speed through to the control; nothing in this component reads them
		// directly.
		m_PositionControl.SetSynchronizedValues(speed, turnSpeed);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		m_PositionControl.OnPhotonSerializeView(targetTransform.localPosition, stream, info);

		if (!m_PhotonView.isMine && m_PositionModel.DrawErrorGizmo)
		{
			DoDrawEstimatedPositionError();
		}

		//When receiving, buffer the information
		if (stream.isReading)
		{
			// Received new position, make sure to update our stored last received network time
			m_ReceivedNetworkUpdate = true;

			//First take? Just assign, else continue the flow
			if(m_firstTake)
			{
				m_firstTake = false;

				if (m_PositionModel.SynchronizeEnabled)
				{
					// The snap is skipped when synchronization is disabled, but the first-take
					// flag is still cleared.
					targetTransform.localPosition = m_PositionControl.GetNetworkPosition();
				}
			}
		}
	}

	private void DoDrawEstimatedPositionError()
	{
		Vector3 targetPosition = m_PositionControl.GetNetworkPosition();
		if (targetTransform.parent != null)
		{
			// The network position is a local value, so the parent's world position is added
			// before the gizmo is drawn in world space.
			targetPosition = targetTransform.parent.position + targetPosition;
		}
		Debug.DrawLine(targetPosition, targetTransform.position, Color.red, 2f);
		Debug.DrawLine(targetTransform.position, targetTransform.position + Vector3.up, Color.green, 2f);
		Debug.DrawLine(targetPosition, targetPosition + Vector3.up, Color.red, 2f);
	}
}
