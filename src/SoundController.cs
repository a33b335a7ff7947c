/*
 * Reads this object's audio output each frame into spectrumData and keeps the mean of those values
 * as FrequencyAverage. Start sizes the buffer and mutes the source according to GameLogic's sound
 * controller's Muted flag. LoadSong loads a clip through WWW, waits until it is ready, unloads the
 * previous clip and plays the new one.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{

    [SerializeField]
    private int m_channel = 0;
    [SerializeField]
    private int numSamples = 16;
    [SerializeField]
    private float[] spectrumData;
    [SerializeField]
    private float m_frequencyYScale;
    [SerializeField]
    private float m_averageFrequency;
    [SerializeField]
    private Vector4 m_rotationSpeed;
    [SerializeField]
    private Vector4 m_rotationAcceleration;
    [SerializeField]
    private float m_timeToChangeRotationAcceleration;
    [SerializeField]
    private bool m_allMuted;

    [SerializeField]
    private AudioClip m_audioClip;
    [SerializeField]
    private WWW m_www;

    public bool Muted
    {
        get
        {
            return m_allMuted;
        }
    }

    /// <summary>
    /// Indexes at or above numSamples return 0 instead of throwing; negative ones still throw.
    /// </summary>
    public float GetFrequency(int index)
    {
        if (index >= numSamples)
            return 0;

        return spectrumData[index];
    }

    public int FrequencyCount
    {
        get { return numSamples; }
    }

    public float FrequencyAverage
    {
        get { return m_averageFrequency; }
    }

    // Use this for initialization
    void Start()
    {
        // The buffer size is fixed here, so changing numSamples after Start does not resize it.
        spectrumData = new float[numSamples];

        audio.mute = GameLogic.m_instance.m_soundController.Muted;
    }

    // Update is called once per frame
    void Update()
    {
        audio.GetOutputData(spectrumData, m_channel);

        m_averageFrequency = 0;
        for (int i = 0; i < numSamples; i++)
        {
            m_averageFrequency += spectrumData[i];
        }

        // Output values can be negative, so the mean can be negative too; 16 samples summing to
        // 0.8 give 0.05.
        m_averageFrequency /= numSamples;

    }

    public void LoadSong(string filename)
    {
        m_www = new WWW(filename);
        AudioClip audioClip = m_www.GetAudioClip(false, true);

        if (audioClip == null)
        {
            Resources.UnloadAsset(audioClip);

            Debug.LogError("Could not load '" + filename + "'", this);
            return;
        }

        // Blocks the current frame, logging the sample count on each pass, until the clip reports
        // it can play.
        while (audioClip.isReadyToPlay == false)
            Debug.Log(audioClip.samples);


        // The old clip is released before the new one takes its place, so only one loaded clip is
        // held.
        if (m_audioClip)
        {
            Resources.UnloadAsset(m_audioClip);
            Debug.Log("Unloading audio clip", this);
        }

        m_audioClip = audioClip;

        // Play
        this.audio.clip = m_audioClip;
        this.audio.Play();

        Debug.Log("Playing " + filename, this);
    }
}
