/*
 * A pooled block that loses health from hits, shows crack sprites and critical-hit flashes, and
 * pays out stars. InitializeBlock prepares it for each use. DamageMeteor subtracts health and, for
 * star blocks, queues star gains. Update plays the queued criticals and star gains, swaps crack
 * sprites, and calls OnHealthZero once health reaches zero. OnHealthZero turns the big star into a
 * one-shot explosion, and Update deactivates the object when that animation pauses.
 * ChangeToBigStar instead turns the block into a collectible, and StarEaten awards its single
 * star.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeteorBlock : MonoBehaviour {
    public int health;
    public AF_SPRITE_ANI bigStar;
    public SpriteRenderer sprite;
    public AF_SPRITE_ANI healthNumber;

    public BLOCK_COLOR type;
    public TweenScale shake;
    public SpriteRenderer crackSprite;
    public ParticleSystem destructionParticle;
    public GameObject starGainEffect;
    public List<AF_SPRITE_ANI> criticals;
    public List<BoxCollider2D> sideColliders;
    public BoxCollider2D frontCollider;

    

    public DrillerItem whenChangeToStar;

    bool firstHit = false;
    /// <summary>
    /// Health given to InitializeBlock; the crack thresholds and the star payout are computed from
    /// it, not from current health.
    /// </summary>
    int healthAtStart;

    int starReceived = 0;
    int starMax = 0;
    /// <summary>
    /// Star gain effects still queued; Update plays one every starGainDelay seconds, so three
    /// queued take about 0.45 s.
    /// </summary>
    int starGain;
    float starGainDelay = 0.15f;
    GameManager gman;
    /// <summary>
    /// Critical hits requested through ShowCriticalEffect that Update has not shown yet.
    /// </summary>
    int criticalHitCount = 0;
    /// <summary>
    /// Set once the block explodes; it stops Update from calling OnHealthZero again and freezes the
    /// health number and cracks.
    /// </summary>
    bool healthZeroCalled = false;
    float timeElapsed = 0;

    /// <summary>
    /// Each crack stage plays its sound once per block life; InitializeBlock clears both flags.
    /// </summary>
    bool crackFirstPlayed = false;
    bool crackSecondPlayed = false;

    /// <summary>
    /// Resets a pooled block for reuse, crack flags, firstHit and starReceived included.
    /// </summary>
    public void InitializeBlock(int health, BLOCK_COLOR type)
    {
        if (gman == null)
        {
            gman = GameManager.Instance;
        }

        // Hidden and set back to the looping setup that OnHealthZero switched to a one-shot
        // explosion.
        bigStar.gameObject.SetActive(false);

        this.type = type;
        sprite.enabled = true;

        bigStar.m_isLoop = true;
        bigStar.m_visual_id = 40055;
        bigStar.m_isPause = false;
        bigStar.SetTime(0);

        // Types without a case here, such as BIG_STAR, keep whatever sprite the pooled renderer
        // last had.
        switch (type)
        {
            case BLOCK_COLOR.STAR_BLOCK:
                sprite.sprite = GameManager.Instance.GetBlockSprite("gold_block");
                break;
            case BLOCK_COLOR.RANGE_1:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block0");

                break;
            case BLOCK_COLOR.RANGE_2:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block1");
                break;
            case BLOCK_COLOR.RANGE_3:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block2");
                break;
            case BLOCK_COLOR.RANGE_4:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block3");
                break;
            case BLOCK_COLOR.RANGE_5:

                sprite.sprite = GameManager.Instance.GetBlockSprite("block4");

                break;
            case BLOCK_COLOR.RANGE_6:

                sprite.sprite = GameManager.Instance.GetBlockSprite("block5");
                break;
            case BLOCK_COLOR.RANGE_7:

                sprite.sprite = GameManager.Instance.GetBlockSprite("block6");

                break;
            case BLOCK_COLOR.RANGE_8:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block7");


                break;
            case BLOCK_COLOR.RANGE_9:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block8");


                break;
            case BLOCK_COLOR.RANGE_10:
                sprite.sprite = GameManager.Instance.GetBlockSprite("block9");



                break;
        }

        this.health = health;

        healthAtStart = health;
        starGain = 0;
        starReceived = 0;
        firstHit = crackFirstPlayed = crackSecondPlayed = false;

        bool canTakeStar = whenChangeToStar.IsConsuming;

        healthZeroCalled = false;

        healthNumber.gameObject.SetActive(true);
        frontCollider.enabled = true;

        // Undoes ChangeToBigStar: the side colliders go back to Wall-tagged triggers on
        // RaycastLayer.
        foreach (BoxCollider2D col in sideColliders)
        {
            col.gameObject.tag = "Wall";
            col.gameObject.layer = LayerMask.NameToLayer("RaycastLayer");
            col.enabled = true;
            col.isTrigger = true;
        }
        shake.enabled = false;

        // These are the same resting scales that Shake(false) restores.
        sprite.transform.localScale = new Vector3(100, 100, 0);
        crackSprite.transform.localScale = new Vector3(100, 100, 0);
        shake.transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {

        // handle critical animation
        for (int i = 0; i < criticalHitCount; ++i)
        {
            // ProcessCriticalHit decrements criticalHitCount, which is also the loop bound: with 3
            // pending, i=0 leaves 2, i=1 leaves 1, and the loop stops, so one waits for the next
            // frame.
            this.ProcessCriticalHit();
        }

        // handle critical animation not working bug
        for (int i = 0; i < criticals.Count; ++i)
        {
            // Any critical animation that has paused is hidden so it does not stay on screen.
            if(criticals[i].m_isPause == true)
            {
                criticals[i].gameObject.SetActive(false);
            }
        }

        // handle star
        if(starGain > 0)
        {
            // The timer only advances while star gains are queued, and each gain waits a full
            // starGainDelay.
            timeElapsed += Time.deltaTime;

            if(timeElapsed >= starGainDelay)
            {
                timeElapsed = 0;

                starGain--;

                StarGainEffect();
            }
        }
        // handle explosion animation
        if(bigStar.m_isPause == true && healthZeroCalled == true)
        {
            // The block has exploded and its one-shot big-star animation has paused, so the block
            // leaves the scene.
            this.gameObject.SetActive(false);
        }

        // handle health zero
        if (healthZeroCalled == false && health <= 0)
        {
            OnHealthZero(false);

            crackSprite.gameObject.SetActive(false);
        }

        if (healthZeroCalled == true)
        {
            return;
        }

        // The health value is used directly as the frame index of the number animation.
        healthNumber.SetFrame(health);
        // With healthAtStart 20, health below 6 shows crack1 and health below 14 shows crack0; the
        // 30% check comes first, so the deeper crack wins.
        if (healthAtStart * 0.3 > health)
        {
            crackSprite.sprite = GameManager.Instance.GetBlockSprite("crack1");
            crackSprite.gameObject.SetActive(true);
            if (!crackFirstPlayed)
            {
                crackFirstPlayed = true;
                GameManager.Instance.PlayMeteorCrackSound();
            }
        }
        else if (healthAtStart*0.7 > health)
        {
            crackSprite.sprite = GameManager.Instance.GetBlockSprite("crack0");
            crackSprite.gameObject.SetActive(true);
            if (!crackSecondPlayed)
            {
                crackSecondPlayed = true;
                GameManager.Instance.PlayMeteorCrackSound();
            }
        }
        else
        {
            crackSprite.gameObject.SetActive(false);
        }
    }

    public void ShowCriticalEffect()
    {
        // Only queues the effect; Update plays the queued ones.
        ++criticalHitCount;
    }

    public void ProcessCriticalHit()
    {
        --criticalHitCount;
        

        // Integer Random.Range excludes the upper bound, so any index of criticals can be picked;
        // the list needs at least one entry.
        int rand = UnityEngine.Random.Range(0, criticals.Count);

        criticals[rand].gameObject.SetActive(true);
        criticals[rand].SetTime(0);
        criticals[rand].m_isPause = false;
    }

    public void Shake(bool on)
    {
        if (on == true)
        {
            // A running tween is left alone, so repeated hits don't restart the shake.
            if (shake.enabled == false)
            {
                shake.ResetToBeginning();
                shake.PlayForward();
            }
        }
        else
        {
            shake.enabled = false;
        }
        TweenScale crackTween = crackSprite.GetComponent<TweenScale>();
        if (on == true)
        {
            if (crackTween.enabled == false)
            {
                crackTween.ResetToBeginning();
                crackTween.PlayForward();
            }
        }
        else
        {
            crackTween.enabled = false;
        }
        // Puts back the resting scales, because disabling a tween leaves the objects wherever the
        // animation stopped.
        if (on == false)
        {
            this.shake.transform.localScale = new Vector3(1, 1, 0);
            this.sprite.transform.localScale = new Vector3(100, 100, 0);
            crackSprite.transform.localScale = new Vector3(100, 100, 0);
        }

    }

    void DelayedDestruction(float min, float max)
    {
        // Float Random.Range, so the particle starts at a random time between min and max seconds.
        float rand = UnityEngine.Random.Range(min, max);
        
        Invoke("DestructionParticlePlay", rand);
    }

    void DestructionParticlePlay()
    {
        destructionParticle.Play();
    }

    public void ChangeToBigStar()
    {
        bigStar.gameObject.SetActive(true);

        // The block art and number go away and the front collider stops blocking, while the side
        // colliders become Item triggers on ItemRaycast.
        sprite.enabled = false;
        whenChangeToStar.InitializeDrillerItem(ITEM_TYPE.STAR, 1);

        DestructionParticlePlay();

        bigStar.m_visual_id = 40055;

        // BIG_STAR makes the STAR_BLOCK branches in DamageMeteor and OnHealthZero skip their
        // payouts.
        type = BLOCK_COLOR.BIG_STAR;

        healthNumber.gameObject.SetActive(false);
        frontCollider.enabled = false;

        foreach (BoxCollider2D col in sideColliders)
        {
            col.gameObject.tag = "Item";
            col.gameObject.layer = LayerMask.NameToLayer("ItemRaycast");
            col.isTrigger = true;
        }
    }

    public void StarEaten()
    {
        GameManager.Instance.GetStar(1);

        this.gameObject.SetActive(false);
    }

    public void DamageMeteor(int hitPoint)
    {
        Shake(true);

        if (type == BLOCK_COLOR.STAR_BLOCK)
        {
            if (firstHit == false)
            {
                firstHit = true;
            }

            int star = 2;

            // The star count doubles per 10 starting health: healthAtStart 25 gives 24/10+1 = 3,
            // so star = 2*2*2 = 8, which becomes 6 after the subtraction, and damagePerStar = 25/7
            // = 3.
            for (int i = 1; i < ((healthAtStart - 1) / 10) + 1; ++i)
            {
                star *= 2;
            }

            star -= 2;

            int damagePerStar = healthAtStart / (star+1);

            // starReceived only moves forward, and only as far as the highest threshold already
            // passed; each threshold passed plays one star gain effect.
            for (int i = starReceived; i < star; ++i)
            {
                // This runs before health is reduced below, so the current hit's damage only
                // counts on the next call; with damagePerStar 3 and 7 damage already taken,
                // thresholds 1 and 2 pay out (3 < 7, 6 < 7).
                if ((i + 1) * damagePerStar < healthAtStart - health)
                {
                    starReceived = i + 1;
                    ++starGain;
                }
            }
        }


        health -= hitPoint;
    }

    public void StarGainEffect()
    {
        GameManager.Instance.PlayStarGainSound();

        GameObject gs = GameObject.Instantiate(starGainEffect, transform, false);
        gs.transform.localPosition = new Vector3(0, 95f, -10f);

    }

    /// <summary>
    /// Explodes the block: it hides the visuals, turns off every child collider, and switches the
    /// big star to a non-looping explosion. isInstantDestruction limits a star block's reward to a
    /// single star.
    /// </summary>
    public void OnHealthZero(bool isInstantDestruction = false)
    {
        // Also when a missile or the booster calls this directly, Update hides the block once the
        // explosion ends.
        healthZeroCalled = true;
        sprite.enabled = false;
        
        Shake(false);

        DestructionParticlePlay();
        
        healthNumber.gameObject.SetActive(false);
        sprite.enabled = false;
        bigStar.gameObject.SetActive(true);
        bigStar.m_isLoop = false;
        bigStar.m_visual_id = 40017;

        Vector3 lp = transform.localPosition;

        lp.z = -1f;

        transform.localPosition = lp;

        // Disables each active BoxCollider2D under the block, front and sides included, so nothing
        // collides with the wreck.
        BoxCollider2D [] cols = GetComponentsInChildren<BoxCollider2D>();

        foreach (BoxCollider2D col in cols)
        {
            col.enabled = false;
        }


        // star block star gain
        if (type == BLOCK_COLOR.STAR_BLOCK)
        {
            int star = 2;

            // This is the same doubling as in DamageMeteor without the minus 2: healthAtStart 25
            // sends 8 to ShowStarBoom, and an instant destruction sends 1.
            for (int i = 1; i < ((healthAtStart - 1) / 10) + 1; ++i)
            {
                star *= 2;
            }

            if (isInstantDestruction == true)
            {
                star = 1;
            }

            GameManager.Instance.ShowStarBoom(transform, star);
        }
        GameManager.Instance.PlayMeteorBreakSound();


    }
}
