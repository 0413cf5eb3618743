/*
 * Serializable definition keyed by one AspectRatio value that holds UI anchors and two parallel
 * offset arrays, one default and one for banners. The enum value also supplies the display name
 * and unique ID, both looked up in EnumCache.ASPECT_RATIO.
 */
using UnityEngine;

/// <summary>
/// Aspect Ratio Definition
/// </summary>
[System.Serializable]
public class AspectRatioDefinition : DefinitionBase {
  // properties ================================================================
  public UIAnchor[] Anchors {
    get { return m_anchors; }
  }
  public float[] AnchorOffsetsBanners {
    get { return m_anchor_offsets_banners; }
  }
  public float[] AnchorOffsetsDefault {
    get { return m_anchor_offsets_default; }
  }
  public AspectRatio AspectRatio {
    get { return m_aspect_ratio; }
  }
  public override string DisplayName {
    get { return EnumCache.ASPECT_RATIO[m_aspect_ratio]; }
  }
  public override int SortWeight {
    get { return (int)m_aspect_ratio; }
    // Sort order is fixed to the enum's integer value, so assignments are ignored.
    set { }
  }
  public override string UniqueID {
    get { return EnumCache.ASPECT_RATIO[m_aspect_ratio]; }
  }

  [SerializeField]
  private UIAnchor[] m_anchors;
  [SerializeField]
  private float[] m_anchor_offsets_default;
  [SerializeField]
  private float[] m_anchor_offsets_banners;
  [SerializeField]
  private AspectRatio m_aspect_ratio = global::AspectRatio.Ratio_9_16;
}
