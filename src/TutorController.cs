/*
 * Runs a tap tutorial: taps go to GameController, and after the first tap Update watches the rb's
 * z rotation, slowing time and showing the tutorial while the angle is between 250 and 290
 * degrees, then restoring it in the surrounding band. rb must be assigned before the first tap.
 */
using UnityEngine;

public class TutorController : MonoBehaviour
{
    [SerializeField]
    Rooms rooms;
    [SerializeField]
    GameObject tutorNode;
    [SerializeField]
    GameObject tutorText;

    [HideInInspector]
    public Rigidbody rb;

    int tutorTaps;
    int maxTaps;

    float t;

    bool tutorBegin;

    public void OnEnable()
    {
        if(DataManager.instance.curLevel==0)
        {
            maxTaps = 100;
        }
        else
        {
            maxTaps = 1;
        }

        tutorNode.SetActive(true);
        tutorText.SetActive(true);
    }

    public void OpenJustTap()
    {
        tutorNode.SetActive(true);
    }

    public void OpenTutor()
    {
        tutorNode.SetActive(true);
        tutorText.SetActive(true);

        rooms.ColorTutorPreset();

        // fixedDeltaTime is scaled by the same factor (0.02 × 0.02 = 0.0004), so physics steps
        // keep pace with the slowed clock.
        Time.timeScale = 0.02f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }

    public void CloseTutor()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        tutorNode.SetActive(false);
        tutorText.SetActive(false);
        rooms.ColorReturnPreset();
    }

    public void TutorPressed()
    {
        GameController.instance.TutorShoot();

        t = 0;
        // The first press only starts the tutorial, and later presses are counted, so level 1 ends
        // on the second press and level 0 on the 101st.
        if (tutorBegin)
        {
            tutorTaps++;
            if (tutorTaps >= maxTaps)
            {
                GameController.instance.EndTutor();
            }
        }
        CloseTutor();
        tutorBegin = true;
    }

    void Update()
    {
        t += Time.deltaTime;
        if(tutorBegin && t>0.3f)
        {
            // eulerAngles.z lies in 0–360: 250–290 opens the tutor, 225–250 and 290–315 close it,
            // and other angles change nothing.
            if ((rb.transform.eulerAngles.z>250 && rb.transform.eulerAngles.z<290))
            {
                OpenTutor();
            }
                else if((rb.transform.eulerAngles.z > 225 && rb.transform.eulerAngles.z < 315))
            {
                CloseTutor();
            }
        }
    }
}
