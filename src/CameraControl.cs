/*
 * Blends this camera's local pose and field of view toward a reference Camera, with a lock that
 * lets one player hold the view until that player unlocks it. SetView starts a ViewChange
 * coroutine tagged with a new transactionID, and any newer request ends older blends. While the
 * camera is locked, requests wait as a single deferred view, and Unlock by the lock owner replays
 * it or falls back to the local player's remembered setting. When flip is set, targets are
 * mirrored on X and yaw. Clear drops lock and deferred state without moving the camera.
 */
using UnityEngine;
using System.Collections;

public class CameraControl : MonoBehaviour {

    [System.Serializable]
    public class CameraSetting
    {
        public Camera cameraSetting;
        public float cameraWorkSpeed;
        public bool cameraLock;
    }

    public PlayerInfo player;
    public Camera cameraBody;
    public bool flip;

    public Camera current;
    public CameraSetting myPlayerSetting;
    public CameraSetting targetSetting;
    public bool isLocked;

	// Use this for initialization
	void Awake() {
	    transactionID = 0;
        defferedSpeed = 0;
	    // Starts disabled, with current pointing at this object's own Camera.
	    this.enabled = false;
       	current = camera;
        isLocked = false;
        defferedLock = false;
	}

    void Start()
    {
    }

    /// <summary>
    /// Blends to source at speed, or snaps when speed is zero or negative. While the camera is
    /// locked it only stores the request as the deferred view, and it leaves an already queued lock
    /// request in place.
    /// </summary>
    public void SetView(Camera source, float speed)
    {
        if (isLocked)
        {
            if (defferedLock == false)
            {
                defferedLock = false;
                deffered = source;
                defferedSpeed = speed;
            }
            return;
        }
        current = source;

        // The blend starts from the present pose, so an interrupted blend continues from where it
        // stopped.
        fromPosition = this.transform.localPosition;
        fromRotation = this.transform.localRotation;
        fromFOV = cameraBody.fieldOfView;

        targetSetting.cameraSetting = source;
        targetSetting.cameraWorkSpeed = speed;

        if (speed > 0)
        {
            // The pre-incremented ID tags this blend, so any earlier coroutine sees a mismatch and
            // ends.
            StartCoroutine(ViewChange(speed, ++transactionID));
        }
        else
        {
            // Zero or negative speed snaps at once, mirrored for the flipped side as a blend
            // would be; bumping the ID still ends any blend in progress.
            transactionID += 1;
            this.transform.localPosition = targetSetting.cameraSetting.transform.localPosition;
            this.transform.localRotation = targetSetting.cameraSetting.transform.localRotation;
            if (flip) Flip();
            cameraBody.fieldOfView = source.fieldOfView;
        }
    }

    public void SetView(Camera source, float speed, bool cameraLock, PlayerInfo owner)
    {
        // Requests from the local player are remembered, so Unlock can bring them back after
        // another player's lock ends.
        if (owner == player)
        {
            myPlayerSetting.cameraSetting = source;
            myPlayerSetting.cameraWorkSpeed = speed;
            myPlayerSetting.cameraLock = cameraLock;
        }

        if (cameraLock)
        {
            SetViewWithLock(source, speed, owner);
        }
        else
        {
            SetView(source, speed);
        }
    }

    /// <summary>
    /// If the camera is already locked, the request is queued as a deferred lock and false is
    /// returned. Otherwise the present view is saved as the view to return to, at the new speed,
    /// then the view is applied and the lock goes to owner.
    /// </summary>
    public bool SetViewWithLock(Camera source, float speed, PlayerInfo owner)
    {
        if (isLocked)
        {
            deffered = source;
            defferedSpeed = speed;
            defferedOwner = owner;
            defferedLock = true;
            return false;
        }
        else
        {
            deffered = current;
            defferedSpeed = speed;
            defferedOwner = null;
            defferedLock = false;
        }
        SetView(source, speed);
        isLocked = true;
        lockOwner = owner;

        return true;
    }

