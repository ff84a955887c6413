using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns touches into ragdoll drags, slaps and weapon throws or shots, and handles the Escape key.
/// </summary>
public class InputController : Singleton<InputController>
{
    public GuiPopupWindow guiPopupWindow;
    public GuiPopupWindowMiniGame guiPopupWindowMiniGame;

    // ƒанный флаг означает, что нужно отключить управление от косание, тычка, перетаскивани€ ногой,
    // чтобы не было одновременного использовани€ нескольких механик.
    public bool isRagdollControlEnabled = true;
    public bool isWeaponControlEnabled = true;

    // текущий фокус экрана, блокирует управление, когда активно мышью или  тачем кликнули на GUI
    // и не показывает его, когда кликнули вне GUI элементов
    private bool m_isFocus;
    private bool m_isFocusUpdate;           // значение, свидетельствующее, что за апдейт фокус уже определили

    /// <summary>
    /// Raycasts at most once per frame; LateUpdate clears the cache so the next frame raycasts
    /// again.
    /// </summary>
    public bool isFocus
    {
        get
        {
            if (!m_isFocusUpdate)
            {
                m_isFocus = IsFocus();
                m_isFocusUpdate = true;
            }

            return m_isFocus;
        }

        // A value set here is kept only until the next LateUpdate clears the cache.
        set
        {
            m_isFocus = value;
            m_isFocusUpdate = true;
        }
    }

    private Character m_character;

    private WeaponController m_weaponController;

    // эта переменна€ отвечает за проверку, что была правильно выполнена установка оружи€,
    // чтобы не отобразить оружие, которое может быть неправильно установлено
    private bool m_isShotWeaponInit;

    public struct TouchInfo
    {
        public int index;                // индекс тача в игровом массиве
        public Vector3 beganPos;          // позици€ начала действи€
        public float beganTime;            // врем€ начала действи€
        public bool isSlide;             // драг был (например вы хотели нажать, но задержали палец, и получаетс€, что драг был)
        public int fingerId;
        public bool isRagdoll;           // спавн начат по рэгдолу
        public bool isShotWeapon;          // это начато нажатие на оружие стрельбы

        public float time;               // текущее врем€
        public Vector3 pos;               // текуща€ позици€
    }

    /// <summary>
    /// Only slot 0 is written or read in this class; slots 1–24 keep their defaults.
    /// </summary>
    TouchInfo[] m_touches = new TouchInfo[25];

    int m_slapTouchIndex;                           // хранит индекс тача, которым наносилс€ удар для ¬заимодействи€ »нструментов 

    int m_weaponTouchIndex;                         // хранит индекс тача, который нанесли в районе инструментов

    int m_ragdollDragTouchIndex;                    // хранитс€ индекс тача, если тянем за рэгдол

    List<int> m_ragdollDragTouches = new List<int>();   // список рэгдолов, которые тащит

    List<int> m_shotWeaponTouches = new List<int>();        // айдишники тачей, загрузивших оружие, стрел€ющее раз в какой-то промежуток времени
    Vector3 m_weaponTouchBeganPos;                  // позици€ тача, при должной дистанции полета которой выстреливает оружие
    float m_weaponTouchBeganTime;                   // врем€ нажати€ дл€ расчета полета оружи€

    bool m_isOverDistFlyWeapon;                     // признак того, что была превышена дистанци€ и врем€ полета оружи€, тогда скорее всего оружие сразу улетит

    bool m_isInitWeapon;                            // данный флаг означает, что уже какое-то оружие уже было запущено,
                                                    // при инициализации резета держателей из touches, если нажали на два dragable объекта,
                                                    // то один остаетс€ в touches с прошлым состо€нием и так уже дважды будет инициализирован полет оружи€,
                                                    // при попытке кинуть только одно оружие

    bool m_isShotWeaponActive;                      // дл€ состо€ни€, что оружие стрел€ет раз в какой-то промежуток времени

    float deltaPosMagn;
    int fingerId;

    List<TouchInfo> m_flyWeaponTouches = new List<TouchInfo>();         // тачи собранного оружи€ дл€ определени€ slideTouches

    private List<TouchInfo> m_touchInfoList = new List<TouchInfo>();

    private List<int> m_indexRemoveList = new List<int>();                   // нужен дл€ запоминани€ индекса, который удал€етс€ из touches

