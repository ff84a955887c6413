/*
 * Runs a step-by-step tutorial in which each entry of brifings is a panel shown while the player
 * performs one required action. Update polls touches for some steps, and the PressedShop,
 * PressedHeart, BuyedKnife, OnCharAttacked and OnPuchMiniGame callbacks handle the others, each
 * calling NextBriefing to move on. Init must be called after Awake has loaded the saved flags. It
 * either enables the full game at once, or locks the controls and starts at step 0, or at step 6
 * when only the first part was completed. EndBriefing unlocks everything, saves both flags and
 * destroys the panels.
 */
using UnityEngine;
 
public class BriefingController : Singleton<BriefingController> {

    /// <summary>
    /// Tutorial panels indexed by briefIndex; Init and NextBriefing show one at a time, and
    /// NextBriefing reaches index 6, so a run from step 0 needs at least seven entries.
    /// </summary>
    public GameObject[] brifings;
    
    private bool m_wasBriefing = false;
    
    public bool wasBriefing { get { return m_wasBriefing; } }
    
    private bool m_wasBriefingMinigame = false;
    
    public bool wasBriefingMinigame { get { return m_wasBriefingMinigame; } }
    
    /// <summary>
    /// Current step; -1 means no step is active, as set in Awake and EndBriefing, and every
    /// callback checks it so that input counts only during its own step.
    /// </summary>
    private int briefIndex = -1;
    
    private SliderController[] m_sliderControllers;
    
    /// <summary>
    /// Set by PressedShop only during step 1 and read by Update in that step to advance.
    /// </summary>
    private bool pressedShopButton;
    
    /// <summary>
    /// Time.time of the last NextBriefing; presses arriving within 0.1 s (shop) or 0.2 s (step 5
    /// tap) of a step change are ignored.
    /// </summary>
    private float timeBriefingChanged;
    
    /// <summary>
    /// Attacks counted during step 3; reset to zero in Init.
    /// </summary>
    private int charAttackCount;
    
    public GuiMiniGamePanelController guiMiniGamePanelController;
    
    /// <summary>
    /// Disabled while the store is shown in step 1 and enabled again in EndBriefing.
    /// </summary>
    public Collider[] storeColliderDisabled;
    
    public UIDraggablePanel stuckWeaponDraggablePanel;
    
    public UIImageButton shopButton;
    
    public UILabel attackCountLabel;
    
    public GuiWeaponButton buttonForBuyInBrief;

    public UILabel labelTimer;

    /// <summary>
    /// Step 6 is the mini-game step, the one Init resumes at when only the first part was
    /// completed.
    /// </summary>
    public bool isCurrentBriefingMiniGame {
        get {
            if(briefIndex == 6) {
                return true;
            }
            return false;
        }
    }
    
    void Awake() {
        
        pressedShopButton = false;
        
        briefIndex = -1;
        // Update does nothing until Init schedules BriefEnable.
        enabled = false;  
        
        // Flags are stored as ints; only the value 1 counts as done, and a missing key reads as 0.
        int wasBriefing = PlayerPrefs.GetInt("WasBriefing", 0);
        if(wasBriefing == 1) {
            m_wasBriefing = true;
        } else {
            m_wasBriefing = false;
        }
        
        wasBriefing = PlayerPrefs.GetInt("WasBriefingMiniGame", 0);
        if(wasBriefing == 1) {
            m_wasBriefingMinigame = true;
        } else {
            m_wasBriefingMinigame = false;
        }
    }
    
	void Start () {
	}
	
	void Update () {
        // Steps 0, 1 and 5 advance by polling here; steps 2, 3, 4 and 6 advance through callbacks
        // instead.
        switch (briefIndex) {
            case 0: {
                if(Input.touchCount > 0) {
	                NextBriefing();
                }
	        }
            break;
            case 1: {
                if(pressedShopButton) {
                    NextBriefing();
                    // NextBriefing runs first, so the step is already 2 when the store opens on
                    // the "StuckButton" tab; the listed colliders and the StoreController
                    // component are then disabled.
                    Singleton<StoreController>.Instance.ShowStore(string.Empty, "StuckButton");
                    foreach (Collider collider in storeColliderDisabled) {
                        collider.enabled = false;
                    }
                    Singleton<StoreController>.Instance.enabled = false;
                }
	        }
            break;
            case 2: {

	        }
            break;
            case 3: {

            }
            break;
            case 4: {
            }
            break;

            case 5: {
                // Example: the step changed at t=10.0, so a touch at 10.1 is ignored, while one at
                // 10.3 with tapCount above 0 advances to step 6.
                if(Time.time - timeBriefingChanged > 0.2f) {
	                if(Input.touchCount > 0) {
                        if(Input.touches[0].tapCount > 0) {
                            NextBriefing();
                        }
	                }
                }
            }
            break;
        }
	}
    
