/*
 * Exposes the last-awoken instance statically and runs callbackPay only for the exact result
 * "1_productId"; every other string is ignored.
 */
using System;
using UnityEngine;

public class PayCallback : MonoBehaviour
{
    private void Awake()
    {
        Instance = this;
    }
    public static PayCallback Instance { get; private set; }


    public void handleResult(string result)
    {
        if (result == "1_productId")
        {
            if (callbackPay != null)
                callbackPay();
        }
    }

    public Action callbackPay;

} // End of class
