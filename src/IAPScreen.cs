using UnityEngine;

// SKELETON: to be filled.
public class IAPScreen : GameScreen
{
    public static string coinDoublerItemId = "com.priralin.coindoubler";
    public bool forceBuy;
}
