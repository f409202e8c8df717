/*
 * Keeps one shared CameraManager that decides which split-view request reaches splitControl. A
 * request may take a lock. While the lock is held, later requests wait in a single deferred slot
 * instead of being applied, and a locked deferred request can't be overwritten by an unlocked one.
 * When the lock owner calls Unlock, the deferred request is applied, or else the local user's last
 * request.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public static CameraManager instance;
	public SplitViewControl splitControl;
	public CameraControl leftPlayerCamera;
    public CameraControl rightPlayerCamera;
	public bool isLocked;
	public PlayerInfo defferedOwner;
	public PlayerInfo lockOwner;
	
	SplitViewControl.SplitState userSetting;
	float userSpeed;
	bool userLock;
	SplitViewControl.SplitState current;
	SplitViewControl.SplitState deffered;
	float defferedSpeed;
	bool defferedLock;
	
	public static float defaultSpeed = 2.0f;

	void Awake()
	{
		// A second instance destroys its own GameObject, so instance keeps the first one.
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}
	
	void Start()
	{
		enabled = false;
	}
	
	public void SetLeftPlayerCamera(CameraControl cameraControl)
	{
		leftPlayerCamera = cameraControl;
	}

	public void SetRightPlayerCamera(CameraControl cameraControl)
	{
		rightPlayerCamera = cameraControl;
	}	

	public void SetSplit(SplitViewControl.SplitState state, float speed, bool splitLock, PlayerInfo owner)
	{
		// Only the local user's request is stored, so Unlock can replay it later.
		if (owner.isLocalUser)
		{
			userSetting = state;
			userSpeed = speed;
			userLock = splitLock;
		}
		
		if (splitLock)
		{
			SetSplitWithLock(state, speed, owner);
		}
		else
		{
			SetSplit(state, speed);
		}
	}
				
	public void SetSplit(SplitViewControl.SplitState state, float speed)
	{
		// A speed of zero or less falls back to defaultSpeed, so 0 becomes 2.0. A state equal to
		// current is dropped even while locked, so it never replaces a deferred request.
		if (speed <= 0)
		{
			speed = defaultSpeed;
		}
		if (state == current)
		{
			return;
		}
		if (isLocked)
		{
			// A deferred request that holds a lock is kept, while unlocked deferred requests
			// overwrite each other.
			if (false == defferedLock)
			{
				deffered = state;
				defferedSpeed = speed;
			}
		}
		else
		{
			current = state;
			splitControl.SetSplit(state, speed);		
		}
	}

	public bool SetSplitWithLock(SplitViewControl.SplitState state, float speed, PlayerInfo owner)
	{
		// Returns false when a lock is already active, and the request then waits in the deferred
		// slot. If the state equals current, the lock is still taken even though nothing is sent
		// to splitControl.
		if (isLocked)
		{
			deffered = state;
			defferedSpeed = speed;
			defferedOwner = owner;
			defferedLock = true;
			return false;
		}
		else
		{
			SetSplit(state, speed);
			isLocked = true;
			lockOwner = owner;
			return true;
		}
	}
	
	public void Unlock(PlayerInfo owner)
	{
		if (owner.isLocalUser)
		{
			userSetting = SplitViewControl.SplitState.NONE;
			userSpeed = defaultSpeed; 
			userLock = false;
		}
		
		if (isLocked)
		{
			// Only the lock owner releases it. Then the deferred request is applied, or else the
			// stored local user setting, whose lock the local user holds.
			if (lockOwner == owner)
			{
				isLocked = false;
				lockOwner = null;
				if (deffered != SplitViewControl.SplitState.NONE)
				{
					if (defferedLock)
					{
						SetSplitWithLock(deffered, defferedSpeed, defferedOwner);
					}
					else
					{
						SetSplit(deffered, defferedSpeed);
					}
				}
				else if (userSetting != SplitViewControl.SplitState.NONE)
				{
					if (userLock)
					{
						SetSplitWithLock(userSetting, userSpeed, GameManager.instance.localUser);
					}
					else
					{
						SetSplit(userSetting, userSpeed);
					}
				}
				deffered = SplitViewControl.SplitState.NONE;
				defferedOwner = null;
				defferedSpeed = defaultSpeed;
				defferedLock = false;
			}
			else if (defferedOwner == owner)
			{
				deffered = SplitViewControl.SplitState.NONE;
				defferedOwner = null;
				defferedSpeed = defaultSpeed;
				defferedLock = false;
			}
		}
	}
	
	public void Clear()
	{
		// Drops the lock and any deferred request but leaves current and the stored user setting,
		// so a later request equal to current is still skipped.
		isLocked = false;
		lockOwner = null;
		defferedOwner = null;
		deffered = SplitViewControl.SplitState.NONE;
		defferedSpeed = defaultSpeed;
		defferedLock = false;
		}
	}
