using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Drives the player and its clones. The player records one key list per FixedUpdate, and clones
/// replay a copy indexed by framesAlive.
/// </summary>
public class Movement : MonoBehaviour {

	//Player properties.
    public bool GETOUT;
	public float maxHorSpeedWalk, maxHorSpeedSprint, jumpSpeed, acceleration, deceleration, terminalVelocity, g, dashSpeed;
    private Vector3 lastPos;
	private Vector2 speed = new Vector2(), velocity = new Vector2();
    private bool grounded = false, canDash = false;

    /// <summary>
    /// Counted in FixedUpdate ticks on delays["dashTimer"]. A dash needs the timer above 20, and
    /// the dash phase lasts while it is 10 or less.
    /// </summary>
    private int dashDelay = 20, dashLength = 10, dashRegain = 7; // LENGTH MUST BE LESS THAN DELAY
    private bool dashInterupted = false;
    private float maxHorSpeed;

	//Time based variables.
	private Dictionary<string, int> delays = new Dictionary<string, int> {
		{"dashTimer", 30}
	};
	

    //Clone properties
    public GameObject Clone; // USE THIS FOR THE CLONES
    public bool isClone = false; // TRUE WHEN THIS IS A CLONE REPLAYING INPUTS
    public List<GameObject> clones = new List<GameObject>(); // HOLDS ALL CLONES
    public int framesAlive = -1; // FRAMES BASED OFF "FixedUpdate"
    public List<List<string>> cloneInputs = new List<List<string>>(); // STORES ALL INPUTS. TO BE USED LATER.
    private List<string> frameInputs = new List<string>(); // INPUTS OF THE CURRENT FRAME
    private string[] possibleKeys = { "w", "a", "s", "d", "left shift", "space" }; // USED LATER TO CHECK EACH KEY AND IF IT WAS PRESSED
    private List<string> curInputs = new List<string>();
    private string[] commandKeys = { "return", "backspace", "r", "tab" }; // KEYS THAT COMMAND CLONES AND THE VIEW
    private List<string> lastHeldKeys = new List<string>(); // COMMAND KEYS HELD AT THE LAST FixedUpdate, SO A PRESS IS HANDLED ONCE
    private Dictionary<string, int> baseDelays = new Dictionary<string, int> {
		{"dashTimer", 30}
	}; // THIS IS FOR CLONES AS THEY NEED OTHER THINGS.
	private Vector3 colliderOffset;
	private GameObject previewClone;


	//Initialization.
	void Start() {
        lastPos = transform.position;
        maxHorSpeed = maxHorSpeedWalk;
		if(!isClone)
			reset(transform.position);
    }

	void Awake() {
		// Example: a 48x32 px sprite gives ((24-16)/16, (16-16)/16) = (0.5, 0), then scaled by
		// localScale.x on both axes.
		colliderOffset = new Vector3((GetComponent<SpriteRenderer> ().sprite.textureRect.width / 2 - 16)/16, (GetComponent<SpriteRenderer> ().sprite.textureRect.height / 2 - 16)/16, 0)*transform.localScale.x; 
		
	}


