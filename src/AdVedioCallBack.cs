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
        if (result == "1")
        {

            if(callbackFunction !=null)
                callbackFunction(true);
        }
    }

    public Action<bool> callbackFunction;


} // End of class
