/*
 * A serializable record of active seconds, idle seconds and hyper mode time.
 */
using System;

[Serializable]
public class Earnings
{
    public double totalActiveSeconds;
    public double totalIdleSeconds;
    public float hyperModeTime;
}
