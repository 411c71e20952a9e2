/*
 * Ties an instance to its ObjectPool and forwards the pool's lifecycle calls. Restart activates
 * the GameObject and then notifies every IRecyclable on the same object, while Shutdown
 * deactivates it and then notifies them. The IRecyclable list is gathered once in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recycle : MonoBehaviour
{
    public ObjectPool ParentPool;

    bool _isRecycled;

	public bool IsRecycled
	{
		get { return _isRecycled; }
	}

    public int initInstancesCount;

    List<IRecyclable> _recyclableComponents = new List<IRecyclable>();


    void Awake()
    {
        IRecyclable[] comps = GetComponents<IRecyclable>();
        foreach (IRecyclable c in comps)
        {
            _recyclableComponents.Add(c);
        }
    }

    public void Restart ()
	{
        this.gameObject.SetActive(true);
        foreach (IRecyclable comp in _recyclableComponents) {
			comp.Restart();
		}
	}

	public void Shutdown ()
	{
        this.gameObject.SetActive(false);
        foreach (IRecyclable comp in _recyclableComponents) {
			comp.Shutdown();
		}
	}

	public void SetRecycled (bool value)
	{
		_isRecycled = value;
    }
}
