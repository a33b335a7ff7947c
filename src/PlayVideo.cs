using UnityEngine;

/// <summary>
/// Starts and stops the movie shown on this object's renderer.
/// </summary>
public class PlayVideo : MonoBehaviour
{
    public void Play()
    {
        ((MovieTexture)renderer.material.mainTexture).Play();
    }

    public void Stop()
    {
        ((MovieTexture)renderer.material.mainTexture).Stop();
    }
}
