/*
 * Animates a numeric text counting up toward a target. CountUpAmmount adds to the pending amount,
 * and CountUpDifference sets the pending amount from a target total. Every refreshframe fixed
 * steps, FixedUpdate moves part of the pending amount into the displayed total and redraws it with
 * formatstring. Purge zeroes both values and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class Effect_CountItUp : MonoBehaviour {
    
    public Text theText;
    private int framecounter = 0;
    public int refreshframe = 3;
    private int currentTotal = 0;
    private int totalCountUp = 0;
    public int upcountspeed = 1;
    public string formatstring = "0000";

    // Use this for initialization
    void Awake ()
	{
        upcountspeed = 1;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        framecounter++;

        if ((framecounter % refreshframe) == 0)
        {
            // The step is a twentieth of what is still pending, with a minimum of 1, so large
            // jumps slow down near the end. For example, 200 pending gives a step of 10, while 9
            // pending rounds to 0 and is raised to 1.
            upcountspeed = Mathf.Max(1, Mathf.RoundToInt(totalCountUp / 20f));
            
            if (totalCountUp > 0)
            {
                if (totalCountUp >= upcountspeed)
                {
                    currentTotal = currentTotal + upcountspeed;
                    totalCountUp -= upcountspeed;
                    theText.text = currentTotal.ToString(formatstring);
                }
                else
                {
                    currentTotal++;
                    totalCountUp--;
                    theText.text = currentTotal.ToString(formatstring);
                }
            }
        }
    }

    void OnDisable()
    {
    }

    public void CountUpAmmount(int ammount)
    {
        totalCountUp = totalCountUp + ammount;
    }

    public void CountUpDifference(int ammount)
    {
        // Subtracting both the shown and the pending amounts makes the new pending amount equal to
        // target minus shown. For example, target 500, shown 300 and pending 50 give an amount of
        // 150, so pending becomes 200. A target below the shown value leaves pending negative, and
        // nothing counts.
        ammount = ammount - currentTotal;

        ammount = ammount - totalCountUp;

        totalCountUp = totalCountUp + ammount;
    }

    public void Purge()
    {
        currentTotal = 0;
        totalCountUp = 0;
        theText.text = currentTotal.ToString(formatstring);
    }
}
