using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Create a subclass and override the various menus, and/or add menu item via add_menu_item().
/// Moved out of Automation class to make code more modular and easier to
/// maintain going forward.
/// </summary>
public abstract class AutomationDataRequestMenu : MonoBehaviour {
    #region Data Request Menu Keys
    // this key and "Resources" should always be accessible with two-finger touch (no swipe)
    private const string KEY_DATA_REQUEST_MENU_ORIGIN = "DataRequestMenuOrigin";
    private const string KEY_DATA_REQUEST_MENU = "DataRequestMenu";
    private const string KEY_GENERAL_STATUS = "GeneralStatus";
    private const string KEY_RESOURCES = "Resources";
    private const string KEY_BUTTONS = "Buttons";
    private const string KEY_POLL_CURRENT_COLLISION = "PollCurrentTouchCollisionData";

    private const string KEY_VARIABLE_OVERRIDES_EXTREMELY_VERBOSE_LOGGING = "VariableOverridesExtremelyVerboseLogging";
    private const string KEY_EXPORT_LOCAL_VARIABLES = "ExportLocalVariables";
    private const string KEY_EXPORT_DASHBOARD_VARIABLES = "ExportDashboardVariables";
    private const string KEY_EXPORT_DEFAULT_VARIABLES = "ExportDefaultVariables";
    private const string KEY_CLOSE_APPLICATION = "CloseApplication";

    #endregion

    // these are hard-coded helpers for alpha to iterate through the first few first touchable items
    // we will need to eventually add a whole new layer of automation scanning input, but this will
    // do fine, we need to focus on client code for now
    private const string COLLISION_DETECTION_INTERVAL_CONFIG_KEY = "CollisionDetectionPixelSkip";
    private const string COLLISION_DETECTION_NUM_PARENTS_CONFIG_KEY = "CollisionDetectionNumParents";
    private const int RAYCAST_MAX_DISTANCE = 5;
    private bool m_updated_once = false;

	/// <summary>
	/// If this variable is false, then the only item that will
	/// be logged will be the 'activate owner and child names' item;
	/// </summary>
	private bool m_is_menu_active = false;

	private Vector2 m_menu_origin = Vector2.zero;
	private List<MenuItemInfo> m_menu_items = new List<MenuItemInfo>();
    private Dictionary<string, object> m_data_request_menu_dict = new Dictionary<string, object>();
    #region Common Variables of Interest
    private int m_collision_detection_interval = 5;
    private int m_collision_num_parent_levels = 4;
    #endregion

    /// <summary>
    /// Menu setup and the touch hook happen only when automation is enabled, so disabled builds
    /// never subscribe to touches.
    /// </summary>
    protected virtual void Start() {
        // just make sure we can actually accept an input, there's no need to spam us when there's no
        // automation!
        if (!Automation.Instance.IsEnabled) {
            return;
        }

        object dict_value;
        if (Automation.Instance.ConfigOptions.TryGetValue(KEY_DATA_REQUEST_MENU_ORIGIN, out dict_value)) {

            // The origin must be a two-element numeric array such as [10, 200]. Anything else
            // leaves it at (0,0).
            IList array = dict_value as IList;
            if (array == null || array.Count != 2) {
                LoggerUtilities.log_raw("AutomationDataRequestMenu: Expected 2-element array for key: " + KEY_DATA_REQUEST_MENU_ORIGIN,
                        "AutomationDataRequestMenu", LogLevel.LogVerbose);
            } else {
                try {
                    Vector2 menu_origin = new Vector2(Convert.ToSingle(array[0]), Convert.ToSingle(array[1]));
                    m_menu_origin = menu_origin;
                } catch (Exception e) {
                    LoggerUtilities.log_raw("AutomationDataRequestMenu: Couldn't convert array elements to float for key: " +
                            KEY_DATA_REQUEST_MENU_ORIGIN + ", " + e.ToString(), "AutomationDataRequestMenu", LogLevel.LogVerbose);
                    m_menu_origin = Vector2.zero;
                }
            }
        }

        if (Automation.Instance.ConfigOptions.TryGetValue(COLLISION_DETECTION_INTERVAL_CONFIG_KEY, out dict_value)) {
            int inter = 0;
            // Parsing goes through ToString, so a JSON 5.0 fails and the default is kept. An
            // interval of 0 or less would loop forever in the collision poll.
            bool success = int.TryParse(dict_value.ToString(), out inter);
            if (success) {
                m_collision_detection_interval = inter;
            }
        }

        if (Automation.Instance.ConfigOptions.TryGetValue(COLLISION_DETECTION_NUM_PARENTS_CONFIG_KEY, out dict_value)) {
            int num = 0;
            bool success = int.TryParse(dict_value.ToString(), out num);
            if (success) {
                m_collision_num_parent_levels = num;
            }
        }

		// Each item's index is its registration order, and it sits at origin.y plus that index.
		// The first item, index 0, toggles the menu on and off.
		add_menu_item(KEY_DATA_REQUEST_MENU, on_data_request_menu);
		add_menu_item(KEY_GENERAL_STATUS, on_general_status_menu);
		add_menu_item(KEY_RESOURCES, on_resources_menu);
        add_menu_item(KEY_BUTTONS, on_buttons_menu);
        add_menu_item(KEY_VARIABLE_OVERRIDES_EXTREMELY_VERBOSE_LOGGING, on_extremely_verbose_logging_menu);
        add_menu_item(KEY_EXPORT_LOCAL_VARIABLES, () => { return on_export_variables_menu(ABTestManager.VariableValueType.Local); });
        add_menu_item(KEY_EXPORT_DASHBOARD_VARIABLES, () => { 
            return on_export_variables_menu(ABTestManager.VariableValueType.Dashboard); });
        add_menu_item(KEY_EXPORT_DEFAULT_VARIABLES, () => { 
            return on_export_variables_menu(ABTestManager.VariableValueType.CodeDefault); });
        add_menu_item(KEY_CLOSE_APPLICATION, on_close_application_menu);

		// This has to stay paired with the unsubscribe in OnDestroy to keep the delegate from
		// outliving the object.
		InputManager.OnTouchResultEvent += on_touch_result_listener;

	}