	// Use this for initialization
	void Start ()
    {
        m_character = Singleton<Character>.Instance;
        m_weaponController = Singleton<WeaponController>.Instance;

        for (int i=0; i < m_touches.Length; i++)
        {
            m_touches[i] = new TouchInfo();
        }

        m_isShotWeaponInit = false;
        m_weaponTouchIndex = -1;
        m_slapTouchIndex = -1;
        m_ragdollDragTouchIndex = -1;
	}

    void Update()
    {
        // Escape does nothing until both briefings have been seen, and then closes the topmost
        // layer first: popup, mini-game popup, store, then the quit prompt.
        if (Input.GetKeyDown(KeyCode.Escape) && BriefingController.Instance.wasBriefing && BriefingController.Instance.wasBriefingMinigame)
        {
            if (guiPopupWindow.gameObject.activeInHierarchy)
            {
                guiPopupWindow.OnPushedClose();
            }
            else if (guiPopupWindowMiniGame.IsShowed)
            {
                if (guiPopupWindowMiniGame.isEscapeKeyResponds == true)
                    guiPopupWindowMiniGame.CloseWindow();
            }
            else if (!StoreController.Instance.IsHideStore)
            {
                StoreController.Instance.HideStore(true);
            }
            else
            {
                guiPopupWindow.UpdateShowQuit();
            }
        }

        // Only the touch path runs each frame; UpdateStandalone is never called here.
        UpdateMobile();
    }

    void LateUpdate()
    {
        // последние действи€ после апдейта
        // сбрасываем определение фокуса, чтобы найти current фокус
        m_isFocusUpdate = false;
    }

