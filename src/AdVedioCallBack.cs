/*
 * Exposes the last-awoken instance statically and hands an assigned callback true only when the
 * result string is "1".
 */
using System;
using UnityEngine;

public class AdVedioCallBack : MonoBehaviour
{
    private void Awake()
    {
        Instance = this;
    }
    public static AdVedioCallBack Instance { get; private set; }


    public void handleResult(string result)
    {
        if(callbackFunction !=null)
            callbackFunction(result == "1");
    }

    public Action<bool> callbackFunction;


} // End of class
