/*
 * Tracks pause requests per GameObject: the game counts as paused while any requesting object
 * still exists and is active in the hierarchy, and IsPaused prunes the rest before checking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PauseState
{
	public bool IsPaused
	{
		get
		{
			validate_requests();
			return (m_requests.Count > 0);
		}
	}
	
	public void pause(MonoBehaviour requester)
	{
		if (requester == null) {
			return;
		}
		
		pause(requester.gameObject);
	}
	
	public void pause(GameObject requester)
	{
		// A duplicate request is ignored, so a single unpause clears however many pause calls one
		// object made.
		if (requester == null || m_requests.Contains(requester)) {
			return;
		}
		
		m_requests.Add(requester);
	}
	
	public void unpause(MonoBehaviour requester)
	{
		if (requester != null) {
			unpause(requester.gameObject);
		}
		else {
			validate_requests();
		}
	}
	
	public void unpause(GameObject requester)
	{
		if (requester == null || !m_requests.Contains(requester)) {
			validate_requests();
			return;
		}
		
		m_requests.Remove(requester);
	}
	
	public void validate_requests()
	{
		// Unity's == reports destroyed objects as null, so destroyed or deactivated requesters
		// lose their pause without an unpause call.
		m_requests.RemoveAll(x => (x == null || !x.activeInHierarchy));
	}
	
	private List<GameObject> m_requests = new List<GameObject>(); // prevents problems if they call unpause() without calling pause()
}
