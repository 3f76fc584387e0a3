/*
 * Moves a jellyfish across the screen at 45% of screen height, from one edge to the other over
 * five seconds, and destroys it at the end. Each frame it scans objects tagged Bubble for one that
 * is not on the grid and lies within 70 units. The first such hit grants bubbles through
 * PlayerManager and destroys the jellyfish.
 */
using UnityEngine;

// 해파리. 화면을 가로질러 헤엄치고, 날아가는 버블에 맞으면 버블 수를 더해준다.
public class Jellyfish : MonoBehaviour
{
    private const float SWIM_TIME = 5f;
    private const float HIT_DISTANCE = 70f;

    private Vector3 vStart;
    private Vector3 vEnd;
    private float fTime;
    private bool bInit = false;

    public void InitJellyfish(bool _bRight)
    {
        float fY = Screen.height * 0.45f;
        // Starting and ending 60 units beyond the edges keeps it offscreen at both ends of the
        // swim.
        vStart = new Vector3(_bRight ? Screen.width + 60f : -60f, fY, 0);
        vEnd = new Vector3(_bRight ? -60f : Screen.width + 60f, fY, 0);
        transform.position = vStart;
        fTime = 0f;
        bInit = true;
    }

    void Update()
    {
        // Update does nothing until InitJellyfish has been called.
        if (bInit == false)
            return;

        fTime += Time.deltaTime;
        // For example, at 2.5 s the jellyfish is halfway across. Lerp clamps the fraction at 1, so
        // the last frame lands exactly on vEnd.
        transform.position = Vector3.Lerp(vStart, vEnd, fTime / SWIM_TIME);
        if (fTime >= SWIM_TIME)
        {
            Destroy(gameObject);
            return;
        }

        GameObject[] objBubbleArray = GameObject.FindGameObjectsWithTag("Bubble");
        for (int i = 0; i < objBubbleArray.Length; i++)
        {
            Bubble bubble = objBubbleArray[i].GetComponent<Bubble>();
            if (bubble == null || bubble.GetOnGrid())   // the shot in flight: grid bubbles are on it, popped ones re-tagged
                continue;

            if (Vector2.Distance(bubble.transform.position, transform.position) < HIT_DISTANCE)
            {
                // bInit is cleared so that nothing more happens before Destroy takes effect at the
                // end of the frame.
                bInit = false;
                PlayerManager.Instance.AddBubble_Jellyfish(transform.position);
                Destroy(gameObject);
                return;
            }
        }
    }
}