	//Position update.
	void FixedUpdate(){

		// Update all of the delays.
		foreach(string i in new Dictionary<string, int>(delays).Keys) {
			delays[i]++;
		}




		if (!isClone)
		{
			frameInputs.Clear();
			foreach (string i in possibleKeys)
			{
				if (Input.GetKey(i)) // IF THE KEY IS PRESSED
				{
					frameInputs.Add(i); // SAVES THE KEY CODE
				}
			}
			// The mouse button is recorded as "left shift", so clones replay it as a dash.
			if (Input.GetMouseButton(0)) frameInputs.Add("left shift");
			// Stores a copy because frameInputs is cleared and refilled every tick.
			cloneInputs.Add(new List<string>(frameInputs));// SAVES THE INFO

			Movement script = previewClone.GetComponent<Movement>();
			// The preview clone gets only this tick's inputs at index 0, so it mirrors the player
			// live.
			script.cloneInputs = new List<List<string>> { frameInputs }; // SENDS CLONE THE PROPER INPUT
			previewClone.GetComponent<Movement>().framesAlive = 0; // SENDS CLONE THE PROPER FRAME TIME
		}
		if (name != "previewClone") // IMPORTANT: PLAYER IS FRAME ZERO
		{
			framesAlive++;
			// Example: with 100 recorded frames the clone deactivates at framesAlive 99, after
			// that frame is still applied below.
			if (isClone && framesAlive >= cloneInputs.Count - 1) // WHEN THE INPUTS RUN OUT (CANT USE WHILE ITS FRAME 0 (-1))
			{
				gameObject.SetActive(false);
			}
		}

		Vector2 holdDirection = Vector2.zero;
		List<string> inputs = new List<string>();
		
        // For the player, cloneInputs.Count is always framesAlive + 1 here, so the index is the
        // entry just added.
        if (cloneInputs.Count > 0 && framesAlive > -1) { // WITHOUT THE framesAlive > -1 CLONES CAN PERFORM TASKS AT FRAME 0 (WRONG)
            inputs = cloneInputs[framesAlive];
            holdDirection = getHoldDirection(inputs);
        }

		float signage = Mathf.Sign(speed.x);

        if (inputs.Contains("left shift") && canDash && delays["dashTimer"] > dashDelay) {
            canDash = false;
            delays["dashTimer"] = 0;
            // With no direction held, normalized gives zero, and the dash stops the body.
            speed = holdDirection.normalized * dashSpeed;
			Vector2 dir = -holdDirection; // CORRECTION FOR DIRECTION
			Vector2 size = GetComponent<BoxCollider2D>().size;
			if (name != "previewClone") dashCollider(dir, size.x, 1); // Checks for what the direction is, with which colliders
        }
        // Friction and gravity are skipped during the dash phase unless a jump interrupted it.
        // Speed above the max decays at half rate while a direction is held.
        if(delays["dashTimer"] > dashLength || dashInterupted) { // This makes sure that they cannot walk super fast while dashing. (Maximum of 50% when dashing)
			if (holdDirection.x != 0 && Mathf.Abs(speed.x) < maxHorSpeed) speed.x += acceleration * holdDirection.x;
			else if (Mathf.Abs(speed.x) > deceleration) speed.x -= deceleration * signage * (holdDirection.x != 0 ? .5f : 1);
			else speed.x = 0;

			// terminalVelocity is the floor for speed.y, so gravity stops once speed.y reaches it.
			if (speed.y > terminalVelocity) speed.y -= g;
		}
        if(delays["dashTimer"] > dashLength) { // Done dashing
            dashInterupted = false;
        }
		if (grounded && inputs.Contains("space")) {
			grounded = false;
			speed.y = jumpSpeed;
            if(delays["dashTimer"] <= dashLength) { // If space was pressed to end the dash early.
                dashInterupted = true;
            }
		}

		if (!isClone) // IF PLAYER, NOT CLONE (CLONES SHOULD NOT BE ABLE TO BOSS OTHER CLONES AROUND LIKE MAD LADS)
		{
			if (pressed("return")) // MAKE A NEW CLONE
			{
                GameObject clone = Instantiate(Clone);
				clones.Add(clone);
				setCloneVars(clone.GetComponent<Movement>());
				// Restarts after adding, so the new clone is reset together with the others.
				restartLevel();
			}
			else if (pressed("backspace")) // KILL A CLONE
			{
				// The last clone is still reset here. Its Destroy only applies at the end of the
				// frame.
				restartLevel();
				if (clones.Count > 0)
				{
					Destroy(clones[clones.Count - 1]);
					clones.RemoveAt(clones.Count - 1);
				}
			}
			else if (pressed("r")) // RESET INPUTS AND CLONES (MAIN PLAYER KEEPS INPUT HISTORY)
			{
				restartLevel();
			}
			else if (pressed("tab")) // TAB VIEW
			{
				// Toggles the camera between the player and the preview clone, placed 10 units
				// back on Z.
				Transform newParent = Camera.main.transform.parent == transform ? previewClone.transform : transform;
				Camera.main.gameObject.transform.SetParent(newParent);
				Camera.main.transform.localPosition = Vector3.forward*-10;
			}
			// Recorded after the commands above, so pressed() compares against the previous tick.
			lastHeldKeys = new List<string>(System.Array.FindAll(commandKeys, Input.GetKey));
		}

		//Collisions and further speed updates.
		Vector3 newPos = transform.position - colliderOffset;
		checkCollision(ref newPos, ref speed, ref grounded, Vector2.Scale(GetComponent<BoxCollider2D>().size, flat(transform.localScale)));
		// When GETOUT is set, the collision result is dropped and velocity and lastPos stay
		// unchanged for this tick.
		if (GETOUT)
		{
			GETOUT = false;
			return;
		} else
		{
			transform.position = newPos + colliderOffset; //checkCollision modifies newPos.
			velocity = flat(transform.position - lastPos);
			lastPos = transform.position;
		}
		
	}