    protected virtual void Update() {

        // NOTE: this is -not- an efficient first frame processor.
        // first frame update before this is typically pretty far into the loading process:
        // OBB extraction may be occurring, Assets are being loading and not necessarily
        // all loaded, given AB testing, MessageTable loading, etc.
        if (!m_updated_once) {
            m_updated_once = true;
            Automation.log("--- Game Initialized (first frame shown) ---");
        }
    }

    protected void add_menu_item(string name, Func<Dictionary<string, object>> request_function) {
        // The position is fixed when the item is added. With origin (10, 200), the third item is
        // published at [10, 202].
        m_data_request_menu_dict[name] = new float[] { m_menu_origin.x, m_menu_origin.y + m_menu_items.Count };
		m_menu_items.Add(new MenuItemInfo(name, request_function));
	}

    protected abstract Dictionary<string, object> on_general_status_menu();

    protected abstract Dictionary<string, object> on_resources_menu();

	void OnDestroy() {
		InputManager.OnTouchResultEvent -= on_touch_result_listener;
	}

	private Dictionary<string, object> on_data_request_menu() {
        m_data_request_menu_dict["Active"] = m_is_menu_active;
        return m_data_request_menu_dict;
	}

    protected virtual Dictionary<string, object> on_buttons_menu() {
        var dict = new Dictionary<string, object>() {
            { KEY_POLL_CURRENT_COLLISION, poll_current_available_touch_collision() },
        };
        return dict;

	}

    protected virtual Dictionary<string, object> on_extremely_verbose_logging_menu() {
        // Each selection flips the setting, so selecting it twice restores the original value.
        ABVariableFileOverrides.ExtremelyVerboseValueLoggingEnabled = !ABVariableFileOverrides.ExtremelyVerboseValueLoggingEnabled;
        return null;
    }

    protected virtual Dictionary<string, object> on_export_variables_menu(ABTestManager.VariableValueType output_this_type) {
        ABVariableFileOverrides.Instance.export_variable_state(string.Empty, output_this_type);
        return null;
    }

    private Dictionary<string, object> on_close_application_menu() {
        // In the editor nothing happens, and the dictionary is still returned so the request gets
        // logged.
        if (Application.isEditor) {
        }
        else if (Platforms.platform == Platform.Android) {
            Application.Quit();
        } else
        {
            force_ios_exception();
        }
        return m_data_request_menu_dict;
	}

