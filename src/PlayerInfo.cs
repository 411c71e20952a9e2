/*
 * Plain data holder for a player's id, name and token, plus login, score and double-coins fields.
 */
using UnityEngine;

public class PlayerInfo
{
	public string id;
	public string name;
	public string token;
	
	public bool loggedWithFacebook = false;
	public int score = 0;
	
	public bool hasDoubleCoins = false;
		
	public PlayerInfo(string fb_id_, string name_, string token_)
	{
		id = fb_id_;
		name = name_;
		token = token_;
	}
}
