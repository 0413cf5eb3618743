/*
 * Rebuilds the bezier path on each play as a straight vertical run from the runtime start point.
 * It reuses the y steps of the cached curve, and x stays fixed at the start.
 */
using UnityEngine;

/// <summary>
/// NGUI widget to display numbers
/// </summary>
public abstract class FlyoffVertical : FlyoffBase {
  // DATA ======================================================================
  protected Vector3[] m_points;
  protected float[] m_dy;
  protected int m_count;

  // LOGIC =====================================================================
  public override void play(Choreography.Options options) {
    if (m_dy == null) {
      cache_dy();
    }

    var start = m_bezier.get_start(options.BezierOptions);
    float x = start.x;
    float y = start.y;

    for (int i = 0; i < m_count; i++) {
      // m_dy[0] is never set, so the first point equals start; cached y 0, 10, 25 from start y 100
      // gives 100, 110, 125.
      y += m_dy[i];
      m_points[i] = new Vector3(x, y, 0.0f);
    }
    
    m_bezier.set_points(m_points);

    options.BezierOptions.Start = null;

    base.play(options);
  }

  // PROTECTED =================================================================
  protected void cache_dy() {
    m_count = m_bezier.CachedPoints.Length;

    m_points = new Vector3[m_count];
    m_dy = new float[m_count];

    for (int i = 1; i < m_count; i++) {
      m_dy[i] = m_bezier.CachedPoints[i].y - m_bezier.CachedPoints[i - 1].y;
    }
  }
}
