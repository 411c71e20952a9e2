/*
 * Counts events stamped with Time.time inside a sliding window of timeWindow seconds. GetFrequency
 * walks back from the newest stamp and stops at the first one at or before Time.time minus the
 * window. Once more than 1000 stamps are stored, Cleanup drops every stamp older than the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeFrequency
{
    const int CLEANUP_COUNT = 1000;

    private List<float> _events = new List<float>();
                                                  
    public TimeFrequency(float timeWindow_ = 1)
    {
        timeWindow = timeWindow_;
    }
    
    public float timeWindow { get; set; }
    
    public void AddEvent()
    {
        _events.Add(Time.time);
        if (_events.Count > CLEANUP_COUNT)
        {
            Cleanup();
        }   
    }
    
    public int GetFrequency()
    {
        int count = 0;
        int index = _events.Count - 1;
        float minTime = (Time.time - timeWindow);
        while (index >= 0 && _events[index] > minTime)
        {
            ++count;
            --index;
        }   
        
        return count;
    }
    
    public bool IsEmptyCurrently()
    {
        return GetFrequency() < 1;
    }

    //ПРИВАТНЫЕ ФУНКЦИИ

    private void Cleanup()
    {
        int index = _events.Count - 1;
        float minTime = (Time.time - timeWindow);
        while (index >= 0 && _events[index] > minTime)
        {
            --index;
        }
        
        // An index of -1, meaning every stamp is recent, removes nothing.
        _events.RemoveRange(0, index + 1);
    }
}
