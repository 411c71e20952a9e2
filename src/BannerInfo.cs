/*
 * Banner record; needShow requires an id, a loaded texture and showed still false.
 */
using UnityEngine;

public class BannerInfo
{
	public string id;
	public string image;
	public Texture2D texture;
	public string url;
	public bool showed;
	
	public bool needShow
	{
		get
		{
			return id != null && !showed && texture != null;
		}
	}
}