	bool pressed(string key) { // FixedUpdate CAN RUN NONE OR SEVERAL TIMES IN A FRAME, SO GetKeyDown WOULD MISS OR REPEAT A PRESS
		return Input.GetKey(key) && !lastHeldKeys.Contains(key);
	}

	Vector2 flat(Vector3 v) {
		return new Vector2(v.x, v.y);
	}

	//Finds the direction based off of the current keys pressed.
	Vector2 getHoldDirection(List<string> inputs) {
		int xH = 0, yH = 0;
		if (inputs.Contains("a")) xH = -1; 
		else if (inputs.Contains("d")) xH = 1;

		if(inputs.Contains("s")) yH = -1;
		else if (inputs.Contains("w")) yH = 1;

		return new Vector2(xH, yH);
	}


	//Master collision function which calls all other collision functions.
	public void checkCollision(ref Vector3 position, ref Vector2 speed, ref bool grounded, Vector2 colSize) {
		// Only layer 9 (ground) is used for the wall pass.
		int layer = 1 << 9;
		Vector3 newPos = position + new Vector3(speed.x, speed.y, 0);
		
		//Check for walls.		
		RaycastHit2D[] hits = Physics2D.BoxCastAll(newPos + Vector3.up*colSize.y/2, new Vector2(colSize.x, 0.01f), 0, Vector2.down, colSize.y, layer);

		float abss = -colSize.y/4f;
		List<float> vertical = new List<float>();
		List<float> horizontal = new List<float>();
		foreach (RaycastHit2D hit in hits) {
			if (hit.collider != null && canInteract (isClone, hit.collider.gameObject.GetComponent<LevelObject> ().cloneLayer, hit.collider.gameObject.GetComponent<LevelObject> ().tangible)) {
				Vector2 dif = hit.point - flat (position);
				// The ray is twice the distance to the hit point so it reaches past it. Only the
				// first interactable hit is used.
				RaycastHit2D[] Horhit = Physics2D.RaycastAll (position, dif, 2 * dif.magnitude, layer);
				foreach (RaycastHit2D hit2 in Horhit) {
					if (hit2.collider != null && canInteract (isClone, hit2.collider.gameObject.GetComponent<LevelObject> ().cloneLayer, hit2.collider.gameObject.GetComponent<LevelObject> ().tangible)) {
						Vector2 normal = hit2.normal;
						bool hitXLeft = normal.x * dif.x < 0;
						bool hitYUp = normal.y * dif.y < 0;
						if (hitXLeft) {
							Vector2 vec = hit2.point;
							newPos.x = vec.x + colSize.x/2 * normal.x;
							speed.x = 0;
						}
						if (hitYUp) {
							newPos.y = hit2.point.y + colSize.y/2 * normal.y;
							speed.y = 0;
						}
						break;
					}
				}
			}
		}

		// -257 has every bit set except bit 8, so every layer but 8 is tested.
		layer = -257; // AS THE OPPOSITE IS 256 AND THE LAYERS ARE INVERTED
		hits = Physics2D.BoxCastAll(position + new Vector3(0, colSize.y/2, 0), new Vector2(colSize.x, 0.01f), 0, Vector2.down, colSize.y, layer);
		foreach(RaycastHit2D hit in hits) {
			if (canInteract (isClone, hit.collider.gameObject.GetComponent<LevelObject> ().cloneLayer, hit.collider.gameObject.GetComponent<LevelObject> ().tangible)) {
				Vector2 dif = hit.point - flat (newPos);
				RaycastHit2D[] Horhit = Physics2D.RaycastAll (newPos, dif, 2 * dif.magnitude, layer);
				foreach(RaycastHit2D hit2 in Horhit) {
					if (hit2.collider != null && canInteract (isClone, hit2.collider.gameObject.GetComponent<LevelObject> ().cloneLayer, hit.collider.gameObject.GetComponent<LevelObject> ().tangible)) {
						int objLayer = hit.collider.gameObject.layer;
						Vector2 normal = hit2.normal;
						bool hitXLeft = normal.x * dif.x < 0;
						bool hitYUp = normal.y * dif.y < 0;

						if (objLayer == 9) { // GROUND
							if (hitYUp && normal.y > 0) {
								grounded = true;
								if (delays["dashTimer"] > dashRegain) { // Allow it to relearn the ground (buggy)
									canDash = true;
								}
							}
						} else if (objLayer == 10) { // SPIKES
							killPlayer(ref newPos);
						}
						else if (objLayer == 11) { // BUTTON
							hit.collider.GetComponent<LevelObject>().SpecialCollision(hit.collider.gameObject.name, this); // Used in LevelObject.cs, ONLY for non-regularly colliding objects
						}

						break;
					}
				}
			}

		}

		position = newPos;
	}