    public void Init() {
        // The scene's SliderControllers are cached so the same set can be disabled here and
        // re-enabled in EndBriefing.
        m_sliderControllers = FindObjectsOfType(typeof(SliderController)) as SliderController[];
        // Both parts done: the tutorial is skipped, game controls are enabled directly, the panels
        // are destroyed and this component stays disabled.
        if (m_wasBriefing && m_wasBriefingMinigame) {
            enabled = false;
            
            foreach (SliderController sliderController in m_sliderControllers) {
                sliderController.enabled = true;
            }
            
            Singleton<WeaponController>.Instance.enabled = true;
            Singleton<Character>.Instance.isUpdatePicked = true;
            Singleton<Character>.Instance.isSlapped = true;
            stuckWeaponDraggablePanel.enabled = true;
            Singleton<ChartboostController>.Instance.enabled = true;
            Singleton<MoceanController>.Instance.Invoke("Init", 0.2f);
            labelTimer.enabled = true;
            Singleton<InputController>.Instance.enabled = true;
            Singleton<InputController>.Instance.isWeaponControlEnabled = true;
            Singleton<InputController>.Instance.isRagdollControlEnabled = true;

            FreeBriefing();
        } else {
            // Only the first part done: resume at step 6 with the mini-game panel shown; otherwise
            // start at step 0.
            if(m_wasBriefing) {
                briefIndex = 6;
                guiMiniGamePanelController.SetDisableInBriefing(true);
                guiMiniGamePanelController.Show();
            } else {
                briefIndex = 0;
            }
            
            // Money bar, heart, picking, slapping, the weapon panel and weapon and ragdoll input
            // are locked; InputController itself stays enabled so its flags can be switched on per
            // step.
            Singleton<MoneyBar>.Instance.clickEnabled = false;
            Singleton<HeartButton>.Instance.clickEnabled = false;
            Singleton<Character>.Instance.isUpdatePicked = false;
            stuckWeaponDraggablePanel.enabled = false;
            Singleton<Character>.Instance.isSlapped = false;
            Singleton<InputController>.Instance.enabled = true;
            Singleton<InputController>.Instance.isWeaponControlEnabled = false;
            Singleton<InputController>.Instance.isRagdollControlEnabled = false;
            labelTimer.enabled = false;
            
            foreach (SliderController sliderController in m_sliderControllers) {
                sliderController.enabled = false;
            }
            
            brifings[briefIndex].SetActive(true);
            
            // Removed again in OnCharAttacked once the third attack is counted.
            Singleton<Character>.Instance.notifyCharacterAttacked += OnCharAttacked;
            charAttackCount = 0;

            guiMiniGamePanelController.SetDisableInBriefing(true);
            
            Singleton<StoreController>.Instance.weaponTabController.SelectTab("StuckButton");
            
            buttonForBuyInBrief.isBought = false;
            
            // Update starts 0.2 s later via BriefEnable, so touches within that interval do not
            // advance step 0.
            Invoke("BriefEnable", 0.2f);
        }
    }
    
    /// <summary>
    /// After this the brifings entries are destroyed objects, so NextBriefing and Init's SetActive
    /// calls must not run again.
    /// </summary>
    public void FreeBriefing() {
        foreach (GameObject brif in brifings) {
            Destroy(brif);
        }
    }
    
    
    /// <summary>
    /// Hides the current panel, increments the index and shows the next; this needs briefIndex to
    /// be a valid step with a following entry, because -1 or the last index goes out of range.
    /// </summary>
    public void NextBriefing() {
        timeBriefingChanged = Time.time;
        brifings[briefIndex].SetActive(false);
        briefIndex++;
        brifings[briefIndex].SetActive(true);
        
        switch (briefIndex) {
            case 2: {

            }
            break;
            case 3: {
                // Step 3 is the attack step: weapon input is enabled and the heart becomes
                // clickable.
                Singleton<InputController>.Instance.isWeaponControlEnabled = true;
                Singleton<HeartButton>.Instance.clickEnabled = true;
            }
            break;
            case 4: {
                // Step 4 switches weapon input off again; PressedHeart advances it.
                Singleton<InputController>.Instance.isWeaponControlEnabled = false;
            }
            break;
            // Reached after step 5; the same panel setup Init uses when resuming at step 6.
            case 6: {
                guiMiniGamePanelController.SetDisableInBriefing(true);
                guiMiniGamePanelController.Show();
            }
            break;
        }
    }
    
