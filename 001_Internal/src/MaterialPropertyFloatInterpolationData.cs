using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MaterialPropertyFloatInterpolationData
{
  [SerializeField]
  private string m_property_name;
  [SerializeField]
  private float m_start_value;
  [SerializeField]
  private float m_end_value;
  [SerializeField]
  private float m_duration;
  [SerializeField]
  private AnimationCurve m_curve;

  public string PropertyName
  {
    get
    {
      return this.m_property_name;
    }
  }

  public float StartValue
  {
    get
    {
      return this.m_start_value;
    }
  }

  public float EndValue
  {
    get
    {
      return this.m_end_value;
    }
  }

  public float Duration
  {
    get
    {
      return this.m_duration;
    }
  }

  public AnimationCurve Curve
  {
    get
    {
      return this.m_curve;
    }
  }

  /// <summary>
  /// Drives the property from start to end over Duration seconds, shaped by Curve. Time does not
  /// advance while paused.
  /// </summary>
  public IEnumerator interpolate_coroutine(Material target)
  {
    if (target == null) yield break;
    // A zero duration would divide by zero, so the coroutine exits without setting any value.
    if (Duration <= 0.0f) yield break;
    float time = 0.0f;
    float t = 0.0f;
    while (t < 1.0f)
    {
      if (!Main.IsPaused)
      {
        if (target == null)
          yield break;
        // t is checked before it is updated, so the last value written in the loop comes from the
        // frame before t reached 1. The end value is written after the loop.
        target.SetFloat(this.PropertyName, Mathf.Lerp(this.StartValue, this.EndValue, this.Curve.Evaluate(t)));
        time += Time.deltaTime;
        t = time / this.Duration;
      }
      yield return null;
    }
    if (target != null)
      target.SetFloat(this.PropertyName, Mathf.Lerp(this.StartValue, this.EndValue, this.Curve.Evaluate(1.0f)));
    yield break;
  }
}
