/*
 * DataManager.membershipOnScreen follows whether this object is enabled. Close hides it first, so
 * the flag is already false when OnMembershipClosed listeners run.
 */
using System;
using UnityEngine;

public class MembershipScript : MonoBehaviour
{
    public static event Action OnMembershipClosed;

    void OnEnable()
    {
        DataManager.instance.membershipOnScreen = true;
    }

    void OnDisable()
    {
        DataManager.instance.membershipOnScreen = false;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (OnMembershipClosed != null)
        {
            OnMembershipClosed();
        }
    }
}
