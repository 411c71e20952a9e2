using UnityEngine;
using System.Collections.Generic;

public class IntFrequency {
	const int CLEANUP_COUNT = 1000;

	public IntFrequency(int window_ = 1) {
		window = window_;
	}

	public int window { get; set; }

	List<int> _events = new List<int>();

	public void AddEvent(int index) {
		// it's very likely that each event will increment existing or will be added at the end (since player move forward)
		_events.Add(index);

		if(_events.Count > CLEANUP_COUNT) {
			Cleanup(index);
		}
	}

	/// <summary>
	/// Scans back from the newest event and counts those above currentIndex - window. This relies
	/// on events being added in non-decreasing order. Example: window 1 at index 7 counts only
	/// events at 7.
	/// </summary>
	public int GetFrequency(int currentIndex) {
		int frequency = 0;

		for(int i = _events.Count - 1, leftIndex = currentIndex - window; i >= 0 && _events[i] > leftIndex; i--) {
			frequency++;
		}

		return frequency;
	}

	public bool IsEmptyAt(int currentIndex) {
		return GetFrequency(currentIndex) < 1;
	}

	/// <summary>
	/// Keeps only the tail that GetFrequency can still count and drops every event at or before
	/// lastIndex - window.
	/// </summary>
	void Cleanup(int lastIndex) {
		int leftIndex = lastIndex - window;
		int i = _events.Count - 1;

		while(i >= 0 && _events[i] > leftIndex) {
			i--;
		}

		_events.RemoveRange(0, i + 1);
	}
}
