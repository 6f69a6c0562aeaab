// Stand-in for the tk2d UI window navigation (tk2dUIExtNavigationManager and the demo window
// types): Navigate shows the scene's window object of that name and hides the one it replaces.
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIExtNavigationManager : MonoBehaviour
{
    public enum SlideDirection { Left, Right }

    /// <summary>The window shown now; the scene sets its first one.</summary>
    public GameObject current;

    public static tk2dUIExtNavigationManager Instance { get { return FindObjectOfType(typeof(tk2dUIExtNavigationManager)) as tk2dUIExtNavigationManager; } }

    public void Navigate(string windowName, Dictionary<string, object> args, SlideDirection slideIn, SlideDirection slideOut)
    {
        if(current) current.SetActive(false);
        current = Engine.Find(windowName);
        current.SetActive(true);
        Debug.Log("Window " + windowName + (args == null ? "" : " " + string.Join(", ", args)));
    }
}

public class tk2dUIExtDemoWindowGame : MonoBehaviour {}

public class tk2dUIExtDemoWindowCompleted : MonoBehaviour {}

public class tk2dUIExtDemoWindowStore : MonoBehaviour
{
    public const string NavigationArgKeyTab = "tab";
}
