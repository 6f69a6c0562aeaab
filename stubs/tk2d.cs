// Stand-in for 2D Toolkit's UI (tk2dUIToggleButton, tk2dTextMesh, tk2dUIManager): each holds the
// value that the game sets and reads.
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn = true;
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
}

public class tk2dUIManager : MonoBehaviour
{
    public bool InputEnabled = true;

    public static tk2dUIManager Instance { get { return FindObjectOfType(typeof(tk2dUIManager)) as tk2dUIManager; } }
}