    /// <summary>
    /// Any owner's call forgets the local player's remembered lock, resetting its speed to 2. Only
    /// the lock owner releases the lock, replaying the deferred view or else the remembered
    /// setting. Another owner whose request is waiting only withdraws it.
    /// </summary>
    public void Unlock(PlayerInfo owner)
    {
        if (owner == player && myPlayerSetting.cameraLock)
        {
            myPlayerSetting.cameraSetting = null;
            myPlayerSetting.cameraWorkSpeed = 2f;
            myPlayerSetting.cameraLock = false;
        }

        if (isLocked)
        {
            if (lockOwner == owner)
            {
                isLocked = false;
                lockOwner = null;

                if (deffered != null)
                {
                    if (defferedLock)
                    {
                        SetViewWithLock(deffered, defferedSpeed, defferedOwner);
                    }
                    else
                    {
                        SetView(deffered, defferedSpeed);
                    }
                }
                else
                {
                    if (myPlayerSetting.cameraSetting != null)
                    {
                        if (myPlayerSetting.cameraLock)
                        {
                            SetViewWithLock(myPlayerSetting.cameraSetting, myPlayerSetting.cameraWorkSpeed, player);
                        }
                        else
                        {
                            SetView(myPlayerSetting.cameraSetting, myPlayerSetting.cameraWorkSpeed);
                        }
                    }
                }

                // A lock taken again above keeps the return view it saved.
                if (!isLocked)
                {
                    deffered = null;
                    defferedOwner = null;
                    defferedSpeed = 1f;
                    defferedLock = false;
                }
            }
            else if (defferedOwner == owner)
            {
                deffered = null;
                defferedOwner = null;
                defferedSpeed = 1f;
                defferedLock = false;
            }
        }
    }

    /// <summary>
    /// Reads the target once, then advances phase by speed per second (speed 2 finishes in 0.5 s).
    /// A paused game holds the phase, and a newer transaction ends the loop without moving the
    /// camera.
    /// </summary>
    IEnumerator ViewChange(float speed, int transactionID)
    {
        float phase = 0f;

        Vector3 targetPosition = targetSetting.cameraSetting.transform.localPosition;
        Quaternion targetRotation = targetSetting.cameraSetting.transform.localRotation;

        float targetFOV = targetSetting.cameraSetting.fieldOfView;

        if (flip)
        {
            targetPosition.x = -targetPosition.x;
            Vector3 tmpRotation = targetRotation.eulerAngles;
            targetRotation = Quaternion.Euler(tmpRotation.x, -tmpRotation.y, tmpRotation.z);
        }

        while (phase < 1)
        { 
            if (!GameManager.instance.IsRunning())
            {
                yield return null;
            }
            else if (transactionID == this.transactionID)
            {

                phase += Time.deltaTime * speed;
                if (phase >= 1) phase = 1;

                this.transform.localPosition = Vector3.Lerp(fromPosition, targetPosition, phase);
                this.transform.localRotation = Quaternion.Lerp(fromRotation, targetRotation, phase);

                cameraBody.fieldOfView = Mathf.Lerp(fromFOV, targetFOV, phase);

                yield return null;
            }
            else
            {
                phase = 1f;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Mirrors the present pose across the X axis by negating x position and yaw.
    /// </summary>
    public void Flip()
    {
        {
            Vector3 target = this.transform.localPosition;
            target.x = -target.x;
            this.transform.localPosition = target;
        }

        {
            Vector3 temp = this.transform.localRotation.eulerAngles;
            this.transform.localRotation = Quaternion.Euler(temp.x, -temp.y, temp.z);
        }
    }

    public void Clear()
    {
        isLocked = false;
        lockOwner = null;
        deffered = null;
        defferedOwner = null;
        defferedSpeed = 1f;
        defferedLock = false;
    }

    /// <summary>
    /// ID of the newest view change; running ViewChange coroutines compare against it.
    /// </summary>
    int transactionID;

    Vector3 fromPosition;
    Quaternion fromRotation;

    float fromFOV;
    
    /// <summary>
    /// The single waiting view: its camera, speed, whether it asked for a lock, and who asked.
    /// </summary>
    Camera deffered;
    float defferedSpeed;
    bool defferedLock;
    PlayerInfo defferedOwner;
    PlayerInfo lockOwner;
}
