using UnityEngine;

/// <summary>
/// The pages of a level window, turned by the player's swipe.
/// </summary>
public class MGLevelPager : MonoBehaviour
{
    public int currentPage = 0;

    public int GetCurrentPage() {
        return currentPage;
    }
}
