/*
 * Moves the player piece up the screen and turns its contacts into damage, score and pickups. Each
 * Update, while the game is started and not paused, the piece moves up by speed. A mouse or
 * first-touch drag sets its horizontal position, which is clamped between wall limits found by
 * four sideways raycasts and a fixed ±305 bound. Collision callbacks route FrontCollider contacts
 * into Hit, which trades the player's health for block damage and score on a timed schedule. Items
 * are collected on trigger contact, or when sideways item raycasts show they crossed the player
 * between frames. Item effects that set missileFire, starChanger or boosterItemGet are carried out
 * later in Update. LateUpdate records positions into a trail, and one tail segment per health
 * point is laid along that trail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Life points. The same count sets how many tail segments DrawTails shows, and Hit spends it
    /// one point per damage unit dealt. InitializePlayer resets it from characterInfo.start_life.
    /// </summary>
    public int health = 4;
    public Rigidbody2D body;

    /// <summary>
    /// Upward travel per second, multiplied by Time.smoothDeltaTime in Update. InitializePlayer
    /// overwrites it with startInfo.baseSpeed, and SetSpeed can also change it.
    /// </summary>
    public float speed = 0.1f;
    public AF_SPRITE_ANI sprite;

    private bool hit;
    /// <summary>
    /// Object passed to the last Hit call. Hit compares against it to tell continued contact with
    /// one block from a new block. It is cleared on collision exit and when the struck meteor's
    /// health drops to zero or below.
    /// </summary>
    private GameObject collidingObject;
    private int hitCount;
    /// <summary>
    /// Pointer position when the current drag began. Together with x_pos, the horizontal position
    /// is derived from total displacement since that moment rather than from summed per-frame
    /// deltas.
    /// </summary>
    private Vector2 startingPos;
    private Vector2 lastPos;
    private bool dragging;
    /// <summary>
    /// Local x of the transform captured when a mouse or touch drag starts.
    /// </summary>
    public float x_pos;
    /// <summary>
    /// The four corner transforms are origins for the horizontal wall raycasts that bound sideways
    /// movement.
    /// </summary>
    public Transform headL;
    public Transform bottomL;
    public Transform headR;
    public Transform bottomR;
    public Text healthLabel;
    public GameObject booster;
    public TweenPosition shake;
    public ParticleSystem particle;
    /// <summary>
    /// Update reads indices 0, 1 and 2 every frame, so at least three casters must be assigned.
    /// </summary>
    public GameObject[] ItemCasters;
    /// <summary>
    /// Trail points whose y falls below this transform's y are pruned in Update.
    /// </summary>
    public Transform clearPos;
    public AF_SPRITE_ANI destruction;
    public TweenPosition startAnim;
    public AF_SPRITE_ANI startBooster;
    public Transform frontRaycaster;
    public float damageAmpTimer = 3;
    public float hitTimer = 0.1f;
    private GameObject missilePrefab;
    /// <summary>
    /// Seconds of unpaused play, reset to 0 whenever Hit meets a new block; Hit schedules hits and
    /// damage growth against it.
    /// </summary>
    private float timeElapsed;
    private int damageAmplifier = 0;
    private float criticalRate = 0;
    private float boosterDuration = 0;
    private float boosterSpeed = 0;
    private bool boosterOn = false;

    private float boosterElapsed = 0;
    /// <summary>
    /// Hit counts already scheduled against the current block. The next hit lands at hitTimer *
    /// hitMultiplier and the next damage step at damageAmpTimer * damageMultiplier.
    /// </summary>
    private int hitMultiplier = 1;
    private int damageMultiplier = 1;
    private GameObject tailPrefab;
    private GameObject drillingEffectPrefab;
    private GameObject starDrillingEffectPrefab;
    /// <summary>
    /// Callback stored by DestructionEffect and run once Update sees the destruction animation
    /// finish.
    /// </summary>
    private EventDelegate afterDestruction;
    /// <summary>
    /// Set when the destruction animation is started, so that Update can tell its final pause from
    /// the paused state the animation rests in otherwise.
    /// </summary>
    public bool destructionStarted = false;
    public AF_SPRITE_ANI continueAnim;
    private float dragSensitivity = 1;
    private int mineralUpgrade;

    /// <summary>
    /// Block damage dealt per point of player health spent, taken from characterInfo.damage.
    /// </summary>
    private int damagePerHealth = 1;

    public bool BoosterOn { get => boosterOn; }

    private List<GameObject> drillingEffects = new List<GameObject>();

    /// <summary>
    /// World positions recorded once per LateUpdate, oldest first. Start creates the list, Update
    /// prunes it below clearPos, and AdjustPositionBackBy shifts it.
    /// </summary>
    private List<Vector3> tailTrail = null;
    private List<GameObject> tailObjects = null;
    /// <summary>
    /// Children are the tail segments. Child i is placed at the i-th trail point counted back from
    /// the player.
    /// </summary>
    public Transform tailParent = null;
    /// <summary>
    /// While true, Update re-shows the ship sprite every frame. Hit sets it false on game over, and
    /// Update also sets it false when the destruction finishes.
    /// </summary>
    private bool isAlive = true;

    /// <summary>
    /// Last points hit by the four wall rays, kept only for drawing gizmos.
    /// </summary>
    private Vector2 leftTopHit, rightBottomHit, leftBottomHit, rightTopHit;
    /// <summary>
    /// Scales screen-pixel drag distance to a 720-wide layout, read from the current Screen.width.
    /// </summary>
    private float screenRatio { get { return 720.0f / Screen.width; } }

    [Range(0f, 1f)]
    public float smoothTime = 0.1f;

    /// <summary>
    /// Clearing both flags makes the next held pointer frame re-anchor the drag at the current
    /// position instead of jumping by the old displacement.
    /// </summary>
    public void CancelDrag()
    {
        dragging = false;
        mouseDragging = false;
    }

    /// <summary>
    /// Spawns the plain drilling particle 26 units above the player.
    /// </summary>
    private void DrillingEffect()
    {
        var particle = Instantiate(drillingEffectPrefab);
        particle.transform.position = this.transform.position + new Vector3(0, 26, 0);
    }

    private void StarDrillingEffect()
    {
        var particle = Instantiate(starDrillingEffectPrefab);
        particle.transform.position = this.transform.position + new Vector3(0, 26, 0);
    }

    /// <summary>
    /// Plays death feedback and starts the destruction animation from time 0. Update later sees
    /// that animation pause, hides it, and runs afterDone through AfterDestruction.
    /// </summary>
    public void DestructionEffect(EventDelegate afterDone)
    {
        destructionStarted = true;
        Singleton<GameManager>.Instance.PlayShipDeadSound();
        Singleton<GameManager>.Instance.Vibrate(1500);
        Singleton<GameManager>.Instance.ShakeCamera(20f, 20f, 2f);
        this.afterDestruction = afterDone;
        destruction.gameObject.SetActive(true);
        destruction.enabled = true;
        destruction.SetTime(0);
        destruction.m_isPause = false;
    }

    public void AfterDestruction()
    {
        if (afterDestruction != null)
        {
            afterDestruction.Execute();
        }
    }

    /// <summary>
    /// Polls once per frame until startBooster's animation pauses, then hides it, resets the sprite
    /// offset, calls GameManager.GameStart and shows the health label. The game does not start
    /// until that pause happens.
    /// </summary>
    public IEnumerator AfterStartBoosterAnim()
    {

        while (true)
        {

            if (startBooster.m_isPause)
            {
                startBooster.gameObject.SetActive(false);
                sprite.transform.localPosition = new Vector3(0, -14, 1);
                Singleton<GameManager>.Instance.GameStart();
                healthLabel.gameObject.SetActive(true);
                continueAnim.gameObject.SetActive(false);
                yield break;
            }
            yield return null;
        }
    }

    public void StartBoosterAnim()
    {
        startBooster.gameObject.SetActive(true);
        startBooster.Update();
        StartCoroutine(AfterStartBoosterAnim());
    }

    private void Start()
    {
        // Resources.Load returns null for a missing path, which would fail later in Instantiate.
        missilePrefab = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/Missile");
        tailPrefab = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/Tail");
        drillingEffectPrefab = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/DrillingEffect");
        starDrillingEffectPrefab = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/StarDrillingEffect");
        // Update and LateUpdate use tailTrail without a null check, so they rely on Unity running
        // Start before either of them.
        tailTrail = new List<Vector3>();
    }

    /// <summary>
    /// Shifts the player, every trail point and every tail child down by y * 140 in one step so the
    /// trail keeps its shape relative to the player; for example, y = 2 moves each of them 280
    /// units down.
    /// </summary>
    public void AdjustPositionBackBy(int y)
    {
        Vector3 v = transform.localPosition;
        v.Set(v.x, v.y - y * 140, v.z);
        transform.localPosition = v;
        for (int i = 0; i < tailTrail.Count; i++)
        {
            var trailPoint = tailTrail[i];
            trailPoint.Set(trailPoint.x, trailPoint.y - y * 140, trailPoint.z);
            tailTrail[i] = trailPoint;
        }

        for (int i = 0; i < tailParent.childCount; i++)
        {
            var child = tailParent.GetChild(i);
            Vector3 v2 = child.transform.localPosition;
            v2.Set(v2.x, v2.y - y * 140, v2.z);
            child.transform.localPosition = v2;
        }
    }

    /// <summary>
    /// Resets contact state and copies speed, drag sensitivity, life, damage, critical rate, attack
    /// timers, booster settings and mineral upgrade from DataManager. It must run before play so
    /// that Hit and Update use current stats.
    /// </summary>
    public void InitializePlayer()
    {
        var startInfo = Singleton<DataManager>.Instance.StartInfo;
        var characterInfo = Singleton<DataManager>.Instance.characterInfo;
        dragging = false;
        hitCount = 0;
        hit = false;
        collidingObject = null;
        speed = startInfo.baseSpeed;
        this.dragSensitivity = startInfo.dragSensitivity;
        health = characterInfo.start_life;
        damagePerHealth = characterInfo.damage;
        criticalRate = characterInfo.critical_rate;
        // Maps the character id onto a visual id by offset; for example, id 1 gives 40141 and id 3
        // gives 40143.
        sprite.m_visual_id = (characterInfo.id + 40141) - 1;
        var atInfo = Singleton<DataManager>.Instance.AttackInfo;
        damageAmpTimer = atInfo.damage_amp_timer;
        hitTimer = atInfo.hit_timer;
        var boostInfo = Singleton<DataManager>.Instance.BoosterInfo;
        boosterDuration = boostInfo.duration;
        boosterSpeed = boostInfo.speed;
        mineralUpgrade = startInfo.mineralUpgrade;
    }

    public void ResetPosition()
    {
        transform.localPosition = new Vector3(0, -300, 0);
    }

    /// <summary>
    /// Makes sure at least health tail children exist, gets up to health points spaced dist apart
    /// from PlotTailPosition, and shows and places one child per point. Children past the available
    /// points or past health are hidden. Children are never destroyed, so the pool only grows.
    /// </summary>
    public void DrawTails(float dist)
    {
        if (tailObjects == null)
        {
            tailObjects = new List<GameObject>();
        }

        if (this.tailTrail != null)
        {
            // For example, with health 5 and 3 existing children, two new children are created; if
            // children already outnumber health, none are.
            int diff = this.tailParent.childCount;
            for (int i = 0; i < health - diff; i++)
            {
                var tail = Instantiate<GameObject>(tailPrefab, this.tailParent, false);
                // New segments are parked far off to the side until the loop below gives them a
                // trail point.
                tail.transform.position = new Vector3(5000, 0, 0);
            }

            // plotList is reused across frames; PlotTailPosition clears it before filling it.
            PlotTailPosition(dist, health, ref plotList);
            for (int i = 0; i < health; i++)
            {
                var tail = tailParent.GetChild(i);
                if (!tail.gameObject.activeSelf && i < plotList.Count) tail.gameObject.SetActive(true);
                if (i >= plotList.Count)
                {
                    if (tailParent.GetChild(i).gameObject.activeSelf)
                        tailParent.GetChild(i).gameObject.SetActive(false);
                    continue;
                }
                // Only x and y come from the trail; z is fixed at -10 for every segment.
                tail.position = new Vector3(plotList[i].x, plotList[i].y, -10f);
            }

            // Hides leftover segments after health drops, for example after Hit spends life.
            for (int i = health; i < tailParent.childCount; i++)
            {
                if (tailParent.GetChild(i).gameObject.activeSelf)
                    tailParent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    List<Vector3> plotList = new List<Vector3>();
    /// <summary>
    /// Distance kept between a wall's ray hit point and the player's allowed x on that side.
    /// </summary>
    private int colliderSize = 40;

    /// <summary>
    /// Walks back from the newest trail point and emits points spaced dist apart along the path. A
    /// leftover distance is carried across segment boundaries, so the spacing follows the bends.
    /// Example: trail y values 0, 30, 80, 100 on one vertical line with dist 40. The newest segment
    /// is 20 long, so nothing is emitted there; 20 carries over and the next segment adds 50,
    /// giving 70. One point is emitted 40 − 20 = 20 before y 80, which is y 60, exactly 40 from the
    /// head. Only segments from trail index 1 to the newest point are sampled.
    /// </summary>
    private void PlotTailPosition(float dist, int maxCount, ref List<Vector3> list)
    {
        list.Clear();

        if(this.tailTrail == null || this.tailTrail.Count < 3)
        {
            return;
        }

        // Starts with the length of the newest segment. Zero-length segments, such as those
        // recorded while the player is not moving, emit nothing because the loop needs a length
        // above dist.
        float remainingAmount = (tailTrail[tailTrail.Count - 2] - tailTrail[tailTrail.Count - 1]).magnitude;
        float lastConsumedAmount = 0;
        for(int i = tailTrail.Count - 1; i > 1; i--)
        {
            int tailPointIndex = 1;
            while(remainingAmount > dist)
            {
                remainingAmount -= dist;
                Vector3 a = tailTrail[i] - tailTrail[i - 1];
                Vector3 b = a.normalized;
                // Distance back from tailTrail[i]: the k-th spacing minus what earlier segments
                // already covered.
                b *= (tailPointIndex * dist) - lastConsumedAmount;
                list.Add(tailTrail[i] - b);
                tailPointIndex += 1;

                // Stops once one point per health point has been produced.
                if(list.Count == maxCount)
                {
                    return;
                }
            }

            var prevDist = (tailTrail[i - 2] - tailTrail[i - 1]).magnitude;
            // The leftover after this segment becomes the offset for the next, older segment.
            lastConsumedAmount = remainingAmount;
            remainingAmount += prevDist;
        }
    }

    /// <summary>
    /// Velocity is zeroed every physics step so collisions do not push the body; motion comes from
    /// transform writes in Update.
    /// </summary>
    private void FixedUpdate()
    {
        SetVelocity();
    }

    private void SetVelocity()
    {
        body.velocity = Vector2.zero;
    }

    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    /// <summary>
    /// Draws trail segments in alternating yellow and blue, and red lines from each wall ray origin
    /// to its last hit point. A missed ray records the zero point.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (tailTrail != null)
        {
            for (int i = 1; i < tailTrail.Count; i++)
            {
                if (Gizmos.color == Color.yellow) Gizmos.color = Color.blue;
                else Gizmos.color = Color.yellow;
                Gizmos.DrawLine(tailTrail[i - 1], tailTrail[i]);
            }
        }

        Gizmos.color = Color.red;
        Gizmos.DrawLine(headL.position, new Vector3(leftTopHit.x, leftTopHit.y, 0));
        Gizmos.DrawLine(bottomR.position, new Vector3(rightBottomHit.x, rightBottomHit.y, 0));
        Gizmos.DrawLine(bottomL.position, new Vector3(leftBottomHit.x, leftBottomHit.y, 0));
        Gizmos.DrawLine(headR.position, new Vector3(rightTopHit.x, rightTopHit.y, 0));
    }

    /// <summary>
    /// Runs after Update has moved the player, so this frame's position is in the trail before
    /// tails are laid out 40 units apart. It runs even while the game is paused or not started,
    /// when Update does not prune the trail.
    /// </summary>
    private void LateUpdate()
    {
        tailTrail.Add(this.transform.position);
        DrawTails(40);
    }

    /// <summary>
    /// Turning on restarts the booster animation and its timer. Turning off only hides the object;
    /// Update clears boosterOn itself before calling this with false.
    /// </summary>
    public void Booster(bool on)
    {
        this.booster.SetActive(on);
        if (on)
        {
            this.boosterElapsed = 0;
            boosterOn = true;
            AF_SPRITE_ANI anim = this.booster.GetComponent<AF_SPRITE_ANI>();
            anim.SetTime(0);
            anim.m_isPause = false;
            anim.m_isAutoUpdate = true;
        }
    }
    /// <summary>
    /// Last state applied by Shake, so repeated calls with the same value do nothing.
    /// </summary>
    bool prevShake = false;
    /// <summary>
    /// Shows the sprite again, rewinds the destruction animation to time 0 and pauses it, and marks
    /// the player alive; health is not changed here.
    /// </summary>
    public void Continue()
    {
        sprite.gameObject.SetActive(true);
        destruction.SetTime(0);
        destruction.Update();
        destruction.m_isPause = true;
        destruction.enabled = true;
        isAlive = true;
    }

    /// <summary>
    /// The order matters: contact shake, destruction checks and the health label run every frame,
    /// and the rest runs only during play. After the pause gate come timers, pending item effects,
    /// booster expiry, trail pruning, wall and item raycasts, drag input, wall clamping, and
    /// forward motion.
    /// </summary>
    void Update()
    {

        // Shaking stops when nothing is touched, or when the touched front collider's parent block
        // has been deactivated.
        if (this.collidingObject != null)
        {
            if (collidingObject.tag == "FrontCollider" && !collidingObject.transform.parent.gameObject.activeSelf)
            {
                Shake(false);
            }
        }
        else
        {
            Shake(false);
        }

        if (this.destruction != null)
        {
            var posObjs = this.destruction.Get_SlotPos(30001);
            // Any returned slot position hides the ship sprite for this frame.
            if (posObjs.Count > 0)
            {
                sprite.gameObject.SetActive(false);
            }

            // A pause after DestructionEffect started the animation means it has finished: it is
            // hidden, the player is marked dead and the stored callback runs.
            if (destructionStarted && this.destruction.m_isPause)
            {
                isAlive = false;
                destruction.gameObject.SetActive(false);
                destruction.enabled = false;
                destructionStarted = false;
                AfterDestruction();
            }

            // While alive, this undoes the hide above in the same frame, so the sprite stays
            // hidden only after isAlive is false.
            if (isAlive)
            {
                sprite.gameObject.SetActive(true);
            }
        }

        healthLabel.text = this.health.ToString();
        // Outside active play, drags are cancelled so that resuming re-anchors them, and timers,
        // movement and pending item flags wait.
        if (!Singleton<GameManager>.Instance.GameStarted || Singleton<GameManager>.Instance.isPaused)
        {
            mouseDragging = false;
            dragging = false;
            return;
        }

        timeElapsed += Time.deltaTime;
        boosterElapsed += Time.deltaTime;

        // Item pickups only set flags; their effects run here, once, on the next active frame.
        if (missileFire)
        {
            ShootMissile();
            missileFire = false;
        }

        if (starChanger)
        {
            Singleton<GameManager>.Instance.ChangeMeteorsToStar();
            starChanger = false;
        }

        if (boosterItemGet)
        {
            boosterItemGet = false;
            Booster(true);
        }

        // For example, with a duration of 5 the booster turns off on the first frame after 5
        // seconds have elapsed since it was last turned on.
        if (boosterElapsed > boosterDuration && boosterOn)
        {
            boosterOn = false;
            Booster(false);
        }

        // Iterates backward so RemoveAt does not shift entries that have not been checked yet.
        for (int i = tailTrail.Count - 1; i >= 0; i--)
        {
            if (tailTrail[i].y < clearPos.position.y)
            {
                tailTrail.RemoveAt(i);
            }
        }

        var hitResult = new RaycastHit2D();
        Vector2 lDirection = new Vector2(-1, 0);
        Vector2 uDirection = new Vector2(0, 1);
        Vector3 leftLimit = new Vector3(-2000, 0, 0);
        // NameToLayer gives a layer index, which is turned into a single-bit mask for the
        // raycasts.
        int layerMask = 1 << LayerMask.NameToLayer("RaycastLayer");
        int itemLayerMask = 1 << LayerMask.NameToLayer("ItemRaycast");
        // The nearest wall to the left sets leftLimit at its hit x plus colliderSize; for example,
        // a hit at -200 gives -160. With the booster on, only HARDWALL blocks, so ordinary Wall
        // objects are passed through.
        hitResult = Physics2D.Raycast(this.headL.position, lDirection, 2000f, layerMask);
        this.leftTopHit = hitResult.point;
        if (hitResult.collider != null)
        {
            if (boosterOn)
            {
                if (hitResult.collider.tag == "HARDWALL")
                {
                    leftLimit.x = hitResult.point.x + colliderSize;
                }
            }
            else
            {
                if (hitResult.collider.tag == "Wall" || hitResult.collider.tag == "HARDWALL")
                {
                    leftLimit.x = hitResult.point.x + colliderSize;
                }
            }
        }
        // The lower-left ray tightens the limit only if its wall is closer, so the larger of the
        // two x values wins.
        hitResult = Physics2D.Raycast(this.bottomL.position, lDirection, 2000f, layerMask);
        this.leftBottomHit = hitResult.point;
        if (hitResult.collider != null)
        {
            if (boosterOn)
            {
                if (hitResult.collider.tag == "HARDWALL")
                {
                    if (leftLimit.x < hitResult.point.x + colliderSize)
                    {
                        leftLimit.x = hitResult.point.x + colliderSize;
                    }
                }
            }
            else
            {
                if (hitResult.collider.tag == "Wall" || hitResult.collider.tag == "HARDWALL")
                {
                    if (leftLimit.x < hitResult.point.x + colliderSize)
                    {
                        leftLimit.x = hitResult.point.x + colliderSize;
                    }
                }
            }
        }

        Vector2 rDirection = new Vector2(1, 0);
        // The right side mirrors the left: the limit is the hit x minus colliderSize, and the
        // lower ray keeps the smaller value.
        Vector3 rightLimit = new Vector3(2000, 0, 0);
        hitResult = Physics2D.Raycast(this.headR.position, rDirection, 2000f, layerMask);
        this.rightTopHit = hitResult.point;
        if (hitResult.collider != null)
        {
            if (boosterOn)
            {
                if (hitResult.collider.tag == "HARDWALL")
                {
                    rightLimit.x = hitResult.point.x - colliderSize;
                }
            }
            else
            {
                if (hitResult.collider.tag == "Wall" || hitResult.collider.tag == "HARDWALL")
                {
                    rightLimit.x = hitResult.point.x - colliderSize;
                }
            }
        }
        hitResult = Physics2D.Raycast(this.bottomR.position, rDirection, 2000f, layerMask);
        this.rightBottomHit = hitResult.point;
        if (hitResult.collider != null)
        {
            if (boosterOn)
            {
                if (hitResult.collider.tag == "HARDWALL")
                {
                    if (rightLimit.x > hitResult.point.x - colliderSize)
                    {
                        rightLimit.x = hitResult.point.x - colliderSize;
                    }
                }
            }
            else
            {
                if (hitResult.collider.tag == "Wall" || hitResult.collider.tag == "HARDWALL")
                {
                    if (rightLimit.x > hitResult.point.x - colliderSize)
                    {
                        rightLimit.x = hitResult.point.x - colliderSize;
                    }
                }
            }
        }

        // Each caster casts both ways on the item layer. Up to 20 hits per ray fit in the buffers,
        // and extra hits are dropped.
        int lHit1 = Physics2D.RaycastNonAlloc(this.ItemCasters[0].transform.position, lDirection, this.Lhit, 2000f, itemLayerMask);
        int lHit2 = Physics2D.RaycastNonAlloc(this.ItemCasters[1].transform.position, lDirection, this.Lhit2, 2000f, itemLayerMask);
        int lHit3 = Physics2D.RaycastNonAlloc(this.ItemCasters[2].transform.position, lDirection, this.Lhit3, 2000f, itemLayerMask);
        int rHit1 = Physics2D.RaycastNonAlloc(this.ItemCasters[0].transform.position, rDirection, this.Rhit, 2000f, itemLayerMask);
        int rHit2 = Physics2D.RaycastNonAlloc(this.ItemCasters[1].transform.position, rDirection, this.Rhit2, 2000f, itemLayerMask);
        int rHit3 = Physics2D.RaycastNonAlloc(this.ItemCasters[2].transform.position, rDirection, this.Rhit3, 2000f, itemLayerMask);
        // An object seen to the left last frame and to the right this frame, or the reverse, has
        // crossed the player's path between frames, so it is collected even without a trigger
        // contact.
        for (int i = 0; i < previousL.Count; i++)
        {
            GameObject o = previousL[i];
            for (int j = 0; j < rHit1; j++)
            {
                var hit = this.Rhit[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }
            for (int j = 0; j < rHit2; j++)
            {
                var hit = this.Rhit2[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }
            for (int j = 0; j < rHit3; j++)
            {
                var hit = this.Rhit3[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }
        }

        for (int i = 0; i < previousR.Count; i++)
        {
            GameObject o = previousR[i];
            for (int j = 0; j < lHit1; j++)
            {
                var hit = this.Lhit[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }

            for (int j = 0; j < lHit2; j++)
            {
                var hit = this.Lhit2[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }

            for (int j = 0; j < lHit3; j++)
            {
                var hit = this.Lhit3[j];
                if (o == hit.collider.gameObject && hit.collider.tag == "Item")
                {
                    ItemHit(o);
                }
            }
        }

        // The lists are rebuilt from this frame's hits for the next frame's comparison.
        previousL.Clear();
        previousR.Clear();

        for (int i = 0; i < lHit1; i++)
        {
            var hit = this.Lhit[i];
            previousL.Add(hit.collider.gameObject);
        }

        for (int i = 0; i < lHit2; i++)
        {
            var hit = this.Lhit2[i];
            previousL.Add(hit.collider.gameObject);
        }
        for (int i = 0; i < lHit3; i++)
        {
            var hit = this.Lhit3[i];
            previousL.Add(hit.collider.gameObject);
        }

        for (int i = 0; i < rHit1; i++)
        {
            var hit = this.Rhit[i];
            previousR.Add(hit.collider.gameObject);
        }

        for (int i = 0; i < rHit2; i++)
        {
            var hit = this.Rhit2[i];
            previousR.Add(hit.collider.gameObject);
        }

        for (int i = 0; i < rHit3; i++)
        {
            var hit = this.Rhit3[i];
            previousR.Add(hit.collider.gameObject);
        }

        bool mMove = false;
        if (Input.GetMouseButton(0))
        {
            mMove = true;

            Vector3 v = Input.mousePosition;
            // On the first held frame the drag is only anchored; movement starts on the next
            // frame.
            if (!mouseDragging)
            {
                x_pos = this.transform.localPosition.x;
                startingPos = v;
                previousInputPosition = v;
                mouseDragging = true;
            }
            else
            {
                // Tilt is the per-frame horizontal pointer delta times 2, clamped to ±90 degrees.
                float tempRotation = (previousInputPosition.x - v.x) * 2;
                if (tempRotation > 90)
                {
                    tempRotation = 90;
                }
                else if (tempRotation < -90)
                {
                    tempRotation = -90;
                }
                this.sprite.transform.rotation = Quaternion.Euler(new Vector3(0, 0, tempRotation));
                previousInputPosition = v;

                // New x is the anchor x plus pointer travel scaled by 720 / Screen.width and
                // DataManager.DragSensitivity / 100. For example, at width 1440 with sensitivity
                // 100, a 200-pixel drag moves 100 units.
                this.transform.localPosition = new Vector3(x_pos + (v.x - startingPos.x) * (screenRatio * Singleton<DataManager>.Instance.DragSensitivity / 100f), this.transform.localPosition.y, this.transform.localPosition.z);
                SetVelocity();
            }
        }
        else
        {
            mouseDragging = false;
        }

        bool move = false;
        // Touch follows the same scheme as the mouse, but its tilt is the raw delta without the
        // factor of 2. Touch runs after the mouse, so it wins when both are active.
        if (Input.touchCount > 0)
        {
            move = true;

            Vector2 v = Input.GetTouch(0).position;
            if (!dragging)
            {
                x_pos = this.transform.localPosition.x;
                startingPos = v;
                previousTouch = v;
                dragging = true;
            }
            else
            {
                float tempRotation = (previousTouch.x - v.x);
                if (tempRotation > 90)
                {
                    tempRotation = 90;
                }
                else if (tempRotation < -90)
                {
                    tempRotation = -90;
                }
                this.sprite.transform.rotation = Quaternion.Euler(new Vector3(0, 0, tempRotation));
                previousTouch = v;

                this.transform.localPosition = new Vector3(x_pos + (v.x - startingPos.x) * (screenRatio * Singleton<DataManager>.Instance.DragSensitivity / 100f), this.transform.localPosition.y, this.transform.localPosition.z);
                SetVelocity();
            }
        }
        else
        {
            dragging = false;
        }

        // The sprite returns upright whenever neither mouse nor touch is held.
        if (!move && !mMove)
        {
            this.sprite.transform.rotation = Quaternion.identity;
        }

        // InverseTransformVector applies the player's rotation and scale but not its position to
        // the world limit before it is compared with localPosition.
        var leftHit = this.transform.InverseTransformVector(leftLimit);
        if (this.transform.localPosition.x < leftHit.x)
        {
            Vector3 adjustPos = this.transform.localPosition;
            adjustPos.x = leftHit.x;
            this.transform.localPosition = adjustPos;
            // Cancelling the drag at a wall makes the next frame re-anchor there, so dragging back
            // responds at once instead of first undoing the overshoot.
            mouseDragging = false;
            dragging = false;
        }

        var rightHit = this.transform.InverseTransformVector(rightLimit);
        if (this.transform.localPosition.x > rightHit.x)
        {
            Vector3 adjustPos = this.transform.localPosition;
            adjustPos.x = rightHit.x;
            this.transform.localPosition = adjustPos;
            mouseDragging = false;
            dragging = false;
        }
        // Without the booster, the step is capped at the distance to the nearest FrontCollider
        // ahead, so the player stops at a block's face. For example, speed 300 and smoothDeltaTime
        // 0.02 give 6, and a block 4 units ahead cuts the step to 4.
        float currentSpeed = Time.smoothDeltaTime * speed;
        if (!boosterOn)
        {
            var frontHitsCount = Physics2D.RaycastNonAlloc(this.frontRaycaster.position, uDirection, frontHits, 2000f, layerMask);
            for (int i = 0; i < frontHitsCount; i++)
            {
                RaycastHit2D hit = frontHits[i];

                if (hit.collider.tag == "FrontCollider")
                {
                    Vector2 me = new Vector2(this.frontRaycaster.position.x, this.frontRaycaster.position.y);
                    float mag = (me - hit.point).magnitude;
                    if (mag < currentSpeed)
                    {
                        currentSpeed = mag;
                    }
                }
            }
        }
        else
        {
            // With the booster, blocks ahead are ignored and boosterSpeed replaces speed.
            currentSpeed = boosterSpeed * Time.smoothDeltaTime;
        }

        float tempX = this.transform.localPosition.x;
        float tempY = this.transform.localPosition.y;
        tempY += currentSpeed;

        // Hard horizontal bound applied after the wall limits.
        if (tempX < -305f)
        {
            tempX = -305f;
        }
        else if (tempX > 305f)
        {
            tempX = 305f;
        }

        this.transform.localPosition = new Vector3(tempX, tempY, this.transform.localPosition.z);
    }

    /// <summary>
    /// Spawns a missile 100 units above the player, sized and timed from MissileInfo, and adds
    /// booster speed while the booster is on. Collisions between the missile and each of the
    /// player's colliders are ignored. It then stops the vibration pattern on GameManager's
    /// playerControl.
    /// </summary>
    public void ShootMissile()
    {
        var dataManager = Singleton<DataManager>.Instance;
        GameObject missile = Instantiate(missilePrefab);
        Vector3 v = this.transform.position;
        v.y += 100;
        missile.transform.localPosition = v;
        missile.transform.localScale = new Vector3(dataManager.MissileInfo.x_scale, dataManager.MissileInfo.y_scale, 1);
        float missileSpeed = 0.0f;
        if (boosterOn)
        {
            missileSpeed = dataManager.MissileInfo.speed + dataManager.BoosterInfo.speed;
        }
        else
        {
            missileSpeed = dataManager.MissileInfo.speed;
        }
        missile.GetComponent<MissileScript>().ShootMissile(missileSpeed, dataManager.MissileInfo.duration);

        var playerColl = this.GetComponents<Collider2D>();
        foreach (Collider2D coll in playerColl)
        {
            Physics2D.IgnoreCollision(coll, missile.GetComponent<Collider2D>());
        }
        Singleton<GameManager>.Instance.playerControl.StopVibratePattern();
    }

    /// <summary>
    /// Called from both collision enter and stay, so while contact lasts it runs every physics step
    /// and the timers decide when damage actually lands.
    /// </summary>
    private void Hit(Collision2D coll)
    {
        if (!Singleton<GameManager>.Instance.GameStarted)
        {
            return;
        }

        if (coll.gameObject.tag == "FrontCollider")
        {
            bool damageUnit = false;
            int damageTimes = 0;
            // Continuous contact with the same block: damageMultiplier rises once every
            // damageAmpTimer seconds, and a hit lands every hitTimer seconds. For example, with
            // hitTimer 0.1 and damageAmpTimer 3, hits come at 0.1, 0.2 and so on, and each deals 2
            // units after 3 s.
            if (collidingObject == coll.gameObject)
            {
                if (timeElapsed >= damageAmpTimer * damageMultiplier)
                {
                    damageMultiplier += 1;
                }

                if (timeElapsed >= hitTimer * hitMultiplier)
                {
                    damageUnit = true;
                    hitMultiplier += 1;
                    damageTimes = damageMultiplier;
                }
            }
            else
            {

                hitMultiplier = 1;
                damageMultiplier = 1;
                timeElapsed = 0;
                damageAmplifier = 0;
                damageTimes = 1;
                damageUnit = true;
            }

            if (damageUnit)
            {

                MeteorBlock meteor = coll.transform.parent.GetComponent<MeteorBlock>();
                // This return skips the collidingObject assignment at the end, so the star block
                // is not recorded as the current contact.
                if (meteor.type == BLOCK_COLOR.BIG_STAR)
                {
                    Singleton<GameManager>.Instance.ShowStarBoom(this.transform, 1);
                    return;
                }
                else
                {
                    // The booster destroys any other block outright for a flat 10 points, spending
                    // no health.
                    if (this.boosterOn)
                    {
                        Singleton<GameManager>.Instance.GetScore(10);
                        meteor.OnHealthZero(true);
                    }
                    else
                    {
                        // Lowers damage units while they would overkill the block, never below 1.
                        // For example, damagePerHealth 2, block health 5 and 4 units: 8 > 5 gives
                        // 3, 6 > 5 gives 2, 4 ≤ 5 stops at 2.
                        while (damageTimes > 1)
                        {
                            if (damageTimes * damagePerHealth > meteor.health)
                                damageTimes -= 1;
                            else
                                break;
                        }
                        // Units are capped at the remaining health, so health 2 against 3 units
                        // deals 2. With health already 0, the game ends and isAlive goes false.
                        if (damageTimes > this.health)
                        {

                            if (this.health == 0)
                            {
                                Shake(false);
                                meteor.Shake(false);
                                Singleton<GameManager>.Instance.GameOver();
                                isAlive = false;
                                return;
                            }
                            else damageTimes = health;
                        }

                        // criticalRate is a percentage from 0 to 100. A critical doubles both the
                        // damage and the score but not the life spent.
                        bool critical = UnityEngine.Random.Range(0, 100) < criticalRate;
                        meteor.DamageMeteor(damageTimes * damagePerHealth * (critical ? 2 : 1));
                        // Clearing the contact here makes the next block start a fresh schedule
                        // even if no exit callback arrives in between.
                        if (meteor.health <= 0)
                        {
                            collidingObject = null;
                        }
                        Shake(true);

                        if (critical)
                        {
                            meteor.ShowCriticalEffect();
                        }

                        Singleton<GameManager>.Instance.PlayDrillSound();
                        if (meteor.type == BLOCK_COLOR.STAR_BLOCK)
                        {
                            StarDrillingEffect();
                        }
                        else
                        {
                            DrillingEffect();
                        }
                        // Health drops by the units dealt; the score is ten times the block
                        // damage, so 2 units at 1 damage with a critical give 40.
                        this.health -= damageTimes;
                        Singleton<GameManager>.Instance.GetScore(damageTimes * damagePerHealth * (critical ? 2 : 1) * 10);

                    }
                }
            }
        }
        else
        if (coll.gameObject.tag == "Wall")
        {
            // The booster disables an ordinary wall's collider on contact so the player drives
            // through it.
            if (this.boosterOn)
            {
                coll.collider.enabled = false;
            }
        }

        // Every path that does not return early records this contact, including tags other than
        // FrontCollider and Wall.
        collidingObject = coll.gameObject;
    }

    /// <summary>
    /// The DrillerItem is taken from the object itself or, if absent, from its parent; in the
    /// parent case the grandparent is the object that gets hidden. Items with IsConsuming set are
    /// ignored. Each type triggers its effect, and the item's area object is then deactivated.
    /// </summary>
    private void ItemHit(GameObject hitObject)
    {
        if (hitObject.tag == "Item")
        {
            GameObject hitAreaPoint = null;
            DrillerItem item = hitObject.GetComponent<DrillerItem>();

            if (item == null)
            {
                hitAreaPoint = hitObject.transform.parent.parent.gameObject;
                item = hitObject.transform.parent.GetComponent<DrillerItem>();
            }
            else
            {
                hitAreaPoint = item.gameObject;
            }

            if (item.IsConsuming) return;

            switch (item.type)
            {
                case ITEM_TYPE.OIL:
                    Singleton<GameManager>.Instance.PlayLifeSound();
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(232 / 255f, 172 / 255f, 79 / 255f));
                    // Adds the item's amount to health, then zeroes the amount, so any later
                    // pickup of the same item adds nothing.
                    this.health += item.amount;

                    this.lifePlusTween.GetComponent<Text>().text = "+" + item.amount.ToString();
                    item.amount = 0;
                    this.lifePlusTween.ResetToBeginning();
                    this.lifePlusTween.Play();

                    this.lifePlusPump.ResetToBeginning();
                    this.lifePlusPump.PlayForward();

                    this.lifePumping.ResetToBeginning();
                    this.lifePumping.PlayForward();

                    break;
                case ITEM_TYPE.STAR:
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(252 / 255f, 232 / 255f, 117 / 255f));
                    Singleton<GameManager>.Instance.ShowStarBoom(this.transform, 1);
                    break;
                case ITEM_TYPE.BOOSTER:
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(64 / 255f, 172 / 255f, 220 / 255f));
                    Singleton<GameManager>.Instance.Vibrate(500);
                    // The booster itself starts in Update through Booster(true), which also
                    // restarts its timer.
                    this.boosterItemGet = true;
                    break;
                case ITEM_TYPE.MISSILE:
                    Singleton<GameManager>.Instance.Vibrate(500);
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(173 / 255f, 52 / 255f, 52 / 255f));
                    missileFire = true;
                    break;
                case ITEM_TYPE.STAR_CHANGER:
                    Singleton<GameManager>.Instance.Vibrate(500);
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(221 / 255f, 163 / 255f, 37 / 255f));
                    this.starChanger = true;
                    break;
                case ITEM_TYPE.GOLD:
                    Singleton<GameManager>.Instance.PlayOreSound();
                    Singleton<GameManager>.Instance.ShowEatParticle(hitObject.transform, new Color(7 / 255f, 254 / 255f, 255 / 255f));
                    // Gold value is the item amount multiplied by the mineral upgrade from
                    // InitializePlayer.
                    Singleton<GameManager>.Instance.GetScoreByGold(item.amount * this.mineralUpgrade);
                    break;
            }
            hitAreaPoint.SetActive(false);
        }
    }

    private void ItemHit(Collider2D coll)
    {
        ItemHit(coll.gameObject);
    }

    /// <summary>
    /// Reused result buffers for the sideways item rays, 20 hits each.
    /// </summary>
    RaycastHit2D[] Lhit = new RaycastHit2D[20];
    RaycastHit2D[] Lhit2 = new RaycastHit2D[20];
    RaycastHit2D[] Lhit3 = new RaycastHit2D[20];
    RaycastHit2D[] Rhit = new RaycastHit2D[20];
    RaycastHit2D[] Rhit2 = new RaycastHit2D[20];
    RaycastHit2D[] Rhit3 = new RaycastHit2D[20];
    /// <summary>
    /// Item objects seen on each side in the previous frame, compared with the opposite side in the
    /// next one.
    /// </summary>
    List<GameObject> previousR = new List<GameObject>();
    List<GameObject> previousL = new List<GameObject>();
    /// <summary>
    /// Buffer for the forward ray that limits speed; hits beyond 30 are dropped.
    /// </summary>
    RaycastHit2D[] frontHits = new RaycastHit2D[30];

    void OnCollisionEnter2D(Collision2D collision)
    {
        Hit(collision);
    }

    /// <summary>
    /// Triggers collect items directly, alongside the raycast crossing check in Update.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        ItemHit(collision);
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        Hit(collision);
    }

    /// <summary>
    /// Leaving a front collider stops both the block's and the player's shaking. Any exit clears
    /// the current contact, so the next Hit treats its block as new.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "FrontCollider")
        {
            var meteor = collision.transform.parent.GetComponent<MeteorBlock>();
            if (meteor != null)
            {
                meteor.Shake(false);
            }
            Shake(false);
        }
        collidingObject = null;
    }

    private bool mouseDragging = false;
    private bool boosterItemGet = false;
    private Vector2 previousInputPosition, previousTouch;
    private bool missileFire = false;

    private bool starChanger = false;

    public UGUITweenAlpha lifePlusTween;
    public TweenScale lifePlusPump;
    public TweenScale lifePumping;

    /// <summary>
    /// Handle of the running VibratePattern coroutine, or null when none runs.
    /// </summary>
    public Coroutine vibrateRoutine = null;
    private bool stopVibratePattern = false;

    /// <summary>
    /// Repeats: wait while paused, vibrate 400, wait 0.5 s on Android or 1.1 s elsewhere, then
    /// cancel the vibration. The stop flag is checked only at the top of each cycle.
    /// </summary>
    private IEnumerator VibratePattern()
    {
        while (!stopVibratePattern)
        {
            while (Singleton<GameManager>.Instance.isPaused)
            {
                yield return null;
            }
            Singleton<GameManager>.Instance.Vibrate(400);
            if (Application.platform == RuntimePlatform.Android)
                yield return new WaitForSeconds(0.5f);
            else
                yield return new WaitForSeconds(1.1f);
            Singleton<GameManager>.Instance.CancelVibration();
        }
    }

    /// <summary>
    /// Stops the coroutine at once if one is tracked, and also sets the flag that ends a loop still
    /// running.
    /// </summary>
    public void StopVibratePattern()
    {
        if (vibrateRoutine != null)
        {
            StopCoroutine(vibrateRoutine);
            vibrateRoutine = null;
        }
        stopVibratePattern = true;
    }

    /// <summary>
    /// Acts only when the state changes. Turning on starts the particles, the shake tween, a camera
    /// shake and the vibration. Turning off reverses these and puts the sprite back at its rest
    /// offset.
    /// </summary>
    private void Shake(bool on)
    {
        if (prevShake != on)
        {
            prevShake = on;

            if (on)
            {
                // Resetting the flag lets a newly started pattern loop after an earlier stop.
                stopVibratePattern = false;
                particle.Play();
                shake.enabled = on;
                shake.ResetToBeginning();
                shake.PlayForward();
                Singleton<GameManager>.Instance.ShakeCamera(3.0f, 3, 20);

                // At most one vibration coroutine runs. StopVibratePattern clears vibrateRoutine so
                // the next shake can start a new one.
                if (vibrateRoutine == null)
                {
                    vibrateRoutine = StartCoroutine(VibratePattern());
                }
            }
            else
            {
                Singleton<GameManager>.Instance.ShakeCamera(3.0f, 3, 0);
                StopVibratePattern();
                shake.enabled = false;
                particle.Stop();
            }
            if (!on)
            {
                sprite.transform.localPosition = new Vector3(0, -14, 0);
            }
        }
    }

}
