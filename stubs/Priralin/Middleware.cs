// Stand-in for the maker's middleware library: the app store the build is for, and the per-frame
// updates that the game hands to it. It also drives the billing stand-in once a frame.
using System.Collections.Generic;
using UnityEngine;

public enum AppStore
{
    OneOneStore,
    Amazon,
    SAMSUNG
}

public static class Middleware
{
    public delegate void UpdateDelegate();

    private static Priralin.ConfigFileContents config;
    private static AppStore appStore;
    private static List<UpdateDelegate> updateDelegates = new List<UpdateDelegate>();

    /// <summary>
    /// Starts the middleware afresh with the given settings and store.
    /// </summary>
    public static void Init(Priralin.ConfigFileContents contents, AppStore store)
    {
        config = contents;
        appStore = store;
        updateDelegates.Clear();
    }

    public static AppStore GetAppStore()
    {
        return appStore;
    }

    public static void AddUpdateDelegate(UpdateDelegate d)
    {
        updateDelegates.Add(d);
    }

    public static void RemoveUpdateDelegate(UpdateDelegate d)
    {
        updateDelegates.Remove(d);
    }

    public static void Update(MonoBehaviour behaviour)
    {
        InAppPurchaseManager.Get().Update();
        foreach (UpdateDelegate d in updateDelegates.ToArray())
        {
            d();
        }
    }

    public static void OnPause()
    {
    }

    public static void OnResume()
    {
    }

    public static void Shutdown()
    {
    }
}
