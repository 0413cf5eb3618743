/*
 * Serializable identifier for a loadable asset: path, extension, preload count, async flag and
 * owning asset bundle. Two IDs are equal when bundle type, extension and path match, whatever
 * their other fields.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourceID
{
  [HideInInspector]
  [SerializeField]
  private bool m_is_validated;
  [SerializeField]
  private string m_file_extension;
  [SerializeField]
  private string m_file_path;
  [SerializeField]
  private int m_preload_count;
  [SerializeField]
  private bool m_is_loaded_async;
  [SerializeField]
  private AssetBundleType m_asset_bundle_type = AssetBundleType.Invalid;

  public ResourceID()
  {
  }

  public ResourceID(string file_path, string file_extension)
  {
    this.m_file_path = file_path;
    this.m_file_extension = file_extension;
  }

  /// <summary>
  /// Copies only the path and extension; a null source leaves every field at its default, including
  /// an Invalid bundle type.
  /// </summary>
  public ResourceID(ResourceID source)
  {
    if (source == null)
      return;
    this.m_file_extension = source.FileExtension;
    this.m_file_path = source.FilePath;
  }

  public AssetBundleType AssetBundleType
  {
    get
    {
      return this.m_asset_bundle_type;
    }
  }

  public string FileExtension
  {
    get
    {
      return this.m_file_extension;
    }
  }

  public string FilePath
  {
    get
    {
      return this.m_file_path;
    }
  }

  public int PreloadCount
  {
    get
    {
      return this.m_preload_count;
    }
  }

  public bool IsLoadedAsync
  {
    get
    {
      return this.m_is_loaded_async;
    }
    set
    {
      this.m_is_loaded_async = value;
    }
  }

  public bool IsUI
  {
    get
    {
      // True for "UI/" anywhere in the path, such as "Assets/UI/Button". The path must be set,
      // because Contains is called on it.
      return this.m_file_path.Contains("UI/");
    }
  }

  public bool IsValidated
  {
    get
    {
      return this.m_is_validated;
    }
  }

  /// <summary>
  /// Reference checks come first, so null equals null and null never equals an instance, and
  /// neither side is dereferenced.
  /// </summary>
  public static bool operator ==(ResourceID left_side, ResourceID right_side)
  {
    if (object.ReferenceEquals(left_side, null))
      return object.ReferenceEquals(right_side, null);
    if (object.ReferenceEquals(right_side, null))
      return object.ReferenceEquals(left_side, null);
    return left_side.AssetBundleType == right_side.AssetBundleType && left_side.FileExtension == right_side.FileExtension && left_side.FilePath == right_side.FilePath;
  }

  public static bool operator !=(ResourceID left_side, ResourceID right_side)
  {
    return !(left_side == right_side);
  }

  public override bool Equals(object obj)
  {
    // Goes through operator ==, so Equals and == give the same answer.
    return obj is ResourceID && (ResourceID) obj == this;
  }

  public override int GetHashCode()
  {
    return base.GetHashCode();
  }
}
