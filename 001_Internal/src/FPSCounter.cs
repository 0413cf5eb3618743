/*
 * Measures frame rate by counting Update calls over windows of just over 0.2 seconds of real time,
 * keeping the latest rate, a running mean, and the lowest running mean.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
  private const int MIN_SAMPLE_COUNT_FOR_LOWEST = 10;
  private int m_count;
  private int m_frames;
  private float m_last_interval;
  private float m_fps;
  private float m_current_avg_fps;
  private float m_update_interval = 0.2f;
  private float m_lowest_fps = float.MaxValue;

  public float FPS
  {
    get
    {
      return this.m_fps;
    }
  }

  public float AverageFPS
  {
    get
    {
      return this.m_current_avg_fps;
    }
  }

  public float LowestFPS
  {
    get
    {
      return this.m_lowest_fps;
    }
  }

  private void Update()
  {
    ++this.m_frames;
    float realtimeSinceStartup = Time.realtimeSinceStartup;
    if ((double) realtimeSinceStartup <= (double) this.m_last_interval + (double) this.m_update_interval)
      return;
    this.m_fps = (float) this.m_frames / (realtimeSinceStartup - this.m_last_interval);
    this.m_last_interval = realtimeSinceStartup;
    this.m_frames = 0;
    // Running mean: with an average of 50 and a new reading of 40, the count becomes 2 and the
    // average becomes 50 + (40 - 50) / 2 = 45.
    this.m_current_avg_fps += (this.m_fps - this.m_current_avg_fps) / (float) ++this.m_count;
    // LowestFPS stays at float.MaxValue until ten windows have passed, so early readings never set
    // it.
    if (this.m_count < 10 || (double) this.m_current_avg_fps >= (double) this.m_lowest_fps)
      return;
    this.m_lowest_fps = this.m_current_avg_fps;
  }

  private void Awake()
  {
    this.m_last_interval = Time.realtimeSinceStartup;
  }
}
