/*
 * On start, draws 360 yellow debug lines, one per degree, from the origin to a unit circle
 * squashed to half width, with its lower half flattened to a fifth of its height; each line lasts
 * 100 seconds.
 */
using UnityEngine;

public class TestScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        TestNormolizedVector();
    }

    void TestNormolizedVector()
    {
        float angle = 360;
        float an = 360 / angle;

        for (int i = 0; i < angle; i++)
        {
            Vector3 a = new Vector3(Mathf.Sin(an * i * Mathf.Deg2Rad) * 2, Mathf.Cos(an * i * Mathf.Deg2Rad) * 2, 0);
            a.Normalize();
            a.x /= 2;
            if (a.y < 0)
            {
                a.y = a.y - 0.8f* a.y;
            }
            Debug.DrawLine(Vector3.zero, a, Color.yellow, 100f);
        }
    }
}
