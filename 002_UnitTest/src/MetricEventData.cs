/*
 * Describes one metrics event: a required name, three category strings, at most one value that is
 * an int, a double or a string, and a dictionary of extra key/value data. Every public constructor
 * fills the arguments it does not take with string.Empty or null and chains down to the private
 * constructor. That constructor validates the arguments, copies the extra data and mirrors the
 * value into the dictionary under "Value". Equality, hashing and sorting rest only on the name and
 * the three categories, while ToString and NameToString render the event for display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


/// For encapsulation of event values by type.
[DebuggerDisplay("Name={EventName}, Primary={PrimaryType}, Secondary={SecondaryType}, Tertiary={TertiaryType}, Value={ValueToString}")]
public class MetricEventData : System.IComparable
{
    /// <summary>
    /// Each omitted category becomes string.Empty rather than null, because the private constructor
    /// rejects null categories. The null here resolves to the overload that takes a Dictionary.
    /// </summary>
    public MetricEventData(string event_name) :
        this(event_name, string.Empty, string.Empty, string.Empty, null)
    {
    }


    public MetricEventData(
        string event_name,
        string primary_type) :
        this(event_name, primary_type, string.Empty, string.Empty, null)
    {
    }


    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type) :
        this(event_name, primary_type, secondary_type, string.Empty, null)
    {
    }


    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type) :
        this(event_name, primary_type, secondary_type, tertiary_type, null)
    {
    }
    
    
    /// <summary>
    /// The dictionary is passed on as given. A null dictionary is allowed and leaves the extra data
    /// empty.
    /// </summary>
    public MetricEventData(
        string event_name,
        Dictionary<string, string> additional_data) :
        this(event_name, string.Empty, additional_data)
    {
    }

	
    /// <summary>
    /// The int, double and string overloads differ only in which nullable slot of the private
    /// constructor receives the value, so an instance holds at most one kind of value.
    /// </summary>
    public MetricEventData(
        string event_name,
        Dictionary<string, string> additional_data,
        int event_value) :
        this(event_name, string.Empty, additional_data, event_value)
    {
    }

	
    public MetricEventData(
        string event_name,
        Dictionary<string, string> additional_data,
        double event_value) :
        this(event_name, string.Empty, additional_data, event_value)
    {
    }

	
    public MetricEventData(
        string event_name,
        Dictionary<string, string> additional_data,
        string event_value) :
        this(event_name, string.Empty, additional_data, event_value)
    {
    }

    
    public MetricEventData(
        string event_name,
        string primary_type,
        Dictionary<string, string> additional_data) :
        this(event_name, primary_type, string.Empty, additional_data)
    {
    }
	

    public MetricEventData(
        string event_name,
        string primary_type,
        Dictionary<string, string> additional_data,
        int event_value) :
        this(event_name, primary_type, string.Empty, additional_data, event_value)
    {
    }
	

    public MetricEventData(
        string event_name,
        string primary_type,
        Dictionary<string, string> additional_data,
        double event_value) :
        this(event_name, primary_type, string.Empty, additional_data, event_value)
    {
    }
	

    public MetricEventData(
        string event_name,
        string primary_type,
        Dictionary<string, string> additional_data,
        string event_value) :
        this(event_name, primary_type, string.Empty, additional_data, event_value)
    {
    }
	
	
    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        Dictionary<string, string> additional_data) :
        this(event_name, primary_type, secondary_type, string.Empty, additional_data)
    {
    }
	

    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        Dictionary<string, string> additional_data,
        int event_value) :
        this(event_name, primary_type, secondary_type, string.Empty, additional_data, event_value)
    {
    }

	
    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        Dictionary<string, string> additional_data,
        double event_value) :
        this(event_name, primary_type, secondary_type, string.Empty, additional_data, event_value)
    {
    }

	
    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        Dictionary<string, string> additional_data,
        string event_value) :
        this(event_name, primary_type, secondary_type, string.Empty, additional_data, event_value)
    {
    }
	
    
    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type,
        Dictionary<string, string> additional_data) :
        this(event_name, primary_type, secondary_type, tertiary_type, additional_data, null, null, null)
    {
    }
	

    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type,
        Dictionary<string, string> additional_data,
        int event_value) :
        this(event_name, primary_type, secondary_type, tertiary_type, additional_data, event_value, null, null)
    {
    }


    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type,
        Dictionary<string, string> additional_data,
        double event_value) :
        this(event_name, primary_type, secondary_type, tertiary_type, additional_data, null, event_value, null)
    {
    }


    public MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type,
        Dictionary<string, string> additional_data,
        string event_value) :
        this(event_name, primary_type, secondary_type, tertiary_type, additional_data, null, null, event_value)
    {
    }
    
    
    /// <summary>
    /// Every public constructor sets at most one of int_value, double_value and string_value. This
    /// is what lets ValueToString and ToString pick the value by a fixed order.
    /// </summary>
    private MetricEventData(
        string event_name,
        string primary_type,
        string secondary_type,
        string tertiary_type,
        Dictionary<string, string> additional_data,
        int? int_value,
        double? double_value,
        string string_value)
	{
		// A null or empty event name is rejected, but empty categories are allowed and mean that
		// level is absent.
		if (string.IsNullOrEmpty(event_name))
		{
			throw new ArgumentException ("event_name cannot be null or empty", "event_name");
		}
		
		if (primary_type == null)
		{
			throw new ArgumentNullException ("primary_type");
		}
		
		if (secondary_type == null)
		{
			throw new ArgumentNullException ("secondary_type");
		}
		
		if (tertiary_type == null)
		{
			throw new ArgumentNullException ("tertiary_type");
		}
        
        this.EventName = event_name;
        this.PrimaryType = primary_type;
        this.SecondaryType = secondary_type;
        this.TertiaryType = tertiary_type;
        // A new dictionary is always created, so the caller's entries are copied and later changes
        // to the caller's dictionary do not reach this event. Values widen from string to object
        // so add_data can store any type.
        this.AdditionalData = new Dictionary<string, object>();

        if (!additional_data.is_null_or_empty())
        {
            foreach (var data in additional_data)
            {
                this.AdditionalData[data.Key] = data.Value;
            }
        }
		
		ValueInt	= int_value;
		ValueDouble = double_value;
		ValueString = string_value;
		
		var value_string = ValueToString;
		if (value_string != null)
		{
			// This runs after the caller's data is copied, so it overwrites any "Value" key the
			// caller supplied. For example, an int value of 42 stores "42".
			AdditionalData["Value"] = value_string;
		}
	}


    public string EventName
    {
        get;
        private set;
    }


    public string PrimaryType
    {
        get;
        private set;
    }


    public string SecondaryType
    {
        get;
        private set;
    }


    public string TertiaryType
    {
        get;
        private set;
    }


    public Dictionary<string, object> AdditionalData
    {
        get;
        private set;
    }

	
	public int? ValueInt
	{
		get;
		private set;
	}
	
	
	public bool IsValueInt
	{
		get
		{
			return ValueInt.HasValue;
		}
	}


	public double? ValueDouble
	{
		get;
		private set;
	}


	public bool IsValueDouble
	{
		get
		{
			return ValueDouble.HasValue;
		}
	}
	
	
	public string ValueString
	{
		get;
		private set;
	}
	
	
	public bool IsValueString
	{
		get
		{
			return ValueString != null;
		}
	}
	
	
	public bool HasEventValue
	{
		get
		{
			return IsValueInt || IsValueDouble || IsValueString;
		}
	}
	
	
	/// <summary>
	/// Checks int, then double, then string, and returns null when there is no value. The double is
	/// formatted with the current culture, so 2.5 may appear as "2,5".
	/// </summary>
	public string ValueToString
	{
		get
		{
			if (IsValueInt)
			{
				return ValueInt.ToString();
			}
			else if (IsValueDouble)
			{
				return ValueDouble.ToString();
			}
			else if (IsValueString)
			{
				return ValueString;
			}			
			
			return null;
		}
	}


    /// <summary>
    /// Prefixes the name with each non-empty category, innermost first, so the result reads from
    /// primary down to the event name. For example, primary "Shop", empty secondary, tertiary
    /// "Gems" and name "Buy" give "Shop: Gems: Buy".
    /// </summary>
    public string NameToString
    {
        get
        {
            var name = EventName;

            if (!string.IsNullOrEmpty(TertiaryType))
            {
                name = TertiaryType + ": " + name;
            }

            if (!string.IsNullOrEmpty(SecondaryType))
            {
                name = SecondaryType + ": " + name;
            }

            if (!string.IsNullOrEmpty(PrimaryType))
            {
                name = PrimaryType + ": " + name;
            }

            return name;
        }
    }
	
	
	/// <summary>
	/// Merges into the existing data, replacing values for keys already present, including "Value".
	/// It returns this so calls can be chained, and a null or empty dictionary leaves the event
	/// unchanged.
	/// </summary>
	public MetricEventData add_data(Dictionary<string, object> additional_data)
	{
		if (additional_data.is_null_or_empty())
		{
			return this;
		}
		
		foreach (var data_pair in additional_data)
		{
			AdditionalData[data_pair.Key] = data_pair.Value;
		}
		
		return this;
	}
    
    
    /// <summary>
    /// Compares this object to another for sorting.
    /// </summary>
    /// <param name="obj">Object.</param>
    public int CompareTo(object obj)
    {
        // A null or non-MetricEventData object makes this return 1, so such entries sort before
        // every MetricEventData.
        if (obj == null) return 1;
        
        var event_data = obj as MetricEventData;
        if (event_data == null) return 1;

        // Orders by event name first and falls back to the next category only when everything
        // before it is equal. string.CompareTo is culture-sensitive.
        int result = this.EventName.CompareTo(event_data.EventName);
        if (result == 0) result = this.PrimaryType.CompareTo(event_data.PrimaryType);
        if (result == 0) result = this.SecondaryType.CompareTo(event_data.SecondaryType);
        if (result == 0) result = this.TertiaryType.CompareTo(event_data.TertiaryType);

        return result;
    }


    /// <summary>
    /// Equality ignores the value and the extra data, so two events with the same name and
    /// categories are equal even when their values differ. This matches CompareTo returning 0 for
    /// them.
    /// </summary>
    public override bool Equals(object obj)
    {
        var event_data = obj as MetricEventData;
        if (event_data == null) return false;

        return event_data.PrimaryType == this.PrimaryType
            && event_data.SecondaryType == this.SecondaryType
            && event_data.TertiaryType == this.TertiaryType
            && event_data.EventName == this.EventName;
    }


    public override int GetHashCode()
    {
        // Combines the same four strings that Equals compares, so equal events always hash alike.
        // None of them can be null, because the constructor rejects null names and categories and
        // the setters are private.
        return 
              this.PrimaryType.GetHashCode()
            ^ this.SecondaryType.GetHashCode()
            ^ this.TertiaryType.GetHashCode()
            ^ this.EventName.GetHashCode();
    }


    public override string ToString()
    {
        return this.ToString(null);
    }


    /// <summary>
    /// padding is prepended to every line and also handed to the JSON formatter for the nested
    /// data. A null padding formats as nothing.
    /// </summary>
    public string ToString(string padding)
    {
        // Uses the same int, double, string order as ValueToString, but shows "(none)" where that
        // property returns null.
        var value = ValueInt.HasValue ? ValueInt.ToString() :
            ValueDouble.HasValue ? ValueDouble.ToString() :
            ValueString != null ? ValueString :
            "(none)";

        // Every constructor sets AdditionalData, so in practice only the count decides here. The
        // count is non-zero whenever a value exists, because the value is mirrored into the
        // dictionary.
        var additional_data = this.AdditionalData != null && this.AdditionalData.Count > 0 ? Metrics.object_to_formatted_json_string(this.AdditionalData, padding) : "(none)";

        var event_string = string.Format("{0}Name: {1}\n", padding, this.EventName)
            + string.Format("{0}Primary Type: {1}\n", padding, this.PrimaryType)
            + string.Format("{0}Secondary Type: {1}\n", padding, this.SecondaryType)
            + string.Format("{0}Tertiary Type: {1}\n", padding, this.TertiaryType)
            + string.Format("{0}Value: {1}\n", padding, value)
            + string.Format("{0}Additional Data: {1}\n", padding, additional_data);

        return event_string;
    }
}
