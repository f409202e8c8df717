/*
 * Holds one player's scene references, side of the screen and match statistics, and runs the fever
 * cycle between this player and the opponent. In the editor it polls two Inspector flags that
 * build the character body and two combo indicator bodies and attach the ball, ship and indicators
 * to them. In play, Start resolves the side, registers with the in-play and game managers, assigns
 * the split-screen camera and then disables the component. FeverUp fills the gauge until
 * FeverStart launches FeverTime, which puts the opponent into fever defense and releases it once
 * the combo system is back at a root state. The RPC methods check a state index against
 * totalComboList before forwarding to that combo state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ExecuteInEditMode lets Awake and Update run outside play mode, which is what makes buildNow and
/// setUpNow usable from the Inspector.
/// </summary>
[ExecuteInEditMode]
public class PlayerInfo : MonoBehaviour {
	
	public enum PlayerStand {
		LEFT_SIDE   =	0,
		RIGHT_SIDE	=	1
	}
	
	//	FOR PLAYER EDITOR
	public string			playerName;
	public GameObject		baseAnimationBody;
	public GameObject		shadowBodySource;
	public CounterBodySetting counterBodySetting;
	/// <summary>
	/// Read only by Update outside play mode; Update clears each flag before acting, so one tick
	/// triggers one rebuild or setup.
	/// </summary>
	public bool				buildNow		=	false;
	public bool				setUpNow		=	false;
	public bool				autoComboMode	=	false;
	
	public GlobalDictionary.CharacterType characterType	=	GlobalDictionary.CharacterType.NONE;
	public SpaceShip		mySpaceShip;
	public BallController	myBall;
	/// <summary>
	/// SetUpPlayer activates one of these two by isOneWayMode and stores that one in
	/// comboIndicator.
	/// </summary>
	public NextComboIndicator	comboIndicator1Way;
	public NextComboIndicator	comboIndicator3Way;
	public Camera			myCamera;
	public Shake			cameraShake;
	public CameraControl	cameraControl;
	public ComboSystem		comboSystem;
	public ComboState		feverRoot;
	public ComboState		feverDefenseRoot;
	public ComboState		feverDefenseSuccess;
	public ComboState		feverDefenseFail;
	public CounterSystem	counterSystem;
	public SFXPlayer		sfxPlayer;
	public GameObject		localUserRing;
	public HUIGuageHorizontal	energyGuage;
	public HUIGuageHorizontal	feverGuageBar;
	public HitReactionUI	hitReactionUI;

///	<summary>
	///	PLAYER STAND
	///	</summary>
	public PlayerStand	stand    	=	PlayerStand.LEFT_SIDE;


	//////////////////////////////////////////////////
	///		FOR INTERNAL USE
	//////////////////////////////////////////////////
	public	InputManager		inputManager;
	private GameManager			gameManager;
	/// <summary>
	/// Points to whichever indicator SetUpPlayer picked; for a non-local user Start destroys its
	/// object and nulls it, which is why ShowComboUI and HideComboUI test for null.
	/// </summary>
	public	NextComboIndicator	comboIndicator;
	public	Animation			animationBody;
	public	AnimationShadow		animationShadow;
	
	public	ComboCountUI		comboCounter;
	
	public bool			isOneWayMode		=	true;
	public	bool		isUser				=	false;
	/// <summary>
	/// isLocal gates the combo-state and defense-button changes in network fever defense, while
	/// isLocalUser controls input, the user ring, the player name and the combo and score UI.
	/// </summary>
	public	bool		isLocal				=	false;
	public	bool		isLocalUser			=	false;	
	/// <summary>
	/// When false, Awake skips the reference checks and Start skips registration, camera setup and
	/// SetUpPlayer; BuildUpPlayer then builds only the main body.
	/// </summary>
	public	bool		isInPlay			=	true;
	
	//////////////////////////////////////////////////
	///		FEVER RELATED
	//////////////////////////////////////////////////
	public float		maxFever			=	100.0f;
	/// <summary>
	/// ConsumeFever removes maxFever / feverShootCount per call: with 100 and 3, each shot costs
	/// about 33.3, so three shots empty the gauge; it is also handed to the gauge's FeverGuageSplit
	/// in Start.
	/// </summary>
	public int			feverShootCount		=	3;
	private GlobalEffectBank	effectBank;

	//////////////////////////////////////////////////
	///		SCORE RELATED
	//////////////////////////////////////////////////
	public	ComboState[][]	comboList;
	/// <summary>
	/// Indexed by the stateID carried by the RPC methods; IsValidStateID guards every such lookup.
	/// </summary>
	public 	ComboState[]	totalComboList;
	public	int[]			comboDepth;
	public 	int				totalCombo			=	0;
	public	int				scoreEarn			=	0;
	public  int				experienceEarn		=	0;
	/// <summary>
	/// For non-local players Start writes a placeholder and drops this reference, so ScoreUp stops
	/// updating that text.
	/// </summary>
	public	GUIText			scoreText;
	public	GUIText			feverText;


	//////////////////////////////////////////////////
	///		STATC VALUE
	//////////////////////////////////////////////////
	public	float		fever				=	0.0f;
	/// <summary>
	/// While either flag is set, FeverUp ignores gains.
	/// </summary>
	public	bool		isFever				=	false;
	public	bool		isFeverDefense		=	false;
	
	/// <summary>
	/// Also multiplies ScoreUp's delta, so points earned while this is 0 add nothing.
	/// </summary>
	public	int			comboCount			=	0;
	/// <summary>
	/// ComboUp raises it by one whenever comboCount passes it; since comboCount also grows by one
	/// per call, this keeps it equal to the highest combo reached.
	/// </summary>
	public	int			maxComboCount		=	0;
	public	int			totalComboCount		=	0;
	public	int			counterCount		=	0;
	public	int			impactCount			=	0;
	
	//////////////////////////////////////////////////
	///		GAMEOBJECT
	//////////////////////////////////////////////////
	public GameObject	galaxyShield;
	/// <summary>
	/// Created inactive in Start and handed out by GetSuperPoseEffect.
	/// </summary>
	private GameObject	superPoseEffect;
	
	
	//**********************************************************************************************
	//
	//		UNITY INTERFACES
	//
	//**********************************************************************************************
	void  Awake (){
		// Only logs missing references; nothing here stops the component, so a missing reference
		// shows up later where it is first used.
		if( isInPlay )
			{
			if( !comboSystem )						Debug.LogError( "PlayerInfo @ " + this + " : comboSystem is null" );
			if( !animationBody )					Debug.LogError( "PlayerInfo @ " + this + " : animationBody is null" );
			if( !myBall )							Debug.LogError( "PlayerInfo @ " + this + " : myBall is null" );
			if( !mySpaceShip )						Debug.LogError( "PlayerInfo @ " + this + " : mySpaceShip is null " );
			if( !myCamera )							Debug.LogError( "PlayerInfo @ " + this + " : myCamera is null" );
			if( !cameraShake )						Debug.LogError( "PlayerInfo @ " + this + " : cameraShake is null" );
			if( !cameraControl )					Debug.LogError( "PlayerInfo @ " + this + " : cameraControl is null" );
			if( !counterSystem )					Debug.LogError( "PlayerInfo @ " + this + " : counterSystem is null" );
			if( !sfxPlayer )						Debug.LogError( "PlayerInfo @ " + this + " : sfxPlayer is null" );
		}
		// Ensures Start runs; in play Start disables the component again, while in the editor
		// Start returns early and leaves it enabled so Update keeps polling the build flags.
		enabled	=	true;
	}
	
	void  Start (){
		// Outside play mode none of the game singletons below are touched.
		if( !Application.isPlaying ) return;
		
		gameManager			=	GameManager.instance;
		
		if( isInPlay ){
			superPoseEffect		=	(GameObject)Instantiate( GlobalEffectBank.instance.effectSuperPose, transform.position, transform.rotation );
			superPoseEffect.SetActive(false);
			// Example: with localPlayerSide LEFT_SIDE the owning peer plays LEFT_SIDE and the
			// remote copy becomes RIGHT_SIDE, so each peer sees the two players mirrored.
			if( gameManager.isNetworkPlay && networkView ){
				if( networkView.isMine ){					Debug.Log( "Local USER : " + gameObject );					stand		=	gameManager.localPlayerSide;				}
				else{					Debug.Log( "Remote USER : " + gameObject );					if( gameManager.localPlayerSide == PlayerStand.LEFT_SIDE )			stand		=	PlayerStand.RIGHT_SIDE;
					else																			stand		=	PlayerStand.LEFT_SIDE;
				}
			}
			// Must come after the side is resolved above, since the side picks the registration
			// slot.
			if( stand == PlayerStand.LEFT_SIDE )	InPlayManager.instance.RegisterLeftPlayer( this );
			else									InPlayManager.instance.RegisterRightPlayer( this );
			
			// Skipped when there is no gauge or feverShootCount is not positive.
			if( feverGuageBar && feverShootCount > 0 ){
				FeverGuageSplit guageSplitter		=	feverGuageBar.GetComponent<FeverGuageSplit>();
				if( guageSplitter ){
					guageSplitter.SplitInto( feverShootCount );
				}
			}
		}
		if( localUserRing ){
			if( isLocalUser && isInPlay )		localUserRing.SetActive(true);
			else								localUserRing.SetActive(false);
		}
		if( hitReactionUI ){			hitReactionUI.player	=	this;		}
		
		// The local user becomes the game manager's localUser, falls back to the global
		// InputManager if none was assigned, and takes the game manager's user name.
		if( isLocalUser ){
			gameManager.localUser	=	this;
			if( inputManager == null ){
				inputManager						=	InputManager.instance;
			}
			
			playerName			=	gameManager.userName;
			
			// Requires inputManager to be a SimpleGameInput; the cast throws for any other type.
			if( isLocalUser && counterSystem.counterButton != null ){
				SimpleGameInput	simpleInput		=	(SimpleGameInput)inputManager;
				simpleInput.SetIgnoreArea( counterSystem.counterButton.GetButtonRect(), 0 );
			}
			
		}
		else{
			// Non-local players lose their combo indicator and score display here.
			HideComboUI();			
			if( comboIndicator ){
				Destroy( comboIndicator.gameObject );
				comboIndicator	=	null;
			}
			
			if( scoreText ){
				scoreText.text	=	"Insert Coin";
				scoreText		=	null;
			}
		}
		
		if( isInPlay ){
			// The left player takes the left half of the split screen with flip false; the right
			// player's camera control is flipped and takes the right half.
			if( stand == PlayerStand.LEFT_SIDE ){
				gameManager.leftPlayer	=	this;
				
				if(CameraManager.instance){
					CameraManager.instance.SetLeftPlayerCamera( cameraControl );
					myCamera.rect	=	CameraManager.instance.splitControl.leftHalf;
					cameraControl.flip	=	false;
				}
			}
			else{
				gameManager.rightPlayer	=	this;
				if(CameraManager.instance){
					CameraManager.instance.SetRightPlayerCamera( cameraControl );
					cameraControl.Flip();
					myCamera.rect	=	CameraManager.instance.splitControl.rightHalf;
					cameraControl.flip	=	true;
				}
			}		
			if( mySpaceShip != null){
				mySpaceShip.gameObject.tag	=	"SpaceShip";
			}
		}
		
		
		// Fever and earnings are reset on every Start, whether or not the player is in play.
		isFever					=	false;
		fever					=	0.0f;
	
		scoreEarn				=	0;
		experienceEarn			=	0;
		effectBank				=	GlobalEffectBank.instance;
		
		if( isInPlay )	SetUpPlayer();
		
		// Turns Update off for play; Update would disable itself on its first frame anyway.
		enabled	=	false;
	}
	
	/// <summary>
	/// In the editor this polls the two flags each frame; in play it turns the component off at
	/// once, so no per-frame work runs.
	/// </summary>
	void Update(){
		if( !Application.isPlaying){
			if(buildNow){
				buildNow		=	false;
				BuildUpPlayer();
			}
			
			if( setUpNow ){
				setUpNow	=	false;
				SetUpPlayer();
			}
		}
		else{
			enabled	=	false;
		}
	}
	
	public GameObject GetSuperPoseEffect() {
		return superPoseEffect;
	}
	
	public void HideComboUI() {
		if( comboIndicator != null ){
			comboIndicator.gameObject.SetActive(false);
		}
	}
	
	public void ShowComboUI() {
		if( comboIndicator != null ){
			comboIndicator.gameObject.SetActive(true);
		}
	}	
	
	public void ScoreUp( int delta ){
		// Points scale with the current combo: delta 10 at comboCount 3 adds 30; the new total
		// goes to the result of this player's side.
		scoreEarn			+=	delta * comboCount;
		
		if( scoreText ){
			scoreText.text	=	scoreEarn.ToString();
		}
		
		if( stand == PlayerStand.LEFT_SIDE )		gameManager.leftPlayerResult.playScore	=	scoreEarn;
		else										gameManager.rightPlayerResult.playScore	=	scoreEarn;
	}
	
	[RPC]
	public void FeverUp( int delta ){
		// Fever cannot build while this player is in fever or defending against one.
		if( isFever || isFeverDefense )	return;
		fever		+=	delta;
		if( fever >= maxFever){
			fever	=	maxFever;
			// In network play only the server starts fever, broadcasting FeverStart to all peers;
			// a client that reaches the cap just holds at maxFever until that RPC arrives.
			// Offline, FeverStart is called directly. Example: fever 95 plus delta 10 gives 105,
			// clamped to 100, gauge 1.0.
			if( gameManager.isNetworkPlay ){
				if( Network.isServer ){
					networkView.RPC( "FeverStart", RPCMode.All );
				}
			}
			else{
				FeverStart();
			}
		}
		if( feverText )			feverText.text	=	"FEVER "+fever.ToString();
		
		if( feverGuageBar ){	feverGuageBar.guage	=	fever / maxFever;	}
	}

	[RPC]
	public void ConsumeFever(){
		// Only spends fever while fever mode is active; each call removes one shot's share and
		// clamps at 0.
		if( !isFever )	return;
		fever		-=	maxFever / feverShootCount;
		if( fever < 0.0f)
			fever	=	0.0f;
		if( feverGuageBar ){	feverGuageBar.guage	=	fever / maxFever;	}		
	}
	
	//-------------------------------------------------------------------------
	// FEVER DEFENSE
	//-------------------------------------------------------------------------	
	
	public void FeverDefenseStart(){
		// Called on the opponent by FeverTime: it hides this player's ball, pauses the game clock
		// and spawns a shield one unit forward and one unit up from the player, the alien variant
		// for ALIEN characters.
		Debug.Log( "FEVER DEFENSE START : " + gameObject );
		isFeverDefense		=	true;
		ClearCameraWorkLock();
		// In network play only the local copy switches to the defense combo and shows the defense
		// button; a non-local copy only gets the shared effects below.
		if( gameManager.isNetworkPlay ){
			if( isLocal ){
				if( feverDefenseRoot && InPlayManager.instance.isGamePlaying )		comboSystem.currentState.ChangeStateTo( feverDefenseRoot );
				if( counterSystem.defenseButton ){		counterSystem.defenseButton.gameObject.SetActive( true );		}
			}
		}
		else{
			if( feverDefenseRoot && InPlayManager.instance.isGamePlaying )		comboSystem.currentState.ChangeStateTo( feverDefenseRoot );
			if( counterSystem.defenseButton ){		counterSystem.defenseButton.gameObject.SetActive( true );		}
		}
		if( myBall ){		myBall.animationBall.renderer.enabled	=	false;	}
		if( isInPlay && InPlayManager.instance )	InPlayManager.instance.isGameTimeCountGoing	=	false;
		
		if( characterType	==	GlobalDictionary.CharacterType.ALIEN ){
			if( GlobalEffectBank.instance.effectAlienShield )
					galaxyShield		=	(GameObject)Instantiate( GlobalEffectBank.instance.effectAlienShield, transform.position + transform.forward + transform.up, transform.rotation );
		}
		else{
			if( GlobalEffectBank.instance.effectGalaxyShield )
					galaxyShield		=	(GameObject)Instantiate( GlobalEffectBank.instance.effectGalaxyShield, transform.position + transform.forward + transform.up, transform.rotation );
			
		}
	}
	
	/// <summary>
	/// Reverses FeverDefenseStart: sends the combo back to root, shows the ball again, resumes the
	/// clock and destroys the shield.
	/// </summary>
	public void FeverDefenseStop(){
		isFeverDefense		=	false;
		ClearCameraWorkLock();
		if( gameManager.isNetworkPlay ){
			if( isLocal && comboSystem.root && InPlayManager.instance.isGamePlaying )		comboSystem.currentState.ChangeStateTo( comboSystem.root );
		}
		else{
			if( comboSystem.root && InPlayManager.instance.isGamePlaying )		comboSystem.currentState.ChangeStateTo( comboSystem.root );
		}
		if( myBall )		myBall.animationBall.renderer.enabled	=	true;
		// The clock only resumes while the game is still playing, so a defense that ends after the
		// game stops does not restart it.
		if( isInPlay && InPlayManager.instance && InPlayManager.instance.isGamePlaying )	InPlayManager.instance.isGameTimeCountGoing	=	true;
		if( galaxyShield ){			Destroy( galaxyShield );		}
		Debug.Log( "FEVER DEFENSE END : " + gameObject );
	}
	
	//-------------------------------------------------------------------------
	// FEVER
	//-------------------------------------------------------------------------	
	[RPC]void FeverStart(){
		isFever				=	true;
		StartCoroutine( FeverTime() );
	}
	
	IEnumerator FeverTime(){
		// The two yields defer the fever start to the end of the next frame.
		yield return null;
		yield return new WaitForEndOfFrame();
		
		Debug.Log( "FEVER START : " + gameObject );
		// If there is no opponent, no defense is started or stopped.
		PlayerInfo	enemy	=	gameManager.GetTheOther( this );
		
		if( enemy ){	enemy.FeverDefenseStart();	}
		if( isInPlay && InPlayManager.instance )	InPlayManager.instance.isGameTimeCountGoing	=	false;
		
		// The fever combo is entered only while the game is playing; camera locks are cleared
		// first.
		if( feverRoot && InPlayManager.instance.isGamePlaying ){
			ClearCameraWorkLock();
			comboSystem.currentState.ChangeStateTo( feverRoot );
		}
		JukeBox	myJukeBox		=	JukeBox.instance;
		if( GlobalSoundBank.instance.soundFeverBGM )				myJukeBox.PlayFeverMusic();
		if( GlobalSoundBank.instance.soundFeverStart )				sfxPlayer.PlaySFX( GlobalSoundBank.instance.soundFeverStart );
		
		// FEVER START Effect 
		GameObject	feverEffect	=	null;
		if( effectBank.effectCharacterFeverNormal ){
			feverEffect	=	(GameObject)Instantiate( effectBank.effectCharacterFeverNormal, myBall.animationBall.transform.position, Quaternion.identity );
			// Parented to the ball's animation so the effect follows the ball during fever.
			feverEffect.transform.parent	=	myBall.animationBall.transform;		}

		if( effectBank.effectBackgroundFeverStart ){
			Instantiate( effectBank.effectBackgroundFeverStart, transform.position, Quaternion.identity );		}
		
		GameObject feverBackgroundEffect	=	null;
		if( effectBank.effectBackgroundFeverNormal){
			feverBackgroundEffect 			=	(GameObject)Instantiate( effectBank.effectBackgroundFeverNormal, transform.position, Quaternion.identity );
		}
		
		// Polls once per frame until the combo system is back at a root node or isFever is
		// cleared, for instance by GameOver. If feverRoot was not entered because the game was not
		// playing, the state may already be a root and the loop ends after one frame.
		while( true ){
			yield return null;
			if( comboSystem.currentState.isRootNode || !isFever){
				break;
			}
		}
		
		if( isInPlay && InPlayManager.instance && InPlayManager.instance.isGamePlaying )	InPlayManager.instance.isGameTimeCountGoing	=	true;
		if( enemy ){	enemy.FeverDefenseStop();	}
		myJukeBox.StopFeverMusic();
		// FEVER END Effect
		if( feverEffect ){
			// Detached before the delayed destroy so it stays where it was instead of following
			// the ball for its last half second.
			feverEffect.transform.parent	=	null;
			Destroy( feverEffect, 0.5f );
		}
		if( feverBackgroundEffect ){
			Destroy( feverBackgroundEffect );
		}
		// Fever always ends empty, whatever ConsumeFever left over.
		isFever				=	false;
		fever				=	0.0f;
		if( feverGuageBar ){	feverGuageBar.guage	=	fever / maxFever;	}
		Debug.Log( "FEVER END : " + gameObject );
	}
	
	/// <summary>
	/// Clears both the shared camera manager and this player's own camera control.
	/// </summary>
	public void  ClearCameraWorkLock (){
		CameraManager.instance.Clear();
		cameraControl.Clear();
	}
	
	public void ComboUp(){
		comboCount++;
		totalComboCount++;
		
		if( comboCount > maxComboCount){
			maxComboCount++;
			if( stand == PlayerStand.LEFT_SIDE )		gameManager.leftPlayerResult.maxCombo	=	maxComboCount;
			else										gameManager.rightPlayerResult.maxCombo	=	maxComboCount;
		}
		if( isLocalUser ){
			// Needs comboCounter assigned on the local user.
			comboCounter.Show( comboCount );
		}
	}
	
	public void CounterCountUp(){
		counterCount++;

		// Mirrors the running count into the result of this player's side; ImpactCountUp does the
		// same for perfectCount.
		if( stand == PlayerStand.LEFT_SIDE )		gameManager.leftPlayerResult.counter	=	counterCount;
		else										gameManager.rightPlayerResult.counter	=	counterCount;
	
	}
	
	public void ImpactCountUp(){
		impactCount++;
		
		if( stand == PlayerStand.LEFT_SIDE )		gameManager.leftPlayerResult.perfectCount	=	impactCount;
		else										gameManager.rightPlayerResult.perfectCount	=	impactCount;
		
	}
	
	public GameObject CreateCounterBody(){
		// Each call makes a new child named Counter Body; the caller owns it. Requires
		// shadowBodySource to carry a BaseAnimationBody, whose kickFoot becomes the shooting foot.
		GameObject	counterBodyObject		=	(GameObject)Instantiate( shadowBodySource, transform.position, transform.rotation );
		counterBodyObject.name				=	"Counter Body";
		counterBodyObject.transform.parent	=	transform;
		
		BaseAnimationBody	baseBody		=	counterBodyObject.GetComponent<BaseAnimationBody>();
		
		AnimationShadow		shadow			=	counterBodyObject.AddComponent<AnimationShadow>();
		shadow.targetSource					=	shadowBodySource;
		// A denser, longer trail than the main body's (period 0.016 s, duration 1.0 s against 0.05
		// s and 0.3 s).
		shadow.period						=	0.016f;
		shadow.duration						=	1.0f;
		shadow.showLifeTime					=	0.16f;
		shadow.alwaysShadow					=	false;
		shadow.synchAnimation				=	true;
		
		CounterBody			counterBody		=	counterBodyObject.AddComponent<CounterBody>();
		
		counterBody.player					=	this;
		counterBody.animationSpeed			=	counterBodySetting.animationSpeed;
		
		counterBody.startFrame				=	counterBodySetting.startFrame;
		counterBody.shootingFrame			=	counterBodySetting.shootingFrame;
		counterBody.endFrame				=	counterBodySetting.endFrame;

		counterBody.counterClip				=	counterBodySetting.counterClip;
		counterBody.shootingFoot			=	baseBody.kickFoot;
		
		counterBodyObject.SetActive(true);
		
		return counterBodyObject;
	}
		
	/// <summary>
	/// Inspector values copied into each CounterBody by CreateCounterBody; the defaults are start
	/// 7, shooting 48 and end 80.
	/// </summary>
	[System.Serializable]
	public class CounterBodySetting {
		public AnimationClip	counterClip;
		public float			animationSpeed	=	1.0f;
		public int				startFrame		=	7;
		public int				shootingFrame	=	48;
		public int				endFrame		=	80;
		
	}
	void	BuildUpPlayer(){
		if( baseAnimationBody != null){			
			if( isInPlay ){
				// The ball and ship are reparented to this transform first because SetUpPlayer
				// nests them inside the old body; destroying that body below would otherwise
				// destroy them too.
				myBall.transform.parent		=	transform;
				mySpaceShip.transform.parent= transform;
			}
			// Old children are found by name, so these names must match the ones assigned below or
			// each rebuild leaves duplicates.
			Transform 		prevAnimationBody	=	transform.FindChild("Animation Body");
			if( prevAnimationBody){
				DestroyImmediate( prevAnimationBody.gameObject );
			}
			
			prevAnimationBody		=	transform.FindChild("1Way_Combo Indicator Body");
			if( prevAnimationBody){
				DestroyImmediate( prevAnimationBody.gameObject );
			}
			
			prevAnimationBody		=	transform.FindChild("3Way_Combo Indicator Body");
			if( prevAnimationBody){
				DestroyImmediate( prevAnimationBody.gameObject );
			}
			GameObject				shadowSource			=	null;
			BaseAnimationBody		baseAnimationBodyScript	=	null;
			AnimationShadow			animationShadow			=	null;
				// Player Character
			shadowSource		=	(GameObject)Instantiate( baseAnimationBody, transform.position, transform.rotation );
			shadowSource.name	=	"Animation Body";
			shadowSource.transform.parent	=	transform;

			// This local shadows the field of the same name, hence the this. assignment below.
			animationShadow						=	shadowSource.AddComponent<AnimationShadow>();
			animationShadow.targetSource		=	shadowBodySource;
			animationShadow.period				=	0.05f;
			animationShadow.duration			=	0.3f;
			animationShadow.showLifeTime		=	0.1f;
			animationShadow.alwaysShadow		=	false;
			animationShadow.synchAnimation		=	true;
			
			
			animationBody						=	shadowSource.animation;
			this.animationShadow				=	animationShadow;
			
			if( isInPlay ){
				baseAnimationBodyScript				=	animationBody.GetComponent<BaseAnimationBody>();
					// Combo Indicator Character - 1 Way
				shadowSource			=	(GameObject)Instantiate( baseAnimationBody, transform.position, transform.rotation );
				shadowSource.name		=	"1Way_Combo Indicator Body";
				shadowSource.transform.parent	=	transform;
				baseAnimationBodyScript				=	shadowSource.GetComponent<BaseAnimationBody>();
				baseAnimationBodyScript.headRenderer.enabled	=	false;
				baseAnimationBodyScript.bodyRenderer.enabled	=	false;
				comboIndicator1Way.myAnimation	=	shadowSource.animation;
				comboIndicator1Way.target				=	baseAnimationBodyScript.ball;
			
				// Combo Indicator Character - 3 Way
				shadowSource			=	(GameObject)Instantiate( baseAnimationBody, transform.position, transform.rotation );
				shadowSource.name		=	"3Way_Combo Indicator Body";
				shadowSource.transform.parent	=	transform;
				baseAnimationBodyScript				=	shadowSource.GetComponent<BaseAnimationBody>();
				baseAnimationBodyScript.headRenderer.enabled	=	false;
				baseAnimationBodyScript.bodyRenderer.enabled	=	false;
				comboIndicator3Way.myAnimation	=	shadowSource.animation;
				comboIndicator3Way.target				=	baseAnimationBodyScript.ball;	
			}
			// Rebuilding always ends with SetUpPlayer so the new bodies are wired at once.
			SetUpPlayer();
		}
	}
	
	
	void  SetUpPlayer (){
		// Requires animationBody to be set, from BuildUpPlayer or the Inspector.
		BaseAnimationBody baseBody		=	animationBody.GetComponent<BaseAnimationBody>();
		if( baseBody &&  isInPlay	){
			// Copying the bone's pose before parenting puts the ball exactly on the ball bone; the
			// ship is likewise moved to the body's center but keeps this player's rotation.
			myBall.transform.position			=	baseBody.ball.position;
			myBall.transform.rotation			=	baseBody.ball.rotation;
			myBall.transform.parent				=	baseBody.ball;
			
			if( isInPlay ){
				mySpaceShip.transform.parent		=	baseBody.center;
				mySpaceShip.transform.position		=	baseBody.center.position;
				mySpaceShip.transform.rotation		=	transform.rotation;
			}
		}
		

		if( isInPlay ){	myBall.player				=	this;			}
		
		if( isInPlay ){	mySpaceShip.player			=	this;			}
		
		if( comboIndicator1Way ){	comboIndicator1Way.player	=	this;	}
		if( comboIndicator3Way ){	comboIndicator3Way.player	=	this;	}
		// One-way mode shows the 1-way indicator and its body and hides the 3-way pair, otherwise
		// the reverse; both branches test only comboIndicator1Way but also use comboIndicator3Way.
		if( isOneWayMode ){
			if( comboIndicator1Way ){
				comboIndicator1Way.gameObject.SetActive(true);
				comboIndicator1Way.myAnimation.gameObject.SetActive(true);
				comboIndicator3Way.gameObject.SetActive(false);
				comboIndicator3Way.myAnimation.gameObject.SetActive(false);
				
				comboIndicator	=	comboIndicator1Way;
			}
		}
		else{
			if( comboIndicator1Way ){
				comboIndicator1Way.gameObject.SetActive(false);
				comboIndicator1Way.myAnimation.gameObject.SetActive(false);
				comboIndicator3Way.gameObject.SetActive(true);
				comboIndicator3Way.myAnimation.gameObject.SetActive(true);
				comboIndicator=	comboIndicator3Way;
			}
		}
		if( isInPlay ){
			ZoomLockOn	zoomLockOn		=	myCamera.GetComponent<ZoomLockOn>();
			if( zoomLockOn ){
				zoomLockOn.ball				=	myBall.transform;
			}
		}
		

		
		// In the editor the bones are reset and both indicators hidden, leaving the scene in a
		// neutral pose.
		if(!Application.isPlaying){
			ResettingBones();
			if( comboIndicator1Way )	comboIndicator1Way.gameObject.SetActive(false);
			if( comboIndicator3Way )	comboIndicator3Way.gameObject.SetActive(false);
		}
	}
	
	
	
	/// <summary>
	/// Collects every clip first and removes them in a second pass, because removing while
	/// enumerating the Animation's states would change the collection being enumerated. Every clip
	/// is removed, not only the temporary one.
	/// </summary>
	private	void ClearAllAnimationClips( Animation target ){
		int i	=	target.GetClipCount();
		AnimationClip[]	clipList	=	new AnimationClip[i];
		Debug.Log( "Remote Clip : Total = " + clipList.Length );
		System.Collections.IEnumerator	e 		=	target.GetEnumerator();
		i	=	0;
		while( e.MoveNext ()){
			Debug.Log( i + " : " + e.Current );
			clipList[i++]	=	((AnimationState)e.Current).clip;
		}
		for( i = 0; i < clipList.Length; i++ ){
			Debug.Log( "Remote Clip : " + clipList[i].name );
			target.RemoveClip( clipList[i] );
		}
	}
	/// <summary>
	/// For each animated body this adds the root combo clip as TempToReset, plays and samples it to
	/// pose the bones, stops, then strips all clips; indicator bodies are switched on for the
	/// sampling and off again afterwards.
	/// </summary>
	private void ResettingBones( ){
		if( comboSystem && comboSystem.root && comboSystem.root.comboAnimation ){
			Debug.Log( "Re-Setting Bone" );
			if( animationBody ){
				Debug.Log( "Re-Setting Bone : " + animationBody );
				animationBody.AddClip( comboSystem.root.comboAnimation, "TempToReset" );
				animationBody.Play("TempToReset");
				animationBody.Sample();
				animationBody.Stop();
				ClearAllAnimationClips( animationBody );
			}
			
			if( comboIndicator1Way && comboIndicator1Way.myAnimation ) {
				comboIndicator1Way.myAnimation.gameObject.SetActive( true );
				comboIndicator1Way.myAnimation.AddClip( comboSystem.root.comboAnimation, "TempToReset" );
				comboIndicator1Way.myAnimation.Play("TempToReset");
				comboIndicator1Way.myAnimation.Sample();
				comboIndicator1Way.myAnimation.Stop();
				ClearAllAnimationClips( comboIndicator1Way.myAnimation );
				comboIndicator1Way.myAnimation.gameObject.SetActive( false );
			}
			
			if( comboIndicator3Way && comboIndicator3Way.myAnimation ) {
				comboIndicator3Way.myAnimation.gameObject.SetActive( true );
				comboIndicator3Way.myAnimation.AddClip( comboSystem.root.comboAnimation, "TempToReset" );
				comboIndicator3Way.myAnimation.Play("TempToReset");
				comboIndicator3Way.myAnimation.Sample();
				comboIndicator3Way.myAnimation.Stop();
				ClearAllAnimationClips( comboIndicator3Way.myAnimation );
				comboIndicator3Way.myAnimation.gameObject.SetActive( false );
			}
		}
	}
	
	public void ComboCountClear(){
		comboCount				=	0;
	}
	
	/// <summary>
	/// Rejects a null list or an index outside 0 to Length - 1 with a warning, e.g. stateID 5 with
	/// 5 entries, so the RPC is dropped instead of throwing.
	/// </summary>
	private bool IsValidStateID( int stateID ){
		if( totalComboList != null && stateID >= 0 && stateID < totalComboList.Length )	return true;
		Debug.LogWarning( "PlayerInfo @ " + this + " : stateID out of range : " + stateID );
		return false;
	}
	
	[RPC]
	public void	ChangeStateTo( int stateID ){
		if( !IsValidStateID( stateID ) )	return;
		comboSystem.currentState.ChangeStateTo( totalComboList[stateID] );
	}
	
	[RPC]
	public void	ComboPass( int stateID, int index ){
		if( !IsValidStateID( stateID ) )	return;
		totalComboList[stateID].ComboPass( index );
	}
	
	[RPC]
	public void	ComboImpact( int stateID, int index ) {
		if( !IsValidStateID( stateID ) )	return;
		totalComboList[stateID].ComboImpact( index );
	}
	
	[RPC]
	public void	ComboFail( int stateID ){
		if( !IsValidStateID( stateID ) )	return;
		totalComboList[stateID].ComboFail();
	}
	
	[RPC]
	public void	ComboTimeOut( int stateID ){
		if( !IsValidStateID( stateID ) )	return;
		totalComboList[stateID].ComboTimeOut();
	}
	
	[RPC]
	public void	CounterShoot( int ballID ){
		counterSystem.CounterShoot( ballID );
	}
	
	[RPC]
	public void	Damage( float amount, Vector3 position ){
		mySpaceShip.Damage( amount, position );
	}
	
	[RPC]
	public void	Shoot( int stateID ){
		// A mismatch is only logged; the shot still goes to the current state.
		if( comboSystem.currentState.stateID != stateID ){
			Debug.LogWarning( "Shoot : stateID MISMATCHED : " + comboSystem.currentState.stateID + " / " + stateID );
		}
		comboSystem.currentState.Shoot();
	}
	
	[RPC]
	public void	TrapTheBall( int	ballID ){
		if( counterSystem ){
			counterSystem.TrapTheBall( ballID );
		}
	}
	
	public void GameOver(){
		// Clearing isFever also ends a running FeverTime loop on its next frame, which then runs
		// its own cleanup.
		isFever			=	false;
		isFeverDefense	=	false;
		if( galaxyShield ){			Destroy( galaxyShield );		}
		if( counterSystem ){
			counterSystem.DeactiveCounter();
		}
	}
	
}