	bool canInteract(bool isClone, string layer, int tangible) { // Returns whether the player can interact with the object.
		if (tangible == 1) {
			if (layer == "Both" || (isClone && layer == "Clone") || (!isClone && layer == "Player"))
				return true;
		}
		return false;
	}



	void killPlayer(ref Vector3 pos) {
		// Moves the body far off to the left instead of destroying it.
		pos = Vector3.left * 100000;
	}

	public void reset(Vector3 start) { // Called from "LevelHandler" (Basically sends player to start)
		transform.position = start + colliderOffset;
		framesAlive = -1; // SO IT STARTS ON 0
		speed = Vector2.zero;
		gameObject.SetActive(true);
		if (!isClone)
		{
			cloneInputs.Clear();
			if (previewClone == null) // The preview clone is created on first use.
            {
				previewClone = Instantiate(Clone);
				setCloneVars(previewClone.GetComponent<Movement>());
                previewClone.name = "previewClone";
            }
			// The preview clone is reset on every reset call, not only when it is created.
			previewClone.GetComponent<Movement>().reset(start);
		}
	}

	public void hitSpring() {
		speed.y = .4f;
	}
	float findAbsMin(List<float> list) {
		// Returns 10 when the list is empty or no value is smaller than 10 in magnitude.
		float minAbs = 10;
		for(int i = 0; i < list.Count; i++) {
			if (Mathf.Abs(list[i]) < Mathf.Abs(minAbs)) minAbs = list[i];
		}
		return minAbs;

	}
	void dashCollider(Vector2 direction, float colX, float distance) { // Checks on dash for what it hits, and assigns stuff if it goes well. (dash should use two steps)
		Vector3 newPos = transform.position - colliderOffset;
		LayerMask inverted = -257;
		// The box is rotated to the dash angle. A zero direction casts only 0.001 units.
		RaycastHit2D[] hits = Physics2D.BoxCastAll (newPos, new Vector2 (colX, 0.001f), V2ToDegrees(direction), direction, direction.magnitude != 0 ? distance : 0.001f, inverted);

		foreach (RaycastHit2D hit in hits) {
			if (hit.collider.gameObject.layer == 11) { // GAME LAYER 11 IS BUTTONS
				Vector2 dif = hit.point - flat (newPos);
				// The 1.1 factor lets the ray reach just past the hit point.
				RaycastHit2D[] Horhit = Physics2D.RaycastAll (newPos, dif, dif.magnitude * 1.1f, inverted);
				foreach (RaycastHit2D hit2 in Horhit) {
					if (canInteract (isClone, hit2.collider.gameObject.GetComponent<LevelObject> ().cloneLayer, hit2.collider.gameObject.GetComponent<LevelObject> ().tangible)) {
						if (hit2.collider != null && hit2.collider.gameObject.layer == 11) { // Edge case of it hitting a platform first
							string obj = hit2.collider.name;
                            if(obj == "Button") {
                                hit2.collider.GetComponent<LevelObject>().activateButton(); // This calls the method from LevelObject.cs
                            }
						}
						break;
					}
				}
			}
		}
	}

	float V2ToDegrees(Vector2 v) {
		return Mathf.Rad2Deg * Mathf.Atan2 (v.y, v.x);
	}

	void restartLevel() { // THIS IS THE ONLY SOLUTION
		LevelHandler levelHandler = FindObjectOfType<LevelHandler> ();
		levelHandler.restart ();
		foreach (GameObject clone in clones) {
			// Clones restart at the player's position after the level handler restarts.
			clone.GetComponent<Movement>().reset (transform.position);
		}
	}

	void setCloneVars(Movement script) // Used to program CLONE-managed things
	{
		script.isClone = true;
		// Copies the outer list, so later appends and the Clear in reset on the player do not
		// reach the clone.
		script.cloneInputs = new List<List<string>>(cloneInputs);
		// baseDelays starts dashTimer at 30, above dashDelay, so a new clone can dash at once.
		script.delays = new Dictionary<string, int>(baseDelays);
		script.framesAlive = -1; // SO IT STARTS ON 0
		script.jumpSpeed = jumpSpeed;
		script.acceleration = acceleration;
		script.deceleration = deceleration;
		script.maxHorSpeed = maxHorSpeed;
        script.maxHorSpeedWalk = maxHorSpeedWalk;
        script.maxHorSpeedSprint = maxHorSpeedSprint;
        script.g = g;
		script.terminalVelocity = terminalVelocity;
		script.dashSpeed = dashSpeed;
	}
}
