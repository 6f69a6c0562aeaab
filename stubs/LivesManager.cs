// Stand-in for ExaGames' lives manager (ExaGames.Common.LivesManager): a count of lives up to
// MaxLives, kept in PlayerPrefs so that each scene's manager sees the same lives.
using UnityEngine;

namespace ExaGames.Common
{
    public class LivesManager : MonoBehaviour
    {
        public int MaxLives = 5;

        public int Lives
        {
            get { return PlayerPrefs.GetInt("Lives", MaxLives); }
            private set {
                if(value != Lives) Debug.Log("Lives: " + value);
                PlayerPrefs.SetInt("Lives", value);
            }
        }

        public void ConsumeLife() { if(Lives > 0) Lives--; }
        public void GiveOneLife() { if(Lives < MaxLives) Lives++; }
        public void FillLives() { Lives = MaxLives; }
    }
}
