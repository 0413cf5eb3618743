/*
 * Loads prefabs and textures and keeps pools of ResourceBase instances, keyed by file path, so
 * objects can be reused instead of instantiated again. create and create<T> pop from the pool for
 * ResourceID.FilePath, or load and instantiate when the pool is empty, then attach the object to a
 * parent and notify its UI owners. return_to_pool pushes instances back and parks them deactivated
 * under the recycling bin; preload tops a pool up toward PreloadCount, and unload destroys up to
 * that many. Loading tries the asset bundle first and falls back to Resources, either
 * synchronously or through one cached asynchronous request per path.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : ManagerSingleton<ResourceManager>
{
    /// <summary>
    /// Lists are created lazily by get_pool_list, so any lookup through it also adds an empty entry
    /// for that path.
    /// </summary>
    private static Dictionary<string, List<ResourceBase>> s_pool_objects = new Dictionary<string, List<ResourceBase>>();
    /// <summary>
    /// Pending asynchronous loads keyed by file path, shared by load_async, request_prefab,
    /// get_request and clear_request.
    /// </summary>
    private static Dictionary<string, ResourceRequest> s_requests = new Dictionary<string, ResourceRequest>();
    /// <summary>
    /// load_texture only reads this cache; a missing or destroyed entry makes it load from
    /// Resources without storing the result.
    /// </summary>
    private static Dictionary<string, Texture2D> s_textures = new Dictionary<string, Texture2D>();

    public ResourceManager()
    {
    }

    public static T create<T>(ResourceID resource_id, Transform parent, bool reset_transform = true) where T : ResourceBase
    {
        if (resource_id == null)
        {
            return null;
        }

        // UI resources need a parent, because attach_to_parent finds the owning UIBase and
        // WidgetBase through it; without one, nothing is created.
        if (resource_id.IsUI && parent == null)
        {
            return null;
        }

        // May be null when the prefab fails to load or lacks T; attach_to_parent ignores null.
        T t = get_pool_resource<T>(resource_id);
        attach_to_parent(t, parent, resource_id.IsUI, reset_transform);
        return t;
    }

    public static GameObject create(ResourceID resource_id, Transform parent = null, bool reset_transform = true)
    {
        if (resource_id == null)
        {
            return null;
        }

        if (resource_id.IsUI && parent == null)
        {
            return null;
        }

        GameObject obj = null;
        // A fresh instance made here gets no ResourceFilePath, unlike the ones create<T> makes.
        ResourceBase pool_resource = get_pool_resource(resource_id.FilePath);
        if (pool_resource == null)
        {
            GameObject go = load_prefab(resource_id);
            if (go != null)
            {
                obj = Object.Instantiate<GameObject>(go);
                // Removes Unity's "(Clone)" suffix so the instance carries the prefab's name.
                obj.name = obj.name.Replace("(Clone)", null);
            }
        }
        else
        {
            obj = pool_resource.gameObject;
        }

        attach_to_parent(obj, parent, resource_id.IsUI, reset_transform);
        return obj;
    }

    public static void clear_request(ResourceID resource_id)
    {
        if (resource_id == null)
        {
            return;
        }

        if (s_requests.ContainsKey(resource_id.FilePath))
        {
            s_requests.Remove(resource_id.FilePath);
        }
    }

    public static ResourceRequest get_request(ResourceID resource_id)
    {
        if (resource_id == null)
        {
            return null;
        }

        ResourceRequest request = null;
        s_requests.TryGetValue(resource_id.FilePath, out request);
        return request;
    }

    public static bool is_in_pool(ResourceID resource_id)
    {
        if (resource_id == null)
        {
            return false;
        }

        List<ResourceBase> list = null;
        if (!s_pool_objects.TryGetValue(resource_id.FilePath, out list))
        {
            return false;
        }

        return list.Count > 0;
    }

    /// <summary>
    /// Membership is checked by reference, in the pool for the instance's own ResourceFilePath.
    /// </summary>
    public static bool is_in_pool<T>(T pool_resource) where T : ResourceBase
    {
        if (pool_resource == null)
        {
            return false;
        }

        List<ResourceBase> list = null;
        if (!s_pool_objects.TryGetValue(pool_resource.ResourceFilePath, out list))
        {
            return false;
        }

        return list.Contains(pool_resource);
    }

    public static bool is_texture_loaded(string texture_name)
    {
        return s_textures.ContainsKey(texture_name);
    }

    public static T load<T>(ResourceID resource_id) where T : Object
    {
        if (resource_id == null)
        {
            return null;
        }

        if (string.IsNullOrEmpty(resource_id.FilePath))
        {
            return null;
        }

        T local = null;
        // The bundle is tried only when the id names one; a null result, from an unloaded bundle
        // or a missing asset, falls through to Resources.
        if (resource_id.AssetBundleType != AssetBundleType.Invalid)
        {
            local = load_from_asset_bundle<T>(resource_id, resource_id.FilePath);
        }

        if (local == null)
        {
            // Asynchronous ids return null until the request for this path is done, so callers
            // call load again later; load_async reuses the same request across those calls.
            if (resource_id.IsLoadedAsync)
            {
                local = load_async<T>(resource_id, resource_id.FilePath);
            }
            else
            {
                local = Resources.Load<T>(resource_id.FilePath);
            }
        }

        return local;
    }

    public static GameObject load_prefab(ResourceID resource_id)
    {
        if (resource_id == null)
        {
            return null;
        }

        GameObject obj = load<GameObject>(resource_id);
        if (obj == null)
        {
            return null;
        }

        return obj;
    }

    public static Texture2D load_texture(string texture_name)
    {
        Texture2D local = null;
        // A cached texture that Unity has destroyed compares equal to null, so it is loaded again.
        if ((!s_textures.TryGetValue(texture_name, out local) || (local == null)))
        {
            local = Resources.Load(texture_name, typeof(Texture2D)) as Texture2D;
        }

        return local;
    }

    public static void preload<T>(ResourceID resource_id, Transform parent = null) where T : ResourceBase
    {
        if (resource_id == null || resource_id.PreloadCount <= 0)
        {
            return;
        }

        // num is the shortfall; for example, PreloadCount 5 with 2 pooled gives 3 calls to
        // create<T>, and 5 or more pooled returns here.
        int num = resource_id.PreloadCount - get_pool_list(resource_id.FilePath).Count;
        if (num <= 0)
        {
            return;
        }

        // Every item is created before any is returned, so create<T> cannot pop an instance made
        // in this same loop.
        List<T> list = new List<T>(num);
        while (num > 0)
        {
            T item = create<T>(resource_id, parent, false);
            if (item != null)
            {
                list.Add(item);
            }

            num--;
        }

        while (list.Count > 0)
        {
            T component = list.pop();
            // return_to_pool also deactivates the object and moves it under the recycling bin,
            // because send_to_recycling is true.
            NGUITools.SetActive(component, false);
            return_to_pool(component, true);
        }
    }

    public static ResourceRequest request_prefab(ResourceID resource_id)
    {
        return request_prefab<GameObject>(resource_id);
    }

    public static ResourceRequest request_prefab<T>(ResourceID resource_id) where T : Object
    {
        // An existing request for the path is returned as it is, even if it has already finished.
        ResourceRequest request = get_request(resource_id);
        if (request != null)
        {
            return request;
        }

        if (string.IsNullOrEmpty(resource_id.FilePath))
        {
            return null;
        }

        // If the request is already done, load_async removes it again, and get_request then
        // returns null.
        load_async<T>(resource_id, resource_id.FilePath);
        return get_request(resource_id);
    }

    public static void return_to_pool(ResourceBase resource, bool send_to_recycling = true)
    {
        if (resource == null)
        {
            return;
        }

        // Repeated returns of the same instance are ignored, so it is listed in its pool at most
        // once through this method.
        List<ResourceBase> list = get_pool_list(resource.ResourceFilePath);
        if (list.Contains(resource))
        {
            return;
        }

        list.Add(resource);


        // With send_to_recycling false, the object stays active and keeps its current parent.
        if (!send_to_recycling)
        {
            return;
        }

        GameObject gameObject = resource.gameObject;
        if (gameObject == null)
        {
            return;
        }

        NGUITools.SetActive(gameObject, false);
        gameObject.transform.parent = Main.RecyclingBin;
    }

    public static void unload(ResourceID resource_id)
    {
        if (resource_id == null || resource_id.PreloadCount <= 0)
        {
            return;
        }

        List<ResourceBase> list = get_pool_list(resource_id.FilePath);
        if (list == null)
        {
            return;
        }

        int i = 0;
        // Destroys at most PreloadCount pooled instances; ids with no preload count leave the pool
        // untouched.
        while (i < resource_id.PreloadCount && list.Count > 0)
        {
            GameHelper.destroy_object(list.pop());
            i++;
        }
    }

    private static void attach_to_parent(GameObject obj, Transform parent, bool is_ui, bool reset_transform)
    {
        if (obj == null)
        {
            return;
        }

        UIBase componentInParent = null;
        WidgetBase widget_base = null;
        if (parent != null)
        {
            obj.transform.parent = parent;
            // Owners are looked up only for UI ids; Unity's GetComponentInParent also checks the
            // parent object itself.
            componentInParent = is_ui ? parent.GetComponentInParent<UIBase>() : null;
            widget_base = is_ui ? parent.GetComponentInParent<WidgetBase>() : null;
        }

        if (componentInParent != null)
        {
            componentInParent.on_resource_attached(obj);
        }

        if (widget_base != null)
        {
            widget_base.on_resource_attached(obj);
        }

        // Runs after reparenting, so the reset applies to the transform's local values under the
        // new parent.
        if (reset_transform)
        {
            GameHelper.reset_locals(obj.transform);
        }
    }

    private static void attach_to_parent(ResourceBase resource, Transform parent, bool is_ui, bool reset_transform)
    {
        if (resource == null)
        {
            return;
        }

        attach_to_parent(resource.gameObject, parent, is_ui, reset_transform);
    }

    private static List<ResourceBase> get_pool_list(string pool_key)
    {
        List<ResourceBase> list = null;
        // A missing or null list is replaced by a new, stored empty list, so callers never get
        // null.
        if (!s_pool_objects.TryGetValue(pool_key, out list) || (list == null))
        {
            list = new List<ResourceBase>(3);
            s_pool_objects[pool_key] = list;
        }

        return list;
    }

    private static T get_pool_resource<T>(ResourceID resource_id) where T : ResourceBase
    {
        if (resource_id == null)
        {
            return null;
        }

        T local = get_pool_resource(resource_id.FilePath) as T;
        if (local != null)
        {
            return local;
        }

        GameObject go = load_prefab(resource_id);
        if (go == null)
        {
            return null;
        }

        GameObject instance = Object.Instantiate<GameObject>(go);
        instance.name = instance.name.Replace("(Clone)", null);

        // An instance whose prefab lacks a T component is destroyed, and null is returned.
        local = instance.GetComponent<T>();
        if (local == null)
        {
            GameHelper.destroy(instance);
            return null;
        }

        // Recording the path lets return_to_pool and is_in_pool<T> file the instance under the key
        // it was loaded from.
        local.ResourceFilePath = resource_id.FilePath;
        return local;
    }

    private static ResourceBase get_pool_resource(string pool_key)
    {
        List<ResourceBase> list = get_pool_list(pool_key);
        if (list.Count == 0)
        {
            return null;
        }

        return list.pop();
    }

    private static T load_async<T>(ResourceID resource_id, string path) where T : Object
    {
        if (resource_id == null || string.IsNullOrEmpty(path))
        {
            return null;
        }

        ResourceRequest request = null;
        // Only one request exists per path; later calls reuse it instead of starting another load.
        if (!s_requests.TryGetValue(resource_id.FilePath, out request))
        {
            request = Resources.LoadAsync<T>(path);
            s_requests[resource_id.FilePath] = request;
        }

        if ((request == null) || (request.isDone == false))
        {
            return null;
        }

        // The entry is removed after completion, so the next call starts a new load.
        s_requests.Remove(resource_id.FilePath);
        return request.asset as T;
    }

    private static T load_from_asset_bundle<T>(ResourceID resource_id, string path) where T : Object
    {
        if (resource_id == null)
        {
            return null;
        }

        AssetBundle assetBundle = AssetBundleManager.get_asset_bundle(resource_id.AssetBundleType);
        if (assetBundle == null)
        {
            return null;
        }

        T local = null;
        // Bundle asset names are the path plus the id's FileExtension, whereas Resources paths
        // carry no extension.
        string assetName = path + resource_id.FileExtension;
        if (resource_id.IsLoadedAsync)
        {
            // The async path also loads from the bundle that was just fetched, since Resources
            // cannot find bundle assets.
            local = assetBundle.LoadAsset<T>(assetName);
        }
        else
        {
            local = assetBundle.LoadAsset<T>(assetName);
        }

        return local;
    }
}
