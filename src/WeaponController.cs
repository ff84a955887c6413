/*
 * Spawns weapons at the character from player slides and moves a separate shoot-type weapon to a
 * screen position. Start builds a name-to-prefab map, restores the saved weapon or falls back to
 * setActiveWeaponNameOnStart, and registers as a slide listener. SetWeapon switches the prefab,
 * creating a fresh shot instance for WT_SHOOT and hiding it otherwise. The name is saved on quit
 * or pause. Screen points are projected onto targetWeapon's plane and clamped by ScreenColliders
 * margins.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponController : Singleton<WeaponController>, ISlideListener {
	public Weapon[] weapons;
	public string setActiveWeaponNameOnStart;
	public Character character;
	public float minDistToCharacter;
	public SliderController sliderController;
	public Transform targetWeapon;
	public JointObject jointObject;

	public int layerChar;
	public int layerWeaponNoCollideChar;
	public int layerLocation;

	public float marginBorderLeft;
	public float marginBorderRight;
	public float marginBorderTop;

	public float marginShotWeaponBorderLeft;
	public float marginShotWeaponBorderRight;
	public float marginShotWeaponBorderTop;

	private Dictionary<string, Weapon> m_weapons = new Dictionary<string, Weapon> ();

	private Weapon m_currWeaponPrefab;

	private bool m_isSlideWeaponInit;

	private Transform charTransform;

	private string m_currWeaponName;

	private Weapon m_shotWeapon;

	private bool m_isDown;

	private bool m_isNearChar = false;
	private bool m_isCharDragRagdoll = false;


	private bool m_isSlideOnChar = false;

	private bool m_wasSliding;

	private bool m_isFirstDown;

	private void Awake(){
		m_currWeaponPrefab = null;
	}

	private void OnApplicationQuit() {
		//Save weapon name
		if(m_currWeaponPrefab != null) {
			Singleton<SaveController>.Instance.SaveWeaponName(m_currWeaponPrefab.name);
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus && m_currWeaponPrefab != null){ 
			Singleton<SaveController>.Instance.SaveWeaponName(m_currWeaponPrefab.name);
		}
	}

	public bool IsClosePositionToChar(Vector3 startPos) {
		// The screen point is converted with depth camera z minus target z, then its z is set to
		// the target's. Distance is measured in that plane, and a distance equal to
		// minDistToCharacter still counts as close.
		Vector3 startPosition = Camera.main.ScreenToWorldPoint(new Vector3(startPos.x, startPos.y, Camera.main.transform.position.z - targetWeapon.position.z)); 
		startPosition.z = targetWeapon.position.z;
		float distSlide = Vector3.Distance(startPosition, targetWeapon.position);
		if(distSlide > minDistToCharacter) {
			return false;
		}
		return true;
	}

	public void OnSlideBegin(Vector3 pos) {
		m_isSlideWeaponInit = false;
	}

	public void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch) {	
		// Only one weapon is spawned per slide; m_isSlideWeaponInit is set below and cleared when
		// the next slide begins.
		if(!m_isSlideWeaponInit && !Singleton<InputController>.Instance.isFocus && enabled && character.charState != Character.CharState.CS_RAGDOLL_DRAG) {	
			Vector3 currPosition = Camera.main.ScreenToWorldPoint(new Vector3(currPos.x, currPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
			currPosition.z = targetWeapon.position.z;

			Vector3 startPosition = Camera.main.ScreenToWorldPoint(new Vector3(startPos.x, startPos.y, Camera.main.transform.position.z - targetWeapon.position.z)); 
			startPosition.z = targetWeapon.position.z;

			float distSlide = Vector3.Distance(startPosition, targetWeapon.position);

			// Only non-shoot weapons spawn, and only when the slide started farther than
			// minDistToCharacter from the target.
			if(m_currWeaponPrefab != null && m_currWeaponPrefab.type != Weapon.WeaponType.WT_SHOOT && distSlide > minDistToCharacter) {
				Vector3 direction = (currPosition - startPosition).normalized;
				Vector3 increaseForce = new Vector3(0, 0, 0);

				// A normalized direction reaches y of ±1 only on a purely vertical slide. A
				// non-positive x is then set to 0.02, giving it a small rightward part.
				if(direction.y >= 1 || direction.y <= -1) {
					if(direction.x <= 0) {
						direction.x = 0.02f;
					}
				}

				// The spawn point is the slide start clamped to the screen margins, with zero
				// extra force and no force applied at spawn.
				Weapon weapon = InitWeapon(startPosition, direction, increaseForce, false);
				// The touch's begin position is converted in place to world space on the target
				// plane before the weapon keeps the touch.
				touch.beginPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.beginPos.x, touch.beginPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
				touch.beginPos.z = targetWeapon.position.z;

				weapon.sliderTouch = touch;
				if(weapon) {
					m_isSlideWeaponInit = true;
					// isSlapped is cleared once a slide spawns a weapon and set true again when
					// the slide ends.
					character.isSlapped = false;
				}
			}
		}
	}

	public void OnSlideEnd(Vector3 pos) {
		character.isSlapped = true;
	}

	public void SlideOnChar() {
		m_isSlideOnChar = true;
	}

	public void OnTap(Vector3 pos) {

	}

	void OnEnable() {
		m_isSlideOnChar = false;
		m_isCharDragRagdoll = false;
	}

	// Use this for initialization
	void Start () {
		// Disabled here; SetWeapon below enables it only for a non-empty name that differs from
		// the current one.
		enabled = false;

		charTransform = character.transform;
		InitOnStart();
		string name = Singleton<SaveController>.Instance.GetWeaponName();
		if(name != string.Empty) {
			SetWeapon(name);
		} else {
			// With no saved weapon, the weapon named by setActiveWeaponNameOnStart is selected.
			SetWeapon(setActiveWeaponNameOnStart);
		}

		character.eventOnSlideOnChar += SlideOnChar;
		sliderController.AddListener(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void InitOnStart() {
		foreach(Weapon weapon in weapons) {
			// Keyed by each Weapon's name; a duplicate name throws from Dictionary.Add.
			m_weapons.Add(weapon.name, weapon);
		}
	}

	public void SetWeapon(string name) {
		if(name != string.Empty) {
			// Re-selecting the current name does nothing, and an unknown name throws
			// KeyNotFoundException.
			if(name != m_currWeaponName) {
			m_currWeaponPrefab = m_weapons[name];
			m_currWeaponName = name;
			if(m_currWeaponPrefab.type == Weapon.WeaponType.WT_SHOOT) {
				if(m_shotWeapon) {
					m_shotWeapon.Destroy();
					m_shotWeapon = null;
				}
				// The old shot instance is destroyed before a new one is built at the origin, so a
				// switch leaves one shot weapon.
				m_shotWeapon = m_currWeaponPrefab.InitWeapon(Vector3.zero, Vector3.zero, Vector3.zero, true);
			}
			else {
				if(m_shotWeapon) {
					m_shotWeapon.gameObject.SetActive(false);
				}
			}
			enabled = true;
			}
		} else {
			// An empty name disables the controller, and OnSlide checks enabled before spawning.
			enabled = false;
	
		}
	}

	public Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce = true) {
		// Clamps the position to the border margins and delegates to the current prefab's
		// InitWeapon.
		position =  Singleton<ScreenColliders>.Instance.CorrectPosition(position, marginBorderLeft, marginBorderRight,marginBorderTop);
		return m_currWeaponPrefab.InitWeapon(position, direction, increaseForce, isAddForce);
	}

	public Weapon InitWeapon(Vector3 position) {
		Vector3 slipperPos  = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		slipperPos.z = targetWeapon.position.z;
		
		Vector3 targetPosition = targetWeapon.position;
		// Aims from the converted screen point to the target. Upward force grows with distance: 2
		// units times 35–45 gives 70–90.
		Vector3 direction = (targetPosition - slipperPos).normalized;
		float distToSlipper = Vector3.Distance(slipperPos, targetWeapon.position);
		Vector3 increaseForce = new Vector3(0, 0, 0);
		increaseForce.y += distToSlipper * Random.Range(35f, 45f);
		if(direction.y >= 1 || direction.y <= -1) {
			if(direction.x <= 0) {
				direction.x = 0.02f;
			}
		}
		
		slipperPos = Singleton<ScreenColliders>.Instance.CorrectPosition(slipperPos, marginBorderLeft, marginBorderRight, marginBorderTop);
		return m_currWeaponPrefab.InitWeapon(slipperPos, direction, increaseForce, true);
	}

	
	public Weapon InitWeapon(Vector3 position, Vector3 beginPos) {
		Vector3 slipperPos  = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		slipperPos.z = targetWeapon.position.z;
		
		Vector3 beginSlipperPos  = Camera.main.ScreenToWorldPoint(new Vector3(beginPos.x, beginPos.y, Camera.main.transform.position.z - targetWeapon.position.z));
		beginSlipperPos.z = targetWeapon.position.z;

		// Direction follows the slide from beginPos to position. Force uses the distance from
		// position to the target, and the spawn point is the clamped beginPos.
		Vector3 direction = (slipperPos  - beginSlipperPos).normalized;
		float distToSlipper = Vector3.Distance(slipperPos , targetWeapon.position);
		Vector3 increaseForce = new Vector3(0, 0, 0);
		increaseForce.y += distToSlipper * Random.Range(35f, 45f);
		if(direction.y >= 1 || direction.y <= -1) {
			if(direction.x <= 0) {
				direction.x = 0.02f;
			}
		}
		
		beginSlipperPos = Singleton<ScreenColliders>.Instance.CorrectPosition(beginSlipperPos, marginBorderLeft, marginBorderRight, marginBorderTop);
		return m_currWeaponPrefab.InitWeapon(beginSlipperPos, direction, increaseForce, true);
	}

	public void UpdateWeaponShot(Vector3 screenPosition) {	
		if(m_currWeaponPrefab != null) {
			if(m_currWeaponPrefab.type == Weapon.WeaponType.WT_SHOOT) {
				Vector3 weaponPosition = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Camera.main.transform.position.z - targetWeapon.position.z));
				// Unlike ShotWeaponUpdate, this keeps the converted z and places the weapon
				// directly, using the shot-weapon margins.
				weaponPosition = Singleton<ScreenColliders>.Instance.CorrectPosition(weaponPosition, marginShotWeaponBorderLeft, marginShotWeaponBorderRight,marginShotWeaponBorderTop);
				m_shotWeapon.gameObject.transform.position = weaponPosition;
			}
		}
	}

	public string GetCurrentWeaponName() {
		// Throws if no weapon has been set, since the prefab stays null until SetWeapon.
		return m_currWeaponPrefab.name;
	}

	public Weapon GetCurrentWeapon() {
		return m_currWeaponPrefab;
	}

	public void ShotWeaponSetActive(bool active) {
		if(m_shotWeapon != null) {
			m_shotWeapon.gameObject.SetActive(active);
		}
	}

	public void ShotWeaponUpdate(Vector3 position, bool immediatelySet = false) {
		Vector3 weaponPosition = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z - targetWeapon.position.z));
		weaponPosition.z = targetWeapon.position.z;

		Vector3 slipperPos = targetWeapon.position;
		// The weapon faces a point 0.2 below the target.
		slipperPos.y  -= 0.2f;

		if(!m_shotWeapon.gameObject.active) {
			m_shotWeapon.gameObject.SetActive(true);
		}

		weaponPosition = Singleton<ScreenColliders>.Instance.CorrectPosition(weaponPosition, marginShotWeaponBorderLeft, marginShotWeaponBorderRight ,marginShotWeaponBorderTop);

		if(weaponPosition.y < 0.45f) {
			weaponPosition.y = 0.45f;
		}

		// While the character stands, a position within 1 unit sideways and less than 1 above the
		// target is lifted. For example, xDelt 0.5 and yDelt 0.2 add 0.5 × 0.8 × 1.05 = 0.42.
		if(Singleton<Character>.Instance.charState == Character.CharState.CS_STAND) {
			float yDelt = weaponPosition.y - targetWeapon.position.y;
			float yMargin = 1f;

			if(yDelt < yMargin) {
				float xDelt = Mathf.Abs(weaponPosition.x - targetWeapon.position.x);
				float xMargin = 1f;
				if(xDelt < xMargin) {
					weaponPosition.y += (xMargin - xDelt) * (yMargin - yDelt) * 1.05f;
				}
			}
		}

		Vector3 direction = (slipperPos - weaponPosition).normalized;
		if(immediatelySet) {
			m_shotWeapon.gameObject.transform.position = weaponPosition;
		}
		else {
			// Without immediatelySet, the weapon covers 5 × deltaTime of the remaining distance
			// each frame, which is 0.1 of it at 50 fps.
			m_shotWeapon.gameObject.transform.position = Vector3.Lerp(m_shotWeapon.gameObject.transform.position, weaponPosition, Time.deltaTime * 5);
		}
		
		m_shotWeapon.gameObject.transform.forward = direction;

		m_shotWeapon.Shotting();
	}
}
