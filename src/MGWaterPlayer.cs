/*
 * Controls a water-park player character. Two on-screen joysticks drive it: the left one sets the
 * direction and the right one acts as a jump button. A coroutine state machine decides how that
 * input moves the player's Rigidbody, or the Rigidbody of a tube or boat the player is riding.
 * FSMMain starts the coroutine named after currentState and waits for it to finish. SetState
 * raises _isNewState, and each state loop checks that flag after its yield, runs its exit code and
 * ends, so FSMMain moves on to the next state. Collision and trigger callbacks sort contacts by
 * MGWaterObject type to land, launch, attach to vehicles or end the game. The fields drag,
 * onGround, canJump, jumpIsDown and vehicle carry input and contact state from those callbacks
 * into the state coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MGWaterPlayer : MonoBehaviour
{
	private bool grounded = false;
	private bool jumpIsDown = false;
	private Vector3 currentJumpVelocity = new Vector3();
	/// <summary>
	/// World direction treated as "ahead". Walking, tube forces and the facing on clear are all
	/// derived from it.
	/// </summary>
	public Vector3 forward = new Vector3( 0, 0, 1 );
	public float speed		= 100.0f;
	public float airSpeed	= 5.0f;
	public float maxVelocity = 10.0f;
	public float maxJumpVelocity = 10.0f;
	public float deadHeight = -5.0f;
	public float jumpVelocity = 3.0f;
	public float jumpTime = 0.5f;
	public float jumpMinTime = 0.15f;
	public CNJoystick joystick, joystickRight;
	private Vector3 moveObjectPosition;
	private GameObject moveObject;
	private GameObject destMoveObject;
	/// <summary>
	/// Latest joystick drag. x steers sideways and y pushes along forward. It is zeroed when the
	/// finger lifts.
	/// </summary>
	private Vector3 drag =  new Vector3( 0f, 0f, 0f );
	/// <summary>
	/// Seconds the jump boost has been applied. It is reset to 0 when a jump starts or a vehicle
	/// jump is pressed.
	/// </summary>
	float currentJumpTime = 100.0f;
	public float slidingVelocity = 1.0f;
	/// <summary>
	/// Averaged upward contact normal from the last landing, reset to straight up at each jump.
	/// Only calls that don't ignore the floor normal tilt movement onto it.
	/// </summary>
	public Vector3 floorNormal = new Vector3( 0, 1, 0 );
	/// <summary>
	/// Degrees that forward is turned about the up axis to get the sideways direction. 90 gives a
	/// perpendicular strafe.
	/// </summary>
	public float LRRotation = 90f;
	
	public MGWaterObject.WaterObjectType waterObjectType;
	public MegaShape slidePath;
	
	public MGVehicle vehicle = null;
	public bool isInWater = false;

	/// <summary>
	/// Set by any upward-facing contact. Update clears it once noCollisionTime passes 0.2 seconds.
	/// </summary>
	protected bool canJump = false;
	/// <summary>
	/// Set when vertical speed turns negative during a jump. Landings are only accepted after this,
	/// so contacts made while rising don't end the jump.
	/// </summary>
	protected bool isJumpFall = false;
	protected bool onGround = false;
	protected bool onCollision = false;
	/// <summary>
	/// Seconds since CollisionProcess last ran. It is reset to 0 on any frame where onCollision is
	/// still true.
	/// </summary>
	protected float noCollisionTime = 0.0f;
	
	/// <summary>
	/// Fluid volume the player is currently in, set by the enter and exit callbacks.
	/// CheckInWaterDead reads its surface height.
	/// </summary>
	private LostPolygon.DynamicWaterSystem.IDynamicWaterFluidVolume water = null;
	
	public GameObject characterModel;
	private Animator animator;
	public MGSound soundSE;
	public GameObject eyeObject;
	public Texture[] eyeTextures;
	
	public GameObject shadow;
	
	/// <summary>
	/// Countdowns in seconds until the next random wave or bird sound.
	/// </summary>
	private float randWaveSoundTime = 6.0f;
	private float randBirdSoundTime = 4.0f;
	/// <summary>
	/// When false, Run applies no joystick movement and Dead skips the OnDead and GameOver calls.
	/// </summary>
	public bool isPlayer = true;

	void Start()
	{
		// iPad models swap in a separate pair of joystick instances before the handlers are
		// subscribed.
		joystick = MGWaterGame.Instance.JoystickLeft;
		joystickRight = MGWaterGame.Instance.JoystickRight;
		
		if( SystemInfo.deviceModel.Contains("iPad") ) {
			joystick = MGWaterGame.Instance.JoystickLeftIPad;
			joystickRight = MGWaterGame.Instance.JoystickRightIPad;
		}

		joystick.JoystickMovedEvent += JoystickMovedEventHandler;
		joystick.FingerLiftedEvent += StopMoving;
		joystickRight.FingerTouchedEvent += ButtonDown;
		joystickRight.FingerLiftedEvent += ButtonUp;
		
		// Empty helper object that Run moves to a moving float's position. The player is parented
		// to it so the float carries the player along.
		moveObject = new GameObject();
		Application.targetFrameRate = 500;
		
		GetComponent<Rigidbody>().WakeUp();
		// The state is set before FSMMain starts, so the first coroutine it runs is Ready.
		SetState( PlayerState.Ready );
		animator = characterModel.GetComponent<Animator>();
		characterModel.SetActive(true);
		// Started by name, so FSMMain can in turn start state coroutines by their enum names.
		StartCoroutine("FSMMain");
		SetEyeTexture("Eye_Close");
		
		// These four sounds start playing at volume zero. Jump, Slide and Boat then only raise or
		// lower their volume instead of starting and stopping them.
		soundSE.GetSE("Slide").volume = 0;
		soundSE.GetSE("SlideMove").volume = 0;
		soundSE.GetSE("Wind").volume = 0;
		soundSE.GetSE("Flow").volume = 0;
		soundSE.GetSE("Slide").Play();
		soundSE.GetSE("SlideMove").Play();
		soundSE.GetSE("Wind").Play();
		soundSE.GetSE("Flow").Play();
	}
	
	void Update()
	{
		//	spacebar jump, for debugging
		if(Input.GetButtonDown("Jump")) {
			JumpButton();
		}

		grounded = false;
		// Advances stateTime. Vehicle states and timed exits in GameClear measure from the last
		// SetState.
		UpdateFSM();
		// While riding, the player is snapped to the vehicle dummy every frame, in addition to
		// whatever the current state loop does.
		if(vehicle) {
			UpdateVehicle();
		}
		
		// This check runs before noCollisionTime is updated. That gives a short grace period after
		// leaving a surface in which Run still accepts a jump. At 60 fps it lasts about 12 to 13
		// frames.
		if(noCollisionTime > 0.2f) {
			canJump = false;
		}
		
		if(!onCollision) {
			noCollisionTime += Time.deltaTime;
		} else {
			noCollisionTime = 0.0f;
		}
		
		//	オブジェクトに乗っている時は無条件に非表示
		if(vehicle && shadow) {
			shadow.SetActive(false);
		}
		
		//	随時、鳥や波の音を再生
		if(currentState == PlayerState.Run || currentState == PlayerState.Jump) {
			if(randWaveSoundTime<0f) {
				randWaveSoundTime = Random.Range( 6f, 15f );
				soundSE.GetSE("Wave").Play();
			}
			if(randBirdSoundTime<0f) {
				randBirdSoundTime = Random.Range( 6f, 13f );
				soundSE.GetSE("Bird").Play();
			}
			randWaveSoundTime -= Time.deltaTime;
			randBirdSoundTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Kills the player only when the water surface is above the top of the sphere collider.
	/// Example: y 1.0 with radius 0.5 dies at a level of 1.6, but not at 1.5. This does nothing
	/// outside a fluid volume or after the game has ended.
	/// </summary>
	private void CheckInWaterDead()
	{
		if(water != null) {
			if(IsGameEnd()) return;
			Vector3 pos = transform.position;
			float waterLevel = water.GetWaterLevel( pos );
			SphereCollider cubeCollider = GetComponent<SphereCollider>();

			if( waterLevel > transform.position.y + cubeCollider.radius ) {
				if(!IsGameEnd()) {
					SetState( PlayerState.Dead );
				}
			}
		}
	}
	
	/// <summary>
	/// Compares names ignoring case and uses the first match. An unknown name leaves the current
	/// eye texture unchanged.
	/// </summary>
	private void SetEyeTexture( string name )
	{
		for (int i = 0; i < eyeTextures.GetLength(0); ++i)
		{
			if (eyeTextures[i].name.ToLower() == name.ToLower())
			{
				eyeObject.GetComponent<Renderer>().material.mainTexture = eyeTextures[i];
				return;
			}
		}
	}
	
	/// <summary>
	/// The forward part comes from drag.y. The sideways part is forward turned lrRotation degrees
	/// about the up axis, with the side chosen by the sign of drag.x. That side direction is
	/// normalized, so only |drag.x| sets its size. Height is dropped before scaling by speedValue ×
	/// deltaTime. Example: drag (0, 1), forward (0, 0, 1), speed 100 at deltaTime 0.02 gives (0, 0,
	/// 2) before floor tilt.
	/// </summary>
	private Vector3 CalculateMoveVelocity( float speedValue, float lrRotation, bool ignoreFloorNormal, bool ignoreForwadeMove )
	{
		Vector3 moveVelocity = new Vector3( 0, 0, 0 );
		if( !ignoreForwadeMove ) {
			moveVelocity = forward * drag.y;
		}

		Vector3 rightVelocity = forward;
		Quaternion angle = new Quaternion();
		Vector3 axis = new Vector3( 0, 1, 0 );
		// A drag.x of exactly 0 takes the negative branch, but it adds nothing, because the side
		// direction is multiplied by |drag.x|.
		if( drag.x > 0 ) {
			angle = Quaternion.AngleAxis( lrRotation, axis );
		} else {
			angle = Quaternion.AngleAxis( -lrRotation, axis );
		}
		rightVelocity = angle * rightVelocity;
		rightVelocity.Normalize();
		moveVelocity += rightVelocity * Mathf.Abs( drag.x );
		
		moveVelocity.y = 0;
		moveVelocity *= speedValue * Time.deltaTime;

		// Rotates the flat vector by the rotation that takes straight up to floorNormal, so the
		// push follows a slope. Run and Jump pass true and skip this. Only vehicle states use the
		// tilt.
		if( ignoreFloorNormal == false ) {
			//	Computing movement direction
			Vector3 tempVec = new Vector3( 0, 1, 0 );
			angle.SetFromToRotation( tempVec, floorNormal );
			moveVelocity = angle * moveVelocity;
			
			//	Adjusting direction
			if( floorNormal.y < 0 ) {
				moveVelocity = -moveVelocity;
			}
		}
		return moveVelocity;
	}
	
	/// <summary>
	/// Turns drag into a rotation-axis vector (drag.y, 0, -drag.x) in a frame where +z is ahead,
	/// then rotates that frame onto forward. Example: forward (0,0,1), drag (0,1), speedValue 10
	/// and deltaTime 0.1 give (1,0,0).
	/// </summary>
	private Vector3 CalculateAngularVelocity( float speedValue )
	{
		Quaternion angle = new Quaternion();
		angle.SetFromToRotation( new Vector3( 0, 0, 1 ), forward );
		Vector3 myForward = new Vector3( drag.y, 0, -drag.x );
		
		myForward = angle * myForward;
		myForward *= speedValue * Time.deltaTime;
		return myForward;
	}

	void OnCollisionEnter( Collision collisionInfo )
	{
		CollisionProcess( collisionInfo );
	}

	/// <summary>
	/// Enter and Stay both refresh contact state on every physics step that the player touches
	/// something. Exit clears the flags until the next contact report.
	/// </summary>
	void OnCollisionStay( Collision collisionInfo )
	{
		CollisionProcess( collisionInfo );
	}

	void OnCollisionExit( Collision collisionInfo )
	{
		onGround = false;
		onCollision = false;
	}
	
	/// <summary>
	/// GameClear and Dead are final states. Callers check this before SetState so that one ending
	/// is not replaced by another.
	/// </summary>
	public bool IsGameEnd()
	{
		if( currentState == PlayerState.GameClear || currentState == PlayerState.Dead ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Trigger volumes do the following: a clear star ends the game as cleared, a game star is
	/// counted, and an obstacle kills. The crash sound is not restarted if it is already playing.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		MGWaterObject waterObject = other.gameObject.GetComponent<MGWaterObject>();
		if( waterObject ) {
			switch( waterObject.waterObjectType ) {
				case MGWaterObject.WaterObjectType.STAR_CLEAR:
					if(IsGameEnd()==false) SetState( PlayerState.GameClear );
					soundSE.GetSE("BigStar").Play();
					break;

				case MGWaterObject.WaterObjectType.STAR_GAME:
					MGWaterGame.Instance.EatStar();
					soundSE.GetSE("Star").Play();
					break;

				case MGWaterObject.WaterObjectType.OBSTACLE:
					if(IsGameEnd()==false) SetState( PlayerState.Dead );
					if(!soundSE.GetSE("Crash").isPlaying) {
						soundSE.GetSE("Crash").Play();
					}
					break;
			}
		}
	}
	
	private void CollisionProcess( Collision collisionInfo )
	{
		// While riding, the player's own sphere collider is disabled, and its contacts are not
		// processed.
		if(vehicle != null) return;
		
		onCollision = true;
		
		Vector3 floorNormalValue = new Vector3( 0, 0, 0 );
		// A contact counts as floor when its normal is within about 81 degrees of straight up,
		// because dot > 0.15. Example: qualifying normals (0,1,0) and (0.6,0.8,0) sum to
		// (0.6,1.8,0), which normalizes to about (0.32,0.95,0). If none qualify, the sum stays
		// zero.
		foreach( ContactPoint contact in collisionInfo.contacts ) {
			
			if( Vector3.Dot( contact.normal.normalized, new Vector3( 0, 1, 0 ) ) > 0.15f ) {
				onGround = true;
				canJump = true;
				floorNormalValue += contact.normal;
			}
		}
		floorNormalValue.Normalize();
		
		MGWaterObject waterObject = collisionInfo.gameObject.GetComponent<MGWaterObject>();
		if( waterObject && !IsGameEnd() ) {
			// Remembers the type of the last MGWaterObject touched, whatever branch follows.
			waterObjectType = waterObject.waterObjectType;

			if( onGround && currentState == PlayerState.Jump && isJumpFall ) {
				
				switch( waterObject.waterObjectType ) {
				case MGWaterObject.WaterObjectType.FLOAT:
					grounded = onGround;
					floorNormal = floorNormalValue;
					transform.parent = null;
					destMoveObject = null;
					if( currentState == PlayerState.Jump ) {
						soundSE.GetSE("Landing").Play();
						SetState( PlayerState.Run );
					}
					break;
					
				// Same as FLOAT, but the object is kept as destMoveObject so Run can make the
				// player follow it.
				case MGWaterObject.WaterObjectType.MOVE_FLOAT:
					grounded = onGround;
					floorNormal = floorNormalValue;
					transform.parent = null;
					destMoveObject = null;
					destMoveObject = collisionInfo.gameObject;
					if( currentState == PlayerState.Jump ) {
						soundSE.GetSE("Landing").Play();
						SetState( PlayerState.Run );
					}
					break;
					
				case MGWaterObject.WaterObjectType.JUMP:
					if( currentState != PlayerState.Jump) {
						SetState( PlayerState.Jump );
					}
					// Vertical and horizontal speed are zeroed, and jumpForce is queued as a
					// force. The switch below then also sets vertical speed directly, and the
					// queued force is added on top at the next simulation step.
					GetComponent<Rigidbody>().velocity = new Vector3(0,0,0);
					GetComponent<Rigidbody>().AddForce( new Vector3( 0, waterObject.jumpForce, 0 ) );
					soundSE.GetSE("Jump").Play();
					break;
				}
			}

			// Runs on every contact with a JUMP object, not only on landings. It sets vertical
			// speed to jumpForce on each physics step while the contact lasts.
			switch( waterObject.waterObjectType ) {
				case MGWaterObject.WaterObjectType.JUMP:
					if( currentState != PlayerState.Jump) {
						SetState( PlayerState.Jump );
					}
					Vector3 jumpVel2 = GetComponent<Rigidbody>().velocity;
					jumpVel2.y = waterObject.jumpForce;
					GetComponent<Rigidbody>().velocity = jumpVel2;
					break;
			}
			
			// SLIDE contacts do nothing here. While sliding, death from a slide comes through
			// OnPlayerDummyTrigger. The state checks exist because SetState on the current state
			// would restart its coroutine and reset stateTime.
			switch( waterObject.waterObjectType ) {
				case MGWaterObject.WaterObjectType.SLIDE:
					break;

				case MGWaterObject.WaterObjectType.SLIDE_TUBE:
					AttachToVehicle( collisionInfo.gameObject );
					if( currentState != PlayerState.Slide ) {
						SetState( PlayerState.Slide );
					}
					
					break;
					
				case MGWaterObject.WaterObjectType.RIVER_TUBE:
					AttachToVehicle( collisionInfo.gameObject );
					if( currentState != PlayerState.RiverTube ) {
						SetState( PlayerState.RiverTube );
					}
					break;
					
				case MGWaterObject.WaterObjectType.BOAT:
					AttachToVehicle( collisionInfo.gameObject );
					if( currentState != PlayerState.Boat ) {
						SetState( PlayerState.Boat );
					}
					break;
					
				case MGWaterObject.WaterObjectType.OBSTACLE:
					if(IsGameEnd()==false) {
						if(!soundSE.GetSE("Crash").isPlaying) {
							soundSE.GetSE("Crash").Play();
						}
						SetState( PlayerState.Dead );
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Handles contacts reported for the vehicle while the player rides it. A clear zone stops the
	/// vehicle dead before the game is marked cleared.
	/// </summary>
	public void OnCollisionVehicle( MGWaterObject waterObject )
	{
		if(waterObject && !IsGameEnd()) {
			switch( waterObject.waterObjectType ) {
			case MGWaterObject.WaterObjectType.CLEAR_ZONE:
				if(vehicle) {
					vehicle.GetComponent<Rigidbody>().velocity = Vector3.zero;
					vehicle.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				}
				if(IsGameEnd()==false) SetState( PlayerState.GameClear );
				break;
				
			case MGWaterObject.WaterObjectType.OBSTACLE:
				if( currentState != PlayerState.Dead) {
					soundSE.GetSE("Crash").Play();
					SetState( PlayerState.Dead );
				}
				break;
			}
		}
	}

	/// <summary>
	/// A SLIDE trigger touching the dummy kills the player. The dummy's sphere collider is disabled
	/// so that it raises no further triggers.
	/// </summary>
	public void OnPlayerDummyTrigger( MGVehicleDummy dummy, Collider other )
	{
		MGWaterObject waterObject = other.gameObject.GetComponent<MGWaterObject>();
		if( waterObject ) {
			switch( waterObject.waterObjectType ) {
				case MGWaterObject.WaterObjectType.SLIDE:
					if(IsGameEnd()==false) {
						SetState( PlayerState.Dead );
						dummy.GetComponent<SphereCollider>().enabled = false;
						soundSE.GetSE("Crash").Play();
					}
					break;
				
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Links player and vehicle both ways. The player's gravity and collider are turned off, and
	/// UpdateVehicle snaps the player onto the dummy at once. The object must carry an MGVehicle
	/// with a vehicleDummy.
	/// </summary>
	void AttachToVehicle( GameObject vehicleObject )
	{
		GetComponent<Rigidbody>().velocity = new Vector3( 0, 0, 0 );
		GetComponent<Rigidbody>().angularVelocity = new Vector3( 0, 0, 0 );
		GetComponent<Rigidbody>().useGravity = false;
		vehicle = vehicleObject.GetComponent<MGVehicle>() as MGVehicle;
		vehicle.GetComponent<Rigidbody>().WakeUp();
		vehicle.player = this;
		vehicle.vehicleDummy.player = this;
		GetComponent<SphereCollider>().enabled = false;
		UpdateVehicle();
		
		//	水しぶきを出さない為に消す
		DW_WaterSplash water = GetComponent<DW_WaterSplash>() as DW_WaterSplash;
		if(water) {
			water.enabled = false;
		}
	}

	/// <summary>
	/// The velocities are copied so the player's Rigidbody moves with the vehicle between snaps.
	/// Position and rotation are taken from the dummy, not from the vehicle itself.
	/// </summary>
	void UpdateVehicle()
	{
		GetComponent<Rigidbody>().velocity = new Vector3( 0, 0, 0 );
		GetComponent<Rigidbody>().angularVelocity = new Vector3( 0, 0, 0 );
		GetComponent<Rigidbody>().velocity = vehicle.GetComponent<Rigidbody>().velocity;
		GetComponent<Rigidbody>().angularVelocity = vehicle.GetComponent<Rigidbody>().angularVelocity;
		transform.position = vehicle.vehicleDummy.transform.position;
		transform.rotation = vehicle.vehicleDummy.transform.rotation;
	}

	/// <summary>
	/// Restores the player's collider and gravity and drops the vehicle's player and path links.
	/// The velocity the player had while riding is kept. Vehicle states call this on exit unless
	/// the game was cleared, so a cleared player stays seated.
	/// </summary>
	void DetachFromVehicle()
	{
		GetComponent<SphereCollider>().enabled = true;
		GetComponent<Rigidbody>().useGravity = true;
		vehicle.player = null;
		vehicle.path = null;
		vehicle = null;
		
		//	水しぶきを出す
		DW_WaterSplash water = GetComponent<DW_WaterSplash>() as DW_WaterSplash;
		if(water) {
			water.enabled = true;
		}
	}
	
	private void JoystickMovedEventHandler( Vector3 dragVector )
	{
		drag = dragVector;
	}
	
	private void StopMoving()
	{
		drag = Vector3.zero;
	}
	
	/// <summary>
	/// In RiverTube and Boat this only arms jumpIsDown, which ProcessVehicleJump consumes. In Run
	/// it needs canJump. Other states ignore the press.
	/// </summary>
	private void JumpButton()
	{
		if(currentState == PlayerState.RiverTube || currentState == PlayerState.Boat) {
			currentJumpTime = 0f;
			jumpIsDown = true;
		}
		if( currentState == PlayerState.Run ) {
			if( canJump ) {
				SetState( PlayerState.Jump );
			}
		}
	}
	
	private void ButtonDown()
	{
		JumpButton();
	}
	
	private void ButtonUp()
	{
		// Releasing the button ends the hold that keeps the Jump state's upward boost going.
		jumpIsDown = false;
	}
	
	private LostPolygon.DynamicWaterSystem.BuoyancyForce GetBuoyancyForce()
	{
		return GetComponent<LostPolygon.DynamicWaterSystem.BuoyancyForce>() as LostPolygon.DynamicWaterSystem.BuoyancyForce;
	}

	public void OnFluidVolumeEnter(LostPolygon.DynamicWaterSystem.IDynamicWaterFluidVolume eventWater)
	{
		isInWater = true;
		water = eventWater;
	}

	public void OnFluidVolumeExit(LostPolygon.DynamicWaterSystem.IDynamicWaterFluidVolume eventWater)
	{
		isInWater = false;
		water = null;
	}
	
	private void OnEnable()
	{
	}
	
	/// <summary>
	/// Ready is the initial state, and Start sets it again before FSMMain runs.
	/// </summary>
	public PlayerState currentState = PlayerState.Ready;
	/// <summary>
	/// Raised by SetState and cleared by FSMMain before each state coroutine starts. Every state
	/// loop ends when it sees the flag after a yield.
	/// </summary>
	private bool _isNewState;
	
	/// <summary>
	/// Each member has a coroutine method of exactly the same name, which FSMMain starts by string.
	/// </summary>
	public enum PlayerState
	{
		Run,
		Slide,
		Jump,
		GameClear,
		Tube,
		RiverTube,
		Dead,
		Boat,
		Ready,
	}
	
	/// <summary>
	/// Always restarts the state, even when newState equals currentState, which is why callers
	/// often compare first. The old coroutine sees the flag only after its next yield, so its exit
	/// code runs one frame later.
	/// </summary>
	public void SetState( PlayerState newState )
	{
		_isNewState = true;
		currentState = newState;
		stateTime = 0;
	}
	
	/// <summary>
	/// Yielding on StartCoroutine waits until the state coroutine ends. The next state therefore
	/// starts only after the previous one's exit code has run.
	/// </summary>
	private IEnumerator FSMMain()
	{
		while ( Application.isPlaying ) {
			_isNewState = false;
			yield return StartCoroutine( currentState.ToString() );
		}
	}
	
	/// <summary>
	/// Set by ProcessVehicleJump. While it is true, the vehicle's vertical speed is forced to
	/// jumpSpeed every frame.
	/// </summary>
	private bool isWaterJump = false;
	private float stateTime = 0;
	/// <summary>
	/// Ensures that the one-time end-of-game calls in GameClear and Dead happen once per entry.
	/// </summary>
	private bool isGameClearEnd = false;
	
	/// <summary>
	/// Keeps the scream from replaying every frame while the slide stays at scary speed.
	/// </summary>
	private bool isSlideScarySpeed = false;
	
	private void UpdateFSM()
	{
		stateTime += Time.deltaTime;
	}
	
	
	//	state process
	private IEnumerator Ready()
	{
		// Waits one frame and then moves to Run, unless something else changed the state first.
		do {
			yield return null;
			
			if( _isNewState ) break;
			
			SetState( PlayerState.Run );
		} while ( !_isNewState );
	}
	
	/// <summary>
	/// Blinks on a 3-second cycle: the eyes are closed for the first 0.2 seconds. Example:
	/// Time.time 7.1 gives remainder 1.1 (open), and 9.15 gives remainder 0.15 (closed).
	/// </summary>
	private void UpdateNormalEye()
	{
		int num = (int)(Time.time / 3.0f);
		float resultTime = Time.time - (num * 3.0f);
		if(resultTime>0.2f) {
			SetEyeTexture("Eye_Normal");
		} else {
			SetEyeTexture("Eye_Close");
		}
	}
	
	
	private IEnumerator Run()
	{
		// Silences a jump sound still playing from the jump that just landed.
		if(soundSE) soundSE.GetSE("Jump").Stop();
		
		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;
			
			UpdateNormalEye();
			
			Vector3 moveVelocity = new Vector3(0,0,0);
			if( isPlayer ) moveVelocity = CalculateMoveVelocity( speed, LRRotation, true, false );
			
			// Walking force applies only with floor contact. In the air the player keeps its
			// momentum.
			if( onGround ) {
				GetComponent<Rigidbody>().velocity += moveVelocity;
			}
			
			if( moveVelocity.magnitude > 0.001f ) {
				if(animator) animator.Play("Run");
				Vector3 smoothVelocity = new Vector3();
				// smoothVelocity is fresh each frame, so this is a single damped step toward the
				// move direction, not a tracked smoothing.
				transform.forward = Vector3.SmoothDamp( transform.forward, moveVelocity.normalized, ref smoothVelocity, 0.04f );
				
				if(!soundSE.GetSE("Foot").isPlaying) {
					soundSE.GetSE("Foot").Play();
				}
			} else {
				animator.CrossFade("Idle",0.1f);
				if(soundSE.GetSE("Foot").isPlaying) {
					soundSE.GetSE("Foot").Stop();
				}
			}

			// Clamps only horizontal speed and keeps vertical speed. Example: (12,-3,5) with
			// maxVelocity 10 becomes about (9.23,-3,3.85).
			Vector3 tempVelocity = GetComponent<Rigidbody>().velocity;
			tempVelocity.y = 0;
			if( tempVelocity.magnitude > maxVelocity ) {
				tempVelocity.Normalize();
				tempVelocity *= maxVelocity;
			}
			tempVelocity.y = GetComponent<Rigidbody>().velocity.y;
			GetComponent<Rigidbody>().velocity = tempVelocity;
			
			// Only the position of the moving float is copied, so the player rides its translation
			// but not its rotation. Landing clears the parent again.
			if( destMoveObject != null ) {
				moveObject.transform.position = destMoveObject.transform.position;
			}

			if( destMoveObject != null && transform.parent == null ) {
				transform.parent = moveObject.transform;
			}
			
			CheckInWaterDead();
		} while ( !_isNewState );
		soundSE.GetSE("Foot").Stop();
	}

	private IEnumerator Jump()
	{

		floorNormal = new Vector3( 0, 1, 0 );
		
		jumpIsDown = true;
		currentJumpTime = 0;
		destMoveObject = null;
		grounded = false;
		isJumpFall = false;

		Vector3 velocity = GetComponent<Rigidbody>().velocity;
		// Take-off sets vertical speed directly to jumpVelocity, whatever the speed was before.
		velocity.y = jumpVelocity;
		GetComponent<Rigidbody>().velocity = velocity;
		
		soundSE.GetSE("Jump").Play();
		animator.Play("BeginJump");
		
		SetEyeTexture("Eye_Fighting");
		
		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;
			
			// Holding ends on release of the jump key, once currentJumpTime exceeds jumpTime, or
			// when the player starts falling.
			if(Input.GetButtonUp("Jump")) {
				jumpIsDown = false;
			}
			
			if( jumpTime < currentJumpTime ) {
				jumpIsDown = false;
			}
			
			if( GetComponent<Rigidbody>().velocity.y < 0 ) {
				jumpIsDown = false;
			}
			
			Vector3 moveVelocity = CalculateMoveVelocity( airSpeed, LRRotation, true, false );
			if( moveVelocity.magnitude > 0.001f ) {
				Vector3 smoothVelocity = new Vector3();
				transform.forward = Vector3.SmoothDamp( transform.forward, moveVelocity.normalized, ref smoothVelocity, 0.04f );
			}
			// Air control is added only while nothing is touching, using the smaller airSpeed.
			if( !onCollision ) {
				GetComponent<Rigidbody>().velocity += moveVelocity;
			}
			
			Vector3 tempVelocity = GetComponent<Rigidbody>().velocity;
			tempVelocity.y = 0;
			if( tempVelocity.magnitude > maxJumpVelocity ) {
				tempVelocity.Normalize();
				tempVelocity *= maxJumpVelocity;
			}
			tempVelocity.y = GetComponent<Rigidbody>().velocity.y;
			GetComponent<Rigidbody>().velocity = tempVelocity;
			
			// During the boost, vertical speed is held at no less than jumpVelocity, and
			// currentJumpTime advances only then. A tap still boosts for jumpMinTime. Example:
			// jumpMinTime 0.15 and jumpTime 0.5 give a rise of between 0.15 and about 0.5 seconds.
			if( jumpIsDown || currentJumpTime < jumpMinTime ) {
				velocity = GetComponent<Rigidbody>().velocity;
				if( velocity.y < jumpVelocity ) {
					velocity.y = jumpVelocity;
				}
				GetComponent<Rigidbody>().velocity = velocity;
				
				currentJumpTime += Time.deltaTime;
			}
			
			if( GetComponent<Rigidbody>().velocity.y < 0 ) {
				isJumpFall = true;
			}
			
			CheckInWaterDead();
			
			if(stateTime>2.0f) {
				float soundTmp = soundSE.GetSE("Wind").volume + Time.deltaTime * 2;
				soundSE.GetSE("Wind").volume = Mathf.Min(1.0f,soundTmp)*0.5f;
			}
		} while ( !_isNewState );
		
		// The landing animation plays only when the jump ends in Run, not on death or mounting a
		// vehicle.
		if( currentState == PlayerState.Run ) {
			animator.Play("EndJump");
		}
		
		soundSE.GetSE("Wind").volume = 0;
	}
		
	private IEnumerator Tube()
	{
		vehicle.GetComponent<Rigidbody>().angularVelocity= new Vector3(0, 0, 0 );

		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;

			// Uses the full drag, including forward, tilted onto floorNormal, and applies it as a
			// force on the vehicle rather than on the player.
			UpdateVehicle();
			Vector3 moveVelocity = CalculateMoveVelocity( vehicle.speed, LRRotation, false, false );
			vehicle.GetComponent<Rigidbody>().AddForce( moveVelocity );

		} while ( !_isNewState );
		if( currentState != PlayerState.GameClear ) {
			DetachFromVehicle();
		}
	}

	private IEnumerator Slide()
	{
		MGVehicle slideTube = vehicle.GetComponent<MGVehicle>();
		slidePath = slideTube.path;
		
		isSlideScarySpeed = false;
		// The jump button is hidden for the whole slide.
		joystickRight.gameObject.SetActive(false);
		animator.Play("TubeIdle");
		
		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;

			slidePath = slideTube.path;
			
			UpdateVehicle();
			// Only the sideways part of drag is used. On the slide the vehicle's own LRRotation
			// applies. Off it, the side direction is a plain 90 degrees.
			Vector3 moveVelocity = CalculateMoveVelocity( vehicle.speed, vehicle.LRRotation, false, true );
			if(vehicle.touchSlide) {
				moveVelocity = CalculateMoveVelocity( vehicle.speed, vehicle.LRRotation, false, true );
			} else {
				moveVelocity = CalculateMoveVelocity( vehicle.speed, 90.0f, false, true );
			}
			
			float scarySpeed = 40.0f;
			
			// No steering lets the expression follow speed: calm below 40 and scared at or above
			// it. The scream starts only on entering the scared state. A steering direction
			// against transform.right plays the left lean.
			if( moveVelocity.magnitude < 0.0001f ) {
				if(GetComponent<Rigidbody>().velocity.magnitude<scarySpeed) {
					//	ここだけで平常にする為の判定
					UpdateNormalEye();
					animator.Play("TubeIdle");
					isSlideScarySpeed = false;
				} else {
					if(!isSlideScarySpeed && !soundSE.GetSE("Scream").isPlaying ) {
						soundSE.GetSE("Scream").Play();
					}
					animator.Play("TubeScary");
					SetEyeTexture("Eye_Scary");
					isSlideScarySpeed = true;
				}
			} else if( Vector3.Dot( moveVelocity.normalized, transform.right ) < 0 ) {
				if(GetComponent<Rigidbody>().velocity.magnitude<scarySpeed) {
					SetEyeTexture("Eye_Fighting");
				} else {
					SetEyeTexture("Eye_Scary");
				}
				animator.CrossFade("TubeLeft", 0.1f);
			} else {
				if(GetComponent<Rigidbody>().velocity.magnitude<scarySpeed) {
					SetEyeTexture("Eye_Fighting");
				} else {
					SetEyeTexture("Eye_Scary");
				}
				animator.CrossFade("TubeRight", 0.1f );
			}
			
			//	スライド移動音を移動後だけに
			if(vehicle.touchSlide && Mathf.Abs(drag.x) > 0.001f) {
				soundSE.GetSE("SlideMove").volume = Mathf.Min(1.0f,Mathf.Abs(drag.x)) * 0.35f;
			} else {
				float soundTmp = soundSE.GetSE("SlideMove").volume - Time.deltaTime * 1.0f;
				soundSE.GetSE("SlideMove").volume = Mathf.Max(0.0f,soundTmp);
			}
			
			//	スライド中だけ再生
			if(vehicle.touchSlide) {
				// Slide noise follows vehicle speed. Example: speed 10 gives 0.5 × 0.35 = 0.175,
				// and speeds of 20 or more cap it at 0.35. Off the slide, this noise fades and
				// wind rises.
				float soundRate = vehicle.GetComponent<Rigidbody>().velocity.magnitude/20.0f;
				soundRate = Mathf.Max(0.0f,soundRate);
				soundRate = Mathf.Min(1.0f,soundRate);
				soundSE.GetSE("Slide").volume = soundRate * 0.35f;
				
				float soundTmp = soundSE.GetSE("Wind").volume - Time.deltaTime * 2;
				soundSE.GetSE("Wind").volume = Mathf.Max(0.0f,soundTmp);
			} else {
				float soundTmp = soundSE.GetSE("Slide").volume - Time.deltaTime * 1.0f;
				soundSE.GetSE("Slide").volume = Mathf.Max(0.0f,soundTmp);
				
				soundTmp = soundSE.GetSE("Wind").volume + Time.deltaTime * 0.5f;
				soundSE.GetSE("Wind").volume = Mathf.Min(1.0f,soundTmp);
			}
			
			vehicle.GetComponent<Rigidbody>().AddForce( moveVelocity );
			
			float finderLength = 0;
			Vector3 tangent = Vector3.zero;
			int knot = 0;
			
			if(vehicle.path && vehicle) {
				// If the nearest point on the vehicle's path lies more than 12 units above the
				// vehicle, it has fallen off the slide and the player dies.
				Vector3 findPos = vehicle.path.FindNearestPointWorld( vehicle.transform.position, 5, ref knot, ref tangent, ref finderLength );
				if(findPos.y-12.0f>vehicle.transform.position.y) {
					if(IsGameEnd()==false) SetState( PlayerState.Dead );
				}
			}
			
			if(vehicle.isInWater) {
				//	水面で回転が逆さまになったら死亡
				if(vehicle.transform.up.y<-0.5f) {
					if(IsGameEnd()==false) SetState( PlayerState.Dead );
				}
			}
		} while ( !_isNewState );
		
		if( currentState != PlayerState.GameClear ) {
			DetachFromVehicle();
		}
		
		// Mutes the sounds that Slide controlled, whatever state comes next.
		soundSE.GetSE("Slide").volume = 0;
		soundSE.GetSE("SlideMove").volume = 0;
		soundSE.GetSE("Wind").volume = 0;
	}
			
	private IEnumerator RiverTube()
	{
		MGVehicle slideTube = vehicle.GetComponent<MGVehicle>();
		slidePath = slideTube.path;

		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;

			slidePath = slideTube.path;
			UpdateVehicle();
			if( vehicle.isInWater ) {
				// Samples the water height at the player and 0.1 units ahead, so the current's
				// push follows the wave slope while keeping its strength. Example: heights 0 and
				// 0.05 over 0.1 ahead tilt the push to about (0,0.45,0.89) of its magnitude.
				Vector3 addForceValue = forward * vehicle.forceSpeed * Time.deltaTime;
				if(vehicle.water!=null) {
					Vector3 pos = transform.position;
					pos.y = vehicle.water.GetWaterLevel(pos);
					
					Vector3 vec = addForceValue;
					vec.Normalize();
					vec *= 0.1f;
					vec += transform.position;
					vec.y = vehicle.water.GetWaterLevel(vec);
					
					Vector3 nVec = vec - pos;
					nVec.Normalize();
					nVec *= addForceValue.magnitude;
					addForceValue = nVec;
				}
				// Sideways steering only, tilted onto floorNormal and added to the current's push.
				addForceValue += CalculateMoveVelocity( vehicle.speed, vehicle.LRRotation, false, true );
				vehicle.GetComponent<Rigidbody>().AddForce( addForceValue );
				
				//	水面で回転が逆さまになったら死亡
				if(vehicle.transform.up.y<-0.5f) {
					if(IsGameEnd()==false) SetState( PlayerState.Dead );
				}
			}
			
			ProcessVehicleJump();
			// Out of the water the jump stops forcing vertical speed, so gravity takes over.
			if( !vehicle.isInWater ) {
				isWaterJump = false;
			}
		} while ( !_isNewState );

		if( currentState == PlayerState.Dead ) {
			// Reflecting off the plane facing forward reverses the vehicle's forward component.
			// Example: (2,0,5) with forward (0,0,1) becomes (2,0,-5).
			vehicle.GetComponent<Rigidbody>().velocity = Vector3.Reflect( vehicle.GetComponent<Rigidbody>().velocity, forward );
		}
		if( currentState != PlayerState.GameClear ) {
			DetachFromVehicle();
		}
	}

	private IEnumerator Boat()
	{
		vehicle.GetComponent<Rigidbody>().angularVelocity= new Vector3(0, 0, 0 );
		isWaterJump = false;

		// This loop does not call UpdateVehicle itself. Update's per-frame call keeps the player
		// on the dummy.
		do {
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;

			if( vehicle.isInWater ) {

				Vector3 addForceValue = vehicle.transform.forward;
				
				if( drag.x == 0.0f ) {
					animator.CrossFade("TubeIdle",0.2f);
					UpdateNormalEye();
				} else if( drag.x < 0.0f ) {
					animator.Play("TubeLeft");
					SetEyeTexture("Eye_Fighting");
				} else {
					animator.Play("TubeRight");
					SetEyeTexture("Eye_Fighting");
				}
				
				// Projects the boat's heading onto the water surface sampled 0.01 units ahead,
				// then scales it by forceSpeed × deltaTime.
				if( vehicle.water != null ) {
					LostPolygon.DynamicWaterSystem.DynamicWater water = vehicle.water as LostPolygon.DynamicWaterSystem.DynamicWater;
					Vector3 pos = transform.position;
					pos.y = water.GetWaterLevel( pos );
					
					Vector3 vec = addForceValue;
					vec.Normalize();
					vec *= 0.01f;
					vec += pos;

					vec.y = water.GetWaterLevel( vec );
					
					Vector3 nVec = vec - pos;
					nVec.Normalize();
					addForceValue = nVec * vehicle.forceSpeed * Time.deltaTime;
					
					//	真っ直ぐに入水する為の処理
					if(pos.y>transform.position.y) {
						if(GetComponent<Rigidbody>().velocity.y<-vehicle.intoWaterMaxVelocity) {
							Vector3 v = GetComponent<Rigidbody>().velocity;
							v.y = -vehicle.intoWaterMaxVelocity;
							vehicle.GetComponent<Rigidbody>().velocity = v;
						}
					}
				}
				
				vehicle.GetComponent<Rigidbody>().AddForce( addForceValue );
				// Steering is a yaw torque proportional to drag.x. Out of the water, jumpTorque is
				// used instead.
				vehicle.GetComponent<Rigidbody>().AddTorque( 0, vehicle.torque * Time.deltaTime * drag.x, 0 );
				ProcessVehicleJump();
				
				//	水面で回転が逆さまになったら死亡
				if(vehicle.transform.up.y<-0.5f) {
					if(IsGameEnd()==false) SetState( PlayerState.Dead );
				}
				
				float soundTmp = soundSE.GetSE("Flow").volume + Time.deltaTime * 1;
				soundSE.GetSE("Flow").volume = Mathf.Min(0.5f,soundTmp);
			} else {
				if( drag.x == 0.0f ) {
					animator.Play("TubeIdle");
					SetEyeTexture("Eye_Scary");
				} else if( drag.x < 0.0f ) {
					animator.Play("TubeLeft");
					SetEyeTexture("Eye_Fighting");
				} else {
					animator.Play("TubeRight");
					SetEyeTexture("Eye_Fighting");
				}
				
				float soundTmp = soundSE.GetSE("Flow").volume - Time.deltaTime * 0.3f;
				soundSE.GetSE("Flow").volume = Mathf.Max(0.0f,soundTmp);
				
				vehicle.GetComponent<Rigidbody>().AddTorque( 0, vehicle.jumpTorque * Time.deltaTime * drag.x, 0 );
				
				// In the air, horizontal speed is redirected along the boat's flat heading while
				// vertical speed is kept. Example: (3,2,4) with heading (1,0,0) becomes (5,2,0).
				Vector3 velocity = vehicle.GetComponent<Rigidbody>().velocity;
				velocity.y = 0;
				Vector3 v = vehicle.transform.forward;
				v.y = 0;
				v.Normalize();
				velocity = v * velocity.magnitude;
				velocity.y = vehicle.GetComponent<Rigidbody>().velocity.y;
				vehicle.GetComponent<Rigidbody>().velocity = velocity;
				
				ProcessVehicleJump();
				// isWaterJump is cleared out of the water, as on the river tube. After a jump, the
				// in-water branch reapplies jumpSpeed every frame until the vehicle leaves the water.
				isWaterJump = false;
			}
		} while ( !_isNewState );

		if( currentState != PlayerState.GameClear ) {
			DetachFromVehicle();
		}
	}
	
	private void ProcessVehicleJump()
	{
		// A press is consumed only when the vehicle allows a jump. Both that permission and the
		// press are cleared here.
		if( jumpIsDown && vehicle.canJump ) {
			isWaterJump = true;
			jumpIsDown = false;
			vehicle.canJump = false;
		}
		if( isWaterJump ) {
			Vector3 jumpVelocity = vehicle.GetComponent<Rigidbody>().velocity;
			jumpVelocity.y = vehicle.jumpSpeed;
			vehicle.GetComponent<Rigidbody>().velocity = jumpVelocity;
			// Angular velocity is zeroed every frame during the jump, so the vehicle does not spin
			// in the air.
			vehicle.GetComponent<Rigidbody>().angularVelocity= new Vector3(0, 0, 0 );
		}
	}


	
	private IEnumerator GameClear()
	{
		soundSE.GetSE("Laugh").Play();
		SetEyeTexture("Eye_Smile");
		joystick.gameObject.SetActive(false);
		joystickRight.gameObject.SetActive(false);
		
		GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0 );
		if(vehicle) {
			vehicle.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0 );
		}
		
		MGWaterGame.Instance.EatClearStar();
		isGameClearEnd = false;
		
		// Player and vehicle are turned to face opposite to forward for the celebration.
		transform.forward = -forward;
		if(vehicle) {
			vehicle.transform.forward = -forward;
		}
		
		do {
			//	通常アニメーション
			if(vehicle) {
				// The win animation is replayed every frame. Vehicle states skip detaching on
				// GameClear, so a seated player plays TubeWin.
				animator.Play("TubeWin");
			} else {
				animator.Play("Win");
			}
			yield return null;
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;

			// About 3 seconds after clearing, sounds fade and the game-clear call is made once.
			if( stateTime > 3 && !isGameClearEnd ) {
				soundSE.FadeAllSound(1.0f);
				MGWaterGame.Instance.GameClear();
				isGameClearEnd = true;
			}
		} while ( !_isNewState );
	}
	
	private IEnumerator Dead()
	{
		//	死んだ目に
		SetEyeTexture("Eye_Dead");
		
		if( isInWater ) {
			soundSE.GetSE("TouchWater").Play();
			soundSE.GetSE("WaterDie").Play();
			animator.Play("WaterDead");
		} else {
			soundSE.GetSE("Dead").Play();
			// Outside water, the dead eyes set above are replaced by scared eyes.
			animator.Play("WaterDead");
			SetEyeTexture("Eye_Scary");
		}

		// Rotation is unfrozen so the body can tumble.
		GetComponent<Rigidbody>().freezeRotation = false;
		isGameClearEnd = false;
		
		if(isPlayer) {
			MGWaterGame.Instance.OnDead();
		}
		
		do {
			// The state flag is only checked every 3 seconds. The first wait also delays the
			// game-over call by 3 seconds after OnDead.
			yield return new WaitForSeconds( 3 );
			
			//	state中に変化があれば処理終了
			if( _isNewState ) break;
			
			//	次のシーンへ
			if(!isGameClearEnd) {
				if(isPlayer) {
					MGWaterGame.Instance.GameOver();
					soundSE.FadeAllSound(1.0f);
					isGameClearEnd = true;
				}
			}
		} while ( !_isNewState );
	}
}