    /// <summary>
    /// ‘окус определ€ем, кликнув на тач (необходимо тачать именно только, чтобы
    /// находитьс€ в текущем кадре)
    /// </summary>
    /// <returns></returns>
    public bool IsFocus()
    {
        bool isCurrentFocus = false;

        Vector3 touchPos = Vector3.zero;
        bool isFind = false;
        if (Input.touchCount > 0)
        {
            isFind = true;
            touchPos = Input.touches[0].position;           // здесь UpdateMobile всегда берет 0-й тач
        }

        if (isFind)
        {
            Ray ray = UICamera.currentCamera.ScreenPointToRay(touchPos);

            // A hit on anything in the UI camera's culling mask within 1000 units counts as focus.
            bool isHit = Physics.Raycast(ray, 1000.0f, UICamera.currentCamera.cullingMask);
            if (isHit == true)
            {
                isCurrentFocus = true;
            }
        }

        return isCurrentFocus;
    }

 
    /// <summary>
    /// Mouse path that uses slot 0 of m_touches as the single pointer.
    /// </summary>
    private void UpdateStandalone()
    {
        if (Input.GetMouseButtonDown(0))
        {
            bool isRagdoll = false;

            // добавление точки в массив
            if (!isFocus)
            {
                if (isRagdollControlEnabled)
                {
                    if (m_character.PickRagdoll(Input.mousePosition))
                    {
                        if (m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
                        {
                            if (m_character.UpdatePickRagdoll(Input.mousePosition))
                            {
                                m_character.SetState(Character.CharState.CS_RAGDOLL_DRAG);
                                isRagdoll = true;
                            }
                        }
                    }
                }

                if (isWeaponControlEnabled)
                {
                    // Resets slot 0 on every press, which clears isSlide so a new drag can fire
                    // once more.
                    SetTouchInfo(0, Input.mousePosition, Time.time, false);
                    m_isShotWeaponInit = false;

                    if ( !isRagdoll && !isFocus)
                    {
                        Weapon currentWeapon = m_weaponController.GetCurrentWeapon();
                        if (currentWeapon != null && (currentWeapon.type == Weapon.WeaponType.WT_SHOOT))
                        {
                            // показываем выстрел над персонажем, но это его не смещает на управление, дл€ этого
                            // выставл€ем true на дистанцию
                            m_weaponController.ShotWeaponUpdate(Input.mousePosition, true);
                            // Marks the shot as started so later held frames may move it; if the
                            // press began on the ragdoll or GUI, held frames do nothing.
                            m_isShotWeaponInit = true;
                        }
                    }
                }
            }
        }
        else
        if (m_character.charState == Character.CharState.CS_RAGDOLL_DRAG && isRagdollControlEnabled)
        {
            if (!Input.GetMouseButton(0))                       // рэгдолл
            {
                m_character.SetState(Character.CharState.CS_RAGDOLL_FREE);
            }
            else
            {
                m_character.UpdateDragRagdoll(Input.mousePosition);
            }
        }
        else
        if (isWeaponControlEnabled)                                   // оружие
        {
            if (Input.GetMouseButtonUp(0))
            {
                m_isShotWeaponInit = false;
                if (!m_touches[0].isSlide)
                {
                    // если нажимали на GUI элемент, сигнализирующий о включенном фокусе, то не запускаем оружие
                    // тач был просто по колизии, не по драгу
                    // делаю проверку, потому что не нужно запускать стрелу по владению тачу

                    Weapon currentWeapon = m_weaponController.GetCurrentWeapon();
                    if (!isFocus && currentWeapon != null && currentWeapon.type != Weapon.WeaponType.WT_SHOOT)
                    {
                        m_weaponController.InitWeapon(Input.mousePosition);
                    }
                }

                m_weaponController.ShotWeaponSetActive(false);
            }
            else
            if (Input.GetMouseButton(0))
            {
                {
                    Weapon currentWeapon = m_weaponController.GetCurrentWeapon();
                    if (currentWeapon != null)
                    {
                        if (currentWeapon.type == Weapon.WeaponType.WT_SHOOT)
                        {
                            if (m_isShotWeaponInit)
                            {
                                m_weaponController.ShotWeaponUpdate(Input.mousePosition, false);
                            }
                        }
                        else
                        {
                            // если не зажат палец, проверка на то, что это дейстствительно драг, 
                            if (!m_touches[0].isSlide && !isFocus)
                            {
                                float time = Time.time;
                                // A drag fires only within 0.9 s of the press and after more than
                                // 25 px of movement.
                                if (time - m_touches[0].time < 0.9f)
                                {
                                    float distance = Vector3.Distance(Input.mousePosition, m_touches[0].pos);
                                    if (distance > 25f)
                                    {
                                        // устанавливаем флаг метательного снар€да
                                        // чтобы исключить драг-драг-драг без опускани€ и сброса тача
                                        SetTouchInfoSlide(0, true);

                                        m_weaponController.InitWeapon(Input.mousePosition, m_touches[0].pos);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void UpdateMobile()
    {
        // если не одного тача нет, сбрасываем
        if (Input.touchCount == 0)
        {
            // The once-per-gesture throw guard is cleared only when no finger touches the screen.
            m_isInitWeapon = false;
        }

        for (int i=0; i<Input.touchCount; i++)
        {
            // flurry0
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                // Every new touch is counted, including those past the second.
                FlurryController.Instance.Tap();
            }

            // Only the first two touches in the array are handled; a third finger only counts as a
            // tap.
            if (i < 2)
            {
                Touch touch = Input.touches[i];

                bool isRagdoll = false;
                // взаимодействие с объектами
                // нет необходимости проверки на гуишный тч, потому что НГ
                // позаботилось о том, чтобы этот тч не был наведен на НГ компоненты.
                // гуишный тч в onSlide игнорируетс€.

                if (touch.phase == TouchPhase.Began)
                {
                    if (!isFocus)
                    {
                        // взаимедействие с объектами
                        if (isRagdollControlEnabled)
                        {
                            if (!isRagdoll)
                            {
                                // д/р этого еще нужно проверить, происходило ли Ninja взаим-е
                                // можно в m_character получить состо€ние, если оно CS_SLAP, значит нинзя уже отлетает

                                if (m_character.charState != Character.CharState.CS_RAGDOLL_DRAG)
                                {
                                    if (m_character.PickRagdoll(touch.position))
                                    {
                                        if (m_character.UpdatePickRagdoll(touch.position))
                                        {
                                            // Despite the name, this holds a fingerId, not an
                                            // array index.
                                            m_ragdollDragTouchIndex = touch.fingerId;

                                            m_character.SetState(Character.CharState.CS_RAGDOLL_DRAG);
                                            isRagdoll = true;
                                        }
                                    }
                                }
                            }
                        }

                        // взаимодействие с инструментами
                        // контроль за каждым курсором, пришедшим на экран, 
                        // дл€ того, чтобы была пам€ть воспроизвести оружие при отведении пальца (когда он вернулс€)

                        if (!isRagdoll && isWeaponControlEnabled)
                        {
                            // A press near the character starts a slap; a press elsewhere starts a
                            // throw or shot.
                            if (!m_weaponController.IsClosePositionToChar(touch.position))
                            {
                                Weapon currentWeapon = m_weaponController.GetCurrentWeapon();

                                bool isShootWeapon = false;
                                // Only one finger owns the weapon at a time; later presses do not
                                // take it over until it is released.
                                if (m_weaponTouchIndex == -1)
                                {
                                    if (currentWeapon != null && currentWeapon.type == Weapon.WeaponType.WT_SHOOT)
                                    {
                                        m_weaponController.ShotWeaponUpdate(touch.position, true);
                                        m_weaponTouchIndex = touch.fingerId;
                                        isShootWeapon = true;
                                    }

                                    if (!isShootWeapon)
                                    {
                                        m_weaponTouchIndex = touch.fingerId;
                                        m_weaponTouchBeganPos = touch.position;
                                        m_weaponTouchBeganTime = Time.time;
                                    }
                                }

                                m_isOverDistFlyWeapon = false;
                            }
                            else                                // пытались кинуть самого ниндзю
                            {
                                m_slapTouchIndex = touch.fingerId;
                                m_weaponTouchBeganPos = touch.position;
                                m_weaponTouchBeganTime = Time.time;
                            }
                        }
                    }
                }
                else
                {
                    switch (touch.phase)
                    {
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:
                            {
                                // Any finger lifting cancels a pending slap, even one that did not
                                // start it.
                                m_slapTouchIndex = -1;

                                if (m_ragdollDragTouchIndex == touch.fingerId)
                                {
                                    m_character.SetState(Character.CharState.CS_RAGDOLL_FREE);
                                    m_ragdollDragTouchIndex = -1;
                                }
                                else
                                if (isWeaponControlEnabled && touch.fingerId == m_weaponTouchIndex)
                                {
                                    // ишем в ноде индекс тача, который отпустили
                                    // взависимости от того, какого типа оружие, запускаем его

                                    bool isShootWeapon = false;
                                    Weapon currWeapon = m_weaponController.GetCurrentWeapon();
                                    if (currWeapon != null)
                                    {
                                        if (currWeapon.type == Weapon.WeaponType.WT_SHOOT)
                                        {
                                            // оружие стрел€ет раз в какой-то промежуток времени, останавливаем его
                                            m_weaponController.ShotWeaponSetActive(false);

                                            isShootWeapon = true;
                                        }

                                        // A shoot weapon only stops on release; it is never
                                        // thrown.
                                        if (!isFocus && !isShootWeapon && !m_weaponController.IsClosePositionToChar(m_weaponTouchBeganPos))
                                        {
                                            bool isInitByTouchPosDist = false;

                                            float touchDist = Vector3.Distance(touch.position, m_weaponTouchBeganPos);

                                            // A flick is a release within 0.9 s that moved more
                                            // than 25 px, and it throws from the start point
                                            // toward the release point.
                                            if (Time.time - m_weaponTouchBeganTime < 0.9f)
                                            {
                                                if (touchDist > 25f)
                                                {
                                                    // m_isInitWeapon проверка полеза дл€ того, чтобы не захватилось 2 Touches при взаимодействии
                                                    // с 2-м ninja. хак на случай, когда попадаем в data, где s2d не подключен, и там тач не тер€етс€,
                                                    // и далее проверка touchCount =3, при нажатии на кнопку IMA
                                                    if (!m_isInitWeapon || m_ragdollDragTouchIndex >= 0)
                                                    {
                                                        m_weaponController.InitWeapon(touch.position, m_weaponTouchBeganPos);
                                                        m_isInitWeapon = true;
                                                    }
                                                    isInitByTouchPosDist = true;
                                                }
                                            }
                                            else
                                            if (touchDist > 25f)        // тач усто€л выше определенного времени, теперь чтобы не запускалось оружие хлопушкой, нужно задать
                                                                        // скорость полета в гранату
                                            {
                                                // A slow drag longer than 25 px throws nothing.
                                                m_isOverDistFlyWeapon = true;
                                            }

                                            // вторым условием запускаем оружие, когда было превышено дистанци€ и врем€ по ¬ремени, 
                                            // тогда вычисл€ем скорость полета оружи€
                                            if(!isInitByTouchPosDist && !m_isOverDistFlyWeapon)
                                            {
                                                // m_isInitWeapon проверка полеза дл€ того, чтобы не захватилось 2 Touches при взаимодействии
                                                // с 2-м ninja. хак на случай, когда попадаем в data, где s2d не подключен, и там тач не тер€етс€,
                                                // и далее проверка touchCount =3, при нажатии на кнопку IMA
                                                if (!m_isInitWeapon || m_ragdollDragTouchIndex >= 0)
                                                {
                                                    // ký£амещаем оружие на драг тача и позицию его отката (при нажатии)
                                                    m_weaponController.InitWeapon(touch.position);
                                                    m_isInitWeapon = true;
                                                }
                                            }
                                        }
                                        
                                    }
                                    
                                    // убираем индекс тача
                                    m_weaponTouchIndex = -1;
                                }
                                else
                                if (touch.fingerId == m_weaponTouchIndex)
                                {
                                    // Weapon control was turned off while the finger was held.
                                    m_weaponTouchIndex = -1;
                                }
                            }
                            break;

                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            {
                                // взаимодействие с объектами
                                if (m_ragdollDragTouchIndex == touch.fingerId)
                                {
                                    if (isRagdollControlEnabled)
                                    {
                                        if (m_character.charState == Character.CharState.CS_RAGDOLL_DRAG)
                                        {
                                            // Stationary frames are skipped, so the ragdoll only
                                            // follows actual finger movement.
                                            if (touch.phase == TouchPhase.Moved)
                                            {
                                                m_character.UpdateDragRagdoll(touch.position);
                                            }
                                        }
                                    }
                                }
                                else
                                if (isWeaponControlEnabled)
                                {
                                    // взаимодействие с инструментами
                                    if (m_weaponTouchIndex == touch.fingerId)
                                    {
                                        // попали в тот же тач, запускаем движение оружи€
                                        Weapon weapon = m_weaponController.GetCurrentWeapon();

                                        if (weapon != null && weapon.type == Weapon.WeaponType.WT_SHOOT)
                                        {
                                            m_weaponController.ShotWeaponUpdate(touch.position, false);
                                        }
                                    }

                                    if (m_slapTouchIndex == touch.fingerId)
                                    {
                                        // раньше провер€лось, что тач не движетс€, как указано в документации - Stationary
                                        // но в случае, когда необходимо дрочить пальцем вправо-влево, где то будут наступать задержки,
                                        // когда точно возникнет Stationary
                                        float distance = Vector3.Distance(touch.position, m_weaponTouchBeganPos);
                                        // A slap needs more than 15 px of movement within 0.9 s,
                                        // which is less movement than a throw needs.
                                        if (Time.time - m_weaponTouchBeganTime < 0.9f)
                                        {
                                            if (distance > 15f)
                                            {
                                                // определ€ем тач по ниньзю
                                                // берем x позицию директиона, она будет положительной, когда тач идет вправо.
                                                bool isLeftToRight = false;
                                                Vector3 direction = ((Vector3)touch.position - m_weaponTouchBeganPos).normalized;
                                                // direction.x greater than 0 means the finger moved
                                                // right.
                                                if (direction.x > 0)
                                                {
                                                    isLeftToRight = true;
                                                }

                                                if (m_character.DoSlap(isLeftToRight, touch.position))
                                                {
                                                    // The slap finger is cleared only when DoSlap
                                                    // accepts it; a refused swipe can still slap later
                                                    // in the same hold.
                                                    m_slapTouchIndex = -1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a default Touch and false when no current touch has that fingerId.
    /// </summary>
    public bool GetTouchByFinger(int index, out Touch touch)
    {
        bool isFind = false;
        touch = new Touch();

        foreach (Touch touchi in Input.touches)
        {
            if (touchi.fingerId == index)
            {
                touch = touchi;
                isFind = true;

                break;
            }
        }

        return isFind;
    }

    public bool IsTouchInfoContains(int index)
    {
        // Only the first entry with a matching index is checked.
        foreach (TouchInfo info in m_flyWeaponTouches)
        {
            if (info.index == index)
            {
                if (info.isSlide == true)
                    return true;
                else
                    break;
            }
        }

        return false;
    }

    public void SetTouchInfo(int index, Vector3 position, float time, bool isSlide)
    {
        // TouchInfo is a struct, so it is copied, changed and written back; changing the copy
        // alone would not update the array.
        TouchInfo info = m_touches[index];
        info.pos = position;
        info.time = time;
        info.isSlide = isSlide;     // вызываетс€ перезагрузка тача, поэтому сбрасываем драг
        m_touches[index] = info;
    }
    public void SetTouchInfoSlide(int index, bool isSlide)
    {
        TouchInfo info = m_touches[index];
        info.isSlide = isSlide;     // вызываетс€ перезагрузка тача, поэтому сбрасываем драг
        m_touches[index] = info;
    }

    public void MoreApps()
    {
        ChartboostController.Instance.ShowMoreApps();
        FlurryController.Instance.OpenAppWall();
    }
}
