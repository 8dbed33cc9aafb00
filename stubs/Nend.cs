// Stand-in for the nend ad SDK: no ad service here, each call prints one line of what it would do.
using System;
using UnityEngine;

public class NendAdBanner : MonoBehaviour
{
    public void Show()
    {
        Console.WriteLine("[ad] banner shown");
    }
}

public class NendAdInterstitial
{
    public static readonly NendAdInterstitial Instance = new NendAdInterstitial();

    public void Load(string apiKey, string spotId)
    {
        Console.WriteLine("[ad] interstitial loaded for spot " + spotId);
    }

    public void Show()
    {
        Console.WriteLine("[ad] interstitial shown");
    }
}
