using System.Collections.Generic;

using UnityEngine;

// This is a ScriptableObject data container used as a base class for interstitial, incentivized and banner ad wrapper structs which will
// define all virtual fields and functions.
public class AdWrapperBase : ScriptableObject
{
	/// <summary>
	/// Base defaults do nothing, so subclasses override only the calls their provider supports.
	/// </summary>
	public virtual string get_identity()								{ return "undefined"; }
	public virtual void initialize(string callback_handler)				{}
	public virtual void shutdown()										{}
	public virtual void enable_test_mode()								{}
	public virtual void create_platform_banner(Dictionary<string, object> value_table)			{}
	public virtual void create_platform_interstitial(Dictionary<string, object> value_table)	{}
	public virtual void create_platform_incentivized(Dictionary<string, object> value_table)	{}
}