    public void PressedShop() {
        if(briefIndex == 1) {
            // Presses within 0.1 s of the step change are ignored.
            if(Time.time - timeBriefingChanged > 0.1f) {
                pressedShopButton = true;
            }
        }
    }
    
    public void PressedHeart() {
        if(briefIndex == 4) {
            NextBriefing();
        }
    }
    
    /// <summary>
    /// Counts only at step 2: advances to step 3 and closes the store.
    /// </summary>
    public void BuyedKnife() {
        if(briefIndex == 2) {
            NextBriefing();
            Singleton<StoreController>.Instance.HideStore(true);
        }
    }
    
    /// <summary>
    /// Counts only in step 3; on the third attack it deals 100 damage, disables WeaponController,
    /// unsubscribes and advances to step 4.
    /// </summary>
    public void OnCharAttacked() {
        if(briefIndex == 3) {
            charAttackCount++;

            if(charAttackCount == 3) {
                Singleton<Character>.Instance.Damage(100f);
                Singleton<WeaponController>.Instance.enabled = false;
                Singleton<Character>.Instance.notifyCharacterAttacked -= OnCharAttacked;
                NextBriefing();
            }

            // Runs after NextBriefing, so the third label update still happens even though the
            // step is now 4.
            switch (charAttackCount) {
                case 1: {
                    attackCountLabel.text = "ATTACK 1 / 3";
                }
                break;
                case 2: {
                    attackCountLabel.text = "ATTACK 2 / 3";
                }
                break;
                case 3: {
                    attackCountLabel.text = "ATTACK 3 / 3";
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Reverses the locks from Init, marks both parts done, starts Mocean init after 0.2 s, reports
    /// tutorial completion through FlurryController and destroys the panels.
    /// </summary>
    public void EndBriefing() {
       guiMiniGamePanelController.SetDisableInBriefing(false);
       briefIndex = -1;
       Singleton<MoneyBar>.Instance.clickEnabled = true;
       Singleton<HeartButton>.Instance.clickEnabled = true;
       Singleton<Character>.Instance.isUpdatePicked = true;
       Singleton<WeaponController>.Instance.enabled = true;
       stuckWeaponDraggablePanel.enabled = true;
       Singleton<Character>.Instance.isSlapped = true;
       Singleton<ChartboostController>.Instance.enabled = true;
       Singleton<InputController>.Instance.isWeaponControlEnabled = true;
       Singleton<InputController>.Instance.isRagdollControlEnabled = true;
       labelTimer.enabled = true;
       
       enabled = false;
       
       // Both flags are saved together, so the next Awake and Init skip the whole tutorial.
       PlayerPrefs.SetInt("WasBriefing", 1);
        PlayerPrefs.SetInt("WasBriefingMiniGame", 1);
       
       m_wasBriefing = true;

       m_wasBriefingMinigame = true;
       
       Singleton<MoceanController>.Instance.Invoke("Init", 0.2f);
       
       Singleton<FlurryController>.Instance.TutorialCompleted();
       
       foreach (SliderController sliderController in m_sliderControllers) {
               sliderController.enabled = true;
       }

        foreach (Collider collider in storeColliderDisabled) {
                collider.enabled = true;
        }
        
        foreach (SliderController sliderController in m_sliderControllers) {
               sliderController.enabled = true;
        }
       
       FreeBriefing();
    }
    
    /// <summary>
    /// Invoked by its name string from Init, so renaming it breaks that call.
    /// </summary>
    public void BriefEnable() {
        enabled = true;
    }
    
    public void CreateMocean() {
    }
    
    /// <summary>
    /// Acts only in step 6: releases and hides the mini-game panel, then ends the tutorial.
    /// </summary>
    public void OnPuchMiniGame() {
        if(briefIndex == 6) {
           guiMiniGamePanelController.SetDisableInBriefing(false);
           guiMiniGamePanelController.Hide();
           EndBriefing();
        }
    }
}
