/*
 * Serializable definition that pairs a decoration type with a resource ID. Its unique ID and
 * display name both come from the type's cached string, and its sort weight is the type's enum
 * value.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorationDefinition : DefinitionBase
{
	[SerializeField]
	private ResourceID m_resource_id;

	[SerializeField]
	private DecorationType m_decoration_type = DecorationType.Invalid;

	public override string UniqueID
	{
		get
		{
			return EnumCache.DECORATION_TYPE[m_decoration_type];
		}
	}

	public override int SortWeight
	{
		get
		{
			return (int)m_decoration_type;
		}
		set
		{
		}
	}

	public override string DisplayName
	{
		get
		{
			return UniqueID;
		}
	}

	public DecorationType DecorationType
	{
		get
		{
			return m_decoration_type;
		}
	}

	public ResourceID ResourceID
	{
		get
		{
			return m_resource_id;
		}
	}
}
