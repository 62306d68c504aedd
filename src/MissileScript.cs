/*
 * Moves a missile along y at a fixed speed, setting the velocity every physics step and again
 * after each collision, and destroys it after the given duration. On impact it removes the parent
 * of any Wall-tagged object except the side walls, or scores 10 and instantly explodes the block
 * behind a FrontCollider.
 */
using UnityEngine;

public class MissileScript : MonoBehaviour {

    float speed = 0f;

    void FixedUpdate()
    {
        this.GetComponent<Rigidbody2D>().velocity = new Vector2(0, speed);
    }

    public void ShootMissile(float speed, float duration)
    {
        this.speed = speed;
        Invoke("DestroyMissile", duration);
    }

    public void DestroyMissile()
    {
        Destroy(gameObject);
    }

    public void AdjustPositionBackBy(int y)
    {
        Vector3 newPos = this.transform.localPosition;

        // Each unit of y moves the missile 140 local units down.
        newPos.Set(newPos.x, newPos.y - (y * 140), newPos.z);

        this.transform.localPosition = newPos;
    }

    void Hit(Collision2D coll)
    {
        if(coll.gameObject.tag == "Wall")
        {
            if(coll.gameObject.name != "LeftWall" && coll.gameObject.name != "RightWall")
            {
                Destroy(coll.transform.parent.gameObject);
            }
        }
        else if(coll.gameObject.tag == "FrontCollider")
        {
            MeteorBlock block = coll.transform.parent.GetComponent<MeteorBlock>();
            GameManager.Instance.GetScore(10);
            block.OnHealthZero(isInstantDestruction : true);
        }

        this.GetComponent<Rigidbody2D>().velocity = new Vector2(0, speed);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Hit(collision);
    }
}
