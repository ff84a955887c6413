/*
 * Runs a ragdoll dodging mini-game on the shared Character singleton. OnToMiniGame saves and
 * replaces the head mass, material and gravity, builds pools of falling weapons, bucks and
 * particles, and starts a countdown. Update then counts down and drags the ragdoll's joint toward
 * the first touch. During play, four coroutines started by name spawn pooled items, add score and
 * shorten the weapon interval, while FixedUpdate raises the item speed. A weapon hit that takes
 * strength to zero opens the result window, which converts score to money. OnOutMiniGame restores
 * what was saved, and SetGameState is the single switch that starts and stops the coroutines.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class RagdollMiniGameController : MiniGameController
{
    /// <summary>
    /// Local phase of the mini-game, kept apart from GameController's own state. Update acts only
    /// in GS_START_COUNT and GS_PLAY.
    /// </summary>
    public enum GameState
    {
        GS_DISABLED = 0,
        GS_START_COUNT,
        GS_PLAY,
        GS_PAUSE,
        GS_CONVERT_SCORE_TO_MONEY
    };

    /// <summary>
    /// Best score so far. Awake loads it, ShowWindowResult raises it, and it is written to
    /// PlayerPrefs on quit or pause.
    /// </summary>
    public int Highscore
    {
        get { return m_highscore; }
    }

    public GuiPopupWindowMiniGame popupWindowMiniGame;
    public GuiPopupWindow popupWindowMessage;
    public UILabel scoreLabel;
    public UILabel highscoreLabel;
    public UILabel startCountLabel;
    /// <summary>
    /// Mass given to the character's head rigidbody while the mini-game runs. The previous mass is
    /// kept in m_defaultHeadMass and put back on exit.
    /// </summary>
    public float headMass;
    /// <summary>
    /// OnToMiniGame replaces this with the Character singleton's joint before the countdown uses
    /// it.
    /// </summary>
    public JointObject jointObject;
    public Material characterMiniGameMaterial;
    /// <summary>
    /// One prefab is picked at random for each pooled weapon, so the array must not be empty.
    /// </summary>
    public WeaponFall[] weapons;
    public WeaponFall buck;
    public UISlider heartSlider;
    public GameObject groundParticle;
    public GameObject buckParticle;
    public UILabel resultMoney;
    public UILabel resultScore;

    /// <summary>
    /// The tuning values below are defaults. LoadParameters overwrites any of them whose name
    /// appears in the settings XML. Speeds are copied into WeaponFall.speed, and intervals are
    /// seconds between spawns.
    /// </summary>
    public float startSpeed = 1.0f;
    public float maxSpeed = 2.0f;
    public float incrementSpeed = 0.1f;
    /// <summary>
    /// Seconds between speed steps in FixedUpdate. This value is not read from the settings XML.
    /// </summary>
    public float intervalIncrementSpeed = 0.1f;
    public float startIntervalCreateWeapons = 2.0f;
    public float decrementIntervalCreateWeapons = 0.1f;
    public float minIntervalCreateWeapons = 1.0f;
    public float startIntervalCreateBucks = 4.0f;
    public float incrementIntervalCreateBucks = 0.1f;
    public float maxIntervalCreateBucks = 0.2f;
    /// <summary>
    /// Score points per unit of money at the result. For example, 1000 points / 200 gives 5 money.
    /// </summary>
    public int convertScoreFactor = 200;
    public float weaponDamage = 10.0f;
    /// <summary>
    /// Money added for each buck that touches the character.
    /// </summary>
    public int moneyCount = 10;
    /// <summary>
    /// Activated on entering the mini-game and deactivated on leaving it.
    /// </summary>
    public GameObject[] guiShowObjects;
	
    /// <summary>
    /// Time.time of the last speed step, reset when play starts.
    /// </summary>
    private float m_timeIncreaseSpeed;
    private float m_itemSpeed;
    private float m_intervalCreateWeapons;
    private float m_intervalCreateBucks;
    /// <summary>
    /// True when the character started at zero strength and InitHeartBar lent it 5. OnOutMiniGame
    /// uses this to choose which restore state to enable.
    /// </summary>
    private bool m_isZeroStrengthBeforeGame;
    /// <summary>
    /// Set once the result window is shown. It blocks a second result and the exit window, and it
    /// steers which popup reopens after the store or a message closes.
    /// </summary>
    private bool m_isResult;
	private bool m_isStart;
    /// <summary>
    /// Money won this round: moneyCount per buck caught, plus the converted score added in
    /// ShowWindowResult.
    /// </summary>
    private int m_buckCount;
    private int m_score;
    private Material m_defaultMaterial;
    /// <summary>
    /// Object pools built in OnToMiniGame and destroyed in OnOutMiniGame. An inactive GameObject
    /// counts as free for the spawners.
    /// </summary>
    private List<WeaponFall> m_fallWeaponList = new List<WeaponFall>();
    private List<WeaponFall> m_fallBuckList = new List<WeaponFall>();
    private WeaponFall[] m_fallWeapons;
    private int m_highscore;
    private string m_highscoreSaveId;

    private float m_timeStartCount;
    /// <summary>
    /// Countdown step, starting at 5 and decremented once per second until play begins at 0.
    /// </summary>
    private int m_indexStartCount;
    private GameState m_gameState;

    /// <summary>
    /// Last touch position. It is kept while no finger is down, so the joint keeps pulling toward
    /// the same point.
    /// </summary>
    private Vector3 m_currentScreenPosition;

    private float m_defaultHeadMass;
    private float m_startStrength;
    private Vector3 m_sourceGravity;

    /// <summary>
    /// Spawn origin: the character's x and z with y just above the top screen edge.
    /// </summary>
    private Vector3 m_positionWeapon;

    /// <summary>
    /// Subscribes the popup callbacks once and loads the tuning values. It leaves the component
    /// disabled so Update and FixedUpdate stay idle until SetGameState enables it.
    /// </summary>
    private void Awake()
    {
        m_highscoreSaveId = "MiniGameRagdollHighscore";
        // Falls back to 0 when no highscore has been saved yet.
        m_highscore = PlayerPrefs.GetInt(m_highscoreSaveId, 0);

        enabled = false;
        m_gameState = GameState.GS_DISABLED;
        popupWindowMiniGame.OnCloseWindow += OnCloseWindowMiniGame;
        popupWindowMessage.OnCloseWindow += OnCloseWindowMessage;
        popupWindowMiniGame.OnShowWindow += OnShowWindow;
        popupWindowMessage.OnShowWindow += OnShowWindow;
        // This must run before any round, because GS_PLAY copies the loaded start speed and
        // intervals.
        LoadParameters();
        m_isResult = false;
    }

    private void Update()
    {
        switch (m_gameState)
        {

            // Trace from m_indexStartCount = 5 with "3" shown: 4 leaves "3" up a second longer,
            // then 3 shows "2", 2 shows "1", 1 shows "START!" and 0 starts play. The countdown
            // takes about five seconds.
            case GameState.GS_START_COUNT:
                {
                    if (Time.time - m_timeStartCount >= 1.0f)
                    {
                        --m_indexStartCount;
                        // Each step waits a full second from the frame that fired the previous
                        // one.
                        m_timeStartCount = Time.time;
                        if (m_indexStartCount == 3)
                        {
                            startCountLabel.text = "2";
                        }
                        else if (m_indexStartCount == 2)
                        {
                            startCountLabel.text = "1";
                        }
                        else if (m_indexStartCount == 1)
                        {
                            startCountLabel.text = "START!";
						}
						else if (m_indexStartCount == 0)
                        {
                            SetGameState(GameState.GS_PLAY);
                        }
                    }
                    break;
                }
            case GameState.GS_PLAY:
                {
                    // Dragging freezes while the global controller is paused, for example while a
                    // popup is open (see OnShowWindow).
                    if (Singleton<GameController>.Instance.State == GameController.GameState.GS_PLAY)
                    {
                        // Update character
                        if (!Singleton<InputController>.Instance.isFocus)
                        {
                            // Touches are ignored while InputController has focus, and the
                            // previous position is reused.
                            if (Input.touchCount > 0)
                            {
                                m_currentScreenPosition = Input.touches[0].position;
                            }
                        }
                        UpdateCharacter(m_currentScreenPosition);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Raises m_itemSpeed from startSpeed toward maxSpeed by incrementSpeed, once more than
    /// intervalIncrementSpeed has passed. With the defaults 1.0, 2.0 and 0.1, ten steps reach the
    /// cap. Only items spawned later pick up the new speed.
    /// </summary>
    void FixedUpdate()
    {
        if (m_itemSpeed < maxSpeed)
        {
            if (Time.time - m_timeIncreaseSpeed > intervalIncrementSpeed)
            {
                m_timeIncreaseSpeed = Time.time;
                m_itemSpeed += incrementSpeed;
                if (m_itemSpeed > maxSpeed)
                {
                    m_itemSpeed = maxSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Endless loop, ended only by StopCoroutine with this name, which works because it was started
    /// by name. Each tick reactivates a random free pooled weapon, or skips the tick when all are
    /// falling. The interval is read again before each wait, so changes apply from the next tick.
    /// </summary>
    public IEnumerator CreateWeaponsCorontine()
    {
        while (true)
        {
            WeaponFall fall = GetNotActiveWeapon();
            if(fall != null)
            {
                fall.Init();
                // Speed is fixed at spawn. Items already falling keep their old speed.
                fall.speed = m_itemSpeed;
                Vector3 position  = m_positionWeapon;
                // The random x range extends 0.05 beyond each screen edge, and y sits 0.2 above
                // the spawn origin.
                float min_x = Singleton<ScreenColliders>.Instance.MinPositionX()-0.05f;
                float max_x = Singleton<ScreenColliders>.Instance.MaxPositionX()+0.05f;
                float positionX = UnityEngine.Random.Range(min_x, max_x);
                position.x = positionX;
                position.y += 0.2f;
                fall.gameObject.transform.position = position;
            }
            yield return new WaitForSeconds(m_intervalCreateWeapons);
        }
    }

    /// <summary>
    /// Same spawning loop as the weapons, but drawing from the buck pool and waiting
    /// m_intervalCreateBucks.
    /// </summary>
    public IEnumerator CreateBucksCorontine()
    {
        while (true)
        {
            WeaponFall fall = GetNotActiveBuck();
            if(fall != null)
            {
                fall.Init();
                fall.speed = m_itemSpeed;
                Vector3 position = m_positionWeapon;
                float min_x = Singleton<ScreenColliders>.Instance.MinPositionX()-0.05f;
                float max_x = Singleton<ScreenColliders>.Instance.MaxPositionX()+0.05f;
                float positionX = UnityEngine.Random.Range(min_x, max_x);
                position.x = positionX;
                position.y += 0.2f;
                fall.gameObject.transform.position = position;
            }
            yield return new WaitForSeconds(m_intervalCreateBucks);
        }
    }

    /// <summary>
    /// Adds one point per resume. A WaitForSeconds shorter than a frame still resumes at most once
    /// per frame, so at 60 fps this gives about 60 points per second.
    /// </summary>
    public IEnumerator AccrualScoreCorontine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            int score = m_score + 1;
            SetScore(score);
        }
    }

    /// <summary>
    /// Once a second, shortens the weapon interval by decrementIntervalCreateWeapons down to
    /// minIntervalCreateWeapons. With the defaults 2.0, 0.1 and 1.0, it bottoms out after ten
    /// seconds. The buck interval grows by incrementIntervalCreateBucks and is capped at
    /// maxIntervalCreateBucks.
    /// </summary>
    public IEnumerator IncrementIntervalItemCorontine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            float interval = m_intervalCreateWeapons - decrementIntervalCreateWeapons;
            if (interval < minIntervalCreateWeapons) interval = minIntervalCreateWeapons;
            m_intervalCreateWeapons = interval;
            interval = m_intervalCreateBucks + incrementIntervalCreateBucks;
            if (interval > maxIntervalCreateBucks) interval = maxIntervalCreateBucks;
            m_intervalCreateBucks = interval;
        }
    }

    /// <summary>
    /// Counts the result labels up: 50 score and 5 money per step, each clamped to its final value,
    /// and stops when both are clamped. With m_score 120 and m_buckCount 12: 50/5, 100/10, then
    /// 120/12 and the loop ends. A value that equals a step exactly ends one step later, because
    /// only a step that exceeds it clamps.
    /// </summary>
    public IEnumerator AccrualResultCorontine()
    {
        int local_score = 0;
        int local_money = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            bool isScoreEnd = false;
            bool isMoneyEnd = false;
            local_score += 50;
            if(local_score > m_score)
            {
                local_score = m_score;
                isScoreEnd = true;
            }
            resultScore.text = local_score.ToString();
            local_money += 5;
            if(local_money > m_buckCount)
            {
                isMoneyEnd = true;
                local_money = m_buckCount;
            }
            resultMoney.text = local_money.ToString();
            if(isScoreEnd && isMoneyEnd)
            {
                yield break;
            }
        }
    }

    public void SetScore(int score)
    {
        m_score = score;
        scoreLabel.text = m_score.ToString();
    }

    /// <summary>
    /// Calls Destroy on every pooled item and empties both lists, so the next OnToMiniGame builds
    /// fresh pools.
    /// </summary>
    private void FreeAllFallObjects()
    {
        m_fallWeaponList.ForEach(o =>
        {
            o.Destroy();
        });
        m_fallWeaponList.Clear();

        m_fallBuckList.ForEach(o =>
        {
            o.Destroy();
        });
        m_fallBuckList.Clear();

    }

    /// <summary>
    /// Hides the items but keeps the pools, so a restart reuses them.
    /// </summary>
    private void HideAllFallObjects()
    {
        m_fallWeaponList.ForEach(o =>
        {
            o.Hide();
        });
        m_fallBuckList.ForEach(o =>
        {
            o.Hide();
        });
    }

    private void UpdateCharacter(Vector3 screenPosition)
    {
        jointObject.Drag(screenPosition);
    }

    /// <summary>
    /// Persists the highscore, since the code saves it nowhere else.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerPrefs.SetInt(m_highscoreSaveId, m_highscore);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            PlayerPrefs.SetInt(m_highscoreSaveId, m_highscore);
        }
    }

    private void ShowWindowStart()
    {
        if (Singleton<BriefingController>.Instance.wasBriefing || Singleton<BriefingController>.Instance.isCurrentBriefingMiniGame)
        {
            popupWindowMiniGame.ShowWindowStart(GameController.GameType.GT_RAGDOLL);
            highscoreLabel.text = Highscore.ToString();
        }
    }

    /// <summary>
    /// Weapon hits damage the touched bone. Buck hits play a collect effect 0.2 closer on z and add
    /// moneyCount to this round's money.
    /// </summary>
    private void OnHitCharacter(WeaponFall weaponFall, CharacterBone bone)
    {
        if (weaponFall.isBuck == false)
        {
            CharacterDamage(weaponDamage, bone);
        }
        else
        {
            Vector3 position = weaponFall.transform.position;
            position.z += 0.2f;
            PlayBuckCollected(position);
            m_buckCount += moneyCount;
        }
    }

    /// <summary>
    /// Plays a pooled ground-hit effect at the item, offset 0.2 on z like the buck effect.
    /// </summary>
    private void OnHitGround(WeaponFall weaponFall)
    {
        Vector3 position = weaponFall.transform.position;
        position.z += 0.2f;
        PlayItemHitGround(position);
    }

    /// <summary>
    /// Fixed-size effect pools filled by CreateItemParticles. When every effect in a pool is
    /// active, a new hit plays no effect.
    /// </summary>
    private ParticleSystem[] m_hitParticle = new ParticleSystem[4];
    private ParticleSystem[] m_hitGroundParticle = new ParticleSystem[10];

    /// <summary>
    /// A character at zero strength gets 5 strength so a round can start, and
    /// m_isZeroStrengthBeforeGame records the loan. The heart bar is then set from the resulting
    /// strength.
    /// </summary>
    public void InitHeartBar()
    {
        if (Singleton<Character>.Instance.IsZeroStrength)
        {
            // Take 5 strength
            Singleton<Character>.Instance.ResetEvents();
            Singleton<Character>.Instance.currStrength = 5.0f;
            m_isZeroStrengthBeforeGame = true;
        }
        else
        {
            m_isZeroStrengthBeforeGame = false;
        }

        m_startStrength = Singleton<Character>.Instance.currStrength;
        SetHeartBar(Singleton<Character>.Instance.currStrength);
    }

    /// <summary>
    /// Hits are ignored once strength is zero. The hit that reaches zero opens the result once, and
    /// m_isResult stops later hits from opening it again.
    /// </summary>
    public void CharacterDamage(float damage, CharacterBone bone)
    {
        if (Singleton<Character>.Instance.IsZeroStrength == false)
        {

            Singleton<Character>.Instance.DamageWithoutEvents(damage, bone.transform.position, bone);
            SetHeartBar(Singleton<Character>.Instance.currStrength);

            if (Singleton<Character>.Instance.IsZeroStrength && !m_isResult)
            {
                ShowWindowResult();
            }
        }
    }

    /// <summary>
    /// Maps strength to the slider's 0–1 range by multiplying by 0.01. For example, 5 strength
    /// gives 0.05 and 100 fills the bar.
    /// </summary>
    public void SetHeartBar(float value)
    {
        float health = value * 0.01f;
        heartSlider.sliderValue = health;
    }

    /// <summary>
    /// Instantiates the effect pools each time the mini-game is entered. FreeItemParticles destroys
    /// them on exit, and each effect is reused by toggling its GameObject.
    /// </summary>
    public void CreateItemParticles()
    {
        for (int i = 0; i < m_hitGroundParticle.Length; i++)
        {
            GameObject particleObject = (GameObject)GameObject.Instantiate(groundParticle);
            ParticleSystem system = particleObject.GetComponent<ParticleSystem>();
            m_hitGroundParticle[i] = system;
        }

        for (int i = 0; i < m_hitParticle.Length; i++)
        {
            GameObject particleObject = (GameObject)GameObject.Instantiate(buckParticle);
            ParticleSystem system = particleObject.GetComponent<ParticleSystem>();
            m_hitParticle[i] = system;
        }
    }

    public void FreeItemParticles()
    {
        for (int i = 0; i < m_hitGroundParticle.Length; i++)
        {
            Destroy(m_hitGroundParticle[i].gameObject);
        }

        for (int i = 0; i < m_hitParticle.Length; i++)
        {
            Destroy(m_hitParticle[i].gameObject);
        }
    }

    /// <summary>
    /// Uses the first inactive effect. SetActiveRecursively wakes child objects too, and each
    /// child's particle system is started explicitly, then the loop stops so only one effect plays
    /// per hit.
    /// </summary>
    public void PlayBuckCollected(Vector3 position)
    {
        for (int i = 0; i < m_hitParticle.Length; i++)
        {
            if (m_hitParticle[i].gameObject.activeSelf == false)
            {
                m_hitParticle[i].transform.position = position;
                m_hitParticle[i].gameObject.SetActive(true);
                m_hitParticle[i].gameObject.SetActiveRecursively(true);
                m_hitParticle[i].Play();
                for (int j = 0; j < m_hitParticle[i].transform.childCount; ++j)
                {
                    ParticleSystem childrenSystem = m_hitParticle[i].transform.GetChild(j).particleSystem;
                    if (childrenSystem != null)
                    {
                        childrenSystem.Play();
                    }
                }
                break;
            }
        }
    }

    public void PlayItemHitGround(Vector3 position)
    {
        for (int i = 0; i < m_hitGroundParticle.Length; i++)
        {
            if (m_hitGroundParticle[i].gameObject.activeSelf == false)
            {
                m_hitGroundParticle[i].transform.position = position;
                m_hitGroundParticle[i].gameObject.SetActive(true);
                m_hitGroundParticle[i].Play();
                break;
            }
        }
    }
	
    /// <summary>
    /// Order matters here. The head mass, material and gravity are saved before being overwritten
    /// so OnOutMiniGame can restore them. jointObject is taken from the character before
    /// GS_START_COUNT attaches it to the head, and pools and effects exist before any spawner or
    /// hit callback runs.
    /// </summary>
    public override void OnToMiniGame()
    {
        m_defaultHeadMass = Singleton<Character> .Instance.GetBodyHead().mass;
        Singleton<Character> .Instance.GetBodyHead().mass = headMass;
        Singleton<Character>.Instance.enabled = false;
        Singleton<Character>.Instance.CharacterAnimation.Stop();
        Singleton<Character>.Instance.SetState(Character.CharState.CS_RAGDOLL_FREE);
        Singleton<Character>.Instance.BodiesSetParametres(2.5f, 2.5f);
        Singleton<Character>.Instance.GetBodyHead().angularDrag = 2.5f;
        Singleton<Character>.Instance.DestroyStuckWeapons();

        // The current material is saved so OnOutMiniGame can put it back. It is only replaced when
        // a mini-game material is assigned.
        m_defaultMaterial = Singleton<Character>.Instance.model.renderer.material;
        if (characterMiniGameMaterial != null)
        {
            Singleton<Character>.Instance.model.renderer.material = characterMiniGameMaterial;
        }

        InitHeartBar();

        m_positionWeapon = Singleton<Character>.Instance.transform.position;
        // Spawns start 0.1 above the top screen edge, and the spawners add another 0.2.
        m_positionWeapon.y = Singleton<ScreenColliders>.Instance.MaxPositionY() + 0.1f;

        foreach (GameObject obj in guiShowObjects)
        {
            obj.SetActive(true);
        }

        m_buckCount = 0;
        m_score = 0;

        m_sourceGravity= Physics.gravity;
        // Replaces world gravity with a weaker downward pull for the mini-game. The saved value is
        // restored on exit.
        Physics.gravity = new Vector3(0,-5,0);
        jointObject = Singleton<Character>.Instance.jointObject;
        // Set to 70 here and back to 100 in OnOutMiniGame.
        jointObject.time = 70;

        m_isStart = true;

        // State
        SetGameState(GameState.GS_START_COUNT);


        // These handlers are removed in OnOutMiniGame. Each entry must be paired with an exit, or
        // the handlers would be added twice.
        Singleton<StoreController>.Instance.OnShowStore += OnShowStore;
        Singleton<StoreController>.Instance.OnCloseStore += OnCloseStore;
        Singleton<StoreController>.Instance.OnBoughtHeart += OnBoughtHeart;
        Singleton<StoreController>.Instance.SetEnableTopButtons(false);

        // The heart button is visible but disabled and not clickable during the mini-game.
        Singleton<HeartButton>.Instance.Show();
        Singleton<HeartButton>.Instance.collider.enabled = true;
        Singleton<HeartButton>.Instance.SetEnabled(false);
        Singleton<HeartButton>.Instance.clickEnabled = false;

        // Fall Items Initialize
        for (int i = 0; i < 28; ++i)
        {
            int rnd = UnityEngine.Random.Range(0, weapons.Length);
            GameObject sourceObject = weapons[rnd].gameObject;
            GameObject gameObject = (GameObject)GameObject.Instantiate(sourceObject);
            WeaponFall weaponFall = gameObject.GetComponent<WeaponFall>();
            weaponFall.OnHitGround += OnHitGround;
            weaponFall.OnHitCharacter += OnHitCharacter;
            weaponFall.Hide();
            m_fallWeaponList.Add(weaponFall);

        }
        for (int i = 0; i < 12; ++i)
        {
            GameObject gameObject = (GameObject)GameObject.Instantiate(buck.gameObject);
            WeaponFall weaponFall = gameObject.GetComponent<WeaponFall>();
            weaponFall.Hide();
            weaponFall.OnHitGround += OnHitGround;
            weaponFall.OnHitCharacter += OnHitCharacter;
            m_fallBuckList.Add(weaponFall);
        }

        // Ground particle

        CreateItemParticles();

        if(GuiEventer.OnToMiniGame != null)
        {
            GuiEventer.OnToMiniGame();
        }
    }

    /// <summary>
    /// Undoes OnToMiniGame: it restores the head mass, joint, body parameters, material, gravity
    /// and heart button, and removes the store handlers. SetGameState(GS_DISABLED) stops the
    /// coroutines and hides the items before FreeAllFallObjects destroys them.
    /// </summary>
    public override void OnOutMiniGame()
    {
        Singleton<Character>.Instance.enabled = true;
        Singleton<Character>.Instance.CharacterAnimation.InitTime(0);
        Singleton<Character>.Instance.GetBodyHead().mass = m_defaultHeadMass;
        // Detaches the drag joint from the head so the character is no longer pulled.
        jointObject.jointDrag.connectedBody = null;
        jointObject.time = 100;
        Singleton<Character>.Instance.BodiesSetDefaultParametres();

        Singleton<Character>.Instance.model.renderer.material = m_defaultMaterial;
        Singleton<Character>.Instance.BodiesVelocityZeroing();

        foreach (GameObject obj in guiShowObjects)
        {
            obj.SetActive(false);
        }

        // State
        Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
        SetGameState(GameState.GS_DISABLED);

        // A character that was lent strength gets EnableRestablishState(true). One that merely
        // ended at zero strength gets EnableRestablishState(false).
        if (m_isZeroStrengthBeforeGame)
        {
            Singleton<Character>.Instance.EnableRestablishState(true);
            m_isZeroStrengthBeforeGame = false;
        }
        else if (Singleton<Character> .Instance.IsZeroStrength)
        {
            Singleton<Character>.Instance.EnableRestablishState(false);
        }

        Singleton<StoreController>.Instance.OnShowStore -= OnShowStore;
        Singleton<StoreController>.Instance.OnCloseStore -= OnCloseStore;
        Singleton<StoreController>.Instance.OnBoughtHeart -= OnBoughtHeart;
        Singleton<StoreController>.Instance.SetEnableTopButtons(true);

        Physics.gravity = m_sourceGravity;
        Singleton<HeartButton>.Instance.SetEnabled(true);
        Singleton<HeartButton>.Instance.clickEnabled = true;
        FreeAllFallObjects();

        FreeItemParticles();

        if(GuiEventer.OnOutMiniGame != null)
        {
            GuiEventer.OnOutMiniGame();
        }
    }



    /// <summary>
    /// Applies the side effects of the new state, then records it. States without a case here, such
    /// as GS_PAUSE, are only recorded.
    /// </summary>
    public void SetGameState(GameState gameState)
    {
        switch (gameState)
        {


            // Starts a round. Score, speed and both intervals go back to their start values, the
            // four game coroutines start, and the round's money and result flag are cleared.
            case GameState.GS_PLAY:
                {
                    m_timeStartCount = Time.time;
                    startCountLabel.gameObject.SetActive(false);

                    enabled = true;
                    SetScore(0);
                    m_timeIncreaseSpeed = Time.time;
                    m_itemSpeed = startSpeed;
                    m_intervalCreateBucks = startIntervalCreateBucks;
                    m_intervalCreateWeapons = startIntervalCreateWeapons;
					m_isStart = false;
                    StartGameCorontine();
                    m_buckCount = 0;
                    m_isResult = false;
                    break;
                }
            // Also the restart path from the result window (OnPushRestart), so the result count-up
            // is stopped first. The joint is attached to the head at the mini-game target, and the
            // initial screen position is that target's projection, so the ragdoll is not pulled
            // elsewhere before the first touch.
            case GameState.GS_START_COUNT:
                {
                    StopCoroutine("AccrualResultCorontine");
                    startCountLabel.gameObject.SetActive(true);
                    enabled = true;
                    startCountLabel.text = "3";
                    m_indexStartCount = 5;
                    m_buckCount = 0;

					Rigidbody head = Singleton<Character>.Instance.GetBodyHead();
					Vector3 positionHead = Singleton<Character>.Instance.miniGameTarget.transform.position;
					m_currentScreenPosition = Camera.main.WorldToScreenPoint(positionHead);

					jointObject.transform.position = positionHead;
					jointObject.jointDrag.connectedBody = head;

                    m_isResult = false;
                    SetScore(0);
                    break;
                }
            // Stops every coroutine and hides, but keeps, the pooled items.
            case GameState.GS_DISABLED:
                {
                    startCountLabel.gameObject.SetActive(false);
                    enabled = false;
                    StopGameCorontine();
                    StopCoroutine("AccrualResultCorontine");
                    HideAllFallObjects();
                    m_isResult = false;
                    break;
                }
        }

        m_gameState = gameState;
    }

    /// <summary>
    /// Names must match the method names exactly, because StopGameCorontine stops them by these
    /// strings.
    /// </summary>
    public void StartGameCorontine()
    {
        StartCoroutine("CreateWeaponsCorontine");
        StartCoroutine("CreateBucksCorontine");
        StartCoroutine("AccrualScoreCorontine");
        StartCoroutine("IncrementIntervalItemCorontine");
    }

    public void StopGameCorontine()
    {
        StopCoroutine("CreateWeaponsCorontine");
        StopCoroutine("CreateBucksCorontine");
        StopCoroutine("AccrualScoreCorontine");
        StopCoroutine("IncrementIntervalItemCorontine");
    }

    /// <summary>
    /// Opens the exit window only when no round result is showing and no mini-game popup is already
    /// open.
    /// </summary>
    public void ShowWindowExit()
    {
        if (m_isResult == false && popupWindowMiniGame.IsShowed == false)
        {
            Singleton<StoreController>.Instance.HideStore(true);
            popupWindowMiniGame.ShowWindow("ragdoll_exit");
        }
    }

    /// <summary>
    /// Draws random slots until it finds an inactive weapon. The Exists check ensures one exists,
    /// so the search ends. Expected tries are pool size divided by free slots: 28 slots with 1 free
    /// take about 28 draws, each a recursive call. It returns null when every weapon is falling.
    /// </summary>
    public WeaponFall GetNotActiveWeapon()
    {
        if (!m_fallWeaponList.Exists(o => o.gameObject.activeSelf == false))
        {
            return null;
        }
        int rnd = UnityEngine.Random.Range(0, m_fallWeaponList.Count);
        if (m_fallWeaponList[rnd].gameObject.activeSelf == false)
        {
            return m_fallWeaponList[rnd];
        }
        else
        {
            return GetNotActiveWeapon();
        }
    }

    /// <summary>
    /// Same random search as GetNotActiveWeapon, over the buck pool.
    /// </summary>
    public WeaponFall GetNotActiveBuck()
    {
        if (!m_fallBuckList.Exists(o => o.gameObject.activeSelf == false))
        {
            return null;
        }
        int rnd = UnityEngine.Random.Range(0, m_fallBuckList.Count);
        if (m_fallBuckList[rnd].gameObject.activeSelf == false)
        {
            return m_fallBuckList[rnd];
        }
        else
        {
            return GetNotActiveBuck();
        }
    }

    /// <summary>
    /// Ends a round. Spawning stops, the result window opens with escape and close locked, the
    /// highscore updates and items hide. The score is then converted and added to the round's
    /// money, for example 1000 / 200 = 5 added to the buck total. The total is credited to the
    /// MoneyBar at once, and the labels then count up to the same numbers.
    /// </summary>
    public void ShowWindowResult()
    {
        StopGameCorontine();
        popupWindowMiniGame.ShowWindow("ragdoll_result");
        popupWindowMiniGame.isEscapeKeyResponds = false;
        popupWindowMiniGame.closeButton.SetActive(false);
        resultMoney.text = "0";
        resultScore.text = "0";

        if (m_score > m_highscore)
        {
            m_highscore = m_score;
        }
        popupWindowMiniGame.closeButton.SetActive(false);
        HideAllFallObjects();

        int convertScore = 0;
        if (m_score > 0)
        {
            convertScore = m_score / convertScoreFactor;
        }
        m_buckCount += convertScore;
        Singleton<MoneyBar>.Instance.AddMoney(m_buckCount, false);
        Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
        StartCoroutine("AccrualResultCorontine");
        m_isResult = true;

        // Clears the joint's connected body so the ragdoll is no longer dragged under the result
        // window.
        jointObject.ConnectedBody = null;
    }

    /// <summary>
    /// After a heart is bought, closes the store and any message, then reopens the locked result
    /// window.
    /// </summary>
    private void OnBoughtHeart()
    {
        Singleton<StoreController>.Instance.HideStore(true);
        if (popupWindowMessage.IsShowed == true)
        {
            popupWindowMessage.HideWindow(true);
        }
        popupWindowMiniGame.ShowWindow("ragdoll_result");
        popupWindowMiniGame.isEscapeKeyResponds = false;
        popupWindowMiniGame.closeButton.SetActive(false);
    }

    /// <summary>
    /// Only acts during a round when no mini-game popup is open. With a result up and the store
    /// hidden, it reopens the result window, otherwise it resumes global play.
    /// </summary>
    private void OnCloseWindowMessage()
    {
        if (enabled == true && popupWindowMiniGame.IsShowed == false)
        {
            // In result but not do not showed mini game
            if (m_isResult == true && Singleton<StoreController>.Instance.IsHideStore == true)
            {
                popupWindowMiniGame.ShowWindow("ragdoll_result");
                popupWindowMiniGame.isEscapeKeyResponds = false;
                popupWindowMiniGame.closeButton.SetActive(false);
            }
            else
            {
                Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
            }
        }
    }

    /// <summary>
    /// Closing the need-hearts window leads back to the result window, and closing any other
    /// mini-game window resumes global play. Nothing happens while a message is still shown.
    /// </summary>
    private void OnCloseWindowMiniGame()
    {
        if (enabled == true && popupWindowMessage.IsShowed == false)
        {
            // In result but not do not showed warning message
            if (popupWindowMiniGame.currentWindowName == "ragdoll_needhearts")
            {
                popupWindowMiniGame.ShowWindow("ragdoll_result");
                popupWindowMiniGame.isEscapeKeyResponds = false;
                popupWindowMiniGame.closeButton.SetActive(false);
            }
            else
            {
                Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
            }
        }
    }

    /// <summary>
    /// Pauses global play whenever either popup opens during this mini-game, which stops dragging
    /// in Update.
    /// </summary>
    private void OnShowWindow()
    {
        if (Singleton<GameController>.Instance.Type == GameController.GameType.GT_RAGDOLL)
        {
            Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PAUSE);
        }
    }

    /// <summary>
    /// Spending one heart refills strength to its maximum, clears decals and restarts the
    /// countdown. Without hearts, the need-hearts window opens instead.
    /// </summary>
    private void OnPushRestart()
    {
        if (Singleton<HeartButton>.Instance.HeartCount > 0)
        {
            Singleton<HeartButton>.Instance.RemoveHearts(1);
            Singleton<Character>.Instance.currStrength = Singleton<Character>.Instance.strength;
            Singleton<DecalSystem>.Instance.HideAllDecals();
            SetHeartBar(Singleton<Character>.Instance.currStrength);
            popupWindowMiniGame.CloseWindow();
            SetGameState(GameState.GS_START_COUNT);
        }
        else
        {
            popupWindowMiniGame.CloseWindow();
            popupWindowMiniGame.ShowWindow("ragdoll_needhearts");
            popupWindowMiniGame.isUseDelay = false;
        }
    }

    /// <summary>
    /// Pauses only during a round. After the result, the global state is already left in play.
    /// </summary>
    private void OnShowStore()
    {
        if (m_isResult == false)
        {
            Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PAUSE);
        }
    }

    /// <summary>
    /// Resumes play once no popup is open, and reopens the locked result window if the round has
    /// ended.
    /// </summary>
    private void OnCloseStore()
    {
        if (popupWindowMiniGame.IsShowed == false && popupWindowMessage.IsShowed == false)
        {
            Singleton<GameController>.Instance.SetState(GameController.GameState.GS_PLAY);
            if (m_isResult)
            {
                popupWindowMiniGame.ShowWindow("ragdoll_result");
                popupWindowMiniGame.isEscapeKeyResponds = false;
                popupWindowMiniGame.closeButton.SetActive(false);
            }
        }
    }

    private void OnPushHeartButton()
    {
        SetHeartBar(Singleton<Character>.Instance.currStrength);
    }

    /// <summary>
    /// Closes without events so OnCloseWindowMiniGame does not reopen the result before the hearts
    /// store is shown.
    /// </summary>
    private void OnNeedHeartsPushOk()
    {
        popupWindowMiniGame.CloseWindowWithoutEvents();
        Singleton<StoreController>.Instance.ShowStore("HeartsButton", string.Empty);
    }

    /// <summary>
    /// Reads the settings asset from Resources. It matches each element's name attribute against
    /// the fields below and parses its value attribute. Elements without a name, or with an unknown
    /// name, are skipped. A missing value attribute converts to 0.
    /// </summary>
    public void LoadParameters()
    {
        TextAsset text = Resources.Load("ragdoll_mini_game_settings") as TextAsset;
        XmlTextReader reader = new XmlTextReader(new StringReader(text.text));
        if (reader != null)
        {
            // With no resolver, the reader loads no external entities or DTDs.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                // Элемент?
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.GetAttribute("name"))
                    {
                        case "startSpeed":
                            startSpeed = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "maxSpeed":
                            maxSpeed = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "incrementSpeed":
                            incrementSpeed = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "startIntervalCreateWeapons":
                            startIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "decrementIntervalCreateWeapons":
                            decrementIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "minIntervalCreateWeapons":
                            minIntervalCreateWeapons = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "startIntervalCreateBucks":
                            startIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "incrementIntervalCreateBucks":
                            incrementIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "maxIntervalCreateBucks":
                            maxIntervalCreateBucks = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "convertScoreFactor":
                            convertScoreFactor = Convert.ToInt32(reader.GetAttribute("value"));
                            break;
                        case "weaponDamage":
                            weaponDamage = Convert.ToSingle(reader.GetAttribute("value"));
                            break;
                        case "moneyCount":
                            moneyCount = Convert.ToInt32(reader.GetAttribute("value"));
                            break;
                    }
                }
            }
            reader.Close();
        }
        reader = null;
    }
}
