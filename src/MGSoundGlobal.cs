using UnityEngine;

/// <summary>
/// Persistent singleton that plays the background music across scene loads. Its AudioSource is
/// the music.
/// </summary>
public class MGSoundGlobal : MonoBehaviour
{
    private static MGSoundGlobal _instance = null;

    public static MGSoundGlobal Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gobj = new GameObject("BGM");
                DontDestroyOnLoad(gobj);
                _instance = gobj.AddComponent<MGSoundGlobal>();

                AudioSource bgm = gobj.AddComponent<AudioSource>();
                bgm.loop = true;
                bgm.Play();
            }
            return _instance;
        }
    }
}
