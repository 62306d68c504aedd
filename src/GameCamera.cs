/*
 * Follows the player vertically at a fixed offset, with x locked to its start position, and adds
 * random jitter while a shake runs.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public Transform Player;
    public float y_diff;

    public float shakeRangeX;
    public float shakeRangeY;
    public float shakeTime = 0f;
    public float shakeElapsed = 0f;

    float initialX;

    private void Start()
    {
        initialX = transform.localPosition.x;
    }

    /// <summary>
    /// Runs after every Update, so the player's movement this frame is already applied. A shake
    /// runs while the elapsed time is below shakeTime, so Shake(0.3f) jitters for about 0.3
    /// seconds.
    /// </summary>
    private void LateUpdate()
    {
        var targetPos = new Vector3(initialX, Player.localPosition.y - y_diff, 0);

        // 쉐이킹 중이라면
        if (shakeElapsed < shakeTime)
        {
            targetPos.x += Random.Range(-shakeRangeX, shakeRangeX);
            targetPos.y += Random.Range(-shakeRangeY, shakeRangeY);
        }

        transform.localPosition = targetPos;
    }


    public void Shake(float time)
    {
        shakeTime = time;
        shakeElapsed = 0f;
    }

    private void Update()
    {
        shakeElapsed += Time.deltaTime;
    }
}
