using UnityEngine;

/// <summary>
/// Fades the screen in when the scene starts, and out after EndScene. MGWaterGame changes the
/// scene once isEndingIsOver.
/// </summary>
public class MGScreenFade : MonoBehaviour
{
    public float fadeTime = 1.0f;

    public bool sceneStarting = true;
    public bool isEndingIsOver = false;

    private bool sceneEnding = false;

    /// <summary>
    /// How much the screen is covered: 1 is black.
    /// </summary>
    private float cover = 1.0f;

    void Update() {
        if(sceneEnding) {
            cover = Mathf.Min(1.0f, cover + Time.deltaTime / fadeTime);
            isEndingIsOver = (cover >= 1.0f);
        } else if(sceneStarting) {
            cover = Mathf.Max(0.0f, cover - Time.deltaTime / fadeTime);
            sceneStarting = (cover > 0.0f);
        }
    }

    public void EndScene() {
        sceneStarting = false;
        sceneEnding = true;
    }
}
