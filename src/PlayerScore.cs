/*
 * Holds one leaderboard entry and records whether its name is pure ASCII, recomputing the check
 * only when the name actually changes.
 */
using System.Text;
using UnityEngine;

public class PlayerScore
{
    public string id;
	
	private string _name;
    public int score;
    public int topFloor;
    public int rank; 
	private bool _isAsciiName = true;
	
    public PlayerScore()
    {
		
    }

	public string name
	{
		get { return _name; }
		set
		{
			if (_name != value)
			{
				_name = value;
				
				_isAsciiName = true;
				
				if (!System.String.IsNullOrEmpty (_name))
				{
					// check a name for a Latin characters only
					string s = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(_name));
					// Encoding.ASCII replaces non-ASCII characters with '?', so "José" round-trips
					// to "Jos?" and the flag becomes false. Null or empty names stay true.
					_isAsciiName =  s.Equals(_name);
				}
			}
		}
	}

	public bool isAsciiName
	{
		get { return _isAsciiName; }
	}
}
