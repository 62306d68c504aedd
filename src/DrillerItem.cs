/*
 * Describes a collectible item. InitializeDrillerItem sets its type and amount, picks a sprite
 * visual for most types, and rearms the one-time pickup flag that IsConsuming reads. Only the oil
 * type shows the amount sprite.
 */
using UnityEngine;

public class DrillerItem : MonoBehaviour
{
    public AF_SPRITE_ANI sprite;
    public int amount;
    public ITEM_TYPE type;
    public AF_SPRITE_ANI numberSprite;

    /// <summary>
    /// A value of 1 means the item can still be claimed. IsConsuming clears it on the first read,
    /// and InitializeDrillerItem sets it back.
    /// </summary>
    int consume = 1;

    readonly object _locker = new object();

    /// <summary>
    /// A read that claims the item: the first read after initialization returns false and flips the
    /// flag, and every later read returns true, so only one caller consumes the item. The lock
    /// keeps two threads from both seeing false.
    /// </summary>
    public bool IsConsuming
    {
        get
        {
            lock (_locker)
            {
                if (consume == 1)
                {
                    consume = 0;
                    return false;
                }

                else
                {
                    return true;
                }
            }
        }
    }

    public void InitializeDrillerItem(ITEM_TYPE type, int amount)
    {
        this.amount = amount;
        this.type = type;

        if (numberSprite != null)
        {
            numberSprite.gameObject.SetActive(false);
            numberSprite.SetFrame(amount);
        }

        if(sprite != null)
        {
            sprite.gameObject.transform.localScale = Vector3.one;
        }

        consume = 1;

        switch (type)
        {
            case ITEM_TYPE.OIL:
                sprite.m_visual_id = 40015;
                numberSprite.gameObject.SetActive(true);
                break;
            case ITEM_TYPE.STAR:
                break;
            case ITEM_TYPE.BOOSTER:
                sprite.m_visual_id = 40063;
                break;
            case ITEM_TYPE.MISSILE:
                sprite.m_visual_id = 40062;
                break;
            case ITEM_TYPE.STAR_CHANGER:
                sprite.m_visual_id = 40054;
                break;
            case ITEM_TYPE.GOLD:
                sprite.m_visual_id = 40056;
                sprite.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                break;
        }
    }
}
