using System.Collections;
using UnityEngine;

/// <summary>
/// Loads what an animal widget shows: its portrait, and its world object, whose prefab is requested
/// asynchronously on the owner before it is created and handed to the owner. The owner stops the
/// loading by stopping its coroutines or by resetting the loader.
/// </summary>
public class AnimalResourceLoader
{
	private Coroutine m_coroutine_load;
	private IWidgetAnimal m_owner;

	public bool IsLoading { get; private set; }

	public void load()
	{
		reset();
		if (m_owner == null)
		{
			return;
		}

		string portrait_name = m_owner.PortraitName;
		if (m_owner.Portrait != null && !string.IsNullOrEmpty(portrait_name))
		{
			m_owner.Portrait.set_texture(portrait_name);
		}

		ResourceID resource_id = m_owner.WorldObjectID;
		if (resource_id == null)
		{
			m_owner.remove_world_object_animal();
			return;
		}

		// The world object already shown is kept when it comes from the same prefab.
		WorldObjectAnimal world_object = m_owner.WorldObjectAnimal;
		if (world_object != null && world_object.ResourceID == resource_id)
		{
			m_owner.refresh_world_object_animal();
			return;
		}

		IsLoading = true;
		TimeHelper.start_coroutine((MonoBehaviour)m_owner, load_coroutine(resource_id), ref m_coroutine_load);
	}

	// The owner stopped all its coroutines, this loader's included.
	public void on_stop_all_coroutines()
	{
		m_coroutine_load = null;
		IsLoading = false;
	}

	public void reset()
	{
		if (m_owner != null && m_coroutine_load != null)
		{
			TimeHelper.stop_coroutine((MonoBehaviour)m_owner, ref m_coroutine_load);
		}
		m_coroutine_load = null;
		IsLoading = false;
	}

	public void set_owner(IWidgetAnimal owner)
	{
		reset();
		m_owner = owner;
	}

	private IEnumerator load_coroutine(ResourceID resource_id)
	{
		ResourceRequest request = ResourceManager.get_request(resource_id);
		if (request == null)
		{
			request = ResourceManager.request_prefab(resource_id);
		}

		if (request != null)
		{
			while (!request.isDone)
			{
				yield return null;
			}
		}

		m_owner.remove_world_object_animal();
		WorldObjectAnimal world_object = ResourceManager.create<WorldObjectAnimal>(resource_id, m_owner.AttachPointWorldObject);
		m_coroutine_load = null;
		IsLoading = false;

		if (world_object != null)
		{
			m_owner.set_world_object_animal(world_object);
			m_owner.refresh_world_object_animal();
		}
	}
}
