using UnityEngine;

/// <summary>
/// The level select window of one group. levels lists its levels as the level manager last
/// reloaded them: each locked, or with its best stars.
/// </summary>
public class MGLevelWindow : MonoBehaviour
{
    public string groupName;
    public MGLevelPager pager;
    public string[] levels = new string[0];
}
