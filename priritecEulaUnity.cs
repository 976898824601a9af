/*
 * Lets C# reach a Java EULA helper on Android through Unity's Java bridge: it can read a version,
 * check and acknowledge EULA status, and open an EULA screen. eulaInit must run first, as it
 * builds the helper once from the current Unity activity. Until then, eulaVer returns an empty
 * string, eulaCheck returns false and eulaCheckOK does nothing. eulaView does not need eulaInit,
 * since it calls a static Java method directly.
 */
using UnityEngine;

public class priritecEulaUnity : MonoBehaviour
{
    /// <summary>
    /// Stays null until eulaInit succeeds, and each query method checks it before calling into
    /// Java.
    /// </summary>
    private AndroidJavaObject eulaAndroid;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void eulaInit()
    {
        // Repeated calls keep the first helper instead of building another.
        if (null == eulaAndroid)
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    eulaAndroid = new AndroidJavaObject("priritec.support.kemcoeulalib.priritecEulaClass",
                                    obj_Activity
                                );
                }
            }
        }
    }

    public string eulaVer()
    {
        string ext = string.Empty;

        if (null != eulaAndroid)
        {
            ext = eulaAndroid.Call<string>("EulaVerCheck");
        }

        return ext;
    }

    public bool eulaCheck()
    {
        bool ret = false;

        if (null != eulaAndroid)
        {
            ret = eulaAndroid.Call<bool>("EulaUpCheck");
        }

        return ret;
    }

    public void eulaCheckOK()
    {
        if (null != eulaAndroid)
        {
            eulaAndroid.Call("EulaUpCheckOK");
        }

    }

    public void eulaView()
    {
        // The using blocks release these Java references once the call returns.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {

                using (AndroidJavaClass cls_EulaActivity = new AndroidJavaClass("priritec.support.kemcoeulalib.EulaActivity"))
                {
                    cls_EulaActivity.CallStatic("showEula"
                                , obj_Activity
                                );
                }
            }
        }

    }

    void OnDestroy()
    {

    }
}