    private static void force_ios_exception() {
        DeviceUtilities.fatal_assert("AutomationDataRequestMenu: Forcing iOS Fatal Exception to quit application!");
    }

    
	private void on_touch_result_listener(List<TouchResult> results) {

		// begin phase is the first time a touch came up
		foreach (TouchResult result in results) {

			if (result.Phase != TouchPhase.Began) {
				continue;
			}

			// these calculations *were not* done relative to the bottom left if the screen, 
			// instead they were left off from the graphic center of the screen, simply add / subtract
			// the origin to get the translation from unity space to device space
			Vector2 real_coordinate = translate_touch_position(result.ScreenTouchPosition);

			// The x coordinate must match exactly, so only taps on the origin column count.
			if (real_coordinate.x != m_menu_origin.x) {
				continue;
			}

			if (real_coordinate.y < m_menu_origin.y) {
				continue;
			}

			handle_menu_input(real_coordinate);
		}
    }

    // tranlsates from portrait-based origin to un-rotated origin
    // we avoid Display and Screen.width, because they can fail on iOS if the device is not
    // initially frames in landscape, because they are queried once, not on demand
    private Vector2 translate_touch_position(Vector2 unity_touch_position) {
        return DeviceUtilities.transform_unity_to_device_coordinates(unity_touch_position);
    }

	private void handle_menu_input(Vector2 touch_position) {
		// Rounding maps a touch at y = origin + 2.4 to item 2. Item 0 always runs, and the others
		// run only while the menu is active.
		int index = (int)Math.Round(touch_position.y - m_menu_origin.y);

		if (index == 0) {
			// The toggle happens before the check below, so item 0 logs the new Active state.
			m_is_menu_active = !m_is_menu_active;
		}

		if (m_is_menu_active || index == 0) {

			if (m_menu_items.is_index_valid(index)) {
				var element = m_menu_items[index];
				Automation.log(element.Name, element.RequestFunction());
			}
		}
	}

    private Dictionary<string, string> poll_current_available_touch_collision() {
        Camera[] all_cameras = Camera.allCameras;
        // Cameras are sorted by descending depth so that the frontmost camera with a physics hit
        // wins.
        Array.Sort(all_cameras, (Camera a, Camera b) => { return b.depth.CompareTo(a.depth); });
        var names = new Dictionary<string, List<Vector2>>();
        Vector3 touch_position = MathHelper.VECTOR3_ZERO;
        // Screen points are sampled every interval pixels. Each named object reports the rounded
        // mean of its hit positions in device coordinates.
        for (int i = 0; i < Screen.height; i += m_collision_detection_interval) {
            touch_position.y = i;
            for (int j = 0; j < Screen.width; j += m_collision_detection_interval) {
                touch_position.x = j;
                Transform target = null;
                if (UICamera.Raycast(touch_position)) {
                    target = UICamera.mRayHitObject.transform;
                }
                if (target == null) {
                    foreach (Camera camera in all_cameras) {
                        RaycastHit hit;
                        // The physics fallback runs only when NGUI hit nothing. It ignores layers
                        // the camera does not cull and layers the InputManager ignores.
                        if (Physics.Raycast(camera.ScreenPointToRay(touch_position), out hit, RAYCAST_MAX_DISTANCE, camera.cullingMask & ~InputManager.Instance.IgnoredLayerMask)) {
                            target = hit.collider.transform;
                            break;
                        }
                    }
                }
                if (target != null) {
                    Vector2 position = translate_touch_position(new Vector2(j, i));
                    List<Vector2> positions;
                    if (names.TryGetValue(form_object_name(target), out positions)) {
                        positions.Add(position);
                    } else {
                        positions = new List<Vector2>();
                        positions.Add(position);
                        names[form_object_name(target)] = positions;
                    }
                }
            }
        }
        Dictionary<string, string> ret = new Dictionary<string, string>();
        foreach(KeyValuePair<string, List<Vector2>> kvp in names) {
            Vector2 average = new Vector2(kvp.Value.Average(x => x.x), kvp.Value.Average(y => y.y));
            ret[kvp.Key] = String.Format("[{0}, {1}]", Mathf.Round(average.x), Mathf.Round(average.y));
        }
        return ret;
    }

    private string form_object_name(Transform target) {
        string full_name = target.name;
        // The name is prefixed with up to N ancestors, for example "Root.Panel.Button" when N = 2,
        // which separates objects that share a name.
        for (int i = 0; i < m_collision_num_parent_levels && target.parent != null; ++i) {
            target = target.parent;
            full_name = target.name + "." + full_name;
        }
        return full_name;
    }

    // this is nested to minimize cluttering the namespace
    private class MenuItemInfo {
        public string Name;
        public Func<Dictionary<string, object>> RequestFunction;

        public MenuItemInfo(string name, Func<Dictionary<string, object>> request_function) {
            Name = name;
            RequestFunction = request_function;
        }
    }

}
