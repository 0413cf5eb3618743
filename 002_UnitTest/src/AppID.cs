/*
 * Holds one named identifier whose value is either a single string or a list of strings, chosen by
 * its DataTypes value. Unity serializes the private fields, and each typed property exposes its
 * value only while the type matches. Changing the type goes through change_type_and_clear_data,
 * which wipes whatever was stored for the old kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AppID
{
	// ==============================
	// PUBLIC
	// ==============================
	public enum DataTypes
	{
		StringType = 0,
		StringListType,
		
		/// <summary>
		/// MaxTypes is not a real kind of value. As the default of m_type, it makes both StringID
		/// and StringListID read null until a type is set.
		/// </summary>
		MaxTypes
	};
	
	public static readonly Dictionary<string, DataTypes> NAME_TO_DATATYPE = new Dictionary<string, DataTypes>()
	{
		{ "String", DataTypes.StringType },
		{ "string", DataTypes.StringType },
		{ "String List", DataTypes.StringListType },
		{ "string list", DataTypes.StringListType }
	};
	
	[SerializeField]
	private string m_name = string.Empty;

	[SerializeField]
	private DataTypes m_type = DataTypes.MaxTypes;
	
	[SerializeField]
	private string m_id_string = string.Empty;
	
	[SerializeField]
	private List<string> m_id_string_list = null;
	
	public AppID( DataTypes type, string name )
    {
        m_type = type;
        m_name = name;
    }
    
    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }
    
    public DataTypes Type
    {
        get { return m_type; }
    }
    
	public string StringID
    {
        // The setter stores the value whatever the type is, but the getter returns null unless the
        // type is StringType.
        get { return ( m_type == DataTypes.StringType ) ? m_id_string : null; }
		set { m_id_string = value; }
    }
    
    public List<string> StringListID
    {
        get { return ( m_type == DataTypes.StringListType ) ? m_id_string_list : null; }
		set { m_id_string_list = value; }
    }
	
	// =============================================================================
	// public methods
	// =============================================================================
	
	public void change_type_and_clear_data( DataTypes new_type )
	{
		m_type = new_type;
		// This runs after the type change, so both backing fields are reset: the string to empty
		// and the list to null.
		clear_all_data();
	}
	
	// =============================================================================
	// private methods
	// =============================================================================
	
	void clear_all_data()
	{
		StringID = string.Empty;
		StringListID = null;
	}
}
