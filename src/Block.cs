using UnityEngine;

/// <summary>
/// One piece on the match-3 board: its colour, its lock (chain, slime or stone), its special kind
/// and its cell. It moves itself over frames when the board asks. A block the board has let go of
/// plays out its burst and removes itself; a special block that has been set off keeps its cell
/// until its blast is over, then frees the cell and goes the same way.
/// </summary>
public class Block : MonoBehaviour {

    // A set-off special keeps its cell this long: the longest blast waits 0.5 s twice before it
    // uses the block for the last time.
    const float FIRING_TIME = 1.2f;
    // A cleared block lives on this long to play its burst.
    const float BURST_TIME = 0.4f;
    const float TOUCH_SCALE = 1.15f;
    // Falling speed in panel units a second; a fall never takes less than 0.05 s or more than 0.6 s.
    const float FALL_SPEED = 900f;

    public MainGameSystem.CommonBlock _type = MainGameSystem.CommonBlock.NONE;
    public MainGameSystem.SpecialBlock _specialType = MainGameSystem.SpecialBlock.NONE;
    public MainGameSystem.ClosedBlock _closedType = MainGameSystem.ClosedBlock.NONE;

    public Vector2 _posInBoard;

    /// <summary>
    /// Set while the block moves on a move that asked for it, or while a special blast owns it.
    /// Matching and clearing leave busy blocks alone.
    /// </summary>
    public bool isBusy;

    /// <summary>
    /// Set on the specials whose blast set off further specials, so that they are not set off
    /// again by the blasts they caused.
    /// </summary>
    public bool denySpecialActivation;

    public ParticleSystem parsys;
    public FlyingList flyingDot;

    /// <summary>
    /// Colour of the dot this block sends to its gauge; left clear, it follows the block's colour.
    /// </summary>
    public Color _particleColor;

    MainGameSystem mgs;

    bool moving;
    bool moveBack;
    bool moveHoldsBusy;
    Vector3 moveStart;
    Vector3 moveEnd;
    float moveTime;
    float moveDuration;

    bool onBoard;
    bool leaving;
    float leaveTimer;
    float firingTimer;

    /// <summary>
    /// True while a moveTo or moveToY is under way.
    /// </summary>
    public bool isMoving {
        get { return moving; }
    }

    /// <summary>
    /// True while a special blast owns this block: it is a special, busy, and not only busy
    /// because it is moving.
    /// </summary>
    public bool isFiring {
        get { return isBusy && !moveHoldsBusy && _specialType != MainGameSystem.SpecialBlock.NONE; }
    }

    void Awake() {
        if (flyingDot == null) {
            flyingDot = GetComponentInChildren<FlyingList>(true);
        }
        // The board drives every block through its Animator triggers.
        if (GetComponent<Animator>() == null) {
            gameObject.AddComponent<Animator>();
        }
    }

    void Start() {
        mgs = FindObjectOfType<MainGameSystem>();
        if (_particleColor.a <= 0f) {
            _particleColor = ColorOf(_type);
        }
    }

    void Update() {
        if (moving) {
            StepMove();
        }

        if (leaving) {
            leaveTimer -= Time.deltaTime;
            if (leaveTimer <= 0f) {
                leaving = false;
                Destroy(gameObject);
            }
            return;
        }

        if (mgs == null || mgs._tiles == null) {
            return;
        }

        // A block counts as placed once its cell holds it. When the cell no longer does, the board
        // has cleared it (or put a new special in its place), and it plays out and goes.
        if (!IsOnItsCell()) {
            if (onBoard) {
                Leave(BURST_TIME);
            }
            return;
        }
        onBoard = true;

        if (isFiring) {
            firingTimer += Time.deltaTime;
            if (firingTimer >= FIRING_TIME) {
                mgs._tiles[(int)_posInBoard.x, (int)_posInBoard.y] = null;
                Leave(0f);
            }
        } else {
            firingTimer = 0f;
        }
    }

    /// <summary>
    /// Moves the block to pos (panel-local) in time seconds. With returnBack it comes back to where
    /// it started, over the same time. With markBusy it is busy until the move is over; without,
    /// its busy flag is left to whoever set it.
    /// </summary>
    public void moveTo(Vector2 pos, bool returnBack, float time, bool markBusy) {
        if (moveHoldsBusy) {
            isBusy = false;
            moveHoldsBusy = false;
        }
        moveStart = transform.localPosition;
        moveEnd = new Vector3(pos.x, pos.y, moveStart.z);
        moveDuration = Mathf.Max(time, 0.01f);
        moveTime = 0f;
        moveBack = returnBack;
        moving = true;
        if (markBusy) {
            isBusy = true;
            moveHoldsBusy = true;
        }
    }

    /// <summary>
    /// Lets the block fall (or rise) to y in the panel, at a speed that depends on the distance.
    /// </summary>
    public void moveToY(float y) {
        Vector3 p = transform.localPosition;
        float time = Mathf.Clamp(Mathf.Abs(p.y - y) / FALL_SPEED, 0.05f, 0.6f);
        moveTo(new Vector2(p.x, y), false, time, true);
    }

    public void touchDown() {
        transform.localScale = new Vector3(TOUCH_SCALE, TOUCH_SCALE, 1f);
    }

    public void touchUp() {
        transform.localScale = Vector3.one;
    }

    void StepMove() {
        moveTime += Time.deltaTime;
        float t = Mathf.Clamp01(moveTime / moveDuration);
        transform.localPosition = Vector3.Lerp(moveStart, moveEnd, t);
        if (t < 1f) {
            return;
        }
        if (moveBack) {
            // The way back takes as long as the way out.
            moveBack = false;
            Vector3 end = moveStart;
            moveStart = moveEnd;
            moveEnd = end;
            moveTime = 0f;
            return;
        }
        moving = false;
        if (moveHoldsBusy) {
            moveHoldsBusy = false;
            isBusy = false;
        }
    }

    bool IsOnItsCell() {
        int x = (int)_posInBoard.x;
        int y = (int)_posInBoard.y;
        if (x < 0 || y < 0 || x >= mgs._tiles.GetLength(0) || y >= mgs._tiles.GetLength(1)) {
            return false;
        }
        return mgs._tiles[x, y] == this;
    }

    void Leave(float delay) {
        leaving = true;
        leaveTimer = delay;
        isBusy = false;
        if (delay <= 0f) {
            leaving = false;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The colour of each kind of block, for its flying dot.
    /// </summary>
    public static Color ColorOf(MainGameSystem.CommonBlock type) {
        switch (type) {
            case MainGameSystem.CommonBlock.RED:
                return new Color(1f, 0.2f, 0.2f, 1f);
            case MainGameSystem.CommonBlock.GREEN:
                return new Color(0.3f, 1f, 0.3f, 1f);
            case MainGameSystem.CommonBlock.BLUE:
                return new Color(0.3f, 0.5f, 1f, 1f);
            case MainGameSystem.CommonBlock.ORANGE:
                return new Color(1f, 0.6f, 0.1f, 1f);
            case MainGameSystem.CommonBlock.PURPLE:
                return new Color(0.7f, 0.3f, 1f, 1f);
            default:
                return Color.white;
        }
    }
}
