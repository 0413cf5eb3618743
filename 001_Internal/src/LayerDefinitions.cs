/*
 * Looks up three named Unity layers by name on first use and caches their indices, using -1 to
 * mean not yet looked up.
 */
using System;
using UnityEngine;

public static class LayerDefinitions
{
  private static int s_layer_map = -1;
  private static int s_layer_map_focus = -1;
  private static int s_layer_ui = -1;

  public static int Map
  {
    get
    {
      // NameToLayer returns -1 for an unknown name, so if the layer is missing from the project
      // the lookup repeats on every access and the property stays -1.
      if (LayerDefinitions.s_layer_map == -1)
        LayerDefinitions.s_layer_map = LayerMask.NameToLayer("Map");
      return LayerDefinitions.s_layer_map;
    }
  }

  public static int MapFocus
  {
    get
    {
      if (LayerDefinitions.s_layer_map_focus == -1)
        LayerDefinitions.s_layer_map_focus = LayerMask.NameToLayer("MapSelected");
      return LayerDefinitions.s_layer_map_focus;
    }
  }

  public static int UI
  {
    get
    {
      if (LayerDefinitions.s_layer_ui == -1)
        LayerDefinitions.s_layer_ui = LayerMask.NameToLayer("UI");
      return LayerDefinitions.s_layer_ui;
    }
  }

  public static string get_name(int layer)
  {
    // UI is checked first, so if two names resolve to the same index, "UI" is returned.
    if (layer == LayerDefinitions.UI)
      return "UI";
    if (layer == LayerDefinitions.Map)
      return "Map";
    if (layer == LayerDefinitions.MapFocus)
      return "MapSelected";
    return "TODO";
  }

  public static bool is_map(int layer)
  {
    if (layer != LayerDefinitions.Map)
      return layer == LayerDefinitions.MapFocus;
    return true;
  }

  public static bool is_map(Component component)
  {
    if (component == null)
      return false;
    else
      return LayerDefinitions.is_map(ZooHelper.get_layer(component));
  }
}
